/*
 * Opens the modal Backup or RestoreDataBase dialog for a given host and database, handing it the
 * remark and sa password. The wait cursor covers only the dialog's construction. It is reset
 * before the dialog waits on the user. Exceptions are rethrown to the caller once the cursor has
 * been restored.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Resources;
using BelmeRex;
using BelmeRex.XBackup;

namespace BelmeRex.Sys
{
	/// <summary>
	/// 数据库
	/// </summary>
	public class Database
	{
        public Database()
		{
		}

        /// <summary>
        /// 数据库备份
        /// </summary>
        /// <param name="HostName">主机名</param>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="DatabaseRemark">数据库备注</param>
        /// <param name="saPassword">sa密码</param>
        public void DatabaseBackup(string HostName, string DatabaseName, string DatabaseRemark, string saPassword)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                Backup frm = new Backup(HostName, DatabaseName, DatabaseRemark, saPassword);
                // The cursor goes back to normal before ShowDialog, because the modal dialog then
                // waits for user input.
                Cursor.Current = Cursors.Default;
                frm.ShowDialog();
                // Dispose runs only when ShowDialog returns without throwing.
                frm.Dispose();
            }
            catch (Exception e)
            {
                Cursor.Current = Cursors.Default;
                // The cursor is reset before rethrowing, so the caller never inherits a wait
                // cursor.
                throw e;
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 数据库恢复
        /// </summary>
        /// <param name="HostName">主机名</param>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="DatabaseRemark">数据库备注</param>
        /// <param name="saPassword">sa密码</param>
        public void DatabaseRestore(string HostName, string DatabaseName, string DatabaseRemark, string saPassword)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Restore follows the same order as backup: construct under the wait cursor, reset
                // it, then show the dialog modally.
                RestoreDataBase frm = new RestoreDataBase(HostName, DatabaseName, DatabaseRemark, saPassword);
                Cursor.Current = Cursors.Default;
                frm.ShowDialog();
                frm.Dispose();
            }
            catch (Exception e)
            {
                Cursor.Current = Cursors.Default;
                throw e;
            }
            Cursor.Current = Cursors.Default;
        }
	}
}
