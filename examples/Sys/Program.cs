// Exports order S1 of account book SysA (DataOut.Pipeout by DataPipe.xml and PipeXsd/Orders.xsd), imports the file
// into account book SysB (DataIn), converts the order there into a delivery sheet (Transfer.SheetToSheet by
// Xml/Orders.xml and Xml/Delivery.xml) and prints what SysB holds. It starts the SQL Server stand-in and the remoting
// server stand-in on 127.0.0.1 and stops them at the end. The wait windows need a display (DISPLAY).
// Ports: settings SqlPort and ServerUrl (127.0.0.1:port, the server BelmeRex.DataAccessProxy talks to) of Sys.exe.config.
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BelmeRex.Sys;
using Remote = BelmeRex.WebServiceDataAccessRemotingObject;
using SqlServerStandIn;

class Program
{
	static int Main()
	{
		string sqlPort = ConfigurationManager.AppSettings["SqlPort"];
		string url = ConfigurationManager.AppSettings["ServerUrl"];
		string port = url.Substring(url.IndexOf(':') + 1);
		string dir = Path.Combine(Path.GetTempPath(), "sys-example-" + Guid.NewGuid().ToString("N"));
		SqlServerHost sql = new SqlServerHost(Path.Combine(dir, "sql"), int.Parse(sqlPort), "sa");
		sql.Start();
		string exe = Path.Combine(Application.StartupPath, "RemotingServer", "BelmeRex.DataAccessRemotingObject.exe");
		string arguments = "--port " + port + " --data \"" + Path.Combine(dir, "server") + "\" --sql-server 127.0.0.1," + sqlPort + " --sa-password sa";
		bool bMono = Type.GetType("Mono.Runtime") != null;
		ProcessStartInfo psi = new ProcessStartInfo(bMono ? "mono" : exe, bMono ? "\"" + exe + "\" " + arguments : arguments);
		psi.UseShellExecute = false;
		psi.RedirectStandardInput = true;
		psi.RedirectStandardOutput = true;
		Process server = Process.Start(psi);
		try
		{
			server.StandardOutput.ReadLine();
			Book(url, "SysA", "甲");
			new Remote.DataAccess(url).ExecSQL("SysA", "insert into Customer values ('C1', N'张三'); insert into Orders values ('S1', 'C1', 100.50);"
				+ "insert into OrdersDetail (SheetID, Goods, Qty) values ('S1', N'笔', 2); insert into OrdersDetail (SheetID, Goods, Qty) values ('S1', N'墨', 3)");
			Book(url, "SysB", "乙");

			new DataOut().Pipeout("SysA", "Orders", "S1", false);
			DataIn din = new DataIn(Application.StartupPath + @"\Data\Orders.xml", "SysB", false);
			if (DataIn.OpenSuecced) din.DataPipeIn("Orders", false);
			BelmeRex.XForm.XForm parent = new BelmeRex.XForm.XForm();
			TextBox txtSheetID = new TextBox();
			txtSheetID.Name = "txtSheetID";
			txtSheetID.Text = "S1";
			parent.Controls.Add(txtSheetID);
			string id = new Transfer().SheetToSheet(parent, "Delivery", "SysB", "Orders.xsd", "Orders.xml", "Delivery.xsd", "Delivery.xml");
			Console.WriteLine("账套SysB中由订单S1转换的发货单号：" + id);

			foreach (string table in new string[] { "Customer", "Orders", "OrdersDetail", "Delivery", "DeliveryDetail" })
			{
				Console.WriteLine("SysB." + table + ":");
				foreach (DataRow row in new Remote.DataAccess(url).DataSetDirectLoad("SysB", table, "select * from " + table).Tables[table].Rows)
					Console.WriteLine("  " + string.Join(" | ", Array.ConvertAll(row.ItemArray, Convert.ToString)));
			}
			return 0;
		}
		finally
		{
			server.StandardInput.Close();
			if (!server.WaitForExit(10000)) server.Kill();
			sql.Stop();
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}
	}

	/// <summary>An account book with the tables of the order and delivery sheets and its Version row.</summary>
	static void Book(string url, string name, string domain)
	{
		new Remote.User(url).AddNewDatabaseName(name, "示例账套" + name);
		new Remote.DataAccess(url).ExecSQL(name, "create table Version (ID int primary key, Version varchar(20), VersionName nvarchar(50), DomainName nvarchar(50));"
			+ "create table Customer (CustomerID varchar(20) primary key, Name nvarchar(50));"
			+ "create table Orders (SheetID varchar(20) primary key, CustomerID varchar(20), Amount decimal(18,2));"
			+ "create table OrdersDetail (DetailID int identity(1,1) primary key, SheetID varchar(20), Goods nvarchar(50), Qty int);"
			+ "create table Delivery (DeliveryID varchar(20) primary key, CustomerID varchar(20), Total decimal(18,2));"
			+ "create table DeliveryDetail (LineID uniqueidentifier primary key, DeliveryID varchar(20), Goods nvarchar(50), Qty int);"
			+ "insert into Version values (1, '1.0', N'进销存', N'" + domain + "')");
	}
}
