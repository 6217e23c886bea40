using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using TestShared;
using Xunit;

// DataOut and Transfer root their files at Application.StartupPath, on Mono the folder of the running program
// (under dotnet test: the SDK's test host folder). So a job runs in a child process whose program, a copy of this
// test assembly, lies in a temporary folder with its own .config naming the servers: there StartupPath is that folder.
public static class InFolder
{
	/// <summary>Child: runs the static method "Class.Method" of this assembly with the arguments that follow.</summary>
	public static int Main(string[] args)
	{
		string[] name = args[0].Split('.');
		string[] rest = new string[args.Length - 1];
		Array.Copy(args, 1, rest, 0, rest.Length);
		try
		{
			typeof(InFolder).Assembly.GetType(name[0]).GetMethod(name[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { rest });
			return 0;
		}
		catch (TargetInvocationException e)
		{
			Console.Error.WriteLine(e.InnerException);
			return 1;
		}
	}

	/// <summary>Parent: runs "Class.Method" in a new folder under the fixture's with ServerUrl and RemotingUrl set.</summary>
	public static void Run(StandIns si, string remotingUrl, string method, params string[] args)
	{
		string dir = Path.Combine(si.Folder, "job-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string exe = Path.Combine(dir, "Sys.Tests.exe");
		File.Copy(typeof(InFolder).Assembly.Location, exe);
		File.WriteAllText(exe + ".config", "<configuration><appSettings><add key=\"ServerUrl\" value=\"" + si.Url
			+ "\"/><add key=\"RemotingUrl\" value=\"" + remotingUrl + "\"/></appSettings></configuration>");
		ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + method + " " + string.Join(" ", args));
		psi.UseShellExecute = false;
		psi.WorkingDirectory = dir;
		psi.RedirectStandardError = true;
		psi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
		Process p = Process.Start(psi);
		System.Threading.Tasks.Task<string> error = p.StandardError.ReadToEndAsync();
		if (!p.WaitForExit(180000)) p.Kill();
		Assert.True(p.ExitCode == 0, method + " failed: " + error.Result);
	}

	/// <summary>Child: the folder the product roots its files at.</summary>
	public static string Dir
	{
		get { return System.Windows.Forms.Application.StartupPath; }
	}

	/// <summary>Child: runs job with message boxes closed and recorded; returns their texts.</summary>
	public static string Texts(Action job)
	{
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			job();
			return string.Join("|", w.Texts.ToArray());
		}
	}

	/// <summary>Child: a value from an account book on this site's server.</summary>
	public static object Value(string book, string sql)
	{
		return new BelmeRex.DataAccessProxy.DataAccess().GetDBFieldValue(book, sql);
	}

	/// <summary>Parent: an account book with the sheets' tables, its Version row and, when sheet is given, an order
	/// sheet of customer C1 with two detail rows numbered from detailID.</summary>
	public static void Book(StandIns si, string url, string book, string versionName, string domain, string sheet, int detailID)
	{
		si.CreateBook(url, book);
		string sql = "create table Version (ID int primary key, Version varchar(20), VersionName nvarchar(50), DomainName nvarchar(50));"
			+ "create table Customer (CustomerID varchar(20) primary key, Name nvarchar(50));"
			+ "create table Orders (SheetID varchar(20) primary key, CustomerID varchar(20), Amount decimal(18,2), Remark nvarchar(50), PDate datetime);"
			+ "create table OrdersDetail (DetailID int identity(1,1) primary key, SheetID varchar(20), Goods nvarchar(50), Qty int);"
			+ "create table OrdersNote (NoteID int primary key, SheetID varchar(20), Note nvarchar(50));"
			+ "create table Delivery (DeliveryID varchar(20) primary key, CustomerID varchar(20), Total decimal(18,2));"
			+ "create table DeliveryDetail (LineID uniqueidentifier primary key, DeliveryID varchar(20), Goods nvarchar(50), Qty int);"
			+ "insert into Version values (1, '1.0', N'" + versionName + "', N'" + domain + "');";
		if (sheet != null)
			sql += string.Format("insert into Customer values ('C1', N'张三');insert into Orders values ('{0}', 'C1', 100.50, N'急', '2024-03-05');"
				+ "insert into OrdersDetail (DetailID, SheetID, Goods, Qty) values ({1}, '{0}', N'笔', 2);"
				+ "insert into OrdersDetail (DetailID, SheetID, Goods, Qty) values ({2}, '{0}', N'墨', 3);"
				+ "insert into OrdersNote values ({1}, '{0}', N'备注');", sheet, detailID, detailID + 1);
		si.Exec(url, book, sql);
	}

	/// <summary>Child: writes the schema of the order sheet (Orders with OrdersDetail; withAll adds Customer and
	/// OrdersNote) or of the delivery sheet (Delivery with DeliveryDetail) to file.</summary>
	public static void Schema(string file, string sheet, bool withAll)
	{
		DataSet ds = new DataSet(sheet);
		if (sheet == "Delivery")
		{
			Table(ds, "Delivery", "DeliveryID", "CustomerID", "Total:Decimal");
			Table(ds, "DeliveryDetail", "LineID:Guid", "DeliveryID", "Goods", "Qty:Int32");
			Relate(ds, "Delivery", "DeliveryDetail", "DeliveryID");
		}
		else
		{
			Table(ds, "Orders", "SheetID", "CustomerID", "Amount:Decimal", "Remark", "PDate:DateTime");
			Table(ds, "OrdersDetail", "DetailID:Int32", "SheetID", "Goods", "Qty:Int32");
			Relate(ds, "Orders", "OrdersDetail", "SheetID");
			if (withAll)
			{
				Table(ds, "Customer", "CustomerID", "Name");
				Table(ds, "OrdersNote", "NoteID:Int32", "SheetID", "Note");
				Relate(ds, "Customer", "Orders", "CustomerID");
				Relate(ds, "Orders", "OrdersNote", "SheetID");
			}
		}
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		ds.WriteXmlSchema(file);
	}

	/// <summary>A table whose first column is its primary key; "Name:Type" for a column not a string.</summary>
	static void Table(DataSet ds, string name, params string[] columns)
	{
		DataTable t = ds.Tables.Add(name);
		foreach (string c in columns)
		{
			string[] s = c.Split(':');
			t.Columns.Add(s[0], Type.GetType("System." + (s.Length > 1 ? s[1] : "String")));
		}
		t.PrimaryKey = new DataColumn[] { t.Columns[0] };
	}

	/// <summary>A relation without constraints (msdata:Relationship): DataIn renumbers a sheet's detail rows first.</summary>
	static void Relate(DataSet ds, string parent, string child, string column)
	{
		ds.Relations.Add(parent + child, ds.Tables[parent].Columns[column], ds.Tables[child].Columns[column], false);
	}

	/// <summary>Child: writes Xml/Orders.xsd and the definition Xml/file of the order sheet, both tables loaded with
	/// the condition where (it may hold {...[expression]...} parts taken from the parent form), as XSheet reads it.</summary>
	public static void OrdersSheet(string file, string where)
	{
		string xml = Path.Combine(Dir, "Xml");
		Schema(Path.Combine(xml, "Orders.xsd"), "Orders", false);
		File.WriteAllText(Path.Combine(xml, file), "<Sheet MainTable=\"Orders\">"
			+ "<Table Name=\"Orders\" Load=\"true\"><SQL>Select * From Orders " + where + "</SQL></Table>"
			+ "<Table Name=\"OrdersDetail\" Load=\"true\"><SQL>Select * From OrdersDetail " + where + "</SQL></Table></Sheet>");
	}
}
