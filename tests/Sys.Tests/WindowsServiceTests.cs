using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using BelmeRex.Sys;
using Microsoft.Win32;
using TestShared;
using Xunit;

// WindowsService on SQL Server's registry keys, seeded in Mono's registry (and removed after), with Account.xml in
// the current directory. Mono has no service control manager: ServiceController.GetServices throws, which the code
// catches and shows, so every service start fails; the Windows 98 way starts sqlservr.exe and sqlagent.exe from
// PATH, here scripts that log their folder and arguments.
public class WindowsServiceTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "service-" + Guid.NewGuid().ToString("N"));
	readonly string cwd = Environment.CurrentDirectory;
	readonly string path = Environment.GetEnvironmentVariable("PATH");
	static readonly string[] Keys = { @"Software\Microsoft\Windows\CurrentVersion\App Paths\sqlservr.exe", @"Software\Microsoft\MSSQLServer", @"Software\Microsoft\Microsoft SQL Server" };
	// the keys this test adds, parents first: those not there before
	readonly System.Collections.Generic.List<string> added = new System.Collections.Generic.List<string>();

	public WindowsServiceTests()
	{
		foreach (string k in Keys)
		{
			Assert.True(Registry.LocalMachine.OpenSubKey(k) == null, "registry key " + k + " exists already");
			string key = "";
			foreach (string part in k.Split('\\'))
			{
				key = key == "" ? part : key + "\\" + part;
				if (!added.Contains(key) && Registry.LocalMachine.OpenSubKey(key) == null) added.Add(key);
			}
		}
		Directory.CreateDirectory(Path.Combine(dir, "bin"));
		Environment.CurrentDirectory = dir;
	}

	public void Dispose()
	{
		Environment.CurrentDirectory = cwd;
		Environment.SetEnvironmentVariable("PATH", path);
		foreach (string k in added)
			Registry.LocalMachine.DeleteSubKeyTree(k, false);
		Directory.Delete(dir, true);
	}

	static void Seed(string key, string name, string value)
	{
		using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(key))
			rk.SetValue(name, value);
	}

	static void Account(string instance)
	{
		DataSet ds = new DataSet("Account");
		ds.Tables.Add("SQLInstance").Columns.Add("InstanceName");
		ds.Tables[0].Rows.Add(instance);
		ds.WriteXmlSchema("Account.xsd");
		ds.WriteXml("Account.xml");
	}

	[Fact]
	public void DetectSQLServerInstanceTriesTheBooksInstanceThenTheOthers()
	{
		Account(@"HOST\Old");
		Seed(Keys[0], "Path", @"C:\Program Files\Microsoft SQL Server\MSSQL$NEW\Binn");
		Seed(Keys[1] + @"\Setup", "SQLPath", @"C:\MSSQL");
		Seed(Keys[2] + @"\Old\Setup", "SQLPath", @"C:\Old");
		Seed(Keys[2] + @"\Other\Setup", "SQLPath", @"C:\Other");
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			// old, localhost, new, other (old is not tried twice), then the not-installed message
			Assert.Null(new WindowsService().DetectSQLServerInstance());
			Assert.Equal(5, w.Texts.Count);
			Assert.Equal(4, w.Texts.FindAll(delegate(string s) { return s == w.Texts[0]; }).Count);
			Assert.StartsWith("没有安装SQL Server 或 SQL Server Agent不能运行", w.Texts[4]);
			// without Account.xml the new instance comes first: its path has no instance folder, which is reported
			File.Delete("Account.xml");
			Seed(Keys[0], "Path", "sqlservr");
			Assert.Null(new WindowsService().DetectSQLServerInstance());
			Assert.Equal(6, w.Texts.Count);
		}
	}

	[Fact]
	public void DetectSQLServerInstanceSkipsTheNewInstanceWhoseLookupFails()
	{
		// the book's instance fails to start; the new instance's path has no instance folder, which its lookup reports
		Account(@"HOST\Old");
		Seed(Keys[0], "Path", "sqlservr");
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			Assert.Null(new WindowsService().DetectSQLServerInstance());
			Assert.StartsWith("没有安装SQL Server 或 SQL Server Agent不能运行", w.Texts[w.Texts.Count - 1]);
		}
	}

	[Fact]
	public void DetectSQLServerInstanceGoesPastASetupKeyWithoutSQLPath()
	{
		Seed(Keys[2] + @"\Tools\Setup", "Version", "8.0");
		Seed(Keys[2] + @"\Other\Setup", "SQLPath", @"C:\Other");
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			// Other is tried (its service cannot start here), then the not-installed message
			Assert.Null(new WindowsService().DetectSQLServerInstance());
			Assert.Equal(2, w.Texts.Count);
			Assert.StartsWith("没有安装SQL Server 或 SQL Server Agent不能运行", w.Texts[1]);
		}
	}

	/// <summary>sqlservr.exe and sqlagent.exe on PATH: scripts that log their folder and arguments.</summary>
	void Scripts()
	{
		foreach (string exe in new string[] { "sqlservr.exe", "sqlagent.exe" })
		{
			File.WriteAllText(Path.Combine(dir, "bin", exe), "#!/bin/sh\necho \"$(basename $0) $(pwd)\" \"$@\" >> '" + Path.Combine(dir, "log") + "'\n");
			Process.Start("chmod", "+x \"" + Path.Combine(dir, "bin", exe) + "\"").WaitForExit();
		}
		Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "bin") + ":" + path);
	}

	[Fact]
	public void DetectSQLServerInstanceFormWindows98StartsTheChosenInstance()
	{
		Scripts();
		Directory.CreateDirectory(Path.Combine(dir, "MSSQL$NEW/Binn"));
		Directory.CreateDirectory(Path.Combine(dir, "Other/BINN"));
		Seed(Keys[0], "Path", dir.Replace('/', '\\') + @"\MSSQL$NEW\Binn");
		Seed(Keys[2] + @"\Other\Setup", "SQLPath", Path.Combine(dir, "Other"));
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			// no instance in Account.xml: the new version's instance, named, so sqlservr gets -s
			Assert.Equal("new", new WindowsService().DetectSQLServerInstanceFormWindows98());
			// the book's instance before the others
			Account(@"HOST\Other");
			Assert.Equal("other", new WindowsService().DetectSQLServerInstanceFormWindows98());
			Assert.Empty(w.Texts);
		}
		Assert.Equal(new string[] { "sqlservr.exe " + dir + "/MSSQL$NEW/Binn -s new", "sqlagent.exe " + dir + "/MSSQL$NEW/Binn",
			"sqlservr.exe " + dir + "/Other/BINN", "sqlagent.exe " + dir + "/Other/BINN" }, File.ReadAllLines(Path.Combine(dir, "log")));
	}

	[Fact]
	public void DetectSQLServerInstanceFormWindows98GoesPastInstancesNotInstalled()
	{
		// neither the new version's instance nor the default one is installed
		Scripts();
		Directory.CreateDirectory(Path.Combine(dir, "Other/BINN"));
		Seed(Keys[2] + @"\Other\Setup", "SQLPath", Path.Combine(dir, "Other"));
		using (new MessageBoxWatcher())
			Assert.Equal("other", new WindowsService().DetectSQLServerInstanceFormWindows98());
	}

	[Fact]
	public void SearchAndSetupReportWhatIsMissing()
	{
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			Assert.Equal(-1, new WindowsService().SearchWindowsService(null, "."));
			Assert.False(new WindowsService().SetupWindowsService("Agent.exe", "代理"));
			Assert.Equal(new string[] { "服务名为空", "安装代理Windows服务时，找不到安装文件InstallUtil.exe" }, w.Texts.ToArray());
		}
	}
}
