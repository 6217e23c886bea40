// Test helper, linked into test projects: a WinForms timer on the test's thread that closes every
// message box (recording its text) and acts on forms once they are shown, modal ones included.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TestShared
{
    public class MessageBoxWatcher : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        private readonly Timer timer = new Timer();
        private readonly List<Form> handled = new List<Form>();
        private readonly List<KeyValuePair<Predicate<Form>, Action<Form>>> actions = new List<KeyValuePair<Predicate<Form>, Action<Form>>>();
        private readonly DateTime deadline;
        private Exception error;

        /// <summary>After 120 seconds every open form is closed, so a test never hangs.</summary>
        public MessageBoxWatcher()
        {
            deadline = DateTime.Now.AddSeconds(120);
            timer.Interval = 50;
            timer.Tick += Tick;
            timer.Start();
        }

        /// <summary>Runs act once on the first shown form that match accepts; a throw closes that form.</summary>
        public void When(Predicate<Form> match, Action<Form> act)
        {
            actions.Add(new KeyValuePair<Predicate<Form>, Action<Form>>(match, act));
        }

        /// <summary>Rethrows what an action threw.</summary>
        public void Check()
        {
            if (error != null)
                throw new Exception("form action failed", error);
        }

        private void Tick(object sender, EventArgs e)
        {
            Form[] forms = new Form[Application.OpenForms.Count];
            ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
            foreach (Form f in forms)
            {
                if (!f.Visible || handled.Contains(f))
                    continue;
                if (DateTime.Now > deadline)
                {
                    f.Close();
                    continue;
                }
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    handled.Add(f);
                    Texts.Add((string)text.GetValue(f));
                    f.DialogResult = DialogResult.OK;
                    continue;
                }
                for (int i = 0; i < actions.Count; i++)
                {
                    if (!actions[i].Key(f))
                        continue;
                    Action<Form> act = actions[i].Value;
                    actions.RemoveAt(i);
                    handled.Add(f);
                    // Run after this tick, so the timer goes on closing message boxes the action opens.
                    f.BeginInvoke((MethodInvoker)delegate
                    {
                        try { act(f); }
                        catch (Exception ex) { error = ex; f.Close(); }
                    });
                    break;
                }
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }

        /// <summary>The named control anywhere on the form.</summary>
        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>A left click at point p of the control, as the mouse makes it.</summary>
        public static void Click(Control c, Point p)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            foreach (string name in new string[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
                c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(MouseEventArgs) }, null).Invoke(c, new object[] { e });
        }
    }
}
