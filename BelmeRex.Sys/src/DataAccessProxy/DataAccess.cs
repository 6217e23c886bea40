/*
 * Wraps the remote DataAccess proxy so callers in this assembly reach the server chosen by
 * User.ConnectUrl, passing each argument and result straight through. The address is read once,
 * when the remote proxy is built in the constructor, so ChangeRemotingConnectMode affects only
 * instances created afterwards.
 */
using System;
using System.Data;
using RemoteDataAccess = BelmeRex.WebServiceDataAccessRemotingObject.DataAccess;

namespace BelmeRex.DataAccessProxy
{
	/// <summary>
	/// 数据访问，连接当前服务器
	/// </summary>
	public class DataAccess
	{
		private RemoteDataAccess da;

		public DataAccess()
		{
			da = new RemoteDataAccess(User.ConnectUrl);
		}

		public object GetDBFieldValue(string DataBaseName, string strSQL)
		{
			return da.GetDBFieldValue(DataBaseName, strSQL);
		}

		public bool ExecSQL(string DataBaseName, string strSQL)
		{
			return da.ExecSQL(DataBaseName, strSQL);
		}

		public bool ExecSP(string DataBaseName, string strSPName, string strParamNameList, object[] objPara)
		{
			return da.ExecSP(DataBaseName, strSPName, strParamNameList, objPara);
		}

		public DataSet DataSetDirectLoad(string HostName, string DataBaseName, string strTableName, string strSql)
		{
			return da.DataSetDirectLoad(HostName, DataBaseName, strTableName, strSql);
		}

		public void DataSetDirectSave(string HostName, string DataBaseName, DataSet dsChange, string strTableName)
		{
			da.DataSetDirectSave(HostName, DataBaseName, dsChange, strTableName);
		}

		public string GetDBSheetID(string DatabaseName, string SheetName, string SheetDate)
		{
			return da.GetDBSheetID(DatabaseName, SheetName, SheetDate);
		}

		public string GetDBTableID(string DataBaseName, string strTableName)
		{
			return da.GetDBTableID(DataBaseName, strTableName);
		}

		public string GetServerName()
		{
			return da.GetServerName();
		}

		public void SetServerName(string strServerName)
		{
			da.SetServerName(strServerName);
		}
	}
}
