/*
 * Exports a sheet's rows, and the rows related to them, from a database into an XML data file. The
 * export is driven by the exchange definition DataPipe.xml and a per-table schema under PipeXsd.
 * Pipeout resets the shared PipeDS and TempDS and checks the definition file and its version
 * against the database. It then calls DataPipeOut, which loads the schema, fetches the main
 * table's rows and walks parent and child relations recursively, importing only rows linked to
 * rows already in PipeDS, before writing PipeDS with its schema under Data. DataPipeOutSingle
 * chains such an export with an import into a second database, and static helpers copy, compress
 * and expand file streams.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using Business.Sys;
using BelmeRex.XBackup;

namespace BelmeRex.Sys
{
	/// <summary>
	/// 数据导出
	/// </summary>
	public class DataOut
	{
		#region 定义变量

		/// <summary>
		/// Accumulates the definition tables, the Version row and every exported row;
		/// ValidatePipeFile and DataPipeOut fill it and it is written as the output file, so it
		/// must be reset between exports.
		/// </summary>
		private DataSet PipeDS = new DataSet();
		/// <summary>
		/// Loaded once in the constructor and changed only by InitDefineDS merging PipeDS into it.
		/// </summary>
		private DataSet DefineDS = new DataSet();
		/// <summary>
		/// Holds the latest query result; GetDataFromSQL replaces it on each call, so its rows are
		/// imported into PipeDS before the next query.
		/// </summary>
		private DataSet TempDS = new DataSet();
		/// <summary>
		/// Semicolon-terminated list of relation names already followed, such as "R1;R2;";
		/// GetDataFromRelation checks it so each relation is followed once, which keeps the
		/// recursion from cycling between a parent and a child.
		/// </summary>
		private string sRelation = null;
		/// <summary>
		/// AllowChild text of the current TablesDefine row; a child relation is followed only when
		/// this text contains "Parent-Child" for its two tables.
		/// </summary>
		private string allowchild = null;
		private DataAccessProxy.DataAccess da = new DataAccessProxy.DataAccess();
		/// <summary>
		/// Progress window shown for the whole of DataPipeOut and updated with the current table
		/// and record number.
		/// </summary>
		private Wait waitout = new Wait();
		#endregion

		/// <summary>
		/// 构造方法
		/// </summary>
		public DataOut()
		{
			// ReadXml throws if the file is absent, so constructing DataOut requires DataPipe.xml
			// in the startup folder.
			DefineDS.ReadXml(Application.StartupPath + @"\DataPipe.xml",XmlReadMode.ReadSchema);
		}

		/// <summary>
		/// 数据导出程序
		/// </summary>
		public void Pipeout(string DatabaseName,string sheetname,string fsql,bool message)
		{
			// Reset drops tables, relations and rows, so nothing from an earlier export leaks into
			// this one.
			PipeDS.Reset();
            TempDS.Reset();
			// Besides validating, this loads the definition into PipeDS; DataPipeOut depends on
			// the TablesDefine and Version tables it brings.
			if(!this.ValidatePipeFile(DatabaseName,Application.StartupPath + @"\DataPipe.xml")) return;
			if(this.DataPipeOut(DatabaseName,sheetname,fsql))
			{
				// Failures have already shown their own message boxes, so this box appears only on
				// success and only when message is true.
				if(message) MessageBox.Show("数据文件"+Application.StartupPath+@"\Data\"+sheetname+".xml导出完成","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			// Cleared after the file is written so the instance holds no rows between calls.
			PipeDS.Reset();
			TempDS.Reset();
		}

		/// <summary>
		/// 检验数据交换定义文件的有效性
		/// </summary>
		public bool ValidatePipeFile(string DatabaseName,string filename)
		{
			// Every failing check shows its own message and returns false, so callers only need
			// the boolean.
			if(filename == null || filename =="") return false;
			else
			{
				try
				{
					if(!File.Exists(filename)) 
					{  
						MessageBox.Show("数据传输定义文件"+ filename + "丢失","数据传输失败",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					// Adds the definition's tables into PipeDS, which Pipeout has just reset.
					PipeDS.ReadXml(filename,XmlReadMode.ReadSchema);
					if(PipeDS.Tables.Count == 0) 
					{
						MessageBox.Show("数据传输文件读取错误","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					if(!PipeDS.Tables.Contains("TablesDefine") || !PipeDS.Tables.Contains("Version"))
					{
						MessageBox.Show("数据传输文件定义错误","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					if(PipeDS.Tables["TablesDefine"].Rows.Count == 0 || PipeDS.Tables["Version"].Rows.Count == 0)
					{
						MessageBox.Show("数据传输文件定义错误","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}

					// Version column 2 holds the version name and column 1 the version number;
					// both must be non-null and equal, compared as strings, to the database's
					// Version table.
					if(PipeDS.Tables["Version"].Rows[0][2].GetType() == typeof(System.DBNull) ) { MessageBox.Show("数据传输文件版本定义错误","提示",MessageBoxButtons.OK,MessageBoxIcon.Information); return false; }
					string pipeversionname = PipeDS.Tables["Version"].Rows[0][2].ToString();
					// A null result from the database is treated as a version mismatch.
					object dbversion = da.GetDBFieldValue(DatabaseName,"Select top 1 VersionName From Version");
					if(dbversion == null || dbversion.ToString() != pipeversionname)
					{
						MessageBox.Show("数据传输文件版本与当前数据库版本冲突","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					if(PipeDS.Tables["Version"].Rows[0][1].GetType() == typeof(System.DBNull) ) { MessageBox.Show("数据传输文件版本定义错误","提示",MessageBoxButtons.OK,MessageBoxIcon.Information); return false; }
					string pipeversion = PipeDS.Tables["Version"].Rows[0][1].ToString();
					dbversion = da.GetDBFieldValue(DatabaseName,"Select top 1 Version From Version");
					if(dbversion == null || dbversion.ToString() != pipeversion)
					{
						MessageBox.Show("数据传输文件版本号与当前数据库版本号冲突","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
				}
				catch
				{
					// Any exception while reading the XML or querying the database ends here as a
					// read error.
					MessageBox.Show("数据传输文件读取错误","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// 数据导出
		/// </summary>
		public bool DataPipeOut(string DatabaseName,string tablename,string fsql)
		{
			try
			{
				// DoEvents lets pending UI messages run before the wait window appears.
				Application.DoEvents();
				waitout.Show();
				string chinessname = "";
				string xsdfile = Application.StartupPath + @"\PipeXsd\"+tablename + ".xsd";
				if(!File.Exists(xsdfile))
				{  
					MessageBox.Show("数据传输定义文件"+ xsdfile + "丢失","数据传输失败",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				// Merges the table's schema into PipeDS, adding the tables and relations that
				// GetDataFromRelation later walks.
				PipeDS.ReadXmlSchema(xsdfile);
				// Every TablesDefine row whose MianName equals tablename is processed in turn.
				foreach(DataRow cn in PipeDS.Tables["TablesDefine"].Rows)
				{
					if(cn["MianName"].ToString() == tablename)
					{
						//主表名
						string maintablename = tablename;
						//中文名
						if(cn["ChinessName"].GetType() != typeof(System.DBNull)) chinessname = cn["ChinessName"].ToString();
						//判断逻辑错误
						if(maintablename == null || maintablename == "")
						{
							MessageBox.Show("数据文件主表名丢失","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
							return false;
						}
						//下级子表定义
						if(cn["AllowChild"].GetType() != typeof(System.DBNull)) allowchild = cn["AllowChild"].ToString();
						else allowchild = "";
						//判断表是否存在
						if(!this.ValidateTableExist(DatabaseName,maintablename)) return false;
						//此表是否存在
						if(!PipeDS.Tables.Contains(maintablename))
						{
							MessageBox.Show("数据表"+maintablename+"的结构在定义文件中不存在","数据传输失败",MessageBoxButtons.OK,MessageBoxIcon.Information);
							return false;
						}
						//交换定义类型
						string pipetype = "";
						// Type decides how fsql is turned into the main table's WHERE clause.
						if(cn["Type"].GetType() != typeof(System.DBNull)) pipetype = cn["Type"].ToString();
						//交换定义层次条件
						string currentfilterstr = "";
						// FilterSQL holds "Table-condition;..." entries that GetFilterSQL applies
						// to related tables, not to the main table.
						if(cn["FilterSQL"].GetType() != typeof(System.DBNull)) currentfilterstr = cn["FilterSQL"].ToString().Trim();
						//取当前表定义SQL条件
						string currenttempstr="";
						// An empty fsql exports every row of the main table.
						if(fsql == null || fsql.Trim() == "") currenttempstr = "";
						else
						{
							switch(pipetype)
							{
								case "表单":
									// For this type fsql is a single SheetID value with
									// apostrophes doubled; for example fsql "A'1" on table S gives
									// " Where S.SheetID = 'A''1'".
									currenttempstr = " Where "+maintablename+".SheetID = '"+fsql.Replace("'","''")+"'";
									break;
								default:
									// Any other type appends fsql unchanged as the condition.
									currenttempstr = " Where " + fsql;
									break;
							}
						}
						//构造查询语句
						string sql = this.GetTableSQL(maintablename,true,currenttempstr);
						if(sql == null) return false;
						//取当前表数据
						if(!this.GetDataFromSQL(DatabaseName,"",maintablename,"","",sql)) return false;
						//遍历表及关系开始
						sRelation = "";
						if(!this.GetDataFromRelation(DatabaseName,maintablename,currentfilterstr)) return false;
						//遍历表及关系结束
					}
				}
				//将数据库版本名设置到xml文件中
				object objsdomainname = da.GetDBFieldValue(DatabaseName,"Select top 1 DomainName From Version");
				// Version column 3 receives the database's DomainName, or an empty string when
				// none is returned.
				if(objsdomainname == null) PipeDS.Tables["Version"].Rows[0][3] = "";
				else PipeDS.Tables["Version"].Rows[0][3] = objsdomainname.ToString();
				//输出到xml文件
				Directory.CreateDirectory(Application.StartupPath + @"\Data");
				// Overwrites any file of that name; writing the schema with the data keeps the
				// tables and relations readable on import.
				PipeDS.WriteXml(Application.StartupPath + @"\Data\"+tablename+".xml",XmlWriteMode.WriteSchema);
				return true;
			}
			catch(Exception e)
			{
				// Exceptions, including those from reading the schema or writing the file, become
				// a message and a false result.
				MessageBox.Show(e.Message,"数据导出出错",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			finally
			{
				// Hides the wait window on every exit path, including the early returns above.
				waitout.Hide();
			}
		}

		/// <summary>
		/// 验证表是否存在
		/// </summary>
		public bool ValidateTableExist(string DatabaseName,string tablename)
		{
			if(tablename == null || tablename == "") 
			{
				MessageBox.Show("数据表结构验证参数错误","数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			else
			{
				//验证是否存在
				try
				{
					// Counts user tables (xtype 'U') in sysobjects with this name; a count of
					// exactly 1 means the table exists.
					object variable = da.GetDBFieldValue(DatabaseName,"Select Count(*) From sysobjects Where Name ='" + tablename.Replace("'","''") + "' And xtype = 'U'");
					if(variable.ToString() =="1") return true;
					MessageBox.Show("数据表"+tablename+"的结构在当前数据库中不存在","数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message,"数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
			}
		}

		/// <summary>
		/// 验证列是否存在
		/// </summary>
		public bool ValidateColumnExist(string DatabaseName, string tablename,string colname)
		{
			if(colname == null || colname == "" || tablename == null || tablename == "") 
			{
				MessageBox.Show("数据列结构验证参数错误","数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			else
			{
				//验证是否存在
				try
				{
					if(this.ValidateTableExist(DatabaseName,tablename))
					{
						//验证列是否属于此表
						object variable = da.GetDBFieldValue(DatabaseName,"Select id From sysobjects Where Name ='" + tablename.Replace("'","''") + "' And xtype = 'U'");
						// The table's object id links it to its rows in syscolumns.
						int tableid = Convert.ToInt32(variable);
						// A count of 1 means a column of that name belongs to the table.
						variable = da.GetDBFieldValue(DatabaseName,"Select Count(*) From syscolumns Where Name ='" + colname.Replace("'","''") + "' And id = "+ tableid.ToString());
						if(variable.ToString() =="1") return true;
						MessageBox.Show("数据列"+colname+"在当前数据库结构中不存在","数据传输文件错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
						return false;
					}
					// ValidateTableExist has already shown its own message for a missing table.
					return false;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message);
					return false;
				}
			}
		}

		/// <summary>
		/// get where str
		/// </summary>
		/// <param name="tablename">table name</param>
		/// <param name="IsMain">is main table or not</param>
		/// <param name="filterstr">filter append</param>
		/// <returns></returns>
		public string GetTableSQL(string tablename,bool IsMain,string filterstr)
		{
			if(tablename == null || tablename == "")
			{
				MessageBox.Show("在构造数据表查询语句时参数错误","数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return null;
			}
			else
			{
				if(filterstr == null) filterstr = "";
				// Related tables (IsMain false) get no filter here; their conditions are added by
				// GetFilterSQL.
				string sql = "Select * From " + tablename;
				if(IsMain) sql +=filterstr;
				return sql;
			}

		}

		/// <summary>
		/// 由表获得数据
		/// </summary>
		public bool GetDataFromSQL(string DatabaseName,string parenttable,string tablename,string parentcol,string colname,string sql)
		{
			//判断参数
			if(tablename == null || tablename == "" || sql == null || sql=="")
			{
				MessageBox.Show("在由数据表获取数据时参数错误","数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			else
			{
				try
				{
					//载入临时表
					if(TempDS.Tables.Contains(tablename)) TempDS.Tables.Remove(tablename);
					// Replaces TempDS with a new data set holding the query result under
					// tablename.
					TempDS = da.DataSetDirectLoad(User.HostName,DatabaseName,tablename,sql);					
					DataRow[] rows = null;		
					if(parenttable == null || parenttable == "")
					{
						//第一条记录
						rows = TempDS.Tables[tablename].Select();
						for(int i = 0; i < rows.Length; i++)
						{
							waitout.ShowText = "数据导出--表 "+ tablename + "， 当前记录 " + Convert.ToString(i+1);
							// ImportRow copies the row, with its values and row state, into the
							// PipeDS table of the same name.
							PipeDS.Tables[tablename].ImportRow(rows[i]);
						}
					}
					else
					{
						//紧紧关联表
						for(int i = 0; i < TempDS.Tables[tablename].Rows.Count; i++)
						{
							Application.DoEvents();
							waitout.ShowText = "数据导出--表 "+ tablename + "， 当前记录 " + Convert.ToString(i+1);	
							// Used for parent tables: colname is the key of the fetched table and
							// parentcol the referring column of the table already loaded. A row is
							// kept only if a loaded row refers to it and no loaded row has the
							// same key. For example, with loaded Order rows referring to C1,
							// fetched Customer rows C1 and C2 give C1 once and skip C2.
							string currentkeystr = TempDS.Tables[tablename].Rows[i][colname].ToString().Replace("'","''");
							if(PipeDS.Tables[parenttable].Select(parentcol + " = '"+currentkeystr+"'").Length != 0 && PipeDS.Tables[tablename].Select(colname+" = '"+currentkeystr+"'").Length == 0)
							{
								DataRow row = TempDS.Tables[tablename].Rows[i];
								PipeDS.Tables[tablename].ImportRow(row);
							}
						}
					}		
					PipeDS.AcceptChanges();					
					return true;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message,"数据传输错误" + parenttable + " " + tablename,MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
			}
		}

		/// <summary>
		/// 由表获得数据
		/// </summary>
		public bool GetDataFromSQL(string DatabaseName,string parenttable,string tablename,string parentcol,string colname,string pcolname,string sql)
		{
			//判断参数
			if(tablename == null || tablename == "" || sql == null || sql=="")
			{
				MessageBox.Show("在由数据表获取数据时参数错误","数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			else
			{
				try
				{
					//载入临时表
					if(TempDS.Tables.Contains(tablename)) TempDS.Tables.Remove(tablename);
					TempDS = da.DataSetDirectLoad(User.HostName,DatabaseName,tablename,sql);
					DataRow[] rows = null;
					if(parenttable == null || parenttable == "")
					{
						//第一条记录
						rows = TempDS.Tables[tablename].Select();
						for(int i = 0; i < rows.Length; i++)
						{
							Application.DoEvents();
							waitout.ShowText = "数据导出--表 "+ tablename + "， 当前记录 " + Convert.ToString(i+1);
							PipeDS.Tables[tablename].ImportRow(rows[i]);
						}
					}
					else
					{
						//紧紧关联表
						for(int i = 0; i < TempDS.Tables[tablename].Rows.Count; i++)
						{
							Application.DoEvents();
							waitout.ShowText = "数据导出--表 "+ tablename + "， 当前记录 " + Convert.ToString(i+1);	
							string currentkeystr = TempDS.Tables[tablename].Rows[i][colname].ToString().Replace("'","''");
							string currentPkeystr = TempDS.Tables[tablename].Rows[i][pcolname].ToString().Replace("'","''");
							// Used for child tables: a fetched row is kept when its foreign key
							// colname matches parentcol of a loaded parent row. Its primary key
							// pcolname must also be absent from the loaded rows, so every child of
							// one parent is kept rather than just the first.
							if(PipeDS.Tables[parenttable].Select(parentcol + " = '"+currentkeystr+"'").Length != 0 && PipeDS.Tables[tablename].Select(pcolname+" = '"+currentPkeystr+"'").Length == 0)
							{
								DataRow row = TempDS.Tables[tablename].Rows[i];
								PipeDS.Tables[tablename].ImportRow(row);
							}
						}
					}			
					PipeDS.AcceptChanges();				
					return true;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message,"数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
			}
			
		}

		/// <summary>
		///遍历表及关系程序
		/// </summary>
		public bool GetDataFromRelation(string DatabaseName,string maintable,string tempSQL)
		{
			try
			{
				string sql = null;
				DataRelationCollection crels = null;
				DataRelationCollection prels = null;
				// Relations come from the schema merged into PipeDS; only the first column pair of
				// each relation is used.
				prels = PipeDS.Tables[maintable].ParentRelations;
				crels = PipeDS.Tables[maintable].ChildRelations;
				//父表
				if(prels.Count != 0)
				{
					foreach(DataRelation prel in  prels)
					{
						// The ";" prefix makes names match whole entries: with sRelation "AB;C;",
						// ";AB;C;" contains ";C;" but not ";B;".
						if((";" + sRelation).IndexOf(";" + prel.RelationName + ";") != -1) continue;
						sql = this.GetTableSQL(prel.ParentTable.TableName,false,"");
						if(sql == null || sql == "") return false;
						// Adds this table's condition from the main table's FilterSQL, if one is
						// listed.
						sql = this.GetFilterSQL(prel.ParentTable.TableName,sql,tempSQL);
						if(!this.GetDataFromSQL(DatabaseName,prel.ChildTable.TableName,prel.ParentTable.TableName,prel.ChildColumns[0].ColumnName,prel.ParentColumns[0].ColumnName,sql )) return false;
						// Recording the relation before recursing keeps the parent's own walk from
						// following it back to this table.
						sRelation = sRelation + prel.RelationName + ";";
						//递归取下级表
						if(!this.GetDataFromRelation(DatabaseName,prel.ParentTable.TableName,tempSQL)) return false;						
					}
				}
				
				//子表
				if(crels.Count != 0)
				{
					//下级子表
					foreach(DataRelation crel in crels)
					{
						// A substring search of allowchild; for example "Order-Line" lets the walk
						// go from Order to Line.
						if(allowchild.IndexOf(crel.ParentTable.TableName+"-"+crel.ChildTable.TableName) == -1)  continue;
						if((";" + sRelation).IndexOf(";" + crel.RelationName + ";") != -1) 
							continue;
						sql = this.GetTableSQL(crel.ChildTable.TableName,false,"");
						if(sql == null || sql == "") return false; 
						sql = this.GetFilterSQL(crel.ChildTable.TableName,sql,tempSQL);
						// Passes the child's first primary-key column for the duplicate check; a
						// child table without a primary key raises an exception, which is caught
						// below.
						if(!this.GetDataFromSQL(DatabaseName,crel.ParentTable.TableName,crel.ChildTable.TableName,crel.ParentColumns[0].ColumnName,crel.ChildColumns[0].ColumnName,crel.ChildTable.PrimaryKey[0].ColumnName,sql)) return false;
						sRelation = sRelation + crel.RelationName + ";";
						//递归取下级表
						if(!this.GetDataFromRelation(DatabaseName,crel.ChildTable.TableName,tempSQL)) return false;						
					}					
				}
				return true;
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"数据传输错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
		}

		/// <summary>
		/// Copies one sheet between databases by exporting it from the source into
		/// Data\&lt;tablename&gt;.xml and then importing that file into the target.
		/// </summary>
		public void DataPipeOutSingle(string SourceDatabaseName,string TargetDatabaseName,string tablename,string fsql)
		{
			//判断源数据库是否与目的一致
			if(TargetDatabaseName == SourceDatabaseName) 
			{
				MessageBox.Show("源数据库不能与目的数据库相同","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			
			}
			//判断参数是否为空
			else if(tablename == null || tablename.Trim() == "") 
			{
				MessageBox.Show("数据导出操作参数错误","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			else
			{
				try
				{
					// Deleting any old file first means the existence check after Pipeout shows
					// that this export wrote it.
					if(File.Exists(Application.StartupPath+@"\Data\"+tablename+".xml"))
					{
						File.Delete(Application.StartupPath+@"\Data\"+tablename+".xml");
					}
					//执行出操作
					this.Pipeout(SourceDatabaseName,tablename,fsql,false);//执行出操作
					// Imports with allowdomain and messages enabled, and only if the export
					// produced the file.
					if(File.Exists(Application.StartupPath+@"\Data\"+tablename+".xml")) this.DataPipeInSingle(TargetDatabaseName,true,tablename,true);//导出成功才执行入操作
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message,"数据导出出错",MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
			}
		}

		/// <summary>
		/// 数据交换导入
		/// </summary>
		private bool DataPipeInSingle(string database,bool allowdomain,string sheetname,bool bMessage)
		{
			//初始化等待窗口
			Wait w = new Wait();
			try
			{
				//载入数据
				w.ShowText = "请稍候，正在载入数据...";
				Application.DoEvents();
				w.Show();
				w.Refresh();
				// The static flag is set true before DataIn is constructed and read afterwards; a
				// false value stops the import.
				DataIn.OpenSuecced = true;
				DataIn din = new DataIn(Application.StartupPath+@"\Data\"+sheetname+".xml",database,allowdomain);
				// The loading window is closed before DataPipeIn runs.
				w.Close();
				Application.DoEvents();
				if(DataIn.OpenSuecced == false) return false;
				if(!din.DataPipeIn(sheetname,bMessage)) return false;
				return true;
			}
			catch(Exception e)
			{
				w.Dispose();
				MessageBox.Show(e.Message,"数据导入错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
		}

		/// <summary>
		///	解压包
		/// </summary>
		public static bool ExpandFile(string dstFile, string srcFile)
		{
			// Decompresses srcFile into dstFile; any exception, such as a missing source, makes
			// the result false.
			bool success = true;
			FileStream srcStream =null;
			FileStream dstStream =null;
			try
			{
				srcStream = new FileStream(srcFile, FileMode.Open, FileAccess.Read);
				dstStream = new FileStream(dstFile,FileMode.Create, FileAccess.Write);
				C1.C1Zip.C1ZStreamReader zipStream = new C1.C1Zip.C1ZStreamReader(srcStream);
				StreamCopy(dstStream, zipStream);
			}
			catch 
			{
				success = false;
			}
			finally 
			{
				if(srcStream!=null) 
					srcStream.Close();
				if(dstStream!=null) 
					dstStream.Close();
			}
			return success;
		}



        /// <summary>
        /// 流数据拷贝
        /// </summary>
        /// <param name="dstStream">目的流</param>
        /// <param name="srcStream">源流</param>
		public static void StreamCopy(Stream dstStream, Stream srcStream) 
		{
			// Copies in 32 KB chunks; Read returning 0 marks the end of the source, and each Write
			// copies only the cnt bytes just read.
			byte[] buffer = new byte[0x8000];//buffer 32kB
			int cnt;
			while((cnt=srcStream.Read(buffer,0,buffer.Length))!=0) 
				dstStream.Write(buffer, 0, cnt);
			dstStream.Flush();
		}

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="dstFile">目的文件</param>
        /// <param name="srcFile">源文件</param>
		public static bool CompressFile(string dstFile, string srcFile) 
		{
			bool success = true;
			FileStream srcStream =null;
			FileStream dstStream =null;
			try 
			{
				srcStream =new FileStream(srcFile, FileMode.Open, FileAccess.Read);
				dstStream = new FileStream(dstFile, FileMode.Create, FileAccess.Write);
				C1.C1Zip.C1ZStreamWriter zipStream = new C1.C1Zip.C1ZStreamWriter(dstStream);
				StreamCopy(zipStream, srcStream);
				// Closing the writer lets it write out its remaining compressed data before
				// dstStream is closed in the finally block.
				zipStream.Close();
			}
			catch 
			{
				success = false;
			}
			finally 
			{
				if(srcStream!=null) 
					srcStream.Close();
				if(dstStream!=null) 
					dstStream.Close();
			}
			return success;
		}

		/// <summary>
		/// init definds
		/// </summary>
		public bool InitDefineDS()
		{
			try
			{
				// Merge adds PipeDS's tables, schema and rows to DefineDS, so this must run while
				// PipeDS still holds them, because Pipeout resets PipeDS when it finishes.
				this.DefineDS.Merge(PipeDS);
				return true;
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"初始化导出数据结构错误",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
		}

		/// <summary>
		/// 根据导出时指定的SQL条件得到拼成的sql条件
		/// </summary>
		public string GetFilterSQL(string sTableName,string sSQL,string sFilterSQL)
		{
			// sFilterSQL holds "Table-condition" entries separated by ';', and the first entry
			// whose table matches sTableName, ignoring case and spaces, supplies the condition.
			// For example, "Line-Qty>0;Item-Kind='A'" with table "item" turns "Select * From Item"
			// into "Select * From Item Where Kind='A'".
			if(sSQL == null || sSQL == "") return "";
			if(sFilterSQL == null || sFilterSQL.Trim() == "") return sSQL;
			string[] str01 = sFilterSQL.Split(';');
			string tempstr = "";
			foreach(string s in str01)
			{
				//取表与条件
				string[] str02 = s.Split(new char[]{'-'},2);
				if(str02.Length != 2)continue;
				if(str02[0].Trim().ToUpper() == sTableName.Trim().ToUpper())
				{
					tempstr = str02[1];
					break;
				}
			}
			if(tempstr =="") return sSQL;//没有相同的表则返回
			// The search for "Where" is case-sensitive; calls from GetDataFromRelation pass SQL
			// without a filter, so they always get " Where ".
			if(sSQL.IndexOf("Where") == -1) sSQL = sSQL + " Where " + tempstr;
			else sSQL = sSQL + " And " + tempstr;
			return sSQL;
		}
	}
}
