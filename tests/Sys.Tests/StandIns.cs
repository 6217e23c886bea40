using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using SqlServerStandIn;
using Xunit;

// One test at a time: the proxy's current server, the registry and the message boxes are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("StandIns")]
public class StandInsCollection : ICollectionFixture<StandIns> { }

// Shared fixture of the tests that need servers: this site's server (a SQL Server stand-in in this process and a
// remoting server stand-in process, both on free loopback ports) with appSettings ServerUrl pointing at it.
// StartServer() starts one more such pair (e.g. a remote site); CreateBook makes an account book on a server.
public class StandIns : IDisposable
{
	public const string SaPassword = "sa-pw";
	/// <summary>Temporary folder of this fixture (deleted at the end).</summary>
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "sys-tests-" + Guid.NewGuid().ToString("N"));
	/// <summary>This site's server, "127.0.0.1:port", set as appSettings ServerUrl.</summary>
	public readonly string Url;
	/// <summary>Its SQL Server stand-in, "127.0.0.1,port" (the host name the backup dialogs take).</summary>
	public readonly string SqlServer;
	readonly List<SqlServerHost> sqls = new List<SqlServerHost>();
	readonly List<Process> servers = new List<Process>();
	readonly Dictionary<string, string> sqlOf = new Dictionary<string, string>();

	public StandIns()
	{
		Url = StartServer();
		SqlServer = sqlOf[Url];
		SetSetting("ServerUrl", Url);
		SetSetting("RemotingUrl", "");
		BelmeRex.DataAccessProxy.User.ChangeRemotingConnectMode("");
	}

	/// <summary>Starts a SQL Server stand-in and a remoting server stand-in on it; returns the server's url.</summary>
	public string StartServer()
	{
		int sqlPort = StandInServers.FreePort(), port = StandInServers.FreePort();
		string dir = Path.Combine(Folder, "site" + servers.Count);
		SqlServerHost sql = new SqlServerHost(Path.Combine(dir, "sql"), sqlPort, SaPassword);
		sql.Start();
		sqls.Add(sql);
		servers.Add(StandInServers.StartRemotingServer(port, Path.Combine(dir, "server"), sqlPort, SaPassword));
		string url = "127.0.0.1:" + port;
		sqlOf[url] = "127.0.0.1," + sqlPort;
		return url;
	}

	/// <summary>Creates the account book on the server at url (a database on its SQL Server stand-in).</summary>
	public void CreateBook(string url, string name)
	{
		new BelmeRex.WebServiceDataAccessRemotingObject.User(url).AddNewDatabaseName(name, name);
	}

	/// <summary>Runs SQL (no transaction, e.g. create procedure) in an account book on the server at url.</summary>
	public void Exec(string url, string book, string sql)
	{
		new BelmeRex.WebServiceDataAccessRemotingObject.DataAccess(url).ExecNoTranSQL(book, sql);
	}

	/// <summary>Sets an appSettings value that BelmeRex.DataAccessProxy reads (e.g. RemotingUrl), in memory only.
	/// AppSettings is read-only and Mono builds it anew on each read from its loaded configuration (RefreshSection
	/// does nothing there), so the value goes into that configuration.</summary>
	public static void SetSetting(string key, string value)
	{
		object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		Configuration config = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system, null);
		config.AppSettings.Settings.Remove(key);
		config.AppSettings.Settings.Add(key, value);
	}

	public void Dispose()
	{
		foreach (Process server in servers) StandInServers.Stop(server);
		foreach (SqlServerHost sql in sqls) sql.Stop();
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}
