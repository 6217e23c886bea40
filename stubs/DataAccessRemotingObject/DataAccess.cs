// Stand-in for the remoting server BelmeRex.DataAccessRemotingObject: the DataAccess object served at
// <VirtualDirectory>/DataAccess.soap. Runs the callers' SQL, stored procedures, loads and saves on the SQL Server
// (stand-in) through System.Data.SqlClient, and hands out sheet numbers, table ids and serial numbers.
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace BelmeRex.DataAccessRemotingObject
{
	public class DataAccess : BelmeRex.WebServiceDataAccessRemotingObject.DataAccess
	{
		static int iIdentity;

		public override void SetServerName(string strServerName)
		{
			Server.SetServerName(strServerName);
		}

		public override string GetServerName()
		{
			return Server.GetServerName();
		}

		public override bool TestSqlServerConnect(string strPassword)
		{
			return CanOpen("master", strPassword);
		}

		// 0: the database opens; 1: the SQL Server does not take the sa login; 2: the database does not open.
		public override int TestDatabaseConnect(string DatabaseName)
		{
			if (!CanOpen("master", Server.SaPassword)) return 1;
			return CanOpen(DatabaseName, Server.SaPassword) ? 0 : 2;
		}

		static bool CanOpen(string strDatabase, string strPassword)
		{
			try
			{
				using (SqlConnection conn = new SqlConnection(Server.ConnectionString(strDatabase, strPassword)))
				{
					conn.Open();
				}
				return true;
			}
			catch (SqlException)
			{
				return false;
			}
		}

		public override string GetSQLServerVersion()
		{
			return GetDBFieldValue("master", "select @@VERSION").ToString();
		}

		public override DataSet GetUsersDataSet(string DataBaseName, string strSql)
		{
			return DataSetDirectLoad(DataBaseName, "Table", strSql);
		}

		public override DataSet DataSetDirectLoad(string DataBaseName, string strTableName, string strSql)
		{
			DataSet ds = new DataSet();
			using (SqlConnection conn = Server.Open(DataBaseName))
			{
				new SqlDataAdapter(strSql, conn).Fill(ds, strTableName);
			}
			return ds;
		}

		public override DataSet DataSetDirectLoad(string HostName, string DataBaseName, string strTableName, string strSql)
		{
			return DataSetDirectLoad(DataBaseName, strTableName, strSql);
		}

		public override DataSet DataSetLoad(string HostName, string strTableName, string strSql)
		{
			return DataSetDirectLoad(Server.SessionDatabase(HostName), strTableName, strSql);
		}

		public override void DataSetSave(string HostName, DataSet dsChange, string strTableName)
		{
			DataSetDirectSave(Server.SessionDatabase(HostName), dsChange, strTableName);
		}

		// Saves the named table, then the set's other tables, by their rows' states: INSERT for added rows, UPDATE and
		// DELETE on the original key.
		public override void DataSetDirectSave(string DataBaseName, DataSet dsChange, string strTableName)
		{
			Save(DataBaseName, dsChange, strTableName, false);
		}

		public override void DataSetDirectSave(string HostName, string DataBaseName, DataSet dsChange, string strTableName)
		{
			Save(DataBaseName, dsChange, strTableName, false);
		}

		public override void DataSetRemotingSave(string HostName, DataSet dsChange, string MainTableName)
		{
			Save(Server.SessionDatabase(HostName), dsChange, MainTableName, true);
		}

		public override void DataSetRemotingDocumentSave(string HostName, DataSet dsChange, string MainTableName)
		{
			Save(Server.SessionDatabase(HostName), dsChange, MainTableName, true);
		}

		// Saves the main table, then every other table of the set: each row given is updated on its key, or
		// inserted when no row has that key.
		public override void DataSetRemotingDirectSave(string DataBaseName, DataSet dsChange, string MainTableName)
		{
			Save(DataBaseName, dsChange, MainTableName, true);
		}

		public override void DataSetRemotingDirectDocumentSave(string DataBaseName, DataSet dsChange, string MainTableName)
		{
			Save(DataBaseName, dsChange, MainTableName, true);
		}

		static void Save(string strDatabase, DataSet ds, string strMainTable, bool bEveryRow)
		{
			using (SqlConnection conn = Server.Open(strDatabase))
			{
				SqlTransaction tran = conn.BeginTransaction();
				try
				{
					SaveTable(conn, tran, ds.Tables[strMainTable], bEveryRow);
					foreach (DataTable t in ds.Tables)
					{
						if (t.TableName != strMainTable) SaveTable(conn, tran, t, bEveryRow);
					}
					tran.Commit();
				}
				catch
				{
					tran.Rollback();
					throw;
				}
			}
		}

		static void SaveTable(SqlConnection conn, SqlTransaction tran, DataTable t, bool bEveryRow)
		{
			ArrayList keys = PrimaryKey(conn, tran, t);
			foreach (DataRow row in t.Rows)
			{
				if (bEveryRow)
				{
					if (row.RowState == DataRowState.Deleted) continue;
					if (Write(conn, tran, "update", row, keys, DataRowVersion.Current) == 0)
					{
						Write(conn, tran, "insert", row, keys, DataRowVersion.Current);
					}
				}
				else if (row.RowState == DataRowState.Added)
				{
					Write(conn, tran, "insert", row, keys, DataRowVersion.Current);
				}
				else if (row.RowState == DataRowState.Modified || row.RowState == DataRowState.Deleted)
				{
					Write(conn, tran, row.RowState == DataRowState.Modified ? "update" : "delete", row, keys, DataRowVersion.Original);
				}
			}
		}

		// The table's primary key columns: the data set's own key, else the database's (sp_pkeys).
		static ArrayList PrimaryKey(SqlConnection conn, SqlTransaction tran, DataTable t)
		{
			ArrayList keys = new ArrayList();
			foreach (DataColumn c in t.PrimaryKey) keys.Add(c.ColumnName);
			if (keys.Count > 0) return keys;
			SqlCommand cmd = new SqlCommand("sp_pkeys", conn, tran);
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.AddWithValue("@table_name", t.TableName);
			using (SqlDataReader dr = cmd.ExecuteReader())
			{
				while (dr.Read()) keys.Add(dr["COLUMN_NAME"].ToString());
			}
			if (keys.Count == 0) throw new Exception("表 " + t.TableName + " 没有主键");
			return keys;
		}

		static int Write(SqlConnection conn, SqlTransaction tran, string strVerb, DataRow row, ArrayList keys, DataRowVersion keyVersion)
		{
			SqlCommand cmd = new SqlCommand("", conn, tran);
			string strNames = "", strValues = "", strSet = "", strWhere = "";
			if (strVerb != "delete")
			{
				foreach (DataColumn c in row.Table.Columns)
				{
					if (c.Expression != "") continue;
					string p = "@p" + cmd.Parameters.Count;
					cmd.Parameters.AddWithValue(p, row[c, DataRowVersion.Current]);
					strNames += ",[" + c.ColumnName + "]";
					strValues += "," + p;
					strSet += ",[" + c.ColumnName + "]=" + p;
				}
			}
			foreach (string k in keys)
			{
				string p = "@p" + cmd.Parameters.Count;
				cmd.Parameters.AddWithValue(p, row[k, keyVersion]);
				strWhere += " and [" + k + "]=" + p;
			}
			string strTable = "[" + row.Table.TableName + "]";
			if (strVerb == "insert") cmd.CommandText = "insert into " + strTable + " (" + strNames.Substring(1) + ") values (" + strValues.Substring(1) + ")";
			else if (strVerb == "update") cmd.CommandText = "update " + strTable + " set " + strSet.Substring(1) + " where " + strWhere.Substring(5);
			else cmd.CommandText = "delete from " + strTable + " where " + strWhere.Substring(5);
			return cmd.ExecuteNonQuery();
		}

		public override int GetIDENTITY()
		{
			return iIdentity;
		}

		public override object GetFieldValue(string HostName, string strSQL)
		{
			return GetDBFieldValue(Server.SessionDatabase(HostName), strSQL);
		}

		public override object GetDBFieldValue(string DataBaseName, string strSQL)
		{
			using (SqlConnection conn = Server.Open(DataBaseName))
			{
				return new SqlCommand(strSQL, conn).ExecuteScalar();
			}
		}

		public override bool ExecuteSQL(string HostName, string strSQL)
		{
			return ExecSQL(Server.SessionDatabase(HostName), strSQL);
		}

		public override bool ExecSQL(string DataBaseName, string strSQL)
		{
			return Run(DataBaseName, new SqlCommand(strSQL), true);
		}

		// For statements that cannot run inside a transaction (CREATE DATABASE, BACKUP, RESTORE).
		public override bool ExecNoTranSQL(string DataBaseName, string strSQL)
		{
			return Run(DataBaseName, new SqlCommand(strSQL), false);
		}

		public override bool ExecuteSP(string HostName, string strSPName, string strParamNameList, object[] objPara)
		{
			return ExecSP(Server.SessionDatabase(HostName), strSPName, strParamNameList, objPara);
		}

		// strParamNameList names the parameters, comma separated, in the order of objPara.
		public override bool ExecSP(string DataBaseName, string strSPName, string strParamNameList, object[] objPara)
		{
			SqlCommand cmd = new SqlCommand(strSPName);
			cmd.CommandType = CommandType.StoredProcedure;
			string[] names = strParamNameList.Split(',');
			for (int i = 0; i < names.Length; i++)
			{
				string strName = names[i].Trim();
				if (strName == "") continue;
				if (!strName.StartsWith("@")) strName = "@" + strName;
				cmd.Parameters.AddWithValue(strName, objPara[i] == null ? DBNull.Value : objPara[i]);
			}
			return Run(DataBaseName, cmd, true);
		}

		// Runs the command, in a transaction when bTran; a SQL error rolls back and reaches the caller.
		static bool Run(string strDatabase, SqlCommand cmd, bool bTran)
		{
			using (SqlConnection conn = Server.Open(strDatabase))
			{
				cmd.Connection = conn;
				if (bTran) cmd.Transaction = conn.BeginTransaction();
				try
				{
					cmd.ExecuteNonQuery();
					object o = new SqlCommand("select @@IDENTITY", conn, cmd.Transaction).ExecuteScalar();
					if (o != null && o != DBNull.Value) iIdentity = Convert.ToInt32(o);
					if (bTran) cmd.Transaction.Commit();
				}
				catch
				{
					if (bTran) cmd.Transaction.Rollback();
					throw;
				}
			}
			return true;
		}

		public override string GetSheetID(string HostName, string SheetName, string SheetDate)
		{
			return GetDBSheetID(Server.SessionDatabase(HostName), SheetName, SheetDate);
		}

		public override void UndoSheetID(string HostName, string SheetName, string SheetID)
		{
			UndoDBSheetID(Server.SessionDatabase(HostName), SheetName, SheetID);
		}

		// A sheet number is the date (yyyyMMdd) and a four-digit number counted per sheet and date.
		public override string GetDBSheetID(string DatabaseName, string SheetName, string SheetDate)
		{
			DateTime d;
			if (!DateTime.TryParse(SheetDate, out d)) d = DateTime.Today;
			string strDate = d.ToString("yyyyMMdd");
			return strDate + Server.Next(DatabaseName, "Sheet", SheetName + "|" + strDate).ToString("0000");
		}

		public override void UndoDBSheetID(string DatabaseName, string SheetName, string SheetID)
		{
			long n;
			if (SheetID.Length <= 8 || !long.TryParse(SheetID.Substring(8), out n)) return;
			Server.Undo(DatabaseName, "Sheet", SheetName + "|" + SheetID.Substring(0, 8), n);
		}

		public override string GetTableID(string HostName, string strTableName)
		{
			return GetDBTableID(Server.SessionDatabase(HostName), strTableName);
		}

		public override long GetSerialNumber(string HostName, string strTableName)
		{
			return GetDBSerialNumber(Server.SessionDatabase(HostName), strTableName);
		}

		public override string GetDBTableID(string DataBaseName, string strTableName)
		{
			return Server.Next(DataBaseName, "Table", strTableName).ToString();
		}

		public override long GetDBSerialNumber(string DataBaseName, string strTableName)
		{
			return Server.Next(DataBaseName, "Serial", strTableName);
		}
	}
}
