/*
 * Moves business data between sheets, files and machines. It zips and unzips files with C1Zip,
 * exports the visible columns of a C1TrueDBGrid into an Excel workbook, and fills a target XSheet
 * from a source XSheet. That filling runs SheetToSheet, then ToSheet, then ToChildSheet, with each
 * target column computed by XFormYaccClass.ToSheetParse from its mapped From expression. Exchange
 * rows packed into or unpacked from a zip go through the same Condition and Action strings, which
 * ParseCondition and ParseActions evaluate. No state is kept in fields. While target rows are
 * written, the target's row events are detached, and they are attached again before saving.
 */
namespace BelmeRex.Sys
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Data;
	using System.Windows.Forms;
	using BelmeRex.XForm;
	using BelmeRex.XSheet;
	using BelmeRex.XBackup;

	using C1.Win.C1TrueDBGrid;

	/// <summary>转账
	/// </summary>
	public class Transfer
	{

		/// <summary>
		/// Holds no state; every method works only on its arguments, so one instance can serve any
		/// number of calls.
		/// </summary>
		public Transfer()
		{

		}


		/// <summary>把文件Files压缩成一个zip文件
		/// </summary>
		/// <param name="ZipName">压缩生成的zip文件名</param>
		/// <param name="Files">要压缩的文件</param>
		public void CompressFiles(string ZipName,string[] Files)
		{
            C1.C1Zip.C1ZipFile zp=new C1.C1Zip.C1ZipFile();
            // Any old archive at ZipName is deleted before Create, so the archive is built fresh
            // from Files alone.
            if(File.Exists(ZipName)) File.Delete(ZipName);
            zp.Create(ZipName);
            zp.Entries.Add(Files);
 
		}

		/// <summary>解压ZIP文件至文件夹folder
		/// </summary>
		/// <param name="ZipName">需解压缩的文件名</param>
		/// <param name="folder">解压缩后文件放置位置</param>
		public void ExtractFiles(string ZipName,string folder)
		{
			// Both the archive and the folder must already exist; this method creates nothing and
			// reports problems by throwing, unlike the public wrappers below that show message
			// boxes.
			if(!File.Exists(ZipName)) throw new Exception("文件"+ZipName+"不存在");
			if(!Directory.Exists(folder)) throw new Exception("文件夹"+folder+"不存在");

			// Ensures the folder ends in a backslash so plain concatenation forms a path, e.g.
			// "C:\Data" becomes "C:\Data\".
			if (!folder.EndsWith("\\")) folder+="\\";

            C1.C1Zip.C1ZipFile zp=new C1.C1Zip.C1ZipFile();
            zp.Open(ZipName); 
            // Entries are first copied into a separate list, so the extraction loop walks this
            // snapshot rather than the live Entries collection it calls Extract on.
            ArrayList Files = new ArrayList();
            foreach (C1.C1Zip.C1ZipEntry e in zp.Entries) Files.Add(e);
            foreach (C1.C1Zip.C1ZipEntry e in Files) 
			{
				// Path.GetFileName drops any directory stored in the entry, so an entry
				// "sub/a.xml" is written as folder\a.xml and the archive is flattened into one
				// folder.
				string dest= folder+Path.GetFileName(e.FileName);
 
				zp.Entries.Extract(e.FileName, dest);
 
			}
		}
		/// <summary>网格数据导出到Excel,要注意已经装载Excel
		/// </summary>
		/// <param name="con">要导出的网格</param>
		/// <param name="FileName">Excel文件名，将保存在操作系统当前目录下的Excel文件夹中</param>
		public void ExportToExcel(Control con,string FileName)
		{
			// A null or blank name ends the export silently, with no message.
			if(FileName==null)return;
			FileName=FileName.Trim();
			if(FileName=="")return;
			
			//网格定义检查
			Type tt=con.GetType();
			Type ct=typeof(C1TrueDBGrid);
			// Only a C1TrueDBGrid or a subclass of it is exported; any other control returns
			// without a message.
			if(!(tt==ct||tt.IsSubclassOf(ct)))
				return;
			C1.Win.C1TrueDBGrid.C1TrueDBGrid grid=new C1TrueDBGrid();
			grid=(C1.Win.C1TrueDBGrid.C1TrueDBGrid)con;			 

			int recordCount=0;
			int colCount=0;
			// The row count comes from the first split and drives both the data loop and the
			// footer position.
			recordCount=grid.Splits[0].Rows.Count;  
			colCount=grid.Columns.Count;
			
			//检测点，记录是否为零
			if (recordCount<=0)
				MessageBox.Show("没有数据可供保存","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			//检测点，记录列数出错
			else if (colCount<=0)
				MessageBox.Show("没有数据可供保存","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			//检测点，记录是否大于Excel单Sheet容量（65536行，第一行是列标题）
			else if (recordCount>65535)
				MessageBox.Show("数据记录数太多(最多不能超过65535条)，不能保存","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			//检测点，记录列数是否大于Excel单Sheet容量
			else if (colCount>255)
				MessageBox.Show("数据记录行数太多，不能保存","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			else
			{
				//保证目录Excel存在
				string strExcelPath="";
				// The Excel subfolder is resolved against the process's current directory and
				// created on first use.
				strExcelPath=Directory.GetCurrentDirectory()+"\\Excel";
				if(!Directory.Exists(strExcelPath))
					Directory.CreateDirectory(strExcelPath);			

				//删除以前生成的文件
				FileInfo fi=new FileInfo(strExcelPath+"\\"+FileName+".xls");
				// A previous export with the same name is removed first; if that fails, for
				// example because the file is open, a warning is shown and the export stops before
				// Excel is started.
				if (fi.Exists)
				{					
					try
					{
						fi.Delete();
					}
					catch(Exception ee)
					{
						MessageBox.Show(ee.Message,"删除失败",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						return;
					}
				}
                // Declared outside the try so that the catch can close the progress window and the
                // finally can quit Excel.
                Excel.ApplicationClass objExcel=null;
                ProgressBar pb=null;
                try 
                {
                    pb=new ProgressBar("导出进度");					
                    pb.Show();
                    // Refresh paints the progress window at once, before the slow Excel start-up
                    // blocks the thread.
                    pb.Refresh();    

                    //实例化Excel对象
                    objExcel=new Excel.ApplicationClass();
                    
                    Excel.XlSaveAsAccessMode accessMode=new Excel.XlSaveAsAccessMode();
                    
        
                    // Add(true) creates a fresh workbook; the Cells writes that follow go to its
                    // active sheet.
                    objExcel.Application.Workbooks.Add(true);		
                    
                    //插入表第一行--列标题
                    int j=1;
                    for(int i=0;i<colCount;i++)
                    {
                        if(grid.Splits[0].DisplayColumns[i].Visible==true)
                        {
                            objExcel.Cells[1,j]=grid.Columns[i].Caption;
                            j++;
                        }					
                    }
                    //从第二行起插入数据，可以很清晰看到有进度条逐行增长
                    for(int row=0;row<recordCount;row++)
                    {
                        // DoEvents lets the progress window repaint and handle its cancel request;
                        // after a cancel the loop stops, but the rows written so far are still
                        // saved.
                        Application.DoEvents();					
                        // Reports the count of rows done out of the total, e.g. 50 of 200 after
                        // the fiftieth row.
                        pb.SetProgressBarValue(row+1,recordCount);
                        if(pb.Cancel==true)
                        {
                            break;
                        }
                        int k=1;					

                        for(int i=0;i<colCount;i++)
                        {
                            if(grid.Splits[0].DisplayColumns[i].Visible==true)
                            {
                                // CellText takes the text as the grid displays it, so the sheet
                                // receives formatted strings rather than the underlying values.
                                objExcel.Cells[row+2,k]=grid.Columns[i].CellText(row);
                                k++;
                            }						
                        }		                					
                    }
                    //在最后一行插入footer信息
                    if (grid.ColumnFooters==true)
                    {
                        int k=1;
                        for(int i=0;i<colCount;i++)
                        {
                            if(grid.Splits[0].DisplayColumns[i].Visible==true)
                            {
                                if(grid.Columns[i].FooterText!=null && grid.Columns[i].FooterText.Trim()!="")
                                    objExcel.Cells[recordCount+2,k]=grid.Columns[i].FooterText;	
                            
                                k++;
                            }
                        }
                    }
                    // The progress window closes before SaveAs, since no rows remain to report.
                    pb.Close();					
                    objExcel.DefaultFilePath=strExcelPath;
                    // SaveAs gets the bare file name and reuses the new workbook's own format,
                    // backup and conflict settings; accessMode is the default enum value created
                    // above.
                    objExcel.ActiveWorkbook.SaveAs(FileName+".xls",objExcel.ActiveWorkbook.FileFormat,"","",objExcel.ActiveWorkbook.ReadOnlyRecommended,objExcel.ActiveWorkbook.CreateBackup,accessMode,objExcel.ActiveWorkbook.ConflictResolution,false,"","");

                
                    
                }
                catch(Exception ee)
                {
                    // On any failure the progress window is closed and a warning is shown; the
                    // finally block still quits Excel before the method returns.
                    if(pb!=null) pb.Close();
                    MessageBox.Show(ee.Message,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                    return;
                }
                finally
                {
                    // Quit runs on success, on failure and on the early return, so no Excel
                    // process is left from this call.
                    if(objExcel!=null)
                       objExcel.Quit();  
                }
                // Reached only when the save did not throw.
                MessageBox.Show(FileName+"导出完毕，在"+Application.StartupPath+"\\Excel文件夹下","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

        #region 录入用单据转换
		/// <summary>单据之间的转换，可以成功否？用户可以根据提供的xsd,xml生成对话框来选择数据，也可以在此函数中用代码指定要转换的行
		/// </summary>
		/// <param name="bfParent">父窗口</param>
		/// <param name="SheetName">要转换的单据名</param>
		/// <param name="DatabaseName">数据库名称</param>
		/// <param name="xsdSourceName">要转换的源xsd文件</param>
		/// <param name="xmlSourceName">要转换的源xml文件</param>
		/// <param name="xsdTargetName">目标xsd文件</param>
		/// <param name="xmlTargetName">指向目标xsd文件中使用的数据库的xml文件</param>
		/// <returns>成功与否</returns>
		public string SheetToSheet(XForm bfParent,string SheetName,string DatabaseName,string xsdSourceName,string xmlSourceName,string xsdTargetName,string xmlTargetName)
		{
			// All xsd and xml names given to this method are resolved inside the Xml folder under
			// the application's startup path.
			string strXmlPath=Application.StartupPath+"\\Xml\\";
			string strResult="";
			// The wait cursor is reset to Default before every early return and before every
			// message box below.
			Cursor.Current=Cursors.WaitCursor;

			try
			{
				XSheet sSource=new XSheet(bfParent,SheetName,DatabaseName,strXmlPath+xsdSourceName,strXmlPath+xmlSourceName);				
				// Both sheets share SheetName and DatabaseName and differ only in their schema and
				// configuration files.
				XSheet sTarget=new XSheet(bfParent,SheetName,DatabaseName,strXmlPath+xsdTargetName,strXmlPath+xmlTargetName);
		
				// Each check below shows a message and returns the still-empty result, so ""
				// always means no sheet was created.
				if (sTarget.MainTableName==null)
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在文件"+xmlTargetName+"中没有指定主表","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);		
					return strResult;
				}
				if (sSource.MainTableName==null)
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在文件"+xmlSourceName+"中没有指定主表","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);					
					return strResult;
				}
				
				if (!sSource.DataSet.Tables.Contains(sSource.MainTableName))
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在源数据集文件"+xsdSourceName+"中不包括表"+sSource.MainTableName,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return strResult;
				}
				if (!sTarget.DataSet.Tables.Contains(sTarget.MainTableName))
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在目标数据集文件"+xsdTargetName+"中不包括表"+sTarget.MainTableName,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return strResult;
				}
				// ToSheet reads the target main table's TableProperties entry and needs it to be
				// present; it is checked here before any data is touched.
				if (!sTarget.TableProperties.ContainsKey(sTarget.MainTableName))
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("目标文件"+xmlTargetName+"主表没有定义来源From","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);					
					return strResult;
				}
				
				// An empty source main table ends the conversion, since there would be nothing to
				// copy.
				if (sSource.DataSet.Tables[sSource.MainTableName].Rows.Count==0)
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("源数据集主表为空(无数据)","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);					
					return strResult;
				}

				
				// Child tables are cleared before their parent, so no child row is left pointing
				// at a removed main row.
				foreach(DataRelation dr in sTarget.DataSet.Tables[sTarget.MainTableName].ChildRelations)
					dr.ChildTable.Clear();
				
				sTarget.DataSet.Tables[sTarget.MainTableName].Clear();				
				// AcceptChanges leaves the emptied target with no pending changes, so the
				// HasChanges test in ToSheet sees only the rows this conversion adds.
				sTarget.DataSet.AcceptChanges();

				// Receives the new main key, or "" when ToSheet or ToChildSheet failed.
				strResult=ToSheet(DatabaseName,sSource,sTarget);
				
			}
			catch(Exception ee)
			{
				MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				// Any exception, including one thrown while building an XSheet, ends with a
				// message and an empty result.
				strResult="";
			}
			
			Cursor.Current=Cursors.Default;
			return strResult;				
		}

		/// <summary>把数据集从来源转到目的
		/// </summary>
		/// <param name="DatabaseName">数据库名称</param>
		/// <param name="sSource">来源数据集</param>
		/// <param name="sTarget">目的数据集</param>
		/// <returns>成功与否</returns>
		public string ToSheet(string DatabaseName,XSheet sSource,XSheet sTarget)
		{
			DataRow drTargetMain=null;
			string strPrimaryColumn=null;
			string strSheetID="";		//单据编号
			string strSheetType="";

			System.Collections.ArrayList al=null;

			Cursor.Current=Cursors.WaitCursor;

			try
			{
				// Supplies the new sheet or table IDs and performs the final database save.
				DataAccessProxy.DataAccess da=new BelmeRex.DataAccessProxy.DataAccess();
		
				// Row events stay detached while rows are built and are restored by
				// AddAllTableRowEvents before saving.
				sTarget.RemoveAllTableRowEvents();

				//得到目的Xml文档主表的主键，一般是单据自动编码列
				DataColumn[] pk=sTarget.DataSet.Tables[sTarget.MainTableName].PrimaryKey;
				// Only the first primary key column is used; with no key, IDs are neither
				// generated nor returned.
				if(pk!=null && pk.Length>0)
					strPrimaryColumn=pk[0].ColumnName;
				// A missing TableProperties entry makes this line throw, and the catch below turns
				// that into a message and an empty result.
				TablePropertyStruct tps=(TablePropertyStruct)sTarget.TableProperties[sTarget.MainTableName];
				strSheetType=tps.Type;
					
				// The list holds ToSheetDataColumnStruct items, each naming a target column and
				// the From expression that computes it.
				al=(ArrayList)sTarget.TableDataColumnFrom[sTarget.MainTableName];

				//如果有自动列，表示老单据被浏览
				if (tps.From != null && tps.From!="" && al!=null)
				{
					//目标文件主表只会被转换一次，因为目标文件中只有一个主表，一定只有一行，来自于可能的多行
					int recordCount=sTarget.DataSet.Tables[sTarget.MainTableName].Rows.Count;
				
					//遍历来源数据集的来源表
					foreach (DataRow drMain in sSource.DataSet.Tables[tps.From].Rows)
					{						
						// An existing single target row is reused only when source and target both
						// hold exactly one row; after SheetToSheet has cleared the target,
						// recordCount is 0 and a new row is always made.
						if(sSource.DataSet.Tables[tps.From].Rows.Count==1 && recordCount==1)
							drTargetMain=sTarget.DataSet.Tables[sTarget.MainTableName].Rows[0];
						else
							drTargetMain=sTarget.DataSet.Tables[sTarget.MainTableName].NewRow();

						foreach (ToSheetDataColumnStruct ds in al)
						{
							if (sTarget.DataSet.Tables[sTarget.MainTableName].Columns.Contains(ds.ColumnName)==true)
							{
								if(ds.ColumnName!=strPrimaryColumn)
								{
									try
									{
										// The source row is passed as both the main row and the
										// current row, since the main table has no separate
										// parent.
										object objRe=XFormYaccClass.ToSheetParse(ds.From,sTarget,drMain,drMain);
										// Null and DBNull results leave the column at its default;
										// a parse error only shows a message and the next column
										// is still filled.
										if(objRe!=null && objRe.GetType()!=typeof(System.DBNull))
											drTargetMain[ds.ColumnName]=objRe;
									}
									catch(Exception ee)
									{
										MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
									}
								}
							}
							else
								MessageBox.Show("在文件目的数据集中，表"+sTarget.MainTableName+"中不包括列"+ds.ColumnName,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						}

						//如果表有主键，自动生成主键值
						if(strPrimaryColumn!=null && strPrimaryColumn!="")
						{
							//生成单据编号，单据，且日期为当天
							switch(strSheetType)
							{
								case "Sheet":
								case "单据":
								case "UF8":
									// Sheet-type tables get a sheet number from the database for
									// today's date string; Document-type tables get a plain table
									// ID.
									strSheetID=da.GetDBSheetID(DatabaseName,sTarget.MainTableName,DateTime.Today.ToString());
									drTargetMain[strPrimaryColumn]=strSheetID;
									break;
								case "Document":
								case "Doc":
								case "档案":
									drTargetMain[strPrimaryColumn]=da.GetDBTableID(DatabaseName,sTarget.MainTableName);
									break;
							}
						}
						
						// The main row is added before its children, so each child row can copy
						// the key value that was just set.
						sTarget.DataSet.Tables[sTarget.MainTableName].Rows.Add(drTargetMain);

						//遍历主键所在的来源行的子行，既形成目录子表的数据集
						if(!ToChildSheet(sSource,sTarget,drMain,drTargetMain))
							return "";							
					}					
				}
				else//无自动列
				{
					// With no source main row, ToChildSheet applies no filter and takes every row
					// of each child's From table.
					DataRow drMain=null;
					//单据字段为空，表示手工录入，复制内容
					if(sTarget.DataSet.Tables[sTarget.MainTableName].Rows.Count==0)
					{
						drTargetMain=sTarget.DataSet.Tables[sTarget.MainTableName].NewRow();
						//如果表有主键，自动生成主键值
						if(strPrimaryColumn!=null && strPrimaryColumn!="")
						{
							//生成单据编号，单据，且日期为当天
							switch(strSheetType)
							{
								case "Sheet":
								case "单据":
								case "UF8":
									strSheetID=da.GetDBSheetID(DatabaseName,sTarget.MainTableName,DateTime.Today.ToString());
									drTargetMain[strPrimaryColumn]=strSheetID;
									break;
								case "Document":
								case "Doc":
								case "档案":
									drTargetMain[strPrimaryColumn]=da.GetDBTableID(DatabaseName,sTarget.MainTableName);							
									break;
							}
						}
						sTarget.DataSet.Tables[sTarget.MainTableName].Rows.Add(drTargetMain);
					}
						
					if(!ToChildSheet(sSource,sTarget,drMain,drTargetMain))
						return "";					
				}

				//返回主表主键
				if(strPrimaryColumn!=null && strPrimaryColumn!="")
					strSheetID=sTarget.DataSet.Tables[sTarget.MainTableName].Rows[0][strPrimaryColumn].ToString();
				else
					strSheetID="";
				
				//编辑之后，一定要恢复事件
				sTarget.AddAllTableRowEvents();		
				
				//如果有数据，保存到文件
				if(sTarget.DataSet.HasChanges())
                    if(strSheetType=="UF8")
                        WriteXmlToUF8(sTarget);
                    else
				        da.DataSetDirectSave(Business.Sys.User.HostName,DatabaseName,sTarget.DataSet.GetChanges(),sTarget.MainTableName);
				
			}
			catch(Exception ee)
			{
				
				// Any exception, including those rethrown by WriteXmlToUF8, is shown and turns the
				// result into "".
				MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				strSheetID="";
			}			
			
			Cursor.Current=Cursors.Default;
			return strSheetID;			
		}

        /// <summary>将sh输出到记帐格式的文本文件中
        /// </summary>
        private void WriteXmlToUF8(XSheet sh)
        {
            // Only the VouchDetail table is written; the file goes to the Temp folder under the
            // startup path and is named UF8_<SheetName>_<date>.txt.
            DataTable dtDetail=sh.DataSet.Tables["VouchDetail"];
            string XmlPath=Application.StartupPath+"\\Temp";
            string strDate=Business.Sys.DateTime.GetYearMonthDayString("");
            string XmlFile=XmlPath+"\\UF8_"+sh.SheetName+"_"+strDate+".txt";

            //如果文件已经存在，则删除
            if(File.Exists(XmlFile)) File.Delete(XmlFile);
 
            //创建文件
            FileStream fs = new FileStream(XmlFile,FileMode.OpenOrCreate,FileAccess.Write); 

            //创建写入对象
            StreamWriter streamWriter = new StreamWriter(fs,System.Text.Encoding.Default);
 
            string strLine;
            int count;
            DateTime dtTemp;
            try
            {
                //写入文件头
                streamWriter.WriteLine("填制凭证,V800");

                foreach(DataRow dr in dtDetail.Rows)
                {
                    //借方和贷方金额都为0，不是会计分录
                    if (Convert.ToDecimal(dr["md"])==0 && Convert.ToDecimal(dr["mc"])==0)
                        continue;
                    strLine="";
                    // Columns start at index 1, so column 0 is never written.
                    for(count=1;count<dtDetail.Columns.Count;count++)
                    {
                        // A null becomes an empty field, a DateTime keeps only its short date, and
                        // any other value uses ToString; every field is followed by a comma.
                        if(dr[count]==DBNull.Value)
                            strLine+=",";
                        else if(dtDetail.Columns[count].DataType==typeof(System.DateTime))
                        {
                            //为了去掉小时、分、秒
                            dtTemp=Convert.ToDateTime(dr[count]);
                            strLine+=dtTemp.ToShortDateString()+",";
                        }                        
                        else
                            strLine=strLine+dr[count].ToString()+",";
                    }
                    // TrimEnd removes every trailing comma, so trailing empty fields vanish too:
                    // fields "A", null, null give "A,,," and then "A".
                    strLine=strLine.TrimEnd(new char[]{','});
                    streamWriter.WriteLine(strLine);
                }
				               
                //写入数据
                streamWriter.Flush();
            }
            catch
            {
                //出错由调用者提示，不返回单据编号
                throw;
            }
            //操作完成关闭对象 
            finally
            {
                // Writer and stream are closed whether writing succeeded or threw.
                if(streamWriter!=null) streamWriter.Close();
                if(fs!=null) fs.Close(); 
            }
        }
        

		/// <summary>放在与转换主表行有关系的子表的转换
		/// </summary>
		/// <param name="sSource">来源数据集</param>
		/// <param name="sTarget">目的数据集</param>
		/// <param name="drSourceMainCurrent">转换主表行的来源行</param>
		/// <param name="drTargetMainNew">已转换的主表行</param>
		/// <returns>成功与否</returns>		
		private bool ToChildSheet(XSheet sSource,XSheet sTarget,DataRow drSourceMainCurrent,DataRow drTargetMainNew)
		{
			DataRow drNew=null;
			string strSourcePrimaryColumn=null;
			string strTargetPrimaryColumn=null;
			string strForeignColumn=null;
			string strChildPrimaryColumn;
			int iRows=0;
            object objRe;

			// Only the first key column of each main table is used: the source key builds the
			// child filter, and the target key fills the child foreign key.
			DataColumn[] pks=sSource.DataSet.Tables[sSource.MainTableName].PrimaryKey;
			DataColumn[] pkt=sTarget.DataSet.Tables[sTarget.MainTableName].PrimaryKey;
			if(pks!=null && pks.Length>0)
				strSourcePrimaryColumn=pks[0].ColumnName;
			if(pkt!=null && pkt.Length>0)
				strTargetPrimaryColumn=pkt[0].ColumnName;
			
			 			
			//遍历目的数据集的子表
			foreach (DataRelation dr in sTarget.DataSet.Tables[sTarget.MainTableName].ChildRelations)
			{
				if(sTarget.TableDataColumnFrom.ContainsKey(dr.ChildTable.TableName)==true)
				{
					TablePropertyStruct tps=(TablePropertyStruct)sTarget.TableProperties[dr.ChildTable.TableName];
		
					if (tps.From != null && tps.From!="")
					{
						// The first child column of the relation is the foreign key that receives
						// the target main row's key.
						strForeignColumn=dr.ChildColumns[0].ColumnName;
				
						iRows=0;						

						DataRow[] drSources;						
						//用于转换的来源行
						if (tps.From==sSource.MainTableName)
						{
							int i=0;
							drSources=new DataRow[sSource.DataSet.Tables[tps.From].Rows.Count];
							foreach (DataRow drr in sSource.DataSet.Tables[tps.From].Rows)
							{
								drSources[i]=drr;
								i++;
							}
						}
						else						
						{
							string strWhere="";
							// Otherwise the source table's link to the source main table gives the
							// column to filter on; with no such relation, or no current source
							// main row, the filter stays empty.
							string strForeignColumnTemp=GetForeignKeyName(sSource,tps.From);
							//无来源主表行（目的主表无来源）时，不加条件
							if (strForeignColumnTemp!=null && drSourceMainCurrent!=null)
							{
								Type tt=sSource.DataSet.Tables[tps.From].Columns[strForeignColumnTemp].DataType;
								// Text, Guid and DateTime keys are quoted with inner quotes
								// doubled, e.g. MainID='O''Neil'; other types are unquoted, e.g.
								// MainID=12.
								if (tt==typeof(System.String) || tt==typeof(System.Guid) || tt==typeof(System.DateTime))
									strWhere=strForeignColumnTemp+"='"+drSourceMainCurrent[strSourcePrimaryColumn].ToString().Replace("'","''")+"'";
								else
									strWhere=strForeignColumnTemp+"="+drSourceMainCurrent[strSourcePrimaryColumn].ToString();
							}
							// Select with an empty filter returns all rows of the From table.
							drSources=sSource.DataSet.Tables[tps.From].Select(strWhere);
						}

						ArrayList alDataColumr=(ArrayList)sTarget.TableDataColumnFrom[dr.ChildTable.TableName];

						if (alDataColumr!=null)
						{
							//遍历用于转换的来源行
							foreach (DataRow drSource in drSources)
							{
								iRows++;
								drNew=dr.ChildTable.NewRow();        
						
								foreach (ToSheetDataColumnStruct ds in alDataColumr)
								{
									if (dr.ChildTable.Columns.Contains(ds.ColumnName)==true)
									{
										try
										{
											// Child expressions see both the current source main
											// row and the child's own source row.
											objRe=XFormYaccClass.ToSheetParse(ds.From,sTarget,drSourceMainCurrent,drSource);
											if(objRe!=null && objRe.GetType()!=typeof(System.DBNull))
												drNew[ds.ColumnName]=objRe;
										}
										catch(Exception ee)
										{
											// Unlike the main-table mapping, a parse error or a
											// missing column here stops the whole conversion with
											// false.
											MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
											return false;
										}

									}
									else
									{
										MessageBox.Show("在文件目的Xml文件中，表"+dr.ChildTable.TableName+"中不包括列"+ds.ColumnName,
											"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
										return false;
									}

								}
						
						
								DataColumn[] child_pk=dr.ChildTable.PrimaryKey;
								if(child_pk!=null && child_pk.Length>0)
								{
									//如果是表的主键
									strChildPrimaryColumn=child_pk[0].ColumnName;
									//如果目标子表主键是Guid
									if (child_pk[0].DataType==typeof(System.Guid))
										drNew[strChildPrimaryColumn]=Guid.NewGuid();
								}
						
								// Links the child to the new target main row; skipped when there
								// is none, leaving the foreign key as mapped.
								if(drTargetMainNew!=null)
									drNew[strForeignColumn]=drTargetMainNew[strTargetPrimaryColumn];
					
								dr.ChildTable.Rows.Add(drNew);
							}
						}

						// Events are attached only around one edit of the child table's first row,
						// so the handlers that AddAllTableRowEvents attaches see a single edit per
						// filled child table instead of one per added row.
						if(iRows>0)
						{
							//编辑之后，一定要恢复事件
							sTarget.AddAllTableRowEvents();

							DataRow[] drr=sTarget.DataSet.Tables[dr.ChildTable.TableName].Select();
							if(drr.Length>0)
							{
								drr[0].BeginEdit();
								//编辑之后，才会变为Modify state
								//第一列如果是主键，值不能为空，为了防止错误产生，赋于原值
								drr[0][0]=drr[0][0];
								//编辑之后，才会变为Insert state，才有意义
								drr[0].EndEdit();
							}
							

							//然后再移除事件处理
							sTarget.RemoveAllTableRowEvents();
						}
					}
				}				
			}
			// True once every mapped child table has been filled without error.
			return true;
		}

		/// <summary>找到表TableName的外键
		/// </summary>
		/// <param name="sh">数据集</param>
		/// <param name="TableName">表名</param>
		/// <returns>外键</returns>
		private string GetForeignKeyName(XSheet sh,string TableName)
		{
			// Only direct child relations of the main table are searched; the first child column
			// of the first relation to TableName is returned, or null when there is no main table
			// or no such relation.
			string strForeignColumn=null;

			if (sh.MainTableName!=null)
			{		
				foreach(DataRelation dr in sh.DataSet.Tables[sh.MainTableName].ChildRelations)
				{
					if(dr.ChildTable.TableName==TableName)
					{
						strForeignColumn=dr.ChildColumns[0].ColumnName;
						break;
					}					
				}
			}		

			return strForeignColumn;			
		}

		/// <summary>与下一个需要转换的单据，用于黑白打印的后一单据
		/// </summary>
		/// <param name="sSource"></param>
		/// <param name="sTarget"></param>
		public void SheetToCurrSheet(XSheet sSource,XSheet sTarget)
		{
			DataRow drSourceMain=null;
			DataRow drNew=null;
			string strPrimaryColumn=null;
			string strChildPrimaryColumn="";
            object objRe;

			System.Collections.ArrayList al=null;
			int iRows=0;

			Cursor.Current=Cursors.WaitCursor;

			try
			{
				// Each check shows a message and returns; this method reports no result to its
				// caller.
				if (sTarget.MainTableName==null)
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在"+sTarget.Text+"Xml文件中没有指定主表","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);								
					return;
				}
				if (sSource.MainTableName==null)
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在"+sSource.Text+"Xml文件中没有指定主表","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);								
					return;
				}
				
				if (!sSource.DataSet.Tables.Contains(sSource.MainTableName))
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在源数据集文件中不包括表"+sSource.MainTableName,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				if (!sTarget.DataSet.Tables.Contains(sTarget.MainTableName))
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("在"+sTarget.Text+"数据集文件中不包括表"+sTarget.MainTableName,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				if (sTarget.DataSet.Tables[sTarget.MainTableName].Rows.Count==0)
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("目的"+sTarget.Text+"为空(无数据)","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				if (sSource.DataSet.Tables[sSource.MainTableName].Rows.Count==0)
				{
					Cursor.Current=Cursors.Default;
					MessageBox.Show("源"+sSource.Text+"为空","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);					
					return;
				}

				
				// The target row is the one currently shown through the target form's
				// BindingContext; it is overwritten in place rather than replaced by a new main
				// row.
				DataRowView drv=(DataRowView)sTarget.BindingContext[sTarget.DataSet,sTarget.MainTableName].Current;
				DataRow drCurrTarget=drv.Row;

				DataColumn[] pk=sTarget.DataSet.Tables[sTarget.MainTableName].PrimaryKey;
				if(pk!=null && pk.Length>0)
					strPrimaryColumn=pk[0].ColumnName;
			
				// The target key is saved before editing; every new child row below copies it as
				// its foreign key.
				object objOldPrimaryValue=drCurrTarget[strPrimaryColumn];
 
				sTarget.RemoveAllTableRowEvents();

				TablePropertyStruct tps=(TablePropertyStruct)sTarget.TableProperties[sTarget.MainTableName];

				// Only the first source main row is used, however many rows the source holds.
				drSourceMain=sSource.DataSet.Tables[sSource.MainTableName].Rows[0];
                
                
				//只要源是主表数据集，就可以转换
				if (tps.From != null && tps.From!="")
				{
					al=(ArrayList)sTarget.TableDataColumnFrom[sTarget.MainTableName];

					//编辑主表，只会做一次
					drCurrTarget.BeginEdit();

					foreach (ToSheetDataColumnStruct ds in al)
					{
						if (sTarget.DataSet.Tables[sTarget.MainTableName].Columns.Contains(ds.ColumnName)==true)
						{
							if(ds.ColumnName!=strPrimaryColumn)
							{
								try
								{
									objRe=XFormYaccClass.ToSheetParse(ds.From,sTarget,drSourceMain,drSourceMain);
									if(objRe!=null && objRe.GetType()!=typeof(System.DBNull))
										drCurrTarget[ds.ColumnName]=objRe;
								}
								catch(Exception ee)
								{
									MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
								}
							}
						}
						else
							MessageBox.Show(sTarget.Text+"数据集文件，表"+sTarget.MainTableName+"中不包括列"+ds.ColumnName,
								"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);

					}
					drCurrTarget.EndEdit();
				}

				//遍历目的数据集的子表
				foreach (DataRelation dr in sTarget.DataSet.Tables[sTarget.MainTableName].ChildRelations)
				{
					if(sTarget.TableDataColumnFrom.ContainsKey(dr.ChildTable.TableName)==true)
					{
						TablePropertyStruct tpsChild=(TablePropertyStruct)sTarget.TableProperties[dr.ChildTable.TableName];
		
						if (tpsChild.From !=null && tpsChild.From!="")
						{							
							iRows=0;

							al=(ArrayList)sTarget.TableDataColumnFrom[dr.ChildTable.TableName];

							// Unlike ToChildSheet, all rows of the child's From table are taken
							// without a filter, and the existing child rows are kept, so the new
							// rows are appended to them.
							foreach (DataRow drSource in sSource.DataSet.Tables[tpsChild.From].Rows)
							{
								iRows++;
								drNew=dr.ChildTable.NewRow();        
						
								foreach (ToSheetDataColumnStruct ds in al)
								{
									if (dr.ChildTable.Columns.Contains(ds.ColumnName)==true)
									{
										try
										{
											objRe=XFormYaccClass.ToSheetParse(ds.From,sTarget,drSourceMain,drSource);
											if(objRe!=null && objRe.GetType()!=typeof(System.DBNull))
												drNew[ds.ColumnName]=objRe;
										}
										catch(Exception ee)
										{
											MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
										}
									}
									else
										MessageBox.Show(sTarget.Text+"数据集文件，表"+dr.ChildTable.TableName+"中不包括列"+ds.ColumnName,
											"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
								}
						
								DataColumn[] child_pk=dr.ChildTable.PrimaryKey;
								if(child_pk!=null && child_pk.Length>0)
								{
									//如果是表的主键
									strChildPrimaryColumn=child_pk[0].ColumnName;
									//如果目标子表主键是Guid
									if (child_pk[0].DataType==typeof(System.Guid))
										drNew[strChildPrimaryColumn]=Guid.NewGuid();
								}
								// New child rows attach to the current target row through the
								// saved key value.
								string strTargetForeignColumn=dr.ChildColumns[0].ColumnName;
								drNew[strTargetForeignColumn]=objOldPrimaryValue;
								
								dr.ChildTable.Rows.Add(drNew);

							}
							
							if(iRows>0)
							{
								//编辑之后，一定要恢复事件
								sTarget.AddAllTableRowEvents();

								DataRow[] drr=sTarget.DataSet.Tables[dr.ChildTable.TableName].Select();
								if(drr.Length>0)
								{
									//使变为modify state
									drr[0].BeginEdit();
									//目的是使变为modify state
									drr[0][0]=drr[0][0];
									//目的是使变为新增insert state
									drr[0].EndEdit();
								}

								//然后再移除事件处理
								sTarget.RemoveAllTableRowEvents();
							}
						}						
					}
				}

				//编辑之后，一定要恢复事件
				sTarget.AddAllTableRowEvents();
				
			}
			catch(Exception ee)
			{				
				MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			
			Cursor.Current=Cursors.Default;
		}
		#endregion
        
        #region 数据归档压缩文件

        /// <summary>数据进行压缩
		/// </summary>
        public bool CompressToFile(string ZipFile,string FileName,string DatabaseName,Wait wait,string strTip1)
        {
            string strMsg;
            bool bSelect;
            string strSheetName,strTempPath,strSourceXsdFile,strSourceXmlFile;
            string Condition,Action;
            int iID=0;
            int iAdd=1;
            string[] files=null;
            try
            {
                DataSet ds=new DataSet();
                // The exchange file must contain an Exchange table; each of its rows describes one
                // sheet with Select, Caption, ID, SheetName, XsdFile, XmlFile, Condition and
                // Action.
                ds.ReadXml(FileName,XmlReadMode.Auto);
                if (!ds.Tables.Contains("Exchange"))
                {
                    if(wait!=null) wait.Close();
                    MessageBox.Show(FileName+"文件中不包含表Exchange","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    return false;
                }
                //获取临时存放数据文件的文件夹
                string strTemp=Application.StartupPath+"\\Temp";
                // Per-sheet data files are staged in the Temp folder under the startup path,
                // created on first use.
                if(!Directory.Exists(strTemp)) Directory.CreateDirectory(strTemp); 
                //得到选择条目的多少
                int iCountSelect=0;
                foreach (DataRow dr in ds.Tables["Exchange"].Rows)
                {
                    bSelect=false;
                    // A DBNull Select counts as not selected.
                    if(dr["Select"].GetType()!=typeof(System.DBNull)) bSelect=Convert.ToBoolean(dr["Select"]);
                    if(bSelect) iCountSelect++;
                }
                if(iCountSelect>0)
                {
                    //第0个是Exchange.xml文件名
                    files=new string[iCountSelect+1];
                    if(files.Length>0) files[0]=FileName;
                    foreach (DataRow dr in ds.Tables["Exchange"].Rows)
                    {
                        bSelect=false;
                        if(dr["Select"].GetType()!=typeof(System.DBNull)) bSelect=Convert.ToBoolean(dr["Select"]);

                        strMsg="";
                        if(dr["Caption"]!=null && dr["Caption"].GetType()!=typeof(System.DBNull)) strMsg=dr["Caption"].ToString();
                        if(bSelect) wait.ShowText=strTip1+strMsg;
                        try
                        {
                            iID=Convert.ToInt32(dr["ID"]);
                        }
                        catch
                        {
                            // A missing or non-numeric ID shows as -1 in the messages below.
                            iID=-1;
                        }
                        
                        // A selected row must name its sheet, xsd and xml files; the first row
                        // missing one ends the whole run with false.
                        if(bSelect && (dr["SheetName"]==null || dr["SheetName"].GetType()==typeof(System.DBNull) || dr["SheetName"].ToString().Trim()==""))
                        {
                            if(wait!=null) wait.Close();
                            strMsg="第"+iID.ToString()+"条，单据名SheetName为空";
                            MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);	
                            return false;
                        }
                        if(bSelect && (dr["XsdFile"]==null || dr["XsdFile"].GetType()==typeof(System.DBNull) || dr["XsdFile"].ToString().Trim()==""))
                        {
                            if(wait!=null) wait.Close();
                            strMsg="第"+iID.ToString()+"条，Xsd文件名XsdFile为空";
                            MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);			
                            return false;
                        }
                        if(bSelect && (dr["XmlFile"]==null || dr["XmlFile"].GetType()==typeof(System.DBNull) || dr["XmlFile"].ToString().Trim()==""))
                        {
                            if(wait!=null) wait.Close();
                            strMsg="第"+iID.ToString()+"条，Xml文件名XxmlFile为空";
                            MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);			
                            return false;
                        }
                        if(bSelect)
                        {
                            //获取本地临时文件存放文件名
                            strSheetName=dr["SheetName"].ToString().Trim();
                            // Each sheet is staged as Temp\<SheetName>.xml, so two rows with the
                            // same SheetName write to the same file.
                            strTempPath=strTemp+"\\"+strSheetName+".xml";
                            //获取数据源的xsd文件名
                            strSourceXsdFile=Application.StartupPath+"\\Xml\\"+dr["XsdFile"].ToString().Trim();
                            //获取数据源的基本单据数据的Xml文件名
                            strSourceXmlFile=Application.StartupPath+"\\Xml\\"+dr["XmlFile"].ToString().Trim();

                            bool bSave=false;
                            // The sheet is built without a parent form and its data is written to
                            // the staging file; bSave records whether that succeeded.
                            XSheet sh=new XSheet(null,strSheetName,DatabaseName,strSourceXsdFile,strSourceXmlFile);
                            if(sh!=null) 
                                bSave=sh.SaveDataToXml(strTempPath);

                            bool b=true;
                            //检测条件
                            if(dr["Condition"]!=null && dr["Condition"].GetType()!=typeof(System.DBNull) && dr["Condition"].ToString().Trim()!="")
                            {
                                Condition=dr["Condition"].ToString().Trim();
                                // The Condition decides only whether the Action runs; it does not
                                // stop the sheet's file from being packed.
                                b=ParseCondition(sh,Condition);
                            }
                            if(b && dr["Action"]!=null && dr["Action"].GetType()!=typeof(System.DBNull) && dr["Action"].ToString().Trim()!="")
                            {
                                Action=dr["Action"].ToString().Trim();
                                ParseActions(sh,Action);
                            }
                            // Only saved files take a slot, and iAdd is always the next free
                            // index.
                            if(bSave)   
                            {
                                files[iAdd]=strTempPath;
                                iAdd++;
                            }                            
                         
                            if(sh!=null)
                                sh.Close();
                        }
                    }
                }
                else
                {
                    if(wait!=null) wait.Close();
                    MessageBox.Show("远程数据交换定义中没有选择条目","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    return false;
                }
                //数组中有多个文件  单据文件+Exchange.xml
                if(iAdd>1)
                {
                    //进行压缩，未保存成功的条目不占位置
                    Array.Resize(ref files,iAdd);
                    CompressFiles(ZipFile,files);

                    //删除文件夹下生成的xml文件
                    string[] xmlfiles=System.IO.Directory.GetFiles(strTemp,"*.xml");
                    if(xmlfiles.Length>0)
                    {
                        foreach(string filetemp in xmlfiles)
                        {
                            File.Delete(filetemp);
                        }
                    }
                }
            }			
            catch(Exception ee)
            {
                if(wait!=null)
                    wait.Close();
                MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);	
                return false;
            }
            return true;
        }

        public void ExchangeToFile(string ZipFile,string FileName,string DatabaseName)
        {
            string strMsg="文件名为空";

            if(FileName==null)
                MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
            else
            {
                FileName=FileName.Trim();
                if(FileName=="")
                    MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                else
                {
                    strMsg="文件"+FileName+"不存在";
                    if(!System.IO.File.Exists(FileName))
                        MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    else
                    {
                        //插入鼠标处理，设置鼠标形状
                        Cursor.Current=Cursors.WaitCursor;
						
                        // The Wait window is shown and pumped once before the long compression so
                        // that it appears; CompressToFile updates its text per row.
                        Wait wait=new Wait();
                        wait.ShowText="正在进行数据压缩，请稍侯...";
                        wait.Show();
                        Application.DoEvents();     
                        // On failure CompressToFile has already shown its own message, so only
                        // success is announced here.
                        bool bRight=CompressToFile(ZipFile,FileName,DatabaseName,wait,"");
                        if(wait!=null)
                            wait.Close();
						
                        Cursor.Current=Cursors.Default;
						
                        if(bRight)
                        {
                            strMsg="数据压缩完毕，压缩文件是："+ZipFile;
                            MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                        }
                    }
                }
            }																	
        }

        public void FileToExchange(string ZipFile,string folder,string FileName,string DatabaseName)
        {
            string strMsg="压缩文件名为空";

            if(ZipFile==null)
                MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
            else
            {
                ZipFile=ZipFile.Trim();
                if(ZipFile=="")
                    MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                else
                {
                    strMsg="文件夹"+folder+"不存在";
                    if(!System.IO.Directory.Exists(folder))
                        MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    else
                    {
                        //插入鼠标处理，设置鼠标形状
                        Cursor.Current=Cursors.WaitCursor;
						
                        Wait wait=new Wait();
                        wait.ShowText="正在进行数据解压缩，请稍侯...";
                        wait.Show();
                        Application.DoEvents();     
                        // The archive itself is not checked here; a missing zip surfaces as the
                        // exception from ExtractFiles, shown inside UncompressFiles.
                        bool bRight=UncompressFiles(ZipFile,folder,FileName,DatabaseName,wait,"");
                        if(wait!=null)
                            wait.Close();
						
                        Cursor.Current=Cursors.Default;
						
                        if(bRight)
                            MessageBox.Show("数据解压缩并导入完毕","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    }
                }
            }																	
        }

        /// <summary>解压远程交换数据Zip文件中的文件
        /// </summary>
        /// <param name="ZipFile">Zip文件名</param>
        /// <param name="folder">解压缩后文件放置位置</param>
        /// <param name="FileName">Exchange.xml文件名</param>
        /// <param name="DatabaseName">数据库名</param>
        /// <param name="wait">进度条</param>
        /// <param name="strTip1">提示</param>
        /// <returns>成功与否</returns>
        public bool UncompressFiles(string ZipFile,string folder,string FileName,string DatabaseName,Wait wait,string strTip1)
        {
            string strMsg;
            bool bSelect;
            string strSheetName,strTempPath,strLocalXmlFile;
            string SaveCondition,SaveAction;
            int iID=0;
            try
            {
                //解压Zip文件中的文件
                ExtractFiles(ZipFile,folder);

                bool b;
                //获取解压后的Exchange.xml文件

                DataSet ds=new DataSet();
                // Extraction flattens paths, so FileName is expected as the bare name of the
                // exchange file as it was packed.
                ds.ReadXml(folder+"\\"+FileName,XmlReadMode.Auto);
                if (!ds.Tables.Contains("Exchange"))
                {
                    if(wait!=null) wait.Close();
                    MessageBox.Show(FileName+"文件中不包含表Exchange","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    return false;
                }
                // An exchange table with no rows ends the import with false.
                if(ds.Tables["Exchange"].Rows.Count<=0)
                {
                    if(wait!=null) wait.Close();
                    MessageBox.Show(FileName+"文件中空","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    return false;
                }

                foreach (DataRow dr in ds.Tables["Exchange"].Rows)
                {
                    bSelect=false;
                    if(dr["Select"].GetType()!=typeof(System.DBNull)) bSelect=Convert.ToBoolean(dr["Select"]);
                    strMsg="";
                    if(dr["Caption"]!=null && dr["Caption"].GetType()!=typeof(System.DBNull)) strMsg=dr["Caption"].ToString();
                    if(bSelect) wait.ShowText=strTip1+strMsg;
                    try
                    {
                        iID=Convert.ToInt32(dr["ID"]);
                    }
                    catch
                    {
                        iID=-1;
                    }
                    if(bSelect && (dr["SheetName"]==null || dr["SheetName"].GetType()==typeof(System.DBNull) || dr["SheetName"].ToString().Trim()==""))
                    {
                        strMsg="第"+iID.ToString()+"条，单据名SheetName为空";
                        if(wait!=null) wait.Close();
                        MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);	
                        return false;
                    }
                    //XmlFile可以为空，表示此数据集没有基本单据
                    if(bSelect && dr["XmlFile"]==null || dr["XmlFile"].GetType()==typeof(System.DBNull) || dr["XmlFile"].ToString().Trim()=="")
                        strLocalXmlFile="";
                    else
                        strLocalXmlFile=Application.StartupPath+"\\Xml\\"+dr["XmlFile"].ToString().Trim();

                    //SaveCondition可以为空，表示没有条件
                    //SaveAction可以为空，表示没有动作
                    
                    if(bSelect)
                    {
                        //本地临时文件存放文件名
                        strSheetName=dr["SheetName"].ToString().Trim();
                        // The sheet's data is expected under the same SheetName-based name that
                        // CompressToFile packed it with.
                        strTempPath=folder+"\\"+strSheetName+".xml";							

                        // Both paths must resolve inside their folders; e.g. a SheetName of "..\x"
                        // resolves outside folder, and the row ends the import with false.
                        if(!IsInFolder(folder,strTempPath) || (strLocalXmlFile!="" && !IsInFolder(Application.StartupPath+"\\Xml",strLocalXmlFile)))
                        {
                            strMsg="第"+iID.ToString()+"条，文件名不正确";
                            if(wait!=null) wait.Close();
                            MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                            return false;
                        }

                        // The sheet is loaded from the extracted data file and written to the
                        // local database before its SaveCondition and SaveAction run.
                        XSheet bfTemp=new XSheet(strTempPath,null,strSheetName,DatabaseName,strLocalXmlFile);
                        if(bfTemp!=null) 
                            bfTemp.SaveDataToLocal(false);

                        b=true;
                        //检测条件
                        if(dr["SaveCondition"]!=null && dr["SaveCondition"].GetType()!=typeof(System.DBNull) && dr["SaveCondition"].ToString().Trim()!="")
                        {
                            SaveCondition=dr["SaveCondition"].ToString().Trim();
                            // Same pattern as packing: an empty SaveCondition counts as true, and
                            // SaveAction runs only when the condition holds.
                            b=ParseCondition(bfTemp,SaveCondition);
                        }

                        if(b && dr["SaveAction"]!=null && dr["SaveAction"].GetType()!=typeof(System.DBNull) && dr["SaveAction"].ToString().Trim()!="")
                        {
                            SaveAction=dr["SaveAction"].ToString().Trim();
                            ParseActions(bfTemp,SaveAction);					
                        }
                        if(bfTemp!=null)
                            bfTemp.Close();
                    }
                }

                //删除从Zip文件中解压出的文件，文件夹中其它文件保留
                C1.C1Zip.C1ZipFile zp=new C1.C1Zip.C1ZipFile();
                zp.Open(ZipFile);
                foreach (C1.C1Zip.C1ZipEntry e in zp.Entries)
                {
                    File.Delete(folder+"\\"+Path.GetFileName(e.FileName));
                }
            }			
            catch(Exception ee)
            {
                if(wait!=null)
                    wait.Close();
                MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);	
                return false;
            }			
            return true;
        }

        /// <summary>文件path是否位于文件夹basePath之内
        /// </summary>
        private static bool IsInFolder(string basePath,string path)
        {
            // Both paths are made absolute, and the root gets a trailing separator so that
            // "C:\Data2\x" is not taken as lying inside "C:\Data".
            string root=Path.GetFullPath(basePath);
            if(!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root+=Path.DirectorySeparatorChar;
            string full=Path.GetFullPath(path);
            // The comparison ignores case by lowering both strings.
            return full.ToLower().StartsWith(root.ToLower());
        }
        #endregion

		#region 远程数据交换
		/// <summary>通过动作处理远程数据交换
		/// </summary>
		/// <param name="FileName">远程数据交换定义文件名</param>
		/// <param name="DatabaseName">数据库名</param>
		public void Exchange(string FileName,string DatabaseName)
		{
			#region 定义部分
			string strMsg="文件名为空";

			if(FileName==null)
				MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
			else
			{
				FileName=FileName.Trim();
				if(FileName=="")
					MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				else
				{
					strMsg="文件"+FileName+"不存在";
					if(!System.IO.File.Exists(FileName))
						MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					else
					{
						#endregion

						// Remote exchange is refused unless a remoting connection is active.
						if(!Business.Sys.DataAccess.IsRemotingConnect())
							MessageBox.Show("没有进行远程连接，无法进行远程数据交换","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
						else
						{
							//插入鼠标处理，设置鼠标形状
							System.Windows.Forms.Cursor.Current=Cursors.WaitCursor;

							Wait wait=null;
							try
							{
								DataSet ds=new DataSet();
								ds.ReadXml(FileName,XmlReadMode.Auto);
							
								if (!ds.Tables.Contains("Exchange"))
								{
									MessageBox.Show("Exchange.xml文件中不包含表Exchange","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);					 
									Cursor.Current=Cursors.Default;
									return;
								}

								//遍历表多行
								if(ds.Tables["Exchange"].Rows.Count>0)
								{
									wait=new Wait();
									wait.ShowText="正在进行远程数据交换，请稍侯...";
									wait.Show();
									Application.DoEvents();
								}
								string Type="";
								bool bSelect;
								string SheetName,LocalXmlFile;
								string Condition,Action;
								int iID=0;

								string strLocalIpAddress="";
								string strRemoteIpAddress="";

								foreach (DataRow dr in ds.Tables["Exchange"].Rows)
								{
									bSelect=false;
									if(dr["Select"].GetType()!=typeof(System.DBNull)) bSelect=Convert.ToBoolean(dr["Select"]);
									// Type is compared in lower case; "down" and "up" rows
									// transfer a sheet, and any other selected row may still run
									// its Action.
									if(dr["Type"]==null || dr["Type"].GetType()==typeof(System.DBNull) || dr["Type"].ToString().Trim()=="")
										Type="";
									else
										Type=dr["Type"].ToString().Trim().ToLower();

									strMsg="";
									if(dr["Caption"]!=null && dr["Caption"].GetType()!=typeof(System.DBNull)) strMsg=dr["Caption"].ToString();
									if(strMsg!="") wait.ShowText=strMsg;
									try
									{
										iID=Convert.ToInt32(dr["ID"]);
									}
									catch
									{
										iID=-1;
									}
									if(bSelect && (Type=="down" || Type=="up"))
									{
										if(dr["SheetName"]==null || dr["SheetName"].GetType()==typeof(System.DBNull) || dr["SheetName"].ToString().Trim()=="")
										{
											strMsg="第"+iID.ToString()+"条，单据名SheetName为空";
											if(wait!=null) wait.Close();
											Cursor.Current=Cursors.Default;
											MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);	
											return;
										}
										// Transfer rows need SheetName, XsdFile and XmlFile; the
										// first row missing one ends the whole exchange with no
										// success message.
										if(dr["XsdFile"]==null || dr["XsdFile"].GetType()==typeof(System.DBNull) || dr["XsdFile"].ToString().Trim()=="")
										{
											strMsg="第"+iID.ToString()+"条，Xsd文件名XsdFile为空";
											if(wait!=null) wait.Close();
											Cursor.Current=Cursors.Default;
											MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);			
											return;
										}
										if(dr["XmlFile"]==null || dr["XmlFile"].GetType()==typeof(System.DBNull) || dr["XmlFile"].ToString().Trim()=="")
										{
											strMsg="第"+iID.ToString()+"条，Xml文件名XxmlFile为空";
											if(wait!=null) wait.Close();
											Cursor.Current=Cursors.Default;
											MessageBox.Show(strMsg,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);			
											return;
										}

										//获取文件名
										SheetName=dr["SheetName"].ToString().Trim();
										string LocalXsdFile=Application.StartupPath+"\\Xml\\"+dr["XsdFile"].ToString().Trim();
										LocalXmlFile=Application.StartupPath+"\\Xml\\"+dr["XmlFile"].ToString().Trim();
										// For "down" the connection mode gets the remoting URL;
										// for "up" it gets an empty string.
										if(Type=="down" || Type=="下载")
										{
											strLocalIpAddress="";
											strRemoteIpAddress=DataAccessProxy.User.RemotingUrl;
										}
										else
										{
											strLocalIpAddress=DataAccessProxy.User.RemotingUrl;
											strRemoteIpAddress="";
										}

										bool bContinue=true;
										if(dr["Condition"]!=null && dr["Condition"].GetType()!=typeof(System.DBNull) && dr["Condition"].ToString().Trim()!="")
										{
											Condition=dr["Condition"].ToString().Trim();
											// Conditions here are evaluated with no form, so they
											// cannot refer to a sheet.
											bContinue=ParseCondition(null,Condition);
										}

										XSheet sh=null;
										if(bContinue)
										{
											DataAccessProxy.User.ChangeRemotingConnectMode(strRemoteIpAddress);
									
											//将数据进行远程传输，没有Action动作
											sh=new XSheet(null,SheetName,DatabaseName,LocalXsdFile,LocalXmlFile);
											// The Action runs only if the condition held and
											// SaveDataToRemoting reported success.
											if(sh!=null) bContinue=sh.SaveDataToRemoting(false);
										}

										if(bContinue)
										{
											if(dr["Action"]!=null && dr["Action"].GetType()!=typeof(System.DBNull) && dr["Action"].ToString().Trim()!="")
											{
												Action=dr["Action"].ToString().Trim();
												ParseActions(sh,Action);
											}	
										}

										if(sh!=null)
											sh.Close();
									}
									else if(bSelect && dr["Action"]!=null && dr["Action"].GetType()!=typeof(System.DBNull) && dr["Action"].ToString().Trim()!="")
									{
										Action=dr["Action"].ToString().Trim();
										ParseActions(null,Action);
									}	
								}
							}			
							catch(Exception ee)
							{
								Cursor.Current=Cursors.Default;
								if(wait!=null)
									wait.Close();
								MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);					
								return;
							}
							finally
							{
								// The connection mode is reset to "" on every exit from the try,
								// including the early returns and the exception path.
								DataAccessProxy.User.ChangeRemotingConnectMode("");
								if(wait!=null)
									wait.Close();						
							}	

							// Reached only when no row ended the run early and nothing threw.
							Cursor.Current=Cursors.Default;
							MessageBox.Show("远程数据交换完毕","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);					
						}
					}
				}
			}
		}
        #endregion

        #region 动作条件处理

        /// <summary>解析条件
        /// </summary>
        /// <param name="bf">父窗口</param>
        /// <param name="Condition">条件</param>
        /// <returns>成功与否</returns>
        public bool ParseCondition(XForm bf,string Condition)
        {
            // A null or empty condition counts as true.
            bool b=true;
            if (Condition!=null && Condition!="")
            {
                object objRe=XFormYaccClass.Parse(Condition,bf);	
                // Only a Boolean result can make the condition false; any other result, e.g. a
                // number or a null, leaves it true. Exceptions from Parse reach the caller.
                if(objRe!=null && objRe.GetType()==typeof(System.Boolean))
                {
                    try
                    {
                        b=Convert.ToBoolean(objRe);
                    }
                    catch
                    {}
                }
            }			
            return b;
        }

        /// <summary>解析动作
        /// </summary>
        /// <param name="bf">父窗口</param>
        /// <param name="strAction">动作</param>
        public void ParseActions(XForm bf,string strAction)
        {	
            bool b=true;
            string[] ss;
            string strCommand,strTemp,strCond;
            // An action string is a ';'-separated list of steps, each either "command" or
            // "condition:command"; e.g. "x>0:DoA;DoB" always runs DoB and runs DoA only when x>0
            // holds.
            ss=strAction.Split(';');
            strCond=null;		
            foreach(string si in ss)
            {
                string[] sx=si.Split(':');
                // Only the first two ':' parts are used, so any text after a second colon in a
                // step is dropped.
                if(sx.Length>1)
                {
                    strCond=sx[0].Trim();
                    strTemp=sx[1].Trim();
                }
                else
                {
                    strCond="";
                    strTemp=sx[0].Trim();

                }
				
                b=true;
                // Each step's condition is evaluated on its own; a false one skips just that step.
                if(strCond!="")
                    b=ParseCondition(bf,strCond);
				
                if(b && strTemp!="")
                {
                    //文本命令
                    strCommand=strTemp;
                    try
                    {
                        // A failing command shows a message and the remaining steps still run; the
                        // command's return value is ignored.
                        XFormYaccClass.Parse(strCommand,bf);
                    }
                    catch(Exception ee)
                    {
                        MessageBox.Show(ee.Message,"提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
                    }
                }
            }
        }
        #endregion
    }
}
