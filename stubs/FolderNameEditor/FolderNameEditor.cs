// Stand-in for System.Windows.Forms.Design.FolderNameEditor (designer assembly): only its nested
// FolderBrowser, which hands on to the Windows Forms FolderBrowserDialog.
using System.ComponentModel;

namespace System.Windows.Forms.Design
{
    public class FolderNameEditor
    {
        protected sealed class FolderBrowser : Component
        {
            private FolderBrowserDialog dialog = new FolderBrowserDialog();

            /// <summary>
            /// Write-only here, unlike the designer class, whose Description can also be read.
            /// </summary>
            public string Description
            {
                set { dialog.Description = value; }
            }

            public string DirectoryPath
            {
                get { return dialog.SelectedPath; }
            }

            public DialogResult ShowDialog()
            {
                return dialog.ShowDialog();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    dialog.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
