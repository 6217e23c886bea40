/*
 * Imports rows from an XML DataSet file into a SQL Server database by building INSERT statements
 * as text. The constructor loads and checks the file through ValidatePipeFile, which compares the
 * file's Version row with the database's Version table, and then drops TablesDefine entries whose
 * main table is empty. DataPipeIn finds the TablesDefine rows for one table, checks their
 * excluded-column list and calls ImportDataFromRelation. That method walks the DataSet relations
 * recursively and writes each table with SaveDataRecord when allowdomain is set, otherwise with
 * FormSaveDataRecord. MainName, TableType, allowchild, sRelation and NewSheetID are shared between
 * these calls, so DataPipeIn is the entry point after construction.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using BelmeRex.DataAccessProxy;
using BelmeRex.XBackup;

namespace BelmeRex.Sys
{
	public class DataIn
	{
		/// <summary>
		/// Static, so all instances share it; the constructor clears it on a parameter, validation
		/// or load failure, and callers read it to learn whether the file opened.
		/// </summary>
		public static bool OpenSuecced=true;
		/// <summary>
		/// Holds the whole file, read with its schema, so the primary keys and DataRelations that
		/// the import walks come from the file itself.
		/// </summary>
		DataSet PipeDS=new DataSet();
		DataSet TempDS=new DataSet();
		/// <summary>
		/// Visited "child,parent;" pairs for one recursive walk; DataPipeIn resets it per table so
		/// each relation is followed at most once and tables related in both directions do not
		/// recurse forever.
		/// </summary>
		string sRelation=null;
		/// <summary>
		/// AllowChild text; a child relation is followed only when "Parent-Child" occurs in it, and
		/// it is set to empty when the column is null, which blocks every child relation.
		/// </summary>
		string allowchild=null;
		
		DataAccessProxy.DataAccess da=new DataAccessProxy.DataAccess();
		public string infile="";
		public string indatabase="";
		public bool allowdomain;
		
		/// <summary>
		/// Last non-null MianName read in DataPipeIn; SaveDataRecord compares table names with it
		/// and with it plus "Detail" or "子表" to spot the main table and its detail tables.
		/// </summary>
		string MainName=null;
		string NewSheetID="";
		/// <summary>
		/// Type column of the matched definition row; the trimmed value "表单" turns on sheet-number
		/// generation in SaveDataRecord.
		/// </summary>
		string TableType="";
		Wait waitin=new Wait();
		/// <summary>
		/// Rejects empty arguments, then loads the file and marks every TablesDefine row IsIn
		/// "True". A row is flipped to "false" only when its MianName table is present in the file
		/// but has no rows; tables absent from the file keep "True". Any exception is shown and
		/// clears OpenSuecced.
		/// </summary>
		public DataIn(string filename,string databasename,bool AllowDoMain)
		{
			if(filename==null|| filename==""||databasename==null || databasename=="")
			{
				MessageBox.Show("数据导入文件参数错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				OpenSuecced=false;
			}
			else
			{
				infile=filename;
				indatabase=databasename;
				allowdomain=AllowDoMain;
				try
				{
					if(!ValidatePipeFile(indatabase,infile))
					{
						OpenSuecced=false;
						return;
					}
					foreach (DataRow r in PipeDS.Tables["TablesDefine"].Rows)
					{
						r["IsIn"]="True";
						if (PipeDS.Tables.Contains(r["MianName"].ToString()))
							if (PipeDS.Tables[r["MianName"].ToString()].Rows.Count==0)
								r["IsIn"]="false";
					}

					// Rows are gathered with Select and removed afterwards, because removing them
					// inside the foreach over Rows would break that enumeration; the filter
					// matches the lowercase "false" written above.
					DataRow[] rs=PipeDS.Tables["TablesDefine"].Select("IsIn = 'false'");
					foreach(DataRow sr in rs)
						PipeDS.Tables["TablesDefine"].Rows.Remove(sr);
				}
				catch(System.Exception et)
				{
					Application.DoEvents();
					MessageBox.Show(et.Message, "数据文件导入错误",  MessageBoxButtons.OK,MessageBoxIcon.Information);
					OpenSuecced=false;
				}
			}
		}
		
	
		/// <summary>
		/// Reads the file into PipeDS with its schema and requires non-empty TablesDefine and
		/// Version tables. Column 2 of the first Version row must equal the database's VersionName
		/// ignoring case, and column 1 must equal its Version exactly. These columns are read by
		/// position, so the file's column order matters. Any exception gives one generic message
		/// and false.
		/// </summary>
		public bool ValidatePipeFile(string DatabaseName,string filename)
		{
			if (filename==null|| filename=="") return false;
			try
			{
				if (!File.Exists(filename)) 
				{
					MessageBox.Show("数据传输定义文件"+filename+"丢失","数据传输失败",  MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				PipeDS.ReadXml(filename,XmlReadMode.ReadSchema);

				if (PipeDS.Tables.Count==0)
				{
					MessageBox.Show("数据传输文件读取错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				if (!PipeDS.Tables.Contains("TablesDefine")
					||!PipeDS.Tables.Contains("Version"))
				{
					MessageBox.Show("数据传输文件定义错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}

				if (PipeDS.Tables["TablesDefine"].Rows.Count==0
					||PipeDS.Tables["Version"].Rows.Count==0)
				{
					MessageBox.Show("数据传输文件定义错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
	
				if(PipeDS.Tables["Version"].Rows[0][2].GetType()==typeof(System.DBNull))
				{
					MessageBox.Show("数据传输文件版本定义错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}

				string versionname=PipeDS.Tables["Version"].Rows[0][2].ToString().ToLower();
				// A null result, for example an empty Version table in the database, counts as a
				// conflict just like a different value.
				object dbversion=da.GetDBFieldValue(DatabaseName,"Select top 1 VersionName From Version");
				if (dbversion==null || dbversion.ToString().ToLower()!=versionname) 
				{
					MessageBox.Show("数据传输文件版本与当前数据库版本冲突", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}

				if(PipeDS.Tables["Version"].Rows[0][1].GetType()==typeof(System.DBNull))
				{
					MessageBox.Show("数据传输文件版本定义错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}

				string version=PipeDS.Tables["Version"].Rows[0][1].ToString();
				dbversion=da.GetDBFieldValue(DatabaseName,"Select top 1 Version From Version");
				if (dbversion==null || dbversion.ToString()!=version) 
				{
					MessageBox.Show("数据传输文件版本与当前数据库版本冲突", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				return true;			
			}
			catch
			{
				MessageBox.Show("数据传输文件读取错误");
				return false;
			}
		}

		/// <summary>
		/// Counts user tables (xtype 'U') in sysobjects with exactly this name and succeeds only
		/// when the count reads "1". Single quotes are doubled so the name stays inside the SQL
		/// literal. It shows its own message before returning false.
		/// </summary>
		public bool ValidateTableExist(string DatabaseName,string tablename)
		{
			if (tablename==null || tablename=="") 
			{
				MessageBox.Show("数据表结构验证参数错误", "数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			try
			{
				object o=da.GetDBFieldValue(DatabaseName,"Select Count(*) From sysobjects Where Name ='"+tablename.Replace("'","''")+"' And xtype = 'U'"); 
				if(o.ToString()=="1") return true;
				MessageBox.Show("数据表"+tablename+"的结构在当前数据库中不存在","数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			catch(System.Exception et)
			{
				MessageBox.Show(et.Message,"数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
		}
	
		
		/// <summary>
		/// Confirms the table first (ValidateTableExist shows its own message), then reads the
		/// table's object id and counts syscolumns rows with that name and id. That is three
		/// queries per call, and the save methods call it for each column.
		/// </summary>
		public bool ValidateColumnExist(string DatabaseName,string tablename, string colname)
		{
			if (colname==null || colname=="" || tablename==null || tablename=="") 
			{
				MessageBox.Show("数据列结构验证参数错误", "数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			try
			{
				if (ValidateTableExist(DatabaseName,tablename))
				{
					object o=da.GetDBFieldValue(DatabaseName,"Select id From sysobjects Where Name ='"+tablename.Replace("'","''")+"' And xtype = 'U'"); 
					int tableid=Convert.ToInt32(o);
					o=da.GetDBFieldValue(DatabaseName,"Select Count(*) From syscolumns Where Name ='"+colname.Replace("'","''")+"' And id = "+tableid.ToString()); 
					if(o.ToString()=="1") return true;
					MessageBox.Show("数据列"+colname+"在当前数据库结构中不存在","数据传输文件错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				return false;
			}
			catch(System.Exception et)
			{
				MessageBox.Show(et.Message);
				return false;
			}
		}


		/// <summary>
		/// Imports one table named in TablesDefine, together with its related tables. It shows the
		/// wait window, optionally checks the domain, handles every definition row whose MianName
		/// equals tablename, and reports completion when bMessage is set.
		/// </summary>
		public bool DataPipeIn(string tablename,bool bMessage)
		{
			if (tablename==null || tablename=="") 
			{
				MessageBox.Show("数据导入单据名称参数错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}

			try
			{
				Application.DoEvents();
				waitin.ShowText="导入数据--表 "+tablename;
				waitin.Show();

				
				// Without allowdomain, the file's DomainName is read from the Version table and an
				// equal database DomainName stops the import.
				if (!allowdomain)
				{
					if(PipeDS.Tables["Version"].Rows[0]["DomainName"].GetType()==typeof(System.DBNull))
					{
						MessageBox.Show("数据传输定义文件版本定义错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					string domainname=PipeDS.Tables["Version"].Rows[0]["DomainName"].ToString();
					object dbdomainname=da.GetDBFieldValue(indatabase,"Select top 1 DomainName From Version");
					if (dbdomainname.ToString()==domainname) 
					{
						MessageBox.Show("数据传输定义文件域名与当前数据库域名冲突", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
				}
				Application.DoEvents();

				string headch="";
				foreach (DataRow r in PipeDS.Tables["TablesDefine"].Rows)
				{
					string isin="0";
					string ncol=null;
					// MainName changes only on a non-null MianName, so a row with a null name
					// keeps the previous row's value.
					if(r["MianName"].GetType()!=typeof(System.DBNull))
						MainName=r["MianName"].ToString();
					
					// Every matching definition row is processed, not only the first; headch keeps
					// the last one's display name.
					if (MainName==tablename) 
					{
						if(r["ChinessName"].GetType()!=typeof(System.DBNull))
							headch=r["ChinessName"].ToString();
						if(MainName==null || MainName=="") 
						{
							MessageBox.Show("数据文件主表名丢失", "提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
							return false;
						}
						if(r["IsIn"].GetType()!=typeof(System.DBNull))
							isin=r["IsIn"].ToString();
						if(r["NOutColumns"].GetType()!=typeof(System.DBNull))
							ncol = r["NOutColumns"].ToString();
						if(r["AllowChild"].GetType()!=typeof(System.DBNull))
							allowchild=r["AllowChild"].ToString();
						else allowchild="";
						if(r["Type"].GetType()!=typeof(System.DBNull))
							TableType=r["Type"].ToString();
						// Only the exact text "True" imports; a null IsIn leaves "0", so that row
						// is skipped.
						if (isin=="True")
						{	
							if (ncol!=null && ncol.Trim()!="") 
							{
								// NOutColumns holds comma-separated "Table.Column" pairs, e.g.
								// "Order.Memo,OrderDetail.Note"; each must split into exactly two
								// parts and exist in the database, or the import stops.
								string[] ncosa=ncol.Split(',');
								foreach (string s in ncosa)
								{
									string[] ncos=s.Split('.');
									if (ncos.Length!=2)
									{
										MessageBox.Show("数据文件传输内容定义错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
										return false;
									}
									if (!ValidateColumnExist(indatabase,ncos[0],ncos[1]))
									{
										MessageBox.Show("数据文件传输内容定义错误", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
										return false;
									}
								}	
							}
							sRelation="";
							if (!ImportDataFromRelation(indatabase,MainName,ncol))  return false;
						}
					}
				}


				if (bMessage) 
				{
				
					Application.DoEvents();
					if (TableType.Trim()=="表单")
						MessageBox.Show("数据导入完成，在账套"+indatabase+"中导入的"+headch+"单据号为："+NewSheetID, "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
					else MessageBox.Show("数据导入完成，在账套"+indatabase+"中导入"+headch, "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
				return true;
			}
			catch(System.Exception et)
			{
				MessageBox.Show(et.Message, "数据导入错误",  MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			finally 
			{
				// Runs on every exit, including the early returns inside the try, so the wait
				// window is never left showing.
				waitin.Hide();
			}
		}

		/// <summary>
		/// Writes the parent tables first, so referenced rows exist, then maintable, then the child
		/// tables listed in allowchild. Both loops record the same "child,parent" key. Example:
		/// Order with child OrderDetail and allowchild "Order-OrderDetail". Order has no parents
		/// and is saved; "OrderDetail,Order;" is recorded and OrderDetail is recursed into. Its
		/// parent relation to Order is found in sRelation and skipped, and OrderDetail is saved.
		/// Any false result ends the walk.
		/// </summary>
		public bool ImportDataFromRelation(string DatabaseName, string maintable ,string ncol) 
		{
			if(maintable==null || maintable=="") 
			{
				MessageBox.Show("表单名称非法", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			} 
			try
			{
			
				DataRelationCollection ParentRelations = PipeDS.Tables[maintable].ParentRelations;
				DataRelationCollection ChildRelations = PipeDS.Tables[maintable].ChildRelations;
				if(ParentRelations.Count!=0)
				{
					foreach ( DataRelation relation in ParentRelations)			
					{
						if(sRelation.IndexOf(relation.ChildTable.TableName+","+relation.ParentTable.TableName)!=-1)
							continue;
						else
						{
							sRelation=sRelation+relation.ChildTable.TableName+","+relation.ParentTable.TableName+";";
							if(!ImportDataFromRelation(DatabaseName,relation.ParentTable.TableName,ncol))
								return false;
						}
						
					}
				} 

				// The allowdomain path may give the main table a new sheet number; the other path
				// copies the rows as they are.
				if (allowdomain) 
				{
					if (!SaveDataRecord(DatabaseName,PipeDS.Tables[maintable],ncol)) return false;
				}
				else if (!FormSaveDataRecord(DatabaseName,PipeDS.Tables[maintable],ncol)) return false;
		
				if(ChildRelations.Count!=0)
				{
					foreach ( DataRelation relation in ChildRelations)
					{
						if(allowchild.IndexOf(relation.ParentTable.TableName+"-"+relation.ChildTable.TableName)==-1)
							continue;
						else
						{
							if(sRelation.IndexOf(relation.ChildTable.TableName+","+relation.ParentTable.TableName)!=-1)
								continue;
							else
							{
								sRelation=sRelation+relation.ChildTable.TableName+","+relation.ParentTable.TableName+";";
								if(!ImportDataFromRelation(DatabaseName,relation.ChildTable.TableName,ncol))
									return false;
							}
						}
					}
				} 
				return true;

			}
			catch(System.Exception et)
			{
				MessageBox.Show(et.Message,"提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
		}

		/// <summary>
		/// Inserts the rows of dt that are not already in the database and returns true for an
		/// empty table without querying. Excluded columns for this table become a marker string:
		/// "Order.Memo,Order.Flag" for table Order gives ",Memo,,Flag,", and a column is excluded
		/// when ",Name," occurs in it.
		/// </summary>
		public bool SaveDataRecord(string DatabaseName, DataTable dt, string ncol)
		{
			if (dt.TableName==null || dt.TableName=="") 
			{
				MessageBox.Show("导入数据表名非法", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			else if (!PipeDS.Tables.Contains(dt.TableName))
			{
				MessageBox.Show("导入数据表名非法", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			} 

			try
			{
				if (dt.Columns.Count==0 || dt.Rows.Count==0) return true;
				if (!ValidateTableExist(DatabaseName,dt.TableName)) return false;
				
				string applycol="";
				if (ncol!=null && ncol.Trim()!="") 
				{
					string[] ncosa=ncol.Split(',');
					if (ncosa.Length!=0) 
					{
						foreach (string s in ncosa)
						{
							string[] ncos=s.Split('.');
							if (ncos.Length==2 && ncos[0]==dt.TableName)
								applycol+=","+ncos[1]+",";
						}
					}
				}


				string sql="";
				string insertsql="Insert Into "+dt.TableName+" ( ";
				
				for (int row=0;row<dt.Rows.Count;row++)
				{
					Application.DoEvents();
					waitin.ShowText="数据导入--表 "+dt.TableName+"， 当前记录 "+Convert.ToString(row+1);
					string v="";
					// Only the first primary-key column is used for the existence check.
					String pm=dt.PrimaryKey.Length==0 ? "" : dt.PrimaryKey[0].ColumnName;
					// By operator precedence this is !allowdomain || (A && B). The duplicate check
					// is skipped only for the "表单" main table and for its Detail or 子表 table,
					// whose rows are always inserted.
					if (!allowdomain  ||
						(dt.TableName!=MainName || TableType.Trim()!="表单") &&
						(dt.TableName!=MainName+"Detail" && dt.TableName!=MainName+"子表"))
					{
						if (pm==null || pm=="")
						{
							MessageBox.Show("导入数据表"+dt.TableName+"没有主键定义",  "提示",  MessageBoxButtons.OK,MessageBoxIcon.Information);
							return false;
						}
						if(dt.Rows[row][pm].GetType()==typeof(System.DBNull))
						{
							MessageBox.Show("导入数据表"+dt.TableName+"主键值为空",  "提示",  MessageBoxButtons.OK,MessageBoxIcon.Information);
							return false;
						}
						if (!ValidateColumnExist(DatabaseName,dt.TableName,pm)) return false;
						// String, DateTime and Guid keys are quoted with their single quotes
						// doubled, e.g. O'1 becomes 'O''1'; other key types are inserted as raw
						// text.
						if(dt.Columns[pm].DataType==typeof(System.String) || 
							dt.Columns[pm].DataType==typeof(System.DateTime) || 
							dt.Columns[pm].DataType==typeof(System.Guid) 
							)
							sql="select count(*) From "+dt.TableName+" where "+pm+" = '"+dt.Rows[row][pm].ToString().Replace("'","''")+"'";
						else sql="select count(*) From "+dt.TableName+" where "+pm+" = "+dt.Rows[row][pm].ToString();
						// A row whose key already exists is skipped, not updated.
						if (Convert.ToInt32(da.GetDBFieldValue(DatabaseName,sql))>0)
						{
							continue;
						}
					}
					
					sql="";
					insertsql="Insert Into "+dt.TableName+" ( ";

					// Each row builds its own column list because it leaves out excluded columns,
					// the detail table's first key column, null values and columns the database
					// table lacks. Unlike FormSaveDataRecord, a missing column is skipped instead
					// of stopping the import.
					foreach (DataColumn dc in dt.Columns) 
						if (applycol.IndexOf(","+dc.ColumnName+",")==-1)
							if( (dt.TableName==MainName+"Detail" || dt.TableName==MainName+"子表") 
								&& dc.ColumnName==dt.PrimaryKey[0].ColumnName) continue;
							else if(dt.Rows[row][dc.ColumnName]==null ||             
								dt.Rows[row][dc.ColumnName].GetType()==typeof(System.DBNull)) continue;
							else if (!ValidateColumnExist(DatabaseName,dt.TableName,dc.ColumnName)) continue;
							else
							{
								object rv;
								// For the "表单" main table's key column, GetDBSheetID supplies a
								// new number for today. Detail rows in PipeDS holding the old key
								// are rewritten to it. The detail table is saved after the main
								// table in the recursion, so its rows then carry the new number.
								// Only the first detail table with that column is rewritten.
								if (allowdomain && dt.TableName==MainName && dc.ColumnName==dt.PrimaryKey[0].ColumnName &&TableType.Trim()=="表单")
								{
									string today=DateTime.Today.ToString();
									rv=da.GetDBSheetID(DatabaseName,MainName,today);
									NewSheetID=rv.ToString();
									
									foreach (DataTable subdt in PipeDS.Tables)
										if (subdt.TableName==dt.TableName+"Detail" || subdt.TableName==dt.TableName+"子表")
											if (subdt.Columns.Contains(dc.ColumnName))
											{
												foreach (DataRow r in subdt.Rows)
													if (r[dc.ColumnName].ToString()==dt.Rows[row][dc.ColumnName].ToString()) r[dc.ColumnName]=rv.ToString();
												break;
											}

								}
								else rv=dt.Rows[row][dc.ColumnName];
								if (dt.TableName==MainName+"Detail" || dt.TableName==MainName+"子表") 
								{
									if (applycol.IndexOf(","+dc.ColumnName+",")==-1
										&& dc.ColumnName!=dt.PrimaryKey[0].ColumnName) insertsql+=dc.ColumnName+",";
								}
								else if (applycol.IndexOf(","+dc.ColumnName+",")==-1) insertsql+=dc.ColumnName+",";
								// Strings get ';' turned into ':' and quotes doubled. Dates use an
								// invariant yyyy-MM-ddTHH:mm:ss.fff form that does not depend on
								// regional settings. Booleans become 0 or 1, and other types use
								// ToString with ';' replaced.
								switch (dc.DataType.ToString())
								{
									case "System.String":
										v+=" '"+rv.ToString().Replace(";",":").Replace("'","''")+"',";
										break;
									case "System.Guid":
										v+=" '"+rv.ToString()+"',";
										break;
									case "System.DateTime":	
										v+=" '"+Convert.ToDateTime(rv).ToString("yyyy-MM-ddTHH:mm:ss.fff",System.Globalization.DateTimeFormatInfo.InvariantInfo)+"',";
										break;
									case "System.Boolean":	
										v+=" "+Convert.ToInt16(rv).ToString()+",";
										break;
									default:
										v+=" "+rv.ToString().Replace(";",":")+",";
										break;
								}
							}

					
					// Trailing commas are trimmed from both lists, giving e.g. "Insert Into T (
					// a,b ) Values (  'x', 1 )".
					sql=insertsql.TrimEnd(',')+ " ) Values ( " + v.TrimEnd(',')+" ) ";
					da.ExecSQL(DatabaseName,sql);
				}
				return true;
			}
			catch(System.Exception et)
			{
				MessageBox.Show(et.Message,"提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
		}

		/// <summary>
		/// Unlike SaveDataRecord, it builds one column list for all rows from every non-excluded
		/// column, and a column missing from the database aborts the whole table. It always
		/// requires a primary key and skips rows whose key exists. Null values are written as the
		/// literal null so each row's values line up with the fixed column list. Strings keep their
		/// ';' characters.
		/// </summary>
		public bool FormSaveDataRecord(string DatabaseName, DataTable dt,string ncol)
		{
			if (dt.TableName==null || dt.TableName=="") 
			{
				MessageBox.Show("导入数据表名非法", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			else if (!PipeDS.Tables.Contains(dt.TableName))
			{
				MessageBox.Show("导入数据表名非法", "提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			} 

			try
			{
				if (dt.Columns.Count==0 || dt.Rows.Count==0) return true;
				if (!ValidateTableExist(DatabaseName,dt.TableName)) return false;
				string sql="";
				string insertsql="Insert Into "+dt.TableName+" ( ";
				
				string applycol="";
				if (ncol!=null && ncol.Trim()!="") 
				{
					string[] ncosa=ncol.Split(',');
					if (ncosa.Length!=0) 
					{
						foreach (string s in ncosa)
						{
							string[] ncos=s.Split('.');
							if (ncos.Length==2 && ncos[0]==dt.TableName)
								applycol+=","+ncos[1]+",";
						}
					}
				}

				foreach (DataColumn dc in dt.Columns) 
					if (applycol.IndexOf(","+dc.ColumnName+",")==-1)
					{
						if (!ValidateColumnExist(DatabaseName,dt.TableName,dc.ColumnName)) return false;
						insertsql+=dc.ColumnName+",";
					}
				// Drops the last comma of the column list and appends the shared Values prefix
				// that each row's text starts from.
				insertsql=insertsql.Substring(0,insertsql.Length-1)+" ) Values ( " ;
					
				for (int row=0;row<dt.Rows.Count;row++)
				{
					Application.DoEvents();
					string v=insertsql;
					String pm=dt.PrimaryKey.Length==0 ? "" : dt.PrimaryKey[0].ColumnName;
					if (pm==null || pm=="")
					{
						MessageBox.Show("导入数据表"+dt.TableName+"没有主键定义",  "提示",  MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					if(dt.Rows[row][pm].GetType()==typeof(System.DBNull))
					{
						MessageBox.Show("导入数据表"+dt.TableName+"主键值为空",  "提示",  MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					if (!ValidateColumnExist(DatabaseName,dt.TableName,pm)) return false;
					if(dt.Columns[pm].DataType==typeof(System.String) || 
						dt.Columns[pm].DataType==typeof(System.DateTime) || 
						dt.Columns[pm].DataType==typeof(System.Guid) 
						)
						sql="select count(*) From "+dt.TableName+" where "+pm+" = '"+dt.Rows[row][pm].ToString().Replace("'","''")+"'";
					else sql="select count(*) From "+dt.TableName+" where "+pm+" = "+dt.Rows[row][pm].ToString();
					if (Convert.ToInt32(da.GetDBFieldValue(DatabaseName,sql))>0)
					{
						continue;
					}
					foreach (DataColumn dc in dt.Columns) 
						if (applycol.IndexOf(","+dc.ColumnName+",")==-1)
						if(dt.Rows[row][dc.ColumnName].GetType()==typeof(System.DBNull)) v=v+" null, ";
						else
						{
							object rv=dt.Rows[row][dc.ColumnName];
							switch (dc.DataType.ToString())
							{
								case "System.String":
									v=v+" '"+rv.ToString().Replace("'","''")+"', ";
									break;
								case "System.Guid":
									v=v+" '"+rv.ToString()+"', ";
									break;
								case "System.DateTime":	
									v=v+" '"+Convert.ToDateTime(rv).ToString("yyyy-MM-ddTHH:mm:ss.fff",System.Globalization.DateTimeFormatInfo.InvariantInfo)+"', ";
									break;
								case "System.Boolean":	
									v=v+" "+Convert.ToInt16(rv).ToString()+", ";
									break;
								default:
									v=v+" "+rv.ToString()+", ";
									break;
							}
						}
					
					// Cuts the trailing ", " left by the last value before closing the statement.
					sql=v.Substring(0,v.Length-2) + " ) ";
					da.ExecSQL(DatabaseName,sql);
				}
				return true;
			}
			catch(System.Exception et)
			{
				MessageBox.Show(et.Message,"提示", MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}

		}
	}
}
