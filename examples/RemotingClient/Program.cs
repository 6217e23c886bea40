// Lists the server's account books and runs one query through the WebServiceDataAccessRemotingObject remoting proxies.
// RemotingClient.exe <server host:port> [account book [sql]]
// An account book that is not listed yet is created on the server first.
using System;
using System.Data;
using BelmeRex.WebServiceDataAccessRemotingObject;

class Program
{
	static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.WriteLine("RemotingClient.exe <server host:port> [account book [sql]]");
			return 1;
		}
		User user = new User(args[0]);
		DataAccess da = new DataAccess(args[0]);
		string strBook = args.Length > 1 ? args[1] : "master";
		if (args.Length > 1 && !user.GetDatabaseNameList().Contains(strBook)) user.AddNewDatabaseName(strBook, "示例账套");
		Console.WriteLine("SQL Server: " + da.GetSQLServerVersion());
		Console.WriteLine("账套:");
		foreach (string strName in user.GetDatabaseNameList()) Console.WriteLine("  " + strName + "  " + user.GetDatabaseRemark(strName));
		string strSql = args.Length > 2 ? args[2] : "select count(*) as Tables, getdate() as Now from sysobjects";
		Console.WriteLine(strBook + "> " + strSql);
		foreach (DataRow row in da.DataSetDirectLoad(strBook, "Result", strSql).Tables["Result"].Rows)
		{
			Console.WriteLine("  " + string.Join(" | ", Array.ConvertAll(row.ItemArray, Convert.ToString)));
		}
		return 0;
	}
}
