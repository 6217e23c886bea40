// Stand-in for the remoting server BelmeRex.DataAccessRemotingObject: the User object served at
// <VirtualDirectory>/User.soap. Login sessions by host name, the account book list with remarks, services per
// account book, option files in the data folder and the server's time.
using System;
using System.Collections;
using System.Data;
using System.IO;

namespace BelmeRex.DataAccessRemotingObject
{
	public class User : BelmeRex.WebServiceDataAccessRemotingObject.User
	{
		public override DateTime GetServerSystemDateTime()
		{
			return DateTime.Now;
		}

		public override bool ServerLogin(string UserId, string UserCode, string UserName, string HostName, string IPAddress, string DataBaseName, bool IsPos)
		{
			return Login(UserId, UserCode, UserName, HostName, IPAddress, DataBaseName, IsPos, false);
		}

		public override bool WebServerLogin(string UserId, string UserCode, string UserName, string HostName, string IPAddress, string DataBaseName, bool IsPos)
		{
			return Login(UserId, UserCode, UserName, HostName, IPAddress, DataBaseName, IsPos, true);
		}

		// A host has one session; logging in again replaces it. Only a listed account book can be logged into.
		static bool Login(string UserId, string UserCode, string UserName, string HostName, string IPAddress, string DataBaseName, bool IsPos, bool IsWeb)
		{
			lock (Server.Lock)
			{
				if (Server.Find("Account", "Name", DataBaseName) == null) return false;
				Server.RemoveRow(Server.Find("Session", "HostName", HostName));
				string strNow = DateTime.Now.ToString("s");
				Server.AddRow("Session", HostName, UserId, UserCode, UserName, IPAddress, DataBaseName, IsPos.ToString(), IsWeb.ToString(), strNow, strNow);
				return true;
			}
		}

		public override bool ServerLogout(string HostName)
		{
			lock (Server.Lock)
			{
				return Server.RemoveRow(Server.Find("Session", "HostName", HostName));
			}
		}

		public override bool UserRenewal(string HostName)
		{
			lock (Server.Lock)
			{
				DataRow row = Server.Find("Session", "HostName", HostName);
				if (row == null) return false;
				row["RenewTime"] = DateTime.Now.ToString("s");
				Server.Save();
				return true;
			}
		}

		public override bool TestRemotingConnect()
		{
			return true;
		}

		// One string per session: user id, user code, user name, host name, IP address, account book, login time.
		public override ArrayList GetUserList()
		{
			ArrayList list = new ArrayList();
			lock (Server.Lock)
			{
				foreach (DataRow row in Server.Table("Session").Rows)
				{
					list.Add(row["UserId"] + "," + row["UserCode"] + "," + row["UserName"] + "," + row["HostName"] + "," + row["IPAddress"] + "," + row["DatabaseName"] + "," + row["LoginTime"]);
				}
			}
			return list;
		}

		public override int GetLoginUserCount(string DatabaseName)
		{
			int n = 0;
			lock (Server.Lock)
			{
				foreach (DataRow row in Server.Table("Session").Rows)
				{
					if (string.Compare(row["DatabaseName"].ToString(), DatabaseName, true) == 0) n++;
				}
			}
			return n;
		}

		public override string GetDatabaseRemark(string DataBaseName)
		{
			lock (Server.Lock)
			{
				DataRow row = Server.Find("Account", "Name", DataBaseName);
				return row == null ? "" : row["Remark"].ToString();
			}
		}

		public override ArrayList GetDatabaseNameList()
		{
			ArrayList list = new ArrayList();
			lock (Server.Lock)
			{
				foreach (DataRow row in Server.Table("Account").Rows) list.Add(row["Name"].ToString());
			}
			return list;
		}

		// Lists an existing database as an account book.
		public override bool AddDatabaseName(string DataBaseName, string Remark)
		{
			lock (Server.Lock)
			{
				if (Server.Find("Account", "Name", DataBaseName) != null) return false;
				Server.AddRow("Account", DataBaseName, Remark);
				return true;
			}
		}

		// Creates the database on the SQL Server, then lists it.
		public override bool AddNewDatabaseName(string DataBaseName, string Remark)
		{
			lock (Server.Lock)
			{
				if (Server.Find("Account", "Name", DataBaseName) != null) return false;
				new DataAccess().ExecNoTranSQL("master", "create database [" + DataBaseName.Replace("]", "]]") + "]");
				Server.AddRow("Account", DataBaseName, Remark);
				return true;
			}
		}

		public override bool EditDatabaseName(string DataBaseName, string Remark)
		{
			lock (Server.Lock)
			{
				DataRow row = Server.Find("Account", "Name", DataBaseName);
				if (row == null) return false;
				row["Remark"] = Remark;
				Server.Save();
				return true;
			}
		}

		// Takes the account book off the list with its services; the database itself stays.
		public override bool RemoveDatabaseName(string DataBaseName)
		{
			lock (Server.Lock)
			{
				if (!Server.RemoveRow(Server.Find("Account", "Name", DataBaseName))) return false;
				while (Server.RemoveRow(Server.Find("Service", "DatabaseName", DataBaseName))) { }
				return true;
			}
		}

		public override bool AddService(string DatabaseName, string ServiceName, string Remark)
		{
			lock (Server.Lock)
			{
				if (Server.Find("Account", "Name", DatabaseName) == null) return false;
				if (Server.Find("Service", "DatabaseName", DatabaseName, "ServiceName", ServiceName) != null) return false;
				Server.AddRow("Service", DatabaseName, ServiceName, Remark);
				return true;
			}
		}

		public override bool RemoveService(string DatabaseName, string ServiceName)
		{
			lock (Server.Lock)
			{
				return Server.RemoveRow(Server.Find("Service", "DatabaseName", DatabaseName, "ServiceName", ServiceName));
			}
		}

		public override void ClearAllService()
		{
			lock (Server.Lock)
			{
				Server.Table("Service").Rows.Clear();
				Server.Save();
			}
		}

		// Option files live in the data folder's Option subfolder; a missing file gives an empty data set.
		public override DataSet GetOption(string FileName)
		{
			DataSet ds = new DataSet();
			string strFile = OptionFile(FileName);
			if (File.Exists(strFile)) ds.ReadXml(strFile, XmlReadMode.ReadSchema);
			return ds;
		}

		public override bool SetOption(DataSet ds, string FileName)
		{
			ds.WriteXml(OptionFile(FileName), XmlWriteMode.WriteSchema);
			return true;
		}

		static string OptionFile(string FileName)
		{
			string strFolder = Path.Combine(Server.DataFolder, "Option");
			Directory.CreateDirectory(strFolder);
			return Path.Combine(strFolder, Path.GetFileName(FileName.Replace('\\', '/')));
		}
	}
}
