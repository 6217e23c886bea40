using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Free loopback ports, and the remoting server stand-in (copied into RemotingServer/ beside the tests) started as its
/// own mono process: its base classes share full names with the WebServiceDataAccessRemotingObject proxies. It stops when its standard input closes.
/// </summary>
public static class StandInServers
{
	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public static Process StartRemotingServer(int port, string dataFolder, int sqlPort, string saPassword)
	{
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RemotingServer", "BelmeRex.DataAccessRemotingObject.exe");
		string args = "--port " + port + " --data \"" + dataFolder + "\" --sql-server 127.0.0.1," + sqlPort + " --sa-password " + saPassword;
		bool bMono = Type.GetType("Mono.Runtime") != null;
		ProcessStartInfo psi = new ProcessStartInfo(bMono ? "mono" : exe, bMono ? "\"" + exe + "\" " + args : args);
		psi.UseShellExecute = false;
		psi.RedirectStandardInput = true;
		psi.RedirectStandardOutput = true;
		Process server = Process.Start(psi);
		server.StandardOutput.ReadLine();
		return server;
	}

	public static void Stop(Process server)
	{
		server.StandardInput.Close();
		if (!server.WaitForExit(10000)) server.Kill();
	}
}
