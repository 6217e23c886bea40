using System;
using System.Configuration;

namespace BelmeRex.DataAccessProxy
{
	/// <summary>
	/// 远程连接方式
	/// </summary>
	public class User
	{
		/// <summary>
		/// 当前连接的服务器地址，""为本地服务器
		/// </summary>
		private static string strCurrentUrl = "";

		/// <summary>
		/// 读取配置项，没有时为""
		/// </summary>
		private static string GetSetting(string Key)
		{
			string strValue = ConfigurationManager.AppSettings[Key];
			if (strValue == null) return "";
			return strValue.Trim();
		}

		/// <summary>
		/// 远程服务器地址(配置项RemotingUrl)，没有时为""
		/// </summary>
		public static string RemotingUrl
		{
			get { return GetSetting("RemotingUrl"); }
		}

		/// <summary>
		/// 当前连接的服务器地址，""为本地服务器
		/// </summary>
		public static string CurrentUrl
		{
			get { return strCurrentUrl; }
		}

		/// <summary>
		/// 以后的数据访问连接到Url的服务器，""回到本地服务器
		/// </summary>
		/// <param name="Url">服务器地址</param>
		public static void ChangeRemotingConnectMode(string Url)
		{
			if (Url == null) Url = "";
			strCurrentUrl = Url.Trim();
		}

		/// <summary>
		/// 当前连接的服务器实际地址，本地时为配置项ServerUrl
		/// </summary>
		internal static string ConnectUrl
		{
			get
			{
				if (strCurrentUrl == "") return GetSetting("ServerUrl");
				return strCurrentUrl;
			}
		}
	}
}
