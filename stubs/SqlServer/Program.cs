// Stand-in for SQL Server: the program that serves SqlServerHost on 127.0.0.1 until its standard input closes
// or --seconds have passed.
using System;
using System.Threading;

namespace SqlServerStandIn
{
	public class Program
	{
		public static int Main(string[] args)
		{
			int port = 14330, seconds = 3600;
			string data = "sqldata", password = "";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					case "--sa-password": password = args[i + 1]; break;
					case "--seconds": seconds = int.Parse(args[i + 1]); break;
				}
			}
			using (SqlServerHost host = new SqlServerHost(data, port, password))
			{
				host.Start();
				Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
				ManualResetEvent eof = new ManualResetEvent(false);
				Thread reader = new Thread(delegate()
				{
					try { while (Console.In.ReadLine() != null) { } }
					catch (Exception) { }
					eof.Set();
				});
				reader.IsBackground = true;
				reader.Start();
				eof.WaitOne(TimeSpan.FromSeconds(seconds));
			}
			return 0;
		}
	}
}
