using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace BelmeRex.XBackup
{
    public class RestoreAccess
    {
        public RestoreAccess()
        {
        }

        /// <summary>
        /// Fills strTableName from msdb, then assumes a table named "backupset" exists, so any
        /// other table name makes the key and column steps throw.
        /// </summary>
        public DataSet DataSetLoad(string strTableName, string strSql, string mashine, string saPassword)
        {
            SqlConnection conn = new SqlConnection();
            DataSet buDataSet = new DataSet();
            string conStr;
            // The builder quotes the machine name and sa password, so a ';' or '=' in them stays
            // part of the value.
            SqlConnectionStringBuilder conBuilder = new SqlConnectionStringBuilder();
            conBuilder.DataSource = mashine;
            conBuilder.InitialCatalog = "msdb";
            conBuilder.UserID = "sa";
            conBuilder.Password = saPassword;
            conBuilder.Pooling = false;
            conStr = conBuilder.ConnectionString;
            if (conStr == null)
                return null;
            conn.ConnectionString = conStr;

            // The adapter opens its own connection from conStr; conn is opened in the try below,
            // so the finally always closes it.
            SqlDataAdapter adapter = new SqlDataAdapter(strSql, conStr);
            adapter.Fill(buDataSet, strTableName);
            // Only keys[0] is set, so backup_set_id alone forms the primary key that DataView.Find
            // relies on later.
            DataColumn[] keys = new DataColumn[10];
            keys[0] = buDataSet.Tables["backupset"].Columns["backup_set_id"];
            buDataSet.Tables["backupset"].PrimaryKey = keys;


            //添加辅助列

            DataColumn isRestore = new DataColumn();
            // IsRestore starts false on every row; Restore later runs only the rows the user has
            // set to true.
            isRestore.DefaultValue = false;
            isRestore.ColumnName = "IsRestore";
            isRestore.DataType = typeof(bool);
            buDataSet.Tables["backupset"].Columns.Add(isRestore);


            DataColumn myType = new DataColumn();
            // MyType starts empty; Restore switches on it, and a row whose MyType stays empty
            // matches no case and is skipped.
            myType.DefaultValue = "";
            myType.ColumnName = "MyType";
            myType.DataType = typeof(string);
            buDataSet.Tables["backupset"].Columns.Add(myType);


            //去掉第一条是日志的备份数据
            int c = buDataSet.Tables["backupset"].Rows.Count;

            try
            {
                conn.Open();
                // Deletes Rows[0] while it is a log backup, so log rows before the first other
                // type are removed and at least one row is kept.
                for (int i = 1; i < c; i++)
                {
                    if (buDataSet.Tables["backupset"].Rows[0]["Type"].ToString() == "L")
                    {
                        buDataSet.Tables["backupset"].Rows[0].Delete();
                        // AcceptChanges removes the deleted row at once, so the next row moves up
                        // into index 0.
                        buDataSet.AcceptChanges();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                conn.Close();
            }
            return buDataSet;
        }
    }
}
