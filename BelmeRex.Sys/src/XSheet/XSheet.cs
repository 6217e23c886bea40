/*
 * Defines a form whose DataSet schema comes from an xsd file or a saved data file, with per-table
 * rules read from a definition xml. On construction the rules are read and tables marked Load are
 * filled through DataAccessProxy, using SQL whose {...[expr]...} parts are evaluated against the
 * parent form. ColumnChanged handlers then recompute column expressions with
 * XFormYaccClass.ToSheetParse. The data can be written to an xml file, or sent table by table as
 * new rows to the local or remote database, with the previous connection restored afterwards.
 */
namespace BelmeRex.XSheet
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Windows.Forms;
	using System.Xml;
	using BelmeRex.XForm;

	/// <summary>表的属性：装载SQL、是否装载、转换来源表、类型（Sheet/单据/UF8/Document/Doc/档案）、
	/// 是否显示装载SQL
	/// </summary>
	public struct TablePropertyStruct
	{
		public string SQL;
		public bool Load;
		public string From;
		public string Type;
		public bool SQLDebug;
		public TablePropertyStruct(string sql,bool load,string from,string type,bool sqldebug)
		{
			SQL=sql;
			Load=load;
			From=from;
			Type=type;
			SQLDebug=sqldebug;
		}
	}

	/// <summary>转换时目标列与其来源表达式
	/// </summary>
	public struct ToSheetDataColumnStruct
	{
		public string ColumnName;
		public string From;
		public ToSheetDataColumnStruct(string columnName,string from)
		{
			ColumnName=columnName;
			From=from;
		}
	}

	/// <summary>单据：数据集的架构来自xsd文件，其余来自单据定义xml文件，格式如下（属性都可省略）：
	/// <code>
	/// &lt;Sheet MainTable="主表名"&gt;
	///   &lt;Table Name="表名" Load="true" From="转换来源表" Type="Sheet" SQLDebug="false"&gt;
	///     &lt;SQL&gt;装载SQL，可含{...[表达式]...}，按父窗口求值（XFormYaccClass.RegexSql）&lt;/SQL&gt;
	///     &lt;Column Name="列名" From="转换表达式" Expression="列表达式"/&gt;
	///   &lt;/Table&gt;
	/// &lt;/Sheet&gt;
	/// </code>
	/// Load为true的表按其SQL装载；From是转换到本单据时列的值（XFormYaccClass.ToSheetParse，#列为源主表行，
	/// @列为源表当前行）；Expression在该表一行的其它列改变时重算（@列为该行，#列为其主表行）。
	/// </summary>
	public class XSheet : XForm
	{
		private string strSheetName;
		private string strDatabaseName;
		private Hashtable htTableProperties=new Hashtable();
		/// <summary>
		/// Table name -&gt; ArrayList of ToSheetDataColumnStruct, exposed through
		/// TableDataColumnFrom.
		/// </summary>
		private Hashtable htTableDataColumnFrom=new Hashtable();
		/// <summary>表名 -> ArrayList of string[]{列名, 列表达式}
		/// </summary>
		private Hashtable htColumnExpressions=new Hashtable();
		/// <summary>定义文件中表的次序（装载次序）
		/// </summary>
		private ArrayList alTables=new ArrayList();
		/// <summary>
		/// Set while results are written back, so the ColumnChanged events those writes raise are
		/// ignored.
		/// </summary>
		private bool bComputing=false;

		/// <summary>按xsd架构建数据集，按定义文件装载数据
		/// </summary>
		/// <param name="parent">父窗口，装载SQL中的Parent</param>
		/// <param name="sheetName">单据名</param>
		/// <param name="databaseName">数据库名</param>
		/// <param name="xsdFile">数据集架构文件</param>
		/// <param name="xmlFile">单据定义文件</param>
		public XSheet(XForm parent,string sheetName,string databaseName,string xsdFile,string xmlFile)
		{
			// Init must run first because it creates the DataSet the schema is read into, and
			// LoadTables needs that schema; handlers are attached only after loading.
			Init(parent,sheetName,databaseName,xmlFile);
			DataSet.ReadXmlSchema(xsdFile);
			LoadTables();
			AddAllTableRowEvents();
		}

		/// <summary>数据（含架构）来自文件dataFile，如SaveDataToXml所写
		/// </summary>
		public XSheet(string dataFile,XForm parent,string sheetName,string databaseName,string xmlFile)
		{
			Init(parent,sheetName,databaseName,xmlFile);
			// Auto mode reads the inline schema written by SaveDataToXml; no SQL loading happens
			// here.
			DataSet.ReadXml(dataFile,XmlReadMode.Auto);
			AddAllTableRowEvents();
		}

		/// <summary>单据名
		/// </summary>
		public string SheetName
		{
			get{return strSheetName;}
		}

		/// <summary>表名 -> TablePropertyStruct
		/// </summary>
		public Hashtable TableProperties
		{
			get{return htTableProperties;}
		}

		/// <summary>表名 -> ArrayList of ToSheetDataColumnStruct（只有定义了From列的表）
		/// </summary>
		public Hashtable TableDataColumnFrom
		{
			get{return htTableDataColumnFrom;}
		}

		private void Init(XForm parent,string sheetName,string databaseName,string xmlFile)
		{
			ParentXForm=parent;
			strSheetName=sheetName;
			FormName=sheetName;
			Text=sheetName;
			strDatabaseName=databaseName;
			DataSet=new DataSet();
			// Without a definition file the sheet has no table rules, main table or expressions.
			if(xmlFile==null || xmlFile.Trim()=="") return;

			XmlDocument doc=new XmlDocument();
			doc.Load(xmlFile);
			MainTableName=Attribute(doc.DocumentElement,"MainTable");
			// GetElementsByTagName searches all descendants. A repeated table name overwrites its
			// properties but is listed twice in alTables, so it loads twice.
			foreach(XmlElement t in doc.DocumentElement.GetElementsByTagName("Table"))
			{
				string strTable=Attribute(t,"Name");
				XmlNode sql=t.SelectSingleNode("SQL");
				htTableProperties[strTable]=new TablePropertyStruct(sql==null?null:sql.InnerText,
					IsTrue(Attribute(t,"Load")),Attribute(t,"From"),Attribute(t,"Type"),IsTrue(Attribute(t,"SQLDebug")));
				alTables.Add(strTable);

				ArrayList alFrom=new ArrayList();
				ArrayList alExpression=new ArrayList();
				foreach(XmlElement c in t.GetElementsByTagName("Column"))
				{
					// A column may carry both a From and an Expression.
					if(Attribute(c,"From")!=null)
						alFrom.Add(new ToSheetDataColumnStruct(Attribute(c,"Name"),Attribute(c,"From")));
					if(Attribute(c,"Expression")!=null)
						alExpression.Add(new string[]{Attribute(c,"Name"),Attribute(c,"Expression")});
				}
				if(alFrom.Count>0) htTableDataColumnFrom[strTable]=alFrom;
				if(alExpression.Count>0) htColumnExpressions[strTable]=alExpression;
			}
		}

		private static string Attribute(XmlElement e,string name)
		{
			// Returns null rather than an empty string when absent, so later checks can tell the
			// two apart.
			return e.HasAttribute(name)?e.GetAttribute(name):null;
		}

		private static bool IsTrue(string s)
		{
			// Only true (any case, spaces ignored) or 1 count as true.
			return s!=null && (s.Trim().ToLower()=="true" || s.Trim()=="1");
		}

		/// <summary>按定义次序装载Load为true的表
		/// </summary>
		private void LoadTables()
		{
			DataAccessProxy.DataAccess da=null;
			// Constraints are off while rows are added, so tables may load in any order; keys are
			// checked only when re-enabled at the end, which throws if the data violates them.
			DataSet.EnforceConstraints=false;
			foreach(string strTable in alTables)
			{
				TablePropertyStruct tps=(TablePropertyStruct)htTableProperties[strTable];
				// Tables missing from the schema are skipped even when Load is set.
				if(!tps.Load || tps.SQL==null || tps.SQL.Trim()=="" || !DataSet.Tables.Contains(strTable)) continue;

				// Templates are evaluated against the parent form, not this sheet.
				string sql=XFormYaccClass.RegexSql(tps.SQL,ParentXForm);
				if(tps.SQLDebug)
					MessageBox.Show(sql,Text+"："+strTable,MessageBoxButtons.OK,MessageBoxIcon.Information);
				if(da==null) da=new DataAccessProxy.DataAccess();
				DataSet ds=da.DataSetDirectLoad(Business.Sys.User.HostName,strDatabaseName,strTable,sql);
				// Falls back to the first returned table when none is named after the target.
				DataTable dtSource=ds.Tables.Contains(strTable)?ds.Tables[strTable]:ds.Tables[0];
				DataTable dtTarget=DataSet.Tables[strTable];
				foreach(DataRow dr in dtSource.Rows)
				{
					DataRow drNew=dtTarget.NewRow();
					// Copies by column name only, skipping columns the target lacks or marks
					// read-only.
					foreach(DataColumn dc in dtSource.Columns)
						if(dtTarget.Columns.Contains(dc.ColumnName) && !dtTarget.Columns[dc.ColumnName].ReadOnly)
							drNew[dc.ColumnName]=dr[dc];
					dtTarget.Rows.Add(drNew);
				}
			}
			// Loaded rows become Unchanged, so they do not count as edits.
			DataSet.AcceptChanges();
			DataSet.EnforceConstraints=true;
		}

		/// <summary>加上各表列改变时重算列表达式的事件
		/// </summary>
		public void AddAllTableRowEvents()
		{
			foreach(string strTable in htColumnExpressions.Keys)
			{
				if(!DataSet.Tables.Contains(strTable)) continue;
				// Removing first keeps repeated calls from subscribing the handler twice.
				DataSet.Tables[strTable].ColumnChanged-=new DataColumnChangeEventHandler(Table_ColumnChanged);
				DataSet.Tables[strTable].ColumnChanged+=new DataColumnChangeEventHandler(Table_ColumnChanged);
			}
		}

		/// <summary>去掉各表列改变时重算列表达式的事件
		/// </summary>
		public void RemoveAllTableRowEvents()
		{
			foreach(string strTable in htColumnExpressions.Keys)
				if(DataSet.Tables.Contains(strTable))
					DataSet.Tables[strTable].ColumnChanged-=new DataColumnChangeEventHandler(Table_ColumnChanged);
		}

		/// <summary>一列改变时，按定义次序重算该行其它列的表达式
		/// </summary>
		private void Table_ColumnChanged(object sender,DataColumnChangeEventArgs e)
		{
			if(bComputing) return;
			// The main row is the changed row itself in the main table; otherwise it is the parent
			// row through a relation to the main table, the last such relation winning, or null
			// when there is none.
			DataRow drMain=e.Row.Table.TableName==MainTableName?e.Row:null;
			foreach(DataRelation dr in e.Row.Table.ParentRelations)
				if(dr.ParentTable.TableName==MainTableName)
					drMain=e.Row.GetParentRow(dr);

			bComputing=true;
			try
			{
				// Expressions run in definition order, so each sees the values written by those
				// before it; the changed column's own expression is skipped.
				foreach(string[] ce in (ArrayList)htColumnExpressions[e.Row.Table.TableName])
				{
					if(ce[0]==e.Column.ColumnName) continue;
					object objRe=XFormYaccClass.ToSheetParse(ce[1],this,drMain,e.Row);
					// A null result is stored as DBNull.
					e.Row[ce[0]]=objRe==null?DBNull.Value:objRe;
				}
			}
			catch(Exception ee)
			{
				// A failing expression stops the remaining ones for this change; the edit itself
				// stays.
				MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			finally
			{
				bComputing=false;
			}
		}

		/// <summary>把数据和架构写入文件
		/// </summary>
		public bool SaveDataToXml(string FileName)
		{
			try
			{
				// The schema is written inline so the data-file constructor can read it back.
				DataSet.WriteXml(FileName,XmlWriteMode.WriteSchema);
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			return true;
		}

		/// <summary>把全部数据行作为新行保存到本站点的数据库
		/// </summary>
		/// <param name="ShowMessage">成功时是否提示</param>
		public bool SaveDataToLocal(bool ShowMessage)
		{
			return SaveData("",ShowMessage);
		}

		/// <summary>把全部数据行作为新行保存到当前连接的另一端：当前连本站点时保存到远程服务器，连远程时保存到本站点
		/// </summary>
		/// <param name="ShowMessage">成功时是否提示</param>
		public bool SaveDataToRemoting(bool ShowMessage)
		{
			// Switches to the other end: from local (empty CurrentUrl) to RemotingUrl, from a
			// remote connection to the local site (empty Url). If CurrentUrl and RemotingUrl are
			// both empty, no remote is configured.
			string strUrl=DataAccessProxy.User.CurrentUrl==""?DataAccessProxy.User.RemotingUrl:"";
			if(strUrl=="" && DataAccessProxy.User.CurrentUrl=="")
			{
				MessageBox.Show("没有进行远程连接，无法保存到远程","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			return SaveData(strUrl,ShowMessage);
		}

		/// <summary>连到Url（""为本站点）保存，之后恢复原连接
		/// </summary>
		private bool SaveData(string Url,bool ShowMessage)
		{
			string strOldUrl=DataAccessProxy.User.CurrentUrl;
			try
			{
				//主表在前，其余按数据集次序
				ArrayList alSave=new ArrayList();
				// The main table goes first; every other table follows once, in DataSet order.
				if(MainTableName!=null && DataSet.Tables.Contains(MainTableName)) alSave.Add(MainTableName);
				foreach(DataTable dt in DataSet.Tables)
					if(!alSave.Contains(dt.TableName)) alSave.Add(dt.TableName);

				// Changes the shared connection mode; the finally block always restores the old
				// one, even on failure.
				DataAccessProxy.User.ChangeRemotingConnectMode(Url);
				DataAccessProxy.DataAccess da=new DataAccessProxy.DataAccess();
				//逐表保存，每次只送一个表，其行都作为新行
				foreach(string strTable in alSave)
				{
					DataSet ds=new DataSet(DataSet.DataSetName);
					DataTable dt=DataSet.Tables[strTable].Copy();
					ds.Tables.Add(dt);
					// AcceptChanges drops rows marked deleted and makes the rest Unchanged, which
					// SetAdded requires, so every remaining row is sent as an insert.
					dt.AcceptChanges();
					foreach(DataRow dr in dt.Rows)
						dr.SetAdded();
					// Each call sends a one-table DataSet carrying the sheet DataSet's name.
					da.DataSetDirectSave(Business.Sys.User.HostName,strDatabaseName,ds,strTable);
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			finally
			{
				DataAccessProxy.User.ChangeRemotingConnectMode(strOldUrl);
			}
			// Reached only after every table was saved; a failure has already returned false.
			if(ShowMessage)
				MessageBox.Show(Text+"保存完毕","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			return true;
		}
	}
}
