using System;
using System.Collections;

namespace Business.Sys
{
	/// <summary>
	/// 本机用户
	/// </summary>
	public class User
	{
		/// <summary>
		/// 本机名
		/// </summary>
		public static string HostName
		{
			get { return System.Net.Dns.GetHostName(); }
		}
	}

	/// <summary>
	/// 数据访问
	/// </summary>
	public class DataAccess
	{
		/// <summary>
		/// 已设远程服务器并且可以连接
		/// </summary>
		public static bool IsRemotingConnect()
		{
			string strUrl = BelmeRex.DataAccessProxy.User.RemotingUrl;
			if (strUrl == "") return false;
			try
			{
				return new BelmeRex.WebServiceDataAccessRemotingObject.User(strUrl).TestRemotingConnect();
			}
			catch
			{
				return false;
			}
		}
	}

	/// <summary>
	/// 日期
	/// </summary>
	public class DateTime
	{
		/// <summary>
		/// 今天的年月日，以Separator分隔
		/// </summary>
		public static string GetYearMonthDayString(string Separator)
		{
			System.DateTime dtToday = System.DateTime.Today;
			return dtToday.ToString("yyyy") + Separator + dtToday.ToString("MM") + Separator + dtToday.ToString("dd");
		}
	}

	/// <summary>
	/// 集合
	/// </summary>
	public class Collection
	{
		/// <summary>
		/// 把Source的项追加到Target
		/// </summary>
		public static void ArrayListCopy(ArrayList Target, ArrayList Source)
		{
			if (Source == null) return;
			Target.AddRange(Source);
		}
	}
}
