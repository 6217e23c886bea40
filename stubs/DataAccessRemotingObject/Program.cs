// Stand-in for the remoting server BelmeRex.DataAccessRemotingObject: the host. Serves DataAccess and User over
// SOAP on an HttpChannel bound to 127.0.0.1, and stops when its standard input closes or after --seconds.
// BelmeRex.DataAccessRemotingObject.exe --port N --data DIR [--sql-server HOST] [--sa-password P]
//                                       [--virtual-directory BusinessWeb] [--seconds S]
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Threading;

namespace BelmeRex.DataAccessRemotingObject
{
	public class Program
	{
		public static int Main(string[] args)
		{
			Hashtable settings = new Hashtable();
			for (int i = 0; i + 1 < args.Length; i += 2) settings[args[i].TrimStart('-')] = args[i + 1];
			if (settings["port"] == null)
			{
				Console.Error.WriteLine("BelmeRex.DataAccessRemotingObject.exe --port N --data DIR [--sql-server HOST] [--sa-password P] [--virtual-directory NAME] [--seconds S]");
				return 1;
			}
			// The SOAP requests name the client proxies' assembly; its types are the abstract classes of this one.
			AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs e)
			{
				return e.Name.StartsWith("BelmeRex.WebServiceDataAccessRemotingObject,") ? typeof(Program).Assembly : null;
			};
			Server.Load(settings["data"] == null ? "Data" : (string)settings["data"]);
			if (settings["sql-server"] != null) Server.SetServerName((string)settings["sql-server"]);
			if (settings["sa-password"] != null) Server.SaPassword = (string)settings["sa-password"];
			string strDirectory = settings["virtual-directory"] == null ? "BusinessWeb" : (string)settings["virtual-directory"];

			Hashtable props = new Hashtable();
			props["port"] = int.Parse((string)settings["port"]);
			props["bindTo"] = "127.0.0.1";
			props["hostName"] = "127.0.0.1";
			SoapServerFormatterSinkProvider serverSink = new SoapServerFormatterSinkProvider();
			serverSink.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new HttpChannel(props, new SoapClientFormatterSinkProvider(), serverSink), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(DataAccess), strDirectory + "/DataAccess.soap", WellKnownObjectMode.SingleCall);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(User), strDirectory + "/User.soap", WellKnownObjectMode.SingleCall);
			Console.WriteLine("listening on http://127.0.0.1:" + props["port"] + "/" + strDirectory);

			if (settings["seconds"] != null) Thread.Sleep(int.Parse((string)settings["seconds"]) * 1000);
			else while (Console.In.ReadLine() != null) { }
			return 0;
		}
	}
}
