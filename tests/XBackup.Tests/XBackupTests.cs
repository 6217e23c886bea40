/*
 * Starts a SQL Server host on a free port in a temporary folder, creates an account book and takes
 * its backups by filling in and confirming the Backup dialog; the tests then drive RestoreDataBase
 * the same way and read its grids or the restored rows. Modal dialogs block the test thread, so
 * MessageBoxWatcher does the clicking from handlers it runs when a matching form appears, and it
 * collects the message texts shown meanwhile. All tests share one Book and restores overwrite its
 * data, so each test checks only what its own restore leaves and the backup file must stay in
 * place for the rest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BelmeRex.XBackup;
using C1.Win.C1TrueDBGrid;
using SqlServerStandIn;
using TestShared;
using Xunit;

namespace XBackup.Tests
{
    /// <summary>
    /// An account book on the SQL Server stand-in, backed up through the Backup dialog as the
    /// system opens it: full (a), full (a b), log (a b c), differential (a..d), log (a..e).
    /// </summary>
    public class Book : IDisposable
    {
        public const string Name = "XBook", Remark = "测试账套", Password = "sa-Pwd1";
        /// <summary>
        /// Host is "address,port", the form a SQL Server data source takes for a port; Folder holds
        /// the server's data and every backup.
        /// </summary>
        public readonly string Host, Folder;
        /// <summary>
        /// One message per backup taken, checked by the first test.
        /// </summary>
        public readonly List<string> BackupTexts = new List<string>();
        private readonly SqlServerHost server;

        public Book()
        {
            // Mono scales a form with AutoScaleBaseSize to its own default font; off, so the
            // dialogs' client sizes can be compared with what InitializeComponent sets.
            Environment.SetEnvironmentVariable("MONO_MWF_SCALING", "disable");
            int port = StandInServers.FreePort();
            Host = "127.0.0.1," + port;
            Folder = Path.Combine(Path.GetTempPath(), "xbackup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            server = new SqlServerHost(Path.Combine(Folder, "data"), port, Password);
            server.Start();
            // Created through master, as the book does not exist yet.
            Exec("master", "create database [" + Name + "]");
            Exec(Name, "create table Voucher (id int, memo nvarchar(20))");
            // Radio button names on the Backup dialog; each kind follows the insert of the next
            // letter.
            string[] kinds = { "Full_Enable", "Full_Enable", "Log_Enable", "Differential_Enable", "Log_Enable" };
            for (int i = 0; i < kinds.Length; i++)
            {
                Add(((char)('a' + i)).ToString());
                Backup(kinds[i]);
            }
        }

        private void Backup(string kind)
        {
            using (MessageBoxWatcher w = new MessageBoxWatcher())
            {
                w.When(f => f is Backup, f =>
                {
                    // This size check holds only with Mono's scaling turned off at the top of the
                    // constructor.
                    Assert.Equal(new Size(442, 183), f.ClientSize);
                    // Backups go into Folder, where the failed-restore test finds Name + ".bak".
                    MessageBoxWatcher.Find<TextBox>(f, "txtPath").Text = Folder;
                    MessageBoxWatcher.Find<RadioButton>(f, kind).Checked = true;
                    MessageBoxWatcher.Find<Button>(f, "btnOK").PerformClick();
                });
                // as Database.DatabaseBackup opens it
                new Backup(Host, Name, Remark, Password).ShowDialog();
                w.Check();
                BackupTexts.AddRange(w.Texts);
            }
        }

        private SqlConnection Open(string db)
        {
            // pooling=false makes each Dispose close the server connection, so no idle connection
            // to the book remains when a restore needs it alone.
            SqlConnection c = new SqlConnection("data source=" + Host + ";database=" + db + ";user id=sa;pwd=" + Password + ";pooling=false");
            c.Open();
            return c;
        }

        public void Exec(string db, string sql, params object[] values)
        {
            using (SqlConnection c = Open(db))
            {
                SqlCommand cmd = new SqlCommand(sql, c);
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }

        public void Add(string memo)
        {
            // The id is the letter's offset from 'a' (a is 0, e is 4, z is 25), so Memos returns
            // the letters in order.
            Exec(Name, "insert into Voucher (id, memo) values (@p0, @p1)", memo[0] - 'a', memo);
        }

        public string Memos()
        {
            using (SqlConnection c = Open(Name))
            {
                SqlDataReader r = new SqlCommand("select memo from Voucher order by id", c).ExecuteReader();
                string s = "";
                // Concatenates memos by id, e.g. "abc" after a restore through the first log.
                while (r.Read())
                    s += r.GetString(0);
                return s;
            }
        }

        public void Dispose()
        {
            server.Stop();
            // A failed clean-up is ignored so it cannot fail the run once the server has stopped.
            try { Directory.Delete(Folder, true); } catch (Exception) { }
        }
    }

    public class XBackupTests : IClassFixture<Book>
    {
        private readonly Book book;

        public XBackupTests(Book book)
        {
            this.book = book;
        }

        /// <summary>Opens RestoreDataBase as Database.DatabaseRestore does, acts on it, then cancels it if still open.</summary>
        private List<string> Restore(Action<Form> act)
        {
            using (MessageBoxWatcher w = new MessageBoxWatcher())
            {
                w.When(f => f is RestoreDataBase, f =>
                {
                    Assert.Equal(new Size(634, 415), f.ClientSize);
                    // Shows a Wait form only to check its size.
                    using (Wait wait = new Wait())
                    {
                        wait.Show();
                        Assert.Equal(new Size(520, 47), wait.ClientSize);
                    }
                    act(f);
                    // A successful OK sets DialogResult; otherwise Cancel closes the dialog so
                    // ShowDialog returns.
                    if (f.DialogResult == DialogResult.None)
                        MessageBoxWatcher.Find<Button>(f, "btnCancel").PerformClick();
                });
                new RestoreDataBase(book.Host, Book.Name, Book.Remark, Book.Password).ShowDialog();
                w.Check();
                return w.Texts;
            }
        }

        private static C1TrueDBGrid Grid(Form f, string name)
        {
            return MessageBoxWatcher.Find<C1TrueDBGrid>(f, name);
        }

        private static string Column(C1TrueDBGrid g, string caption)
        {
            string s = "";
            // Joins the cell text of the captioned column over all rows of the first split, e.g.
            // "True,False,True,True".
            for (int i = 0; i < g.Splits[0].Rows.Count; i++)
                s += (i > 0 ? "," : "") + g.Columns[caption].CellText(i);
            return s;
        }

        /// <summary>Ticks the restore check box of a row with the mouse.</summary>
        private static void Tick(C1TrueDBGrid g, int row)
        {
            // Lets pending layout and paint messages run so the cell rectangle is current.
            Application.DoEvents();
            // Column 0 is the restore check box; the click lands on its centre as a mouse event.
            Rectangle r = g.GetCellDisplayRectangle(0, row, false);
            MessageBoxWatcher.Click(g, new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
        }

        [Fact]
        public void BackupsAreListedFullOnlyAndAsChainFromLatestFull()
        {
            Assert.Equal(5, book.BackupTexts.Count);
            // Every backup reports the same completion text for the book.
            Assert.All(book.BackupTexts, t => Assert.Equal("账套：(XBook)测试账套备份完成", t));
            string all = null, chain = null, allIds = null, chainIds = null;
            Restore(f =>
            {
                all = Column(Grid(f, "All_C1Grid"), "类型");
                allIds = Column(Grid(f, "All_C1Grid"), "Id");
                chain = Column(Grid(f, "File_C1Grid"), "类型");
                chainIds = Column(Grid(f, "File_C1Grid"), "Id");
            });
            // The All grid lists only the two full backups.
            Assert.Equal("完全备份,完全备份", all);
            // The File grid starts at the latest full: full, log, differential, log.
            Assert.Equal("完全备份,日志备份,增量备份,日志备份", chain);
            // The chain's first backup is the second full, the later of the two in All.
            Assert.StartsWith(allIds.Split(',')[1] + ",", chainIds);
        }

        [Fact]
        public void ALogRightAfterTheFirstBackupIsLoaded()
        {
            // the book's backups from its second full on: full, log, differential, log
            DataSet ds = new RestoreAccess().DataSetLoad("backupset", "select backup_set_id,Type from backupset where [Name] = 'XBook备份' and backup_set_id > (select min(backup_set_id) from backupset where [Name] = 'XBook备份') order by backup_set_id", book.Host, Book.Password);
            string types = "";
            foreach (DataRow r in ds.Tables["backupset"].Rows)
                types += r["Type"];
            Assert.Equal("DLIL", types);
        }

        [Fact]
        public void RestoreOfChosenFullBringsBackItsData()
        {
            List<string> texts = Restore(f =>
            {
                // Row 0 of All is the first full, taken before b was inserted, so only a comes
                // back.
                Tick(Grid(f, "All_C1Grid"), 0);
                MessageBoxWatcher.Find<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal(new[] { "账套：(XBook)测试账套恢复完成" }, texts);
            Assert.Equal("a", book.Memos());
        }

        [Fact]
        public void TickingALogTicksTheDifferentialBeforeItAndTheFull()
        {
            string ticked = null;
            List<string> texts = Restore(f =>
            {
                MessageBoxWatcher.Find<RadioButton>(f, "File_Enable").Checked = true;
                C1TrueDBGrid g = Grid(f, "File_C1Grid");
                // Row 3 is the last log; ticking it also ticks the full (row 0) and the
                // differential (row 2) and leaves the first log unticked, since the differential
                // already holds its changes.
                Tick(g, 3);
                ticked = Column(g, "还原");
                MessageBoxWatcher.Find<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal("True,False,True,True", ticked);
            Assert.Equal(new[] { "账套：(XBook)测试账套恢复完成" }, texts);
            // Full, differential and last log together bring back all five rows.
            Assert.Equal("abcde", book.Memos());
        }

        [Fact]
        public void TickingALogRightAfterItsFullTicksBothAndRestoresTheLog()
        {
            string ticked = null;
            List<string> texts = Restore(f =>
            {
                MessageBoxWatcher.Find<RadioButton>(f, "File_Enable").Checked = true;
                C1TrueDBGrid g = Grid(f, "File_C1Grid");
                // Row 1 is the log right after the full; nothing later gets ticked.
                Tick(g, 1);
                ticked = Column(g, "还原");
                MessageBoxWatcher.Find<Button>(f, "btnOK").PerformClick();
            });
            Assert.Equal("True,True,False,False", ticked);
            Assert.Equal(new[] { "账套：(XBook)测试账套恢复完成" }, texts);
            // The full holds a and b, and the log adds c.
            Assert.Equal("abc", book.Memos());
        }

        [Fact]
        public void FailedRestoreIsShownAndLeavesTheDialogEnabled()
        {
            // Every backup went into this one file; it is moved aside and replaced by an empty
            // one.
            string bak = Path.Combine(book.Folder, Book.Name + ".bak");
            bool enabled = false;
            File.Move(bak, bak + ".keep");
            List<string> texts;
            try
            {
                File.WriteAllText(bak, "");   // a damaged backup file: the server's restore fails
                texts = Restore(f =>
                {
                    Tick(Grid(f, "All_C1Grid"), 0);
                    try { MessageBoxWatcher.Find<Button>(f, "btnOK").PerformClick(); }
                    finally { enabled = f.Enabled; f.Enabled = true; }   // a disabled dialog does not close
                });
            }
            finally
            {
                File.Delete(bak);
                // Puts the real file back so the other restores still find their backups.
                File.Move(bak + ".keep", bak);
            }
            Assert.Single(texts);
            Assert.StartsWith("恢复失败：", texts[0]);
            // The dialog was enabled again after the failure.
            Assert.True(enabled);
        }

        [Fact]
        public void OkWithNothingTickedRestoresNothing()
        {
            // Adds a row any restore would remove, so a restore would show in the memos.
            book.Add("z");
            string before = book.Memos();
            List<string> texts = Restore(f => MessageBoxWatcher.Find<Button>(f, "btnOK").PerformClick());
            // Only a prompt to set restore options appears, and nothing is restored.
            Assert.Equal(new[] { "请设置数据库恢复选项" }, texts);
            Assert.Equal(before, book.Memos());
        }
    }
}
