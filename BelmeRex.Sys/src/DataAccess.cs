/*
 * Runs database work through a DataAccessProxy.DataAccess object, creating a new one in every
 * method. The work covers writing a query result to an XML file with an inline schema, running raw
 * or form-parsed SQL, running a stored procedure behind a wait window, and reading one value.
 * ParseExecuteSQL and GetFieldValue first pass their SQL through XFormYaccClass.RegexSql.
 * SaveToXml reports failure through its return code. The other methods show errors in a warning
 * message box instead of throwing. Around the remote calls, the wait cursor is set first and then
 * reset.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Resources;
using BelmeRex;
using BelmeRex.XForm;
using BelmeRex.XBackup;
using BelmeRex.XSheet;
using BelmeRex.Sys;

namespace BelmeRex.Sys
{
	/// <summary>
	/// 保存到XML
	/// </summary>
	public class DataAccess
	{
        public DataAccess()
		{
		}

        /// <summary>
        /// 保存到XML
        /// </summary>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="TableName">数据表名称</param>
        /// <param name="xsdName">架构完整名称</param>
        /// <param name="xmlName">XML完整名称</param>
        /// <param name="strSql">SQL语句</param>
        /// <returns></returns>
        public int SaveToXml(string DatabaseName,string TableName,string xsdName, string xmlName, string strSql)
        {
            // Returns 1 on success, -1 when a SocketException surfaces, and 0 for a null or blank
            // argument or for any other exception. TableName only has to be non-null, so it may be
            // blank after trimming.
            if (TableName == null) return 0;
            TableName = TableName.Trim();

            if (xsdName == null) return 0;
            xsdName = xsdName.Trim();
            if (xsdName == "") return 0;

            if (xmlName == null) return 0;
            xmlName = xmlName.Trim();
            if (xmlName == "") return 0;

            if (strSql == null) return 0;
            strSql = strSql.Trim();
            if (strSql == "") return 0;

            try
            {
                DataSet ds = new DataSet();
                DataAccessProxy.DataAccess da = new DataAccessProxy.DataAccess();
                // The schema is loaded first so the DataSet has its table definitions before the
                // query result is merged into it.
                ds.ReadXmlSchema(xsdName);
                // The server host comes from Business.Sys.User.HostName, not from a parameter, and
                // the proxy's result set is merged into the schema-defined DataSet.
                ds.Merge(da.DataSetDirectLoad(Business.Sys.User.HostName, DatabaseName, TableName, strSql));
                ds.AcceptChanges();
                // WriteSchema embeds the schema inline, so the file carries its column definitions
                // alongside the rows.
                ds.WriteXml(xmlName, System.Data.XmlWriteMode.WriteSchema);
            }
            catch (SocketException)
            {
                // A socket failure gets its own code, so callers can tell a network problem apart
                // from the 0 returned for other failures.
                return -1;
            }
            catch (Exception)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="SQL">SQL语句</param>
        public void ExecuteSQL(string DatabaseName, string SQL)
        {
            // Null or blank SQL is ignored silently. Failures are shown in a message box and not
            // rethrown, so the caller gets no signal whether the statement ran.
            if (SQL == null) return;
            SQL = SQL.Trim();
            if (SQL == "") return;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                DataAccessProxy.DataAccess da = new DataAccessProxy.DataAccess();
                da.ExecSQL(DatabaseName, SQL);
            }
            catch (SqlException e)
            {
                MessageBox.Show(e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // Both catch blocks fall through to here, so the cursor is reset after success and
            // after a handled error alike.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 解析执行SQL
        /// </summary>
        /// <param name="bf">窗口类</param>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="SQL">SQL语句</param>
        public void ParseExecuteSQL(XForm.XForm bf, string DatabaseName, string SQL)
        {
            if (SQL == null) return;
            SQL = SQL.Trim();
            if (SQL == "") return;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // RegexSql rewrites the statement using the form bf. A null or empty result means
                // there is nothing to execute.
                string sql = XFormYaccClass.RegexSql(SQL, bf);
                // Nothing runs when the parsed SQL comes back empty, so the wait cursor set above
                // is reset before this return.
                if (sql == null || sql == "")
                {
                    Cursor.Current = Cursors.Default;
                    return;
                }

                DataAccessProxy.DataAccess da = new DataAccessProxy.DataAccess();
                da.ExecSQL(DatabaseName, sql);
            }
            catch (SqlException e)
            {
                MessageBox.Show(e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="SPName">存储过程名</param>
        /// <param name="ParamNameList">参数列表</param>
        /// <param name="objPara">参数值列表</param>
        public void ExecuteSP(string Tip, string DatabaseName, string SPName, string ParamNameList, params object[] objPara)
        {
            // The wait window is shown without blocking, and DoEvents lets it paint its text
            // before the blocking proxy call starts.
            Cursor.Current = Cursors.WaitCursor;
            Wait frm = new Wait();
            frm.Show();
            frm.ShowText = "正在做" + Tip + "，请稍后...";
            Application.DoEvents();
            try
            {
                DataAccessProxy.DataAccess da = new DataAccessProxy.DataAccess();
                da.ExecSP(DatabaseName, SPName, ParamNameList, objPara);
            }
            catch (SqlException e)
            {
                // Every exit path closes the wait window and resets the cursor before showing its
                // message, so the window never stays open behind the message box.
                frm.Close();
                Cursor.Current = Cursors.Default;
                MessageBox.Show(e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            catch (Exception e)
            {
                frm.Close();
                Cursor.Current = Cursors.Default;
                MessageBox.Show(e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            frm.Close();
            Cursor.Current = Cursors.Default;
            // The success text is built from Tip, so the same word appears in both the wait window
            // and the completion message.
            MessageBox.Show(Tip + "完毕", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 取得第一行第一列的值
        /// </summary>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="SQL">SQL语句</param>
        public object GetFieldValue(string DatabaseName, string SQL)
        {
            try
            {
                // A null form is passed to RegexSql. A null return from this method can mean the
                // parsed SQL was null, an error was shown, or the query's value itself.
                string sql = XFormYaccClass.RegexSql(SQL, null);
                if (sql == null) return null;
                DataAccessProxy.DataAccess da = new DataAccessProxy.DataAccess();
                return da.GetDBFieldValue(DatabaseName, sql);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return null;
        }
	}
}
