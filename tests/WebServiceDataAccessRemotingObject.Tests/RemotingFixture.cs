using System;
using System.Diagnostics;
using System.IO;
using BelmeRex.WebServiceDataAccessRemotingObject;
using SqlServerStandIn;
using Xunit;

// VirtualDirectoryTests changes the directory every proxy built meanwhile would use.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the SQL Server stand-in in this process and the remoting server stand-in as a mono process, both on
// free loopback ports, with one account book Book1 holding a table Goods and a stored procedure AddQty.
public class RemotingFixture : IDisposable
{
	public const string Book = "Book1";
	public DataAccess Data;
	public User User;
	SqlServerHost sql;
	Process server;
	string strFolder = Path.Combine(Path.GetTempPath(), "remoting-" + Guid.NewGuid().ToString("N"));

	public RemotingFixture()
	{
		int sqlPort = StandInServers.FreePort(), port = StandInServers.FreePort();
		sql = new SqlServerHost(Path.Combine(strFolder, "sql"), sqlPort, "sa-pw");
		sql.Start();
		server = StandInServers.StartRemotingServer(port, Path.Combine(strFolder, "server"), sqlPort, "sa-pw");
		Data = new DataAccess("127.0.0.1:" + port);
		User = new User("127.0.0.1:" + port);
		User.AddNewDatabaseName(Book, "测试账套");
		Data.ExecSQL(Book, "create table Goods (GoodsID varchar(20) primary key, Name nvarchar(50), Qty int)");
		Data.ExecNoTranSQL(Book, "create procedure AddQty @GoodsID varchar(20), @Qty int as update Goods set Qty = Qty + @Qty where GoodsID = @GoodsID");
	}

	public void Dispose()
	{
		StandInServers.Stop(server);
		sql.Stop();
		try { Directory.Delete(strFolder, true); } catch (IOException) { }
	}
}
