using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Collections;
#pragma warning disable 1591

namespace BelmeRex.WebServiceDataAccessRemotingObject {

    /// <summary>
    /// The SoapType attribute sets the XML namespaces used for this type when calls are serialized
    /// as SOAP; User below carries the same values.
    /// </summary>
    [SoapType(XmlTypeNamespace="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject/BelmeRex.DataAccessRemotingObject%2C%20Version%3D1.0.2078.23916%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3D967f6a50b1821c07", XmlNamespace="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject/BelmeRex.DataAccessRemotingObject%2C%20Version%3D1.0.2078.23916%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3D967f6a50b1821c07")]
    public sealed class DataAccess : RemotingClientProxy {
    
        /// <summary>
        /// Read by User's constructor, so both proxies build their URLs from this one shared value.
        /// </summary>
        public static string VirtualDirectory {
            get {
                return strVirtualDirectory;
            }
        }

        /// <summary>
        /// Only ReadVirtualDirectory replaces this default, and the change reaches proxies
        /// constructed afterwards, not ones already built.
        /// </summary>
        private static string strVirtualDirectory = "BusinessWeb";

		/// <summary>
		/// A null url throws a NullReferenceException at StartsWith before any proxy is configured.
		/// </summary>
		public DataAccess(string url) {
			string temp = "http://";
			if(url.StartsWith("http://")) {
				temp = url;
			} else {
				temp += url;
			}
			// Trimming comes after the prefix is added, so trailing spaces are gone before the
			// slash test below.
			temp = temp.Trim();
			if(temp.EndsWith("/")) {
				temp += DataAccess.strVirtualDirectory;
			} else {
				temp = temp + "/" + DataAccess.strVirtualDirectory;
			}
			temp += "/DataAccess.soap";
			// ConfigureProxy is inherited and is called with the concrete type and the finished
			// URL before any connection is made.
			ConfigureProxy(this.GetType(), temp);
			// Connect is called only when _tp is still null after ConfigureProxy; every forwarding
			// method below depends on _tp holding the object kept here.
			if (_tp == null) _tp = System.Runtime.Remoting.RemotingServices.Connect(this.GetType(), temp);
		}

		/// <summary>
		/// Must run before proxies are constructed, since constructors read strVirtualDirectory
		/// when they build the URL. Only the first line of VirtualDirectory.txt in the application
		/// base directory is read; it is trimmed and replaces the directory name. An empty file
		/// leaves the current value, and any exception is swallowed, which also leaves the current
		/// value.
		/// </summary>
		public static void ReadVirtualDirectory() {
			string strPath = AppDomain.CurrentDomain.BaseDirectory;
			string strFileName = strPath + "VirtualDirectory.txt";
			try {
				System.IO.FileStream fs = new System.IO.FileStream(strFileName,System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read);
				System.IO.StreamReader sr  = new System.IO.StreamReader(fs);
				// ReadLine returns null for an empty file, the case tested below; a blank first
				// line returns an empty string instead, which sets the directory to empty and
				// leaves two slashes before DataAccess.soap in later URLs.
				object objRet = sr.ReadLine();
				if(objRet!=null) {
					strVirtualDirectory = objRet.ToString().Trim();
				}
				if(sr!=null) {
					sr.Close();
				}
				if(fs!=null) {
					fs.Close();
				}
			}
			catch {
			}
		}

        /// <summary>
        /// Exposes the object stored in _tp, the same one every forwarding method casts and calls.
        /// </summary>
        public object RemotingReference 
        {
            get { 
                return _tp; 
            }
        }
        
        /// <summary>
        /// SoapAction is the action value sent with this call's SOAP message; every attribute here
        /// ends it with the method's name after the hash.
        /// BelmeRex.DataAccessProxy.DataAccess.SetServerName forwards to this call.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#SetServerName")]
        public void SetServerName(System.String strServerName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).SetServerName(strServerName);
        }

        /// <summary>
        /// The string comes back from the server as is; BelmeRex.DataAccessProxy.DataAccess
        /// forwards this and SetServerName without a database name.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetServerName")]
        public System.String GetServerName() 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetServerName();
        }
  
        /// <summary>
        /// Unlike TestDatabaseConnect below, which returns an Int32, this check returns a Boolean
        /// taken straight from the server.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#TestSqlServerConnect")]
        public System.Boolean TestSqlServerConnect(System.String strPassword) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).TestSqlServerConnect(strPassword);
        }

        /// <summary>
        /// The Int32 result allows more than two outcomes; it is passed back without any mapping on
        /// this side.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#TestDatabaseConnect")]
        public System.Int32 TestDatabaseConnect(System.String DatabaseName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).TestDatabaseConnect(DatabaseName);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetSQLServerVersion")]
        public System.String GetSQLServerVersion() 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetSQLServerVersion();
        }

        /// <summary>
        /// Takes a database name and an SQL string and returns the server's DataSet unchanged.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetUsersDataSet")]
        public System.Data.DataSet GetUsersDataSet(System.String DataBaseName, System.String strSql) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetUsersDataSet(DataBaseName, strSql);
        }

        /// <summary>
        /// Three-argument overload without a host name; BelmeRex.DataAccessProxy.DataAccess calls
        /// the four-argument form below instead.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetDirectLoad")]
        public System.Data.DataSet DataSetDirectLoad(System.String DataBaseName, System.String strTableName, System.String strSql) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetDirectLoad(DataBaseName, strTableName, strSql);
        }

        /// <summary>
        /// Sends the same SoapAction as the overload above; only the leading HostName argument
        /// tells the two apart. Business.Sys.User.HostName supplies that value when
        /// BelmeRex.Sys.DataAccess.SaveToXml calls this, and the returned DataSet is merged into
        /// one whose schema was loaded first.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetDirectLoad")]
        public System.Data.DataSet DataSetDirectLoad(System.String HostName, System.String DataBaseName, System.String strTableName, System.String strSql) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetDirectLoad(HostName, DataBaseName, strTableName, strSql);
        }

        /// <summary>
        /// Takes a host name but no database name, unlike the DataSetDirectLoad overloads.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetLoad")]
        public System.Data.DataSet DataSetLoad(System.String HostName, System.String strTableName, System.String strSql) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetLoad(HostName, strTableName, strSql);
        }

        /// <summary>
        /// The changed DataSet sits between host name and table name, unlike DataSetLoad where the
        /// table name comes second.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetSave")]
        public void DataSetSave(System.String HostName, System.Data.DataSet dsChange, System.String strTableName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetSave(HostName, dsChange, strTableName);
        }

        /// <summary>
        /// Three-argument form keyed by database name; the four-argument overload below shares its
        /// SoapAction.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetDirectSave")]
        public void DataSetDirectSave(System.String DataBaseName, System.Data.DataSet dsChange, System.String strTableName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetDirectSave(DataBaseName, dsChange, strTableName);
        }

        /// <summary>
        /// Argument order is host, database, DataSet, table, matching
        /// BelmeRex.DataAccessProxy.DataAccess.DataSetDirectSave one for one.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetDirectSave")]
        public void DataSetDirectSave(System.String HostName, System.String DataBaseName, System.Data.DataSet dsChange, System.String strTableName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetDirectSave(HostName, DataBaseName, dsChange, strTableName);
        }

        /// <summary>
        /// One of four Remoting save calls: two take a HostName, two a DataBaseName, and each pair
        /// has a plain and a Document variant with identical arguments.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetRemotingSave")]
        public void DataSetRemotingSave(System.String HostName, System.Data.DataSet dsChange, System.String MainTableName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetRemotingSave(HostName, dsChange, MainTableName);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetRemotingDocumentSave")]
        public void DataSetRemotingDocumentSave(System.String HostName, System.Data.DataSet dsChange, System.String MainTableName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetRemotingDocumentSave(HostName, dsChange, MainTableName);
        }

        /// <summary>
        /// DataBaseName replaces HostName as the first argument; otherwise this matches
        /// DataSetRemotingSave.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetRemotingDirectSave")]
        public void DataSetRemotingDirectSave(System.String DataBaseName, System.Data.DataSet dsChange, System.String MainTableName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetRemotingDirectSave(DataBaseName, dsChange, MainTableName);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#DataSetRemotingDirectDocumentSave")]
        public void DataSetRemotingDirectDocumentSave(System.String DataBaseName, System.Data.DataSet dsChange, System.String MainTableName) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).DataSetRemotingDirectDocumentSave(DataBaseName, dsChange, MainTableName);
        }

        /// <summary>
        /// Takes no arguments; the Int32 from the server is returned unchanged.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetIDENTITY")]
        public System.Int32 GetIDENTITY() 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetIDENTITY();
        }

        /// <summary>
        /// Host-name form of GetDBFieldValue below; the value comes back typed as System.Object and
        /// needs a cast at the caller.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetFieldValue")]
        public System.Object GetFieldValue(System.String HostName, System.String strSQL) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetFieldValue(HostName, strSQL);
        }

        /// <summary>
        /// Reached through BelmeRex.DataAccessProxy.DataAccess from
        /// BelmeRex.Sys.DataAccess.GetFieldValue, which returns the object as is and shows a
        /// message box on any exception.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetDBFieldValue")]
        public System.Object GetDBFieldValue(System.String DataBaseName, System.String strSQL) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetDBFieldValue(DataBaseName, strSQL);
        }

        /// <summary>
        /// Host-name form of ExecSQL; the Boolean result comes straight from the server.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#ExecuteSQL")]
        public System.Boolean ExecuteSQL(System.String HostName, System.String strSQL) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).ExecuteSQL(HostName, strSQL);
        }

        /// <summary>
        /// BelmeRex.Sys.DataAccess.ExecuteSQL and ParseExecuteSQL reach this call through
        /// BelmeRex.DataAccessProxy and ignore the Boolean, reporting only exceptions in a message
        /// box.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#ExecSQL")]
        public System.Boolean ExecSQL(System.String DataBaseName, System.String strSQL) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).ExecSQL(DataBaseName, strSQL);
        }

        /// <summary>
        /// Same arguments and return type as ExecSQL; only the method name and SoapAction differ on
        /// this side.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#ExecNoTranSQL")]
        public System.Boolean ExecNoTranSQL(System.String DataBaseName, System.String strSQL) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).ExecNoTranSQL(DataBaseName, strSQL);
        }

        /// <summary>
        /// Each element of objPara crosses the remoting channel as an argument, so it has to be
        /// serializable or marshal by reference.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#ExecuteSP")]
        public System.Boolean ExecuteSP(System.String HostName, System.String strSPName, System.String strParamNameList, System.Object[] objPara) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).ExecuteSP(HostName, strSPName, strParamNameList, objPara);
        }

        /// <summary>
        /// BelmeRex.Sys.DataAccess.ExecuteSP calls this through the proxy with its params array and
        /// shows its completion message whenever no exception is thrown; the Boolean returned here
        /// is not examined there.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#ExecSP")]
        public System.Boolean ExecSP(System.String DataBaseName, System.String strSPName, System.String strParamNameList, System.Object[] objPara) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).ExecSP(DataBaseName, strSPName, strParamNameList, objPara);
        }

        /// <summary>
        /// SheetDate travels as a plain string; nothing is parsed or checked on this side.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetSheetID")]
        public System.String GetSheetID(System.String HostName, System.String SheetName, System.String SheetDate) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetSheetID(HostName, SheetName, SheetDate);
        }

        /// <summary>
        /// Takes a SheetID in the third position where GetSheetID takes a SheetDate, and returns
        /// nothing.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#UndoSheetID")]
        public void UndoSheetID(System.String HostName, System.String SheetName, System.String SheetID) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).UndoSheetID(HostName, SheetName, SheetID);
        }

        /// <summary>
        /// Database-name form of GetSheetID; BelmeRex.DataAccessProxy.DataAccess.GetDBSheetID
        /// forwards to it unchanged.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetDBSheetID")]
        public System.String GetDBSheetID(System.String DatabaseName, System.String SheetName, System.String SheetDate) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetDBSheetID(DatabaseName, SheetName, SheetDate);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#UndoDBSheetID")]
        public void UndoDBSheetID(System.String DatabaseName, System.String SheetName, System.String SheetID) 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).UndoDBSheetID(DatabaseName, SheetName, SheetID);
        }

        /// <summary>
        /// Returns a string, while GetSerialNumber below returns an Int64 for the same two
        /// arguments.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetTableID")]
        public System.String GetTableID(System.String HostName, System.String strTableName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetTableID(HostName, strTableName);
        }

        /// <summary>
        /// The Int64 return allows values beyond the Int32 range; it is passed back unconverted.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetSerialNumber")]
        public System.Int64 GetSerialNumber(System.String HostName, System.String strTableName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetSerialNumber(HostName, strTableName);
        }

        /// <summary>
        /// Database-name form of GetTableID, forwarded by
        /// BelmeRex.DataAccessProxy.DataAccess.GetDBTableID.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetDBTableID")]
        public System.String GetDBTableID(System.String DataBaseName, System.String strTableName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetDBTableID(DataBaseName, strTableName);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.DataAccess/BelmeRex.DataAccessRemotingObject#GetDBSerialNumber")]
        public System.Int64 GetDBSerialNumber(System.String DataBaseName, System.String strTableName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.DataAccess) _tp).GetDBSerialNumber(DataBaseName, strTableName);
        }

    }

    [SoapType(XmlTypeNamespace="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject/BelmeRex.DataAccessRemotingObject%2C%20Version%3D1.0.2078.23916%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3D967f6a50b1821c07", XmlNamespace="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject/BelmeRex.DataAccessRemotingObject%2C%20Version%3D1.0.2078.23916%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3D967f6a50b1821c07")]
    public sealed class User : RemotingClientProxy {
    
		/// <summary>
		/// Builds its URL like the DataAccess constructor but reads the directory through
		/// DataAccess.VirtualDirectory and ends with /User.soap.
		/// Business.Sys.DataAccess.IsRemotingConnect constructs it with the RemotingUrl setting and
		/// counts any exception from construction or the test call as not connected.
		/// </summary>
		public User(string url) {
			string temp = "http://";
			if(url.StartsWith("http://")) {
				temp = url;
			} else {
				temp += url;
			}
			temp = temp.Trim();
			if(temp.EndsWith("/")) {
				temp += DataAccess.VirtualDirectory;
			} else {
				temp = temp + "/" + DataAccess.VirtualDirectory;
			}
			temp += "/User.soap";
			ConfigureProxy(this.GetType(), temp);
			// Skipped when ConfigureProxy has already set _tp; otherwise the object from Connect
			// is kept for every call below.
			if (_tp == null) _tp = System.Runtime.Remoting.RemotingServices.Connect(this.GetType(), temp);
		}

        public object RemotingReference 
        {
            get { 
                return _tp; 
            }
        }
        
        /// <summary>
        /// The value is produced by the remote object, not by the local clock.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#GetServerSystemDateTime")]
        public System.DateTime GetServerSystemDateTime() 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).GetServerSystemDateTime();
        }

        /// <summary>
        /// Seven arguments go through in order, the last a Boolean IsPos; the Boolean result comes
        /// straight from the server.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#ServerLogin")]
        public System.Boolean ServerLogin(System.String UserId, System.String UserCode, System.String UserName, System.String HostName, System.String IPAddress, System.String DataBaseName, System.Boolean IsPos) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).ServerLogin(UserId, UserCode, UserName, HostName, IPAddress, DataBaseName, IsPos);
        }

        /// <summary>
        /// Identical argument list to ServerLogin; only the method name and SoapAction differ on
        /// this side.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#WebServerLogin")]
        public System.Boolean WebServerLogin(System.String UserId, System.String UserCode, System.String UserName, System.String HostName, System.String IPAddress, System.String DataBaseName, System.Boolean IsPos) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).WebServerLogin(UserId, UserCode, UserName, HostName, IPAddress, DataBaseName, IsPos);
        }

        /// <summary>
        /// Takes only a host name, the same single argument UserRenewal takes below.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#ServerLogout")]
        public System.Boolean ServerLogout(System.String HostName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).ServerLogout(HostName);
        }

        /// <summary>
        /// Business.Sys.DataAccess.IsRemotingConnect calls this and turns a thrown exception into
        /// false, so to its callers an unreachable server and a false reply look the same.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#TestRemotingConnect")]
        public System.Boolean TestRemotingConnect() 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).TestRemotingConnect();
        }

        /// <summary>
        /// Returns an untyped ArrayList, so callers must cast each item to whatever type the server
        /// put in.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#GetUserList")]
        public System.Collections.ArrayList GetUserList() 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).GetUserList();
        }
  
        /// <summary>
        /// Takes one database name; the Int32 count is returned unchanged.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#GetLoginUserCount")]
        public System.Int32 GetLoginUserCount(System.String DatabaseName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).GetLoginUserCount(DatabaseName);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#GetDatabaseRemark")]
        public System.String GetDatabaseRemark(System.String DataBaseName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).GetDatabaseRemark(DataBaseName);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#GetDatabaseNameList")]
        public System.Collections.ArrayList GetDatabaseNameList() 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).GetDatabaseNameList();
        }

        /// <summary>
        /// AddDatabaseName and AddNewDatabaseName take the same two strings and return a Boolean;
        /// on this side only the method name tells them apart.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#AddDatabaseName")]
        public System.Boolean AddDatabaseName(System.String DataBaseName, System.String Remark) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).AddDatabaseName(DataBaseName, Remark);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#AddNewDatabaseName")]
        public System.Boolean AddNewDatabaseName(System.String DataBaseName, System.String Remark) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).AddNewDatabaseName(DataBaseName, Remark);
        }

        /// <summary>
        /// Same two arguments as the add calls; the Boolean result is the server's.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#EditDatabaseName")]
        public System.Boolean EditDatabaseName(System.String DataBaseName, System.String Remark) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).EditDatabaseName(DataBaseName, Remark);
        }

        /// <summary>
        /// Needs only the name, unlike the add and edit calls that also take a remark.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#RemoveDatabaseName")]
        public System.Boolean RemoveDatabaseName(System.String DataBaseName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).RemoveDatabaseName(DataBaseName);
        }

        /// <summary>
        /// Takes a database name plus service name and a remark; RemoveService below takes the same
        /// pair without the remark.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#AddService")]
        public System.Boolean AddService(System.String DatabaseName, System.String ServiceName, System.String Remark) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).AddService(DatabaseName, ServiceName, Remark);
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#RemoveService")]
        public System.Boolean RemoveService(System.String DatabaseName, System.String ServiceName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).RemoveService(DatabaseName, ServiceName);
        }

        /// <summary>
        /// Takes no arguments and returns nothing, so a caller learns of failure only through an
        /// exception.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#ClearAllService")]
        public void ClearAllService() 
        {
            ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).ClearAllService();
        }

        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#UserRenewal")]
        public System.Boolean UserRenewal(System.String HostName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).UserRenewal(HostName);
        }

        /// <summary>
        /// FileName goes as a plain string and the DataSet comes back from the server; SetOption
        /// below sends a DataSet with the same kind of file name.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#GetOption")]
        public System.Data.DataSet GetOption(System.String FileName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).GetOption(FileName);
        }

        /// <summary>
        /// The DataSet comes before FileName; the Boolean result is the server's.
        /// </summary>
        [SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/BelmeRex.DataAccessRemotingObject.User/BelmeRex.DataAccessRemotingObject#SetOption")]
        public System.Boolean SetOption(System.Data.DataSet ds, System.String FileName) 
        {
            return ((BelmeRex.WebServiceDataAccessRemotingObject.User) _tp).SetOption(ds, FileName);
        }

    }
}
