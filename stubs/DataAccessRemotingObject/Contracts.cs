// Stand-in for the remoting server BelmeRex.DataAccessRemotingObject: the abstract classes that carry the client
// proxies' full type names. Mono's SOAP dispatch casts the server object to the client's type by name, so the
// served classes derive from these, which declare every member the WebServiceDataAccessRemotingObject proxies call.
using System;
using System.Collections;
using System.Data;

namespace BelmeRex.WebServiceDataAccessRemotingObject
{
	public abstract class DataAccess : MarshalByRefObject
	{
		public abstract void SetServerName(string strServerName);
		public abstract string GetServerName();
		public abstract bool TestSqlServerConnect(string strPassword);
		public abstract int TestDatabaseConnect(string DatabaseName);
		public abstract string GetSQLServerVersion();
		public abstract DataSet GetUsersDataSet(string DataBaseName, string strSql);
		public abstract DataSet DataSetDirectLoad(string DataBaseName, string strTableName, string strSql);
		public abstract DataSet DataSetDirectLoad(string HostName, string DataBaseName, string strTableName, string strSql);
		public abstract DataSet DataSetLoad(string HostName, string strTableName, string strSql);
		public abstract void DataSetSave(string HostName, DataSet dsChange, string strTableName);
		public abstract void DataSetDirectSave(string DataBaseName, DataSet dsChange, string strTableName);
		public abstract void DataSetDirectSave(string HostName, string DataBaseName, DataSet dsChange, string strTableName);
		public abstract void DataSetRemotingSave(string HostName, DataSet dsChange, string MainTableName);
		public abstract void DataSetRemotingDocumentSave(string HostName, DataSet dsChange, string MainTableName);
		public abstract void DataSetRemotingDirectSave(string DataBaseName, DataSet dsChange, string MainTableName);
		public abstract void DataSetRemotingDirectDocumentSave(string DataBaseName, DataSet dsChange, string MainTableName);
		public abstract int GetIDENTITY();
		public abstract object GetFieldValue(string HostName, string strSQL);
		public abstract object GetDBFieldValue(string DataBaseName, string strSQL);
		public abstract bool ExecuteSQL(string HostName, string strSQL);
		public abstract bool ExecSQL(string DataBaseName, string strSQL);
		public abstract bool ExecNoTranSQL(string DataBaseName, string strSQL);
		public abstract bool ExecuteSP(string HostName, string strSPName, string strParamNameList, object[] objPara);
		public abstract bool ExecSP(string DataBaseName, string strSPName, string strParamNameList, object[] objPara);
		public abstract string GetSheetID(string HostName, string SheetName, string SheetDate);
		public abstract void UndoSheetID(string HostName, string SheetName, string SheetID);
		public abstract string GetDBSheetID(string DatabaseName, string SheetName, string SheetDate);
		public abstract void UndoDBSheetID(string DatabaseName, string SheetName, string SheetID);
		public abstract string GetTableID(string HostName, string strTableName);
		public abstract long GetSerialNumber(string HostName, string strTableName);
		public abstract string GetDBTableID(string DataBaseName, string strTableName);
		public abstract long GetDBSerialNumber(string DataBaseName, string strTableName);
	}

	public abstract class User : MarshalByRefObject
	{
		public abstract DateTime GetServerSystemDateTime();
		public abstract bool ServerLogin(string UserId, string UserCode, string UserName, string HostName, string IPAddress, string DataBaseName, bool IsPos);
		public abstract bool WebServerLogin(string UserId, string UserCode, string UserName, string HostName, string IPAddress, string DataBaseName, bool IsPos);
		public abstract bool ServerLogout(string HostName);
		public abstract bool TestRemotingConnect();
		public abstract ArrayList GetUserList();
		public abstract int GetLoginUserCount(string DatabaseName);
		public abstract string GetDatabaseRemark(string DataBaseName);
		public abstract ArrayList GetDatabaseNameList();
		public abstract bool AddDatabaseName(string DataBaseName, string Remark);
		public abstract bool AddNewDatabaseName(string DataBaseName, string Remark);
		public abstract bool EditDatabaseName(string DataBaseName, string Remark);
		public abstract bool RemoveDatabaseName(string DataBaseName);
		public abstract bool AddService(string DatabaseName, string ServiceName, string Remark);
		public abstract bool RemoveService(string DatabaseName, string ServiceName);
		public abstract void ClearAllService();
		public abstract bool UserRenewal(string HostName);
		public abstract DataSet GetOption(string FileName);
		public abstract bool SetOption(DataSet ds, string FileName);
	}
}
