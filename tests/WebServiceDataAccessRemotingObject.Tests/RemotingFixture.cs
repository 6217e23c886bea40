using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
	public string Url;
	public DataAccess Data;
	public User User;
	SqlServerHost sql;
	Process server;
	string strFolder = Path.Combine(Path.GetTempPath(), "remoting-" + Guid.NewGuid().ToString("N"));

	public RemotingFixture()
	{
		int sqlPort = FreePort(), port = FreePort();
		sql = new SqlServerHost(Path.Combine(strFolder, "sql"), sqlPort, "sa-pw");
		sql.Start();
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RemotingServer", "BelmeRex.DataAccessRemotingObject.exe");
		string args = "--port " + port + " --data \"" + Path.Combine(strFolder, "server") + "\" --sql-server 127.0.0.1," + sqlPort + " --sa-password sa-pw";
		bool bMono = Type.GetType("Mono.Runtime") != null;
		ProcessStartInfo psi = new ProcessStartInfo(bMono ? "mono" : exe, bMono ? "\"" + exe + "\" " + args : args);
		psi.UseShellExecute = false;
		psi.RedirectStandardInput = true;
		psi.RedirectStandardOutput = true;
		server = Process.Start(psi);
		server.StandardOutput.ReadLine();
		Url = "127.0.0.1:" + port;
		Data = new DataAccess(Url);
		User = new User(Url);
		User.AddNewDatabaseName(Book, "测试账套");
		Data.ExecSQL(Book, "create table Goods (GoodsID varchar(20) primary key, Name nvarchar(50), Qty int)");
		Data.ExecNoTranSQL(Book, "create procedure AddQty @GoodsID varchar(20), @Qty int as update Goods set Qty = Qty + @Qty where GoodsID = @GoodsID");
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public void Dispose()
	{
		server.StandardInput.Close();
		if (!server.WaitForExit(10000)) server.Kill();
		sql.Stop();
		try { Directory.Delete(strFolder, true); } catch (IOException) { }
	}
}
