/*
 * Finds a local SQL Server instance and gets it running. It chooses among the instance saved in
 * Account.xml, the instance under the sqlservr.exe App Paths entry, the default instance and the
 * instances registered under the SQL Server registry root. Through ServiceController, an instance
 * is started as a server and agent service pair. On Windows 98 the sqlservr.exe and sqlagent.exe
 * executables are instead launched from the instance directory, unless a running process already
 * has that exact file path. The registry readers show errors in a message box and return null, and
 * the detectors treat that as a reason to stop. SetupWindowsService runs InstallUtil.exe and
 * blocks on a static flag that the process exit handler clears.
 */
using System;
using System.IO;
using System.Collections;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using BelmeRex.DataAccessProxy;

namespace BelmeRex.Sys
{
	/// <summary>
	/// Windows 服务类
	/// </summary>
	public class WindowsService
	{
		/// <summary>
		/// 软件是否正在安装Windows服务，标识符
		/// </summary>
		private static bool IsRunning=false;
		public WindowsService()
		{
		}

		/// <summary>
		/// 取注册表中新版本实例的名称
		/// </summary>
		/// <returns></returns>
		private string GetNewInstance()
		{
			string StrRegPath="Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\sqlservr.exe";

			RegistryKey registryKey;
			// Stays empty when the key or its Path value is absent, which callers read as no such
			// instance; null is returned only after an exception has been shown.
			string strNewInstance="";
			string strNewInstancePath="";

			try
			{
				registryKey=Registry.LocalMachine.OpenSubKey(StrRegPath);
				if (registryKey!=null)
				{
					object objPath=registryKey.GetValue("Path",null);
					registryKey.Close();
					if (objPath!=null)
					{
						string s=objPath.ToString();
						string[] Strs=s.Split('\\');
						// The second-to-last path segment is taken as the instance folder. For a
						// Path ending in MSSQL$ABC\Binn this is MSSQL$ABC and the result is "abc";
						// a segment without '$', such as MSSQL, gives "localhost". A Path with
						// fewer than two segments throws here and ends in the catch, returning
						// null.
						strNewInstancePath=Strs[Strs.Length-2];
						if (strNewInstancePath.IndexOf("$")==-1)
						{
							strNewInstance="localhost";
						}
						else
						{
							string[] Strs1=strNewInstancePath.Split('$');
							// Strs1[1] is the text after the first '$' up to any second one,
							// lowercased so it compares equal to the lowercased names used
							// elsewhere.
							strNewInstance=Strs1[1].ToLower();
						}

						return strNewInstance;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}

			return strNewInstance;
		}

		/// <summary>
		/// 取注册表中实例软件的路径
		/// </summary>
		/// <returns></returns>
		private string GetNewInstancePath()
		{
			// Returns the raw Path value of the key that GetNewInstance parses, with no \BINN
			// added, as the directory the Windows 98 launcher looks in. A missing key or value
			// gives null, as an exception does, but without a message.
			string StrRegPath="Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\sqlservr.exe";

			try
			{
				RegistryKey registryKey=Registry.LocalMachine.OpenSubKey(StrRegPath);
				if (registryKey!=null)
				{
					object objPath=registryKey.GetValue("Path",null);
					registryKey.Close();
					if (objPath!=null)
					{
						return objPath.ToString();
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}

			return null;
		}


		/// <summary>
		/// 取注册表中缺省实例的名称
		/// </summary>
		/// <returns></returns>
		private string GetlocalhostInstance()
		{
			// Only the existence of this key is checked. Present gives "localhost", absent gives
			// "", and an exception gives null after a message; these are the three results the
			// detectors tell apart.
			string StrRegPath="Software\\Microsoft\\MSSQLServer\\Setup";

			RegistryKey registryKey;
			string strNewInstance="localhost";
			
			try
			{
				registryKey=Registry.LocalMachine.OpenSubKey(StrRegPath);
				if (registryKey!=null)
				{
					registryKey.Close();
					return strNewInstance;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}

			return "";
		}

		/// <summary>
		/// 取注册表中缺省实例软件的路径
		/// </summary>
		/// <returns></returns>
		private string GetlocalhostInstancePath()
		{
			// SQLPath is taken as the instance root and \BINN is appended to reach the
			// executables, so C:\MSSQL7 becomes C:\MSSQL7\BINN.
			string StrRegPath="Software\\Microsoft\\MSSQLServer\\Setup";
			try
			{
				RegistryKey registryKey=Registry.LocalMachine.OpenSubKey(StrRegPath);
				if (registryKey!=null)
				{
					object objPath=registryKey.GetValue("SQLPath",null);
					registryKey.Close();
					if (objPath!=null)
					{
						return objPath.ToString()+"\\BINN";
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}

			return null;
		}

		/// <summary>
		/// 取注册表中SQL Server 实例软件的路径
		/// </summary>
		/// <returns></returns>
		private ArrayList GetSQLInstances()
		{
			// Every subkey of this root that has a Setup\SQLPath value becomes an entry: the
			// lowercased subkey name paired with SQLPath plus \BINN. A missing root gives an empty
			// list, and an exception gives null after a message.
			string StrRegPathRoot="Software\\Microsoft\\Microsoft SQL Server";
			string StrReg;

			ArrayList alSQLInstance=new ArrayList();

			try
			{

				RegistryKey registryKey=Registry.LocalMachine.OpenSubKey(StrRegPathRoot);
				if (registryKey==null)return alSQLInstance;

				string[] keyNames=registryKey.GetSubKeyNames();
				registryKey.Close();
				foreach (string keyName in keyNames)
				{
					StrReg=StrRegPathRoot+"\\"+keyName+"\\Setup";
					registryKey=Registry.LocalMachine.OpenSubKey(StrReg);
					if (registryKey==null)continue;

					// A Setup key without SQLPath is no instance and is skipped.
					object objPath=registryKey.GetValue("SQLPath");
					registryKey.Close();
					if (objPath==null)continue;
					StrReg=objPath.ToString()+"\\BINN";

					alSQLInstance.Add(new SQLInstanceStruct(keyName.ToLower(),StrReg));
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}

			return alSQLInstance;
		}

		/// <summary>
		/// 启动最佳的实例
		/// </summary>
		/// <returns>成功启动返回实例名，失败则返回null</returns>
		public string DetectSQLServerInstance()
		{
			string strSfotWare="商务之星.NET";
			string strMsg=@"没有安装SQL Server 或 SQL Server Agent不能运行"+strSfotWare+"，请安装SQL Server 和 SQL Server Agent后再运行";
			string strMessage="";
			string strNewInstance="";
			string strPreviousInstance="";
			ArrayList alSQLInstance=null;
			try
			{
				DataSet dsAccount=new DataSet();
				// The saved instance comes from the first row of the SQLInstance table. Any
				// failure while reading, such as a missing file or table, is swallowed and leaves
				// strPreviousInstance empty, which selects the first-time search order below.
				dsAccount.ReadXmlSchema("Account.xsd");
				dsAccount.ReadXml("Account.xml");
				if (dsAccount.Tables["SQLInstance"].Rows.Count>0)
				{
					strPreviousInstance=Convert.ToString(dsAccount.Tables["SQLInstance"].Rows[0]["InstanceName"]);
					strPreviousInstance=strPreviousInstance.Trim().ToLower();
					// A saved name like "host\abc" is cut to "abc" so it compares with the bare
					// lowercased names the registry readers return; "localhost" passes through
					// unchanged.
					if (strPreviousInstance.IndexOf(@"\")!=-1)
					{
						string[] Strs=strPreviousInstance.Split('\\');
						strPreviousInstance=Strs[1];
					}
				}
			}
			catch{}


			/// 没有发现任何与账套有关的实例，则先后检查新版本、本地默认、其它的实例
			if (strPreviousInstance=="")
			{
				/// 获取实例的目录
				strNewInstance=GetNewInstance();
				// null means a registry error that has already been shown, so detection stops
				// instead of trying other sources; "" means not installed and moves on to the next
				// source.
				if (strNewInstance==null)return null;
				if (strNewInstance!="")
				{
					// StartSQLServer returns 1 only when both services were found and started or
					// were not in the Stopped state; 0 or -1 falls through to the next candidate.
					if (StartSQLServer(strNewInstance,".")==1)return strNewInstance;//如果新版本的实例启动成功，则用新版本的实例
				}

				strNewInstance=GetlocalhostInstance();
				if (strNewInstance==null)return null;
				if (strNewInstance!="")
				{
					if (StartSQLServer(strNewInstance,".")==1)return strNewInstance;//如果本地默认的实例启动成功，则用本地默认的实例
				}

				alSQLInstance=GetSQLInstances();
				if (alSQLInstance==null)return null;
				// This list can repeat the App Paths and default instances tried above; they are
				// started a second time in that case.
				foreach (SQLInstanceStruct sqlInstance in alSQLInstance)
				{
					if (StartSQLServer(sqlInstance.Name,".")==1)return sqlInstance.Name;//如果其它的实例启动成功，则用其它的实例
				}
				MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}
			else
			{
				/// 采用账套所使用的实例
				if (StartSQLServer(strPreviousInstance,".")==1)return strPreviousInstance;//账套实例启动成功


				/// 如果账套的实例失败，则先后检查缺省实例、新版本实例、其它的实例
				strNewInstance=GetlocalhostInstance();
				// Fallbacks are tried only when they differ from the saved instance, which already
				// failed, and when their lookup did not fail (null, after an error was shown). A
				// switch is always announced because accounts kept under the old instance may not
				// be visible.
				if (strNewInstance!=null && strNewInstance!=strPreviousInstance)
				{
					if (StartSQLServer(strNewInstance,".")==1)
					{
						strMessage="原SQL Server 实例("+strPreviousInstance+") 启动失败，在实例("+strPreviousInstance+")下的账套有可能丢失，系统启动新实例("+strNewInstance+")";
						MessageBox.Show(strMessage,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return strNewInstance;
					}
				}

				// Unlike the first branch, an empty result is not filtered out here before
				// StartSQLServer is called; a null one is.
				strNewInstance=GetNewInstance();
				if (strNewInstance!=null && strNewInstance!=strPreviousInstance)
				{
					if (StartSQLServer(strNewInstance,".")==1)
					{
						strMessage="原SQL Server 实例("+strPreviousInstance+") 启动失败，在实例("+strPreviousInstance+")下的账套有可能丢失，系统启动新实例("+strNewInstance+")";
						MessageBox.Show(strMessage,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return strNewInstance;
					}
				}
				// 以上是检查最新的工作实例
				// 以下是检查其它实例，若其它实例也失败了，则没办法了，退出吧！
				alSQLInstance=GetSQLInstances();
				// Only the saved name is skipped here, so the default and App Paths instances can
				// be tried again if they are also registered under the root.
				if (alSQLInstance==null)return null;
				foreach (SQLInstanceStruct sqlInstance in alSQLInstance)
				{
					strNewInstance=sqlInstance.Name;
					if (strNewInstance!=strPreviousInstance)
					{
						if (StartSQLServer(strNewInstance,".")==1)
						{
							strMessage="原SQL Server 实例("+strPreviousInstance+") 启动失败，在实例("+strPreviousInstance+")下的账套有可能丢失，系统启动新实例("+strNewInstance+")";
							MessageBox.Show(strMessage,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
							return strNewInstance;
						}
					}
				}
				MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}

		}
		/// <summary>
		/// 检测SQLServer实例
		/// </summary>
		/// <returns></returns>
		public string DetectSQLServerInstanceFormWindows98()
		{
			// Follows the same search as DetectSQLServerInstance, but each candidate is started by
			// launching its executables from a directory, so every candidate needs a path as well
			// as a name.
			string strSfotWare="商务之星.NET";
			string strMsg=@"没有安装SQL Server 或 SQL Server Agent不能运行"+strSfotWare+"，请安装SQL Server 和 SQL Server Agent后再运行";
			string strMsg1="";
			string strNewInstance="";
			string strNewInstancePath="";
			string strPreviousInstance="";

			ArrayList alSQLInstance=new ArrayList();
			try
			{
				DataSet dsAccount=new DataSet();
				dsAccount.ReadXmlSchema("Account.xsd");
				dsAccount.ReadXml("Account.xml");
				if (dsAccount.Tables["SQLInstance"].Rows.Count>0)
				{
					strPreviousInstance=Convert.ToString(dsAccount.Tables["SQLInstance"].Rows[0]["InstanceName"]);
					strPreviousInstance=strPreviousInstance.Trim().ToLower();
					if (strPreviousInstance.IndexOf(@"\")!=-1)
					{
						string[] Strs=strPreviousInstance.Split('\\');
						strPreviousInstance=Strs[1];
					}
				}
			}
			catch{}
			if (strPreviousInstance=="")
			{
				/// 获取实例的目录
				strNewInstance=GetNewInstance();
				// On Windows 98 both the name and its directory are needed. An error in the name
				// lookup stops detection; an instance not installed ("") is skipped.
				strNewInstancePath=GetNewInstancePath();
				if (strNewInstance==null)return null;

				// The empty check comes first, so an uninstalled instance is never launched.
				if (strNewInstance!="" && StartSQLServerFromWindows98(strNewInstancePath,strNewInstance))return strNewInstance;

				strNewInstance=GetlocalhostInstance();
				strNewInstancePath=GetlocalhostInstancePath();
				if (strNewInstance==null)return null;
				if (strNewInstance!="" && StartSQLServerFromWindows98(strNewInstancePath,strNewInstance))return strNewInstance;

				alSQLInstance=GetSQLInstances();
				if (alSQLInstance==null)return null;
				foreach (SQLInstanceStruct sqlInstance in alSQLInstance)
				{
					// Here the path comes from the registry entry itself, SQLPath plus \BINN.
					if (StartSQLServerFromWindows98(sqlInstance.Path,sqlInstance.Name))return sqlInstance.Name;
				}

				MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}
			else
			{
				/// 获取实例的目录
				strNewInstance=GetlocalhostInstance();
				// With a saved instance, candidates are gathered into one list in the order
				// default, App Paths, registry root, so the two passes below can try the saved
				// name first. Errors (null) and absent instances ("") are left out of the list
				// instead of stopping detection.
				if (strNewInstance!=null && strNewInstance!="")
				{
					strNewInstancePath=GetlocalhostInstancePath();
					alSQLInstance.Add(new SQLInstanceStruct(strNewInstance,strNewInstancePath));
				}

				strNewInstance=GetNewInstance();
				if (strNewInstance!=null && strNewInstance!="")
				{
					strNewInstancePath=GetNewInstancePath();
					alSQLInstance.Add(new SQLInstanceStruct(strNewInstance,strNewInstancePath));
				}

				ArrayList alSQLInstance2=GetSQLInstances();
				// Passes the gathered list and the registry list to ArrayListCopy. The loops below
				// read only alSQLInstance, so registry instances are tried only if that call adds
				// them to it.
				Business.Sys.Collection.ArrayListCopy(alSQLInstance,alSQLInstance2);
				// The first pass tries only entries named like the saved instance, so an instance
				// found under several sources is tried at each of its paths before any switch.
				foreach (SQLInstanceStruct si in alSQLInstance)
				{
					// 检查当前使用的SQL Server 实例
					if  (si.Name==strPreviousInstance)
					{
						if (StartSQLServerFromWindows98(si.Path,si.Name))
						{
							return si.Name;
						}
					}
				}

				// The second pass tries every other entry in list order and announces a successful
				// switch with the same warning the service-based detector shows.
				foreach (SQLInstanceStruct si in alSQLInstance)
				{
					if  (si.Name!=strPreviousInstance)
					{
						if (StartSQLServerFromWindows98(si.Path,si.Name))
						{
							strMsg1="原SQL Server 实例("+strPreviousInstance+") 启动失败，在实例("+strPreviousInstance+")下的账套有可能丢失，系统启动新实例("+si.Name+")";
							MessageBox.Show(strMsg1,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
							return si.Name;
						}
					}
				}

				MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}
		}

		/// <summary>
		/// 设置所有账套中的默认服务器
		/// </summary>
		/// <param name="strNewInstance"></param>
		public void SetServerName(string strNewInstance)
		{
			try
			{
				// The name is written only when the data access layer returns "", so an existing
				// setting is kept. "localhost" is stored as is, a bare "abc" becomes the host name
				// plus "\abc", and a name that already has a backslash is unchanged. Failures,
				// including a null argument, are shown and not rethrown.
				DataAccessProxy.DataAccess da=new DataAccessProxy.DataAccess();
				string strServerName=da.GetServerName();
				if (strServerName=="")
				{
					// 如果不是缺省实例，则需在实例名前增加本机名
					if (strNewInstance.ToLower()!="localhost")
					{
						if (strNewInstance.IndexOf(@"\")==-1)
						{
							string strhostName = System.Net.Dns.GetHostName();
							strNewInstance=strhostName+@"\"+strNewInstance;
						}
					}
					da.SetServerName(strNewInstance);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// 停止 SQL Server 服务
		/// </summary>
		public void StopSQLServer(string strSQLInstance,string mechine)
		{
			string strSQLServerService="MSSQLSERVER";
			string strSQLAgentService="SQLSERVERAGENT";

			if (strSQLInstance!="localhost")
			{
				// As in StartSQLServer, a bare name like "abc" maps to MSSQL$abc/SQLAgent$abc, and
				// for "host\abc" the part after the backslash is used.
				if (strSQLInstance.IndexOf("\\")==-1)
				{
					strSQLServerService="MSSQL$"+strSQLInstance;
					strSQLAgentService="SQLAgent$"+strSQLInstance;
				}
				else
				{
					string[] Strs=strSQLInstance.Split('\\');
					strSQLServerService="MSSQL$"+Strs[1];
					strSQLAgentService="SQLAgent$"+Strs[1];
				}
			}
			// The server is stopped before its agent, and both results are ignored. A missing
			// service passes silently; a timeout or error shows a message inside
			// StopWindowsService.
			StopWindowsService(strSQLServerService,mechine);
			StopWindowsService(strSQLAgentService,mechine);
		}

		/// <summary>
		/// 启动 SQL Server 服务
		/// </summary>
		public int StartSQLServer(string strSQLInstance,string mechine)
		{
			// Maps names as StopSQLServer does: "localhost" gives MSSQLSERVER and SQLSERVERAGENT,
			// and "abc" or "host\abc" gives MSSQL$abc and SQLAgent$abc.
			string strSQLServerService="MSSQLSERVER";
			string strSQLAgentService="SQLSERVERAGENT";
			if (strSQLInstance!="localhost")
			{
				if (strSQLInstance.IndexOf("\\")==-1)
				{
					strSQLServerService="MSSQL$"+strSQLInstance;
					strSQLAgentService="SQLAgent$"+strSQLInstance;					
				}
				else
				{
					string[] Strs=strSQLInstance.Split('\\');
					strSQLServerService="MSSQL$"+Strs[1];
					strSQLAgentService="SQLAgent$"+Strs[1];					
				}
			}

			// The agent is started only after the server reports 1. Any other code (0 not found,
			// -1 error or timeout) is returned at once.
			int iReturn=StartWindowsService(strSQLServerService,mechine);
			if (iReturn!=1)return iReturn;

			return StartWindowsService(strSQLAgentService,mechine);
		}

		/// <summary>
		/// 查找 Windows 服务是启动
		/// </summary>
		/// <param name="serviceName">服务名称，不区分大小写</param>
		/// <param name="machineName">要检查Windows服务的机器</param>
		/// <returns>-1.服务查找出错；0：无此服务；1:还服务；2：服务处于未启动状态</returns>
		public int SearchWindowsService(string serviceName, string machineName)
		{
			if (serviceName == null)
			{
				MessageBox.Show("服务名为空","商务之星.NET",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return -1;
			}

			// A null, blank or "localhost" machine becomes ".", the local machine for
			// ServiceController.
			if (machineName == null || machineName.Trim() == "" || machineName.ToLower()=="localhost")
			{
				machineName = ".";
			}

			serviceName=serviceName.ToLower();
			bool bolhasService=false;
			try
			{
				// Names are compared by lowercasing both sides, and the first match decides the
				// result: 2 only for Stopped, and 1 for any other state, including paused or
				// pending.
				foreach (ServiceController service in ServiceController.GetServices(machineName))
				{
					if (service.ServiceName.ToLower() == serviceName)
					{
						bolhasService=true;
						if (service.Status==ServiceControllerStatus.Stopped)
						{
							return 2;
						}
						return 1;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return -1;
			}
			// When no service matches, the result is 0, which callers can tell apart from -1 for
			// an error that has already been shown.
			if (!bolhasService)return 0;
			return 1;
		}

		/// <summary>
		/// 启动 Windows 服务是启动
		/// </summary>
		/// <param name="serviceName">服务名称，不区分大小写</param>
		/// <param name="machineName">要检查Windows服务的机器</param>
		/// <returns>-1.服务查找出错；0：无此服务；1:成功启动服务</returns>
		public int StartWindowsService(string serviceName, string machineName)
		{
			if (serviceName == null)
			{
				MessageBox.Show("服务名为空","警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return -1;
			}

			if (machineName == null || machineName.Trim() == "" || machineName.ToLower()=="localhost")
			{
				machineName = ".";
			}

			serviceName=serviceName.ToLower();
			bool bolhasService=false;
			try
			{
				foreach (ServiceController service in ServiceController.GetServices(machineName))
				{
					if (service.ServiceName.ToLower() == serviceName)
					{
						bolhasService=true;
						// Only a Stopped service is started; a running, paused or pending service
						// returns 1 without being touched.
						if (service.Status==ServiceControllerStatus.Stopped)
						{
							try
							{
								service.Start();
								// Waits up to three minutes for Running. A timeout shows a message
								// and returns -1; a failure inside Start reaches the outer catch
								// and also returns -1.
								service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 3, 0));
							}
							catch(System.ServiceProcess.TimeoutException)
							{
								MessageBox.Show(serviceName+"服务无法启动，请与系统管理员联系","商务之星.NET",MessageBoxButtons.OK,MessageBoxIcon.Warning);
								return -1;
							}
						}
						return 1;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"商务之星.NET",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return -1;
			}
			if (!bolhasService)return 0;

			return 1;
		}

		/// <summary>
		/// 停止运行 Windows 服务是启动
		/// </summary>
		/// <param name="serviceName">服务名称，不区分大小写</param>
		/// <param name="machineName">要检查Windows服务的机器</param>
		/// <returns>-1.服务查找出错；0：无此服务；1:成功停止服务</returns>
		public int StopWindowsService(string serviceName, string machineName)
		{
			if (serviceName == null)
			{
				MessageBox.Show("服务名为空","商务之星.NET",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return -1;
			}

			if (machineName == null || machineName.Trim() == "" || machineName.ToLower()=="localhost")
			{
				machineName = ".";
			}

			serviceName=serviceName.ToLower();
			bool bolhasService=false;
			try
			{
				foreach (ServiceController service in ServiceController.GetServices(machineName))
				{
					if (service.ServiceName.ToLower() == serviceName)
					{
						bolhasService=true;
						// Only a Running service is stopped; a Stopped, paused or pending service
						// returns 1 with no stop request.
						if (service.Status==ServiceControllerStatus.Running)
						{
							try
							{
								service.Stop();
								// Waits up to three minutes for Stopped; a timeout shows a message
								// and returns -1.
								service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 3, 0));
							}
							catch(System.ServiceProcess.TimeoutException)
							{
								MessageBox.Show(serviceName+"服务无法停止，请与系统管理员联系","商务之星.NET",MessageBoxButtons.OK,MessageBoxIcon.Warning);
								return -1;
							}
						}
						return 1;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"商务之星.NET",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return -1;
			}
			if (!bolhasService)return 0;

			return 1;
		}

		/// <summary>
		/// 安装 Windows 服务
		/// </summary>
		/// <param name="fileNameService">Windows 服务文件名</param>
		/// <param name="Tip">安装Windows服务提示</param>
		/// <returns>true:成功，false：失败</returns>
		public bool SetupWindowsService(string fileNameService, string Tip)
		{
			// InstallUtil.exe and the service file are checked by the given paths, so relative
			// paths resolve against the current directory; the service file is passed as the only
			// argument.
			string strInstall="InstallUtil.exe";
			string strMsg;
			if (!System.IO.File.Exists(strInstall))
			{
				strMsg="安装"+Tip+"Windows服务时，找不到安装文件"+strInstall;
				MessageBox.Show(strMsg,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}

			if (!System.IO.File.Exists(fileNameService))
			{
				strMsg="安装"+Tip+"Windows服务时，找不到文件"+fileNameService;
				MessageBox.Show(strMsg,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}

			try
			{
				Process p=new Process();
				p.Exited+=new EventHandler(Process_OnExit);
				// Exited fires only when EnableRaisingEvents is true. With SynchronizingObject
				// null, the handler is not marshalled to a UI thread, so it can clear IsRunning
				// while this thread sleeps.
				p.EnableRaisingEvents=true;
				p.SynchronizingObject=null;    
				p.StartInfo.FileName=strInstall;
				p.StartInfo.Arguments=fileNameService;
				p.StartInfo.WindowStyle=ProcessWindowStyle.Hidden;
				// The loop waits until Process_OnExit clears the static flag, which is set before the
				// start so that an installer exiting at once still clears it. Because the flag is
				// static, two concurrent installs share it, and the first exit releases both
				// waits.
				IsRunning=true;
				p.Start();

				// Polls once a second. The installer's exit code is not read, so true means only
				// that it started and exited without an exception here.
				while (IsRunning)
				{
					System.Threading.Thread.Sleep(1000);
				}
				p.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Process退出时的事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void Process_OnExit(object sender, EventArgs e) 
		{ 
			// Clearing the static flag ends the wait loop in SetupWindowsService.
			IsRunning=false;
		}

		/// <summary>
		/// 从Windows 98 下启动 SQL Server 服务
		/// </summary>
		/// <param name="path">SQL Server实例目录</param>
		/// <param name="strInstance">SQL Server实例名</param>
		/// <returns>true:启动成功，false：启动失败</returns>
		public bool StartSQLServerFromWindows98(string path, string strInstance)
		{
			string strSQLServerService="sqlservr.exe";
			string strSQLAgentService="sqlagent.exe";

			// Each executable is launched only if no running process has the full path path\file.
			// Server comes before agent, and a failed server launch returns false without trying
			// the agent.
			if (!SearchSqlServerFromWindows98(path+"\\"+strSQLServerService))
			{
				if (!StartSqlServerFromWindows98(path,strSQLServerService,strInstance))return false;
			}

			if (!SearchSqlServerFromWindows98(path+"\\"+strSQLAgentService))
			{
				if (!StartSqlServerFromWindows98(path,strSQLAgentService,strInstance))return false;
			}

			return true;
		}

		/// <summary>
		/// 从Windows 98 下启动 SQL Server 服务的可执行文件
		/// </summary>
		/// <param name="path">SQL Server实例目录</param>
		/// <param name="FileName">可执行文件名</param>
		/// <param name="strInstance">SQL Server实例名</param>
		/// <returns>true:启动成功，false：启动失败</returns>
		public bool StartSqlServerFromWindows98(string path, string FileName, string strInstance)
		{
			// A null or blank file name gives false before anything is launched.
			if (FileName==null ||FileName.Trim()=="")return false;

			FileName=FileName.Trim();

			try
			{
				Process p=new Process();
				p.StartInfo.WorkingDirectory=path;
				p.StartInfo.FileName=FileName;
				if (FileName=="sqlservr.exe")
				{
					// sqlservr.exe gets " -s " plus the instance name only when the directory
					// contains '$', the same test GetNewInstance uses on the App Paths folder; the
					// agent gets no arguments.
					if (path.IndexOf("$")==-1)
					{
						p.StartInfo.Arguments="";
					}
					else
					{
						p.StartInfo.Arguments=" -s " + strInstance;
					}
				}
				else
				{
					p.StartInfo.Arguments="";
				}

				p.StartInfo.WindowStyle=ProcessWindowStyle.Hidden;
				p.Start();
				// A fixed three-second pause lets the program come up. true means only that
				// Process.Start did not throw, not that the server answers.
				System.Threading.Thread.Sleep(3000);
			}
			catch
			{
				return false;
			} 

			return true;
		}

		/// <summary>
		/// 在 Windows 98下检测 SqlServer和SqlAgent服务是否存在
		/// </summary>
		/// <param name="FileName">可执行文件全名</param>
		/// <returns>true:存在，false：不存在</returns>
		public bool SearchSqlServerFromWindows98(string FileName)
		{
			if (FileName==null || FileName.Trim()=="")return false;
			// Matching is an exact string comparison after trimming and lowercasing, so a path
			// that differs from a process's main module name in anything but case is not found.
			FileName=FileName.Trim().ToLower();

			try
			{
				Process []ps=Process.GetProcesses();	

				foreach (Process p in ps)
				{
					// Reading MainModule can throw for system or inaccessible processes; such a
					// process is skipped.
					try
					{
						string strFileName =  p.MainModule.FileName;
						if ( strFileName.ToLower() == FileName)
						{
							return true;
						}
					}
					catch{}
				}
				return false;
			}
			catch
			{
				// A failure to list processes counts as not running, which makes the caller launch
				// the executable.
				return false;
			} 
		}

		/// <summary>
		/// Pairs an instance name with the directory its executables are launched from. The Windows
		/// 98 path uses both fields; the service-based detector reads only Name.
		/// </summary>
		struct SQLInstanceStruct
		{
			public string Name;
			public string Path;

			public SQLInstanceStruct(string name,string path)
			{
				this.Name=name;
				this.Path=path;
			}
		};
	}
}
