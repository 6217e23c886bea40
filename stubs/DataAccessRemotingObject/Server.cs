// Stand-in for the remoting server BelmeRex.DataAccessRemotingObject: its settings (data folder, SQL Server name
// file, sa password) and its own bookkeeping (account books, login sessions, services, number counters), kept in
// Server.xml in the data folder.
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace BelmeRex.DataAccessRemotingObject
{
	public class Server
	{
		public static string DataFolder = ".";
		public static string SaPassword = "";
		static DataSet dsBook;

		public static void Load(string strFolder)
		{
			DataFolder = strFolder;
			Directory.CreateDirectory(strFolder);
			dsBook = new DataSet("Server");
			AddTable("Account", "Name", "Remark");
			AddTable("Session", "HostName", "UserId", "UserCode", "UserName", "IPAddress", "DatabaseName", "IsPos", "IsWeb", "LoginTime", "RenewTime");
			AddTable("Service", "DatabaseName", "ServiceName", "Remark");
			AddTable("Counter", "DatabaseName", "Kind", "Name", "Value");
			if (File.Exists(BookFile)) dsBook.ReadXml(BookFile, XmlReadMode.IgnoreSchema);
		}

		static void AddTable(string strName, params string[] columns)
		{
			DataTable t = dsBook.Tables.Add(strName);
			foreach (string c in columns) t.Columns.Add(c, typeof(string));
		}

		static string BookFile
		{
			get { return Path.Combine(DataFolder, "Server.xml"); }
		}

		static string ServerNameFile
		{
			get { return Path.Combine(DataFolder, "ServerName.txt"); }
		}

		public static string GetServerName()
		{
			return File.Exists(ServerNameFile) ? File.ReadAllText(ServerNameFile).Trim() : "";
		}

		public static void SetServerName(string strServerName)
		{
			File.WriteAllText(ServerNameFile, strServerName);
		}

		public static string ConnectionString(string strDatabase, string strPassword)
		{
			return "data source=" + GetServerName() + ";database=" + strDatabase + ";user id=sa;pwd=" + strPassword;
		}

		public static SqlConnection Open(string strDatabase)
		{
			SqlConnection conn = new SqlConnection(ConnectionString(strDatabase, SaPassword));
			conn.Open();
			return conn;
		}

		// Every bookkeeping read and change runs inside this lock; Save writes the file after a change.
		public static object Lock
		{
			get { return dsBook; }
		}

		public static DataTable Table(string strName)
		{
			return dsBook.Tables[strName];
		}

		public static void Save()
		{
			dsBook.WriteXml(BookFile);
		}

		// The first row whose columns hold the given values (pairs of column name and value), or null.
		public static DataRow Find(string strTable, params string[] pairs)
		{
			foreach (DataRow row in Table(strTable).Rows)
			{
				bool bMatch = true;
				for (int i = 0; i < pairs.Length; i += 2)
				{
					if (string.Compare(row[pairs[i]].ToString(), pairs[i + 1], true) != 0) bMatch = false;
				}
				if (bMatch) return row;
			}
			return null;
		}

		public static DataRow AddRow(string strTable, params object[] values)
		{
			DataRow row = Table(strTable).Rows.Add(values);
			Save();
			return row;
		}

		public static bool RemoveRow(DataRow row)
		{
			if (row == null) return false;
			row.Table.Rows.Remove(row);
			Save();
			return true;
		}

		// The next number of a counter (sheet numbers per sheet and date, table ids, serial numbers).
		public static long Next(string strDatabase, string strKind, string strName)
		{
			lock (Lock)
			{
				DataRow row = Find("Counter", "DatabaseName", strDatabase, "Kind", strKind, "Name", strName);
				if (row == null) row = Table("Counter").Rows.Add(strDatabase, strKind, strName, "0");
				long n = long.Parse(row["Value"].ToString()) + 1;
				row["Value"] = n.ToString();
				Save();
				return n;
			}
		}

		// Gives a number back when it is still the last one handed out, so the next call hands it out again.
		public static void Undo(string strDatabase, string strKind, string strName, long n)
		{
			lock (Lock)
			{
				DataRow row = Find("Counter", "DatabaseName", strDatabase, "Kind", strKind, "Name", strName);
				if (row == null || row["Value"].ToString() != n.ToString()) return;
				row["Value"] = (n - 1).ToString();
				Save();
			}
		}

		// The account book of the host's login session.
		public static string SessionDatabase(string strHostName)
		{
			lock (Lock)
			{
				DataRow row = Find("Session", "HostName", strHostName);
				if (row == null) throw new Exception("主机 " + strHostName + " 没有登录");
				return row["DatabaseName"].ToString();
			}
		}
	}
}
