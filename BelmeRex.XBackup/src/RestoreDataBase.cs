/*
 * Shows the backup history of one database, read from msdb, and restores the backups the user
 * picks. On load, RestoreAccess.DataSetLoad fills two datasets. All_ds feeds a grid of full
 * backups only. File_ds feeds a grid of the chain that starts at the latest full backup. Grid
 * edits set each row's IsRestore flag, while IsSelected only marks the highlighted row for
 * painting. The OK button passes the dataset of the checked radio button to Restore, which issues
 * RESTORE statements through SQLDMO as sa with the host and password given to the constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using SQLDMO;

namespace BelmeRex.XBackup
{
	public class RestoreDataBase : System.Windows.Forms.Form
	{
		private C1.Win.C1TrueDBGrid.C1TrueDBGrid File_C1Grid;
		/// <summary>
		/// Holds the chain's backupset table; Restore reads its IsRestore flags when the chain
		/// option is checked.
		/// </summary>
		private System.Data.DataSet File_ds;
		/// <summary>
		/// Holds the full-backup list; Restore reads its IsRestore flags when the full option is
		/// checked.
		/// </summary>
		private System.Data.DataSet All_ds;
		/// <summary>
		/// Starts as an empty view, so the Count check in RestoreDataBase_Load sees 0 rather than
		/// null if InitialFile_Restore fails before assigning it.
		/// </summary>
		private DataView File_dv = new DataView();
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.RadioButton All_Enable;
		private System.Windows.Forms.RadioButton File_Enable;
        private C1.Win.C1TrueDBGrid.C1TrueDBGrid All_C1Grid;
		private System.Windows.Forms.Panel All_panel;
		private System.Windows.Forms.Panel File_Panel;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label1;

        /// <summary>
        /// host and password serve both the msdb query and the SQLDMO login, so both must be valid
        /// for the sa account.
        /// </summary>
        private string host;
        /// <summary>
        /// Used both to build the backup set name that rows are matched on and as the database that
        /// Restore overwrites.
        /// </summary>
        private string databaseName;
        private string password;
        private string remark;
		private System.Windows.Forms.Label label2;
		private DataView All_dv = new DataView();
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

        #region 初始化、释放

        /// <summary>
        /// 
        /// </summary>
        /// <param name="Host">主机名</param>
        /// <param name="DataBaseName">数据库名</param>
        /// <param name="Remark">账套备注</param>
        /// <param name="Password">数据库连接口令</param>
        public RestoreDataBase(string Host,string DataBaseName, string Remark, string Password)
        {
            InitializeComponent();

            this.host = Host;
            this.databaseName = DataBaseName;
            this.password = Password;
            this.remark = Remark;

        }

        // 清理所有正在使用的资源。
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RestoreDataBase));
            C1.Win.C1TrueDBGrid.Util.GridLines gridLines1 = new C1.Win.C1TrueDBGrid.Util.GridLines();
            C1.Win.C1TrueDBGrid.Util.GridLines gridLines2 = new C1.Win.C1TrueDBGrid.Util.GridLines();
            this.File_C1Grid = new C1.Win.C1TrueDBGrid.C1TrueDBGrid();
            this.File_Panel = new System.Windows.Forms.Panel();
            this.btnOK = new System.Windows.Forms.Button();
            this.All_Enable = new System.Windows.Forms.RadioButton();
            this.File_Enable = new System.Windows.Forms.RadioButton();
            this.All_panel = new System.Windows.Forms.Panel();
            this.All_C1Grid = new C1.Win.C1TrueDBGrid.C1TrueDBGrid();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.File_C1Grid)).BeginInit();
            this.File_Panel.SuspendLayout();
            this.All_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.All_C1Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // File_C1Grid
            // 
            this.File_C1Grid.AllowFilter = true;
            this.File_C1Grid.AllowRowSizing = C1.Win.C1TrueDBGrid.RowSizingEnum.AllRows;
            this.File_C1Grid.AllowSort = true;
            this.File_C1Grid.CaptionHeight = 18;
            this.File_C1Grid.CollapseColor = System.Drawing.Color.Black;
            this.File_C1Grid.DataChanged = false;
            this.File_C1Grid.DeadAreaBackColor = System.Drawing.Color.Empty;
            this.File_C1Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.File_C1Grid.ExpandColor = System.Drawing.Color.Black;
            this.File_C1Grid.FetchRowStyles = true;
            this.File_C1Grid.GroupByCaption = "Drag a column header here to group by that column";
            this.File_C1Grid.Location = new System.Drawing.Point(0, 0);
            this.File_C1Grid.MarqueeStyle = C1.Win.C1TrueDBGrid.MarqueeEnum.DottedCellBorder;
            this.File_C1Grid.Name = "File_C1Grid";
            this.File_C1Grid.PreviewInfo.Location = new System.Drawing.Point(0, 0);
            this.File_C1Grid.PreviewInfo.Size = new System.Drawing.Size(0, 0);
            this.File_C1Grid.PreviewInfo.ZoomFactor = 75;
            this.File_C1Grid.PrintInfo.ShowOptionsDialog = false;
            this.File_C1Grid.RecordSelectors = false;
            this.File_C1Grid.RecordSelectorWidth = 16;
            gridLines1.Color = System.Drawing.Color.DarkGray;
            gridLines1.Style = C1.Win.C1TrueDBGrid.LineStyleEnum.Single;
            this.File_C1Grid.RowDivider = gridLines1;
            this.File_C1Grid.RowHeight = 16;
            this.File_C1Grid.RowSubDividerColor = System.Drawing.Color.DarkGray;
            this.File_C1Grid.ScrollTips = true;
            this.File_C1Grid.Size = new System.Drawing.Size(616, 312);
            this.File_C1Grid.TabIndex = 0;
            this.File_C1Grid.Text = "c1TrueDBGrid1";
            this.File_C1Grid.RowColChange += new C1.Win.C1TrueDBGrid.RowColChangeEventHandler(this.File_C1Grid_RowColChange);
            this.File_C1Grid.FetchRowStyle += new C1.Win.C1TrueDBGrid.FetchRowStyleEventHandler(this.File_C1Grid_FetchRowStyle);
            this.File_C1Grid.AfterColEdit += new C1.Win.C1TrueDBGrid.ColEventHandler(this.File_C1Grid_AfterColEdit);
            this.File_C1Grid.PropBag = ((string)(resources.GetObject("File_C1Grid.PropBag")));
            // 
            // File_Panel
            // 
            this.File_Panel.Controls.Add(this.File_C1Grid);
            this.File_Panel.Location = new System.Drawing.Point(8, 40);
            this.File_Panel.Name = "File_Panel";
            this.File_Panel.Size = new System.Drawing.Size(616, 312);
            this.File_Panel.TabIndex = 1;
            this.File_Panel.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(472, 368);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(64, 24);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "确  定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // All_Enable
            // 
            this.All_Enable.Location = new System.Drawing.Point(16, 8);
            this.All_Enable.Name = "All_Enable";
            this.All_Enable.Size = new System.Drawing.Size(80, 24);
            this.All_Enable.TabIndex = 3;
            this.All_Enable.Text = "完全恢复";
            this.All_Enable.CheckedChanged += new System.EventHandler(this.All_Enable_CheckedChanged);
            // 
            // File_Enable
            // 
            this.File_Enable.Location = new System.Drawing.Point(104, 8);
            this.File_Enable.Name = "File_Enable";
            this.File_Enable.Size = new System.Drawing.Size(88, 24);
            this.File_Enable.TabIndex = 4;
            this.File_Enable.Text = "文件组恢复";
            this.File_Enable.CheckedChanged += new System.EventHandler(this.File_Enable_CheckedChanged);
            // 
            // All_panel
            // 
            this.All_panel.Controls.Add(this.All_C1Grid);
            this.All_panel.Location = new System.Drawing.Point(8, 40);
            this.All_panel.Name = "All_panel";
            this.All_panel.Size = new System.Drawing.Size(616, 312);
            this.All_panel.TabIndex = 5;
            this.All_panel.Visible = false;
            // 
            // All_C1Grid
            // 
            this.All_C1Grid.AllowFilter = true;
            this.All_C1Grid.AllowRowSizing = C1.Win.C1TrueDBGrid.RowSizingEnum.AllRows;
            this.All_C1Grid.AllowSort = true;
            this.All_C1Grid.CaptionHeight = 18;
            this.All_C1Grid.CollapseColor = System.Drawing.Color.Black;
            this.All_C1Grid.DataChanged = false;
            this.All_C1Grid.DeadAreaBackColor = System.Drawing.Color.Empty;
            this.All_C1Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.All_C1Grid.ExpandColor = System.Drawing.Color.Black;
            this.All_C1Grid.FetchRowStyles = true;
            this.All_C1Grid.GroupByCaption = "Drag a column header here to group by that column";
            this.All_C1Grid.Location = new System.Drawing.Point(0, 0);
            this.All_C1Grid.MarqueeStyle = C1.Win.C1TrueDBGrid.MarqueeEnum.DottedCellBorder;
            this.All_C1Grid.Name = "All_C1Grid";
            this.All_C1Grid.PreviewInfo.Location = new System.Drawing.Point(0, 0);
            this.All_C1Grid.PreviewInfo.Size = new System.Drawing.Size(0, 0);
            this.All_C1Grid.PreviewInfo.ZoomFactor = 75;
            this.All_C1Grid.PrintInfo.ShowOptionsDialog = false;
            this.All_C1Grid.RecordSelectors = false;
            this.All_C1Grid.RecordSelectorWidth = 16;
            gridLines2.Color = System.Drawing.Color.DarkGray;
            gridLines2.Style = C1.Win.C1TrueDBGrid.LineStyleEnum.Single;
            this.All_C1Grid.RowDivider = gridLines2;
            this.All_C1Grid.RowHeight = 16;
            this.All_C1Grid.RowSubDividerColor = System.Drawing.Color.DarkGray;
            this.All_C1Grid.ScrollTips = false;
            this.All_C1Grid.Size = new System.Drawing.Size(616, 312);
            this.All_C1Grid.TabIndex = 0;
            this.All_C1Grid.Text = "c1TrueDBGrid1";
            this.All_C1Grid.RowColChange += new C1.Win.C1TrueDBGrid.RowColChangeEventHandler(this.All_C1Grid_RowColChange);
            this.All_C1Grid.FetchRowStyle += new C1.Win.C1TrueDBGrid.FetchRowStyleEventHandler(this.All_C1Grid_FetchRowStyle);
            this.All_C1Grid.AfterColEdit += new C1.Win.C1TrueDBGrid.ColEventHandler(this.All_C1Grid_AfterColEdit);
            this.All_C1Grid.PropBag = ((string)(resources.GetObject("All_C1Grid.PropBag")));
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(552, 368);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(64, 24);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "取 消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 368);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(440, 32);
            this.label1.TabIndex = 7;
            this.label1.Text = "完全恢复选项：列出所有完全备份的记录。                                              文件组恢复：列出最近完全备份记录和接下来的增量恢复和日志恢复的记录。";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(200, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(424, 24);
            this.label2.TabIndex = 8;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RestoreDataBase
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.Text = "数据库恢复设置";
            this.ClientSize = new System.Drawing.Size(634, 415);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.All_panel);
            this.Controls.Add(this.File_Enable);
            this.Controls.Add(this.All_Enable);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.File_Panel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "RestoreDataBase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.RestoreDataBase_Load);
            ((System.ComponentModel.ISupportInitialize)(this.File_C1Grid)).EndInit();
            this.File_Panel.ResumeLayout(false);
            this.All_panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.All_C1Grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

		/// <summary>
		/// Doubles single quotes so the value can sit inside a T-SQL string literal; null becomes
		/// an empty string.
		/// </summary>
		internal static string QuoteLiteral(string value)
		{
			// For example, O'Neil becomes O''Neil.
			return (value ?? "").Replace("'", "''");
		}

		/// <summary>
		/// Brackets a T-SQL identifier and doubles any closing bracket, so a name like a]b becomes
		/// [a]]b].
		/// </summary>
		internal static string QuoteName(string value)
		{
			return "[" + (value ?? "").Replace("]", "]]") + "]";
		}

		private void RestoreDataBase_Load(object sender, System.EventArgs e)
		{
			label2.Text = "账套：（"+this.databaseName+"）"+this.remark;
			SetC1DataGrid setColumn = new SetC1DataGrid();
			// Checking this option makes full restore the default mode; File_Panel stays hidden
			// until the other radio button is checked.
			All_Enable.Checked = true;
			All_panel.Visible = true;
			// Each loader queries msdb on its own, so the two grids come from separate reads.
			InitialFile_Restore();
			InitialAll_Restore();
			
			// With no rows in the chain, the chain grid is disabled and only the full-backup grid
			// stays usable.
			if (File_dv.Count == 0)
			{
				File_C1Grid.Enabled = false;
				All_C1Grid.Enabled = true;
				File_C1Grid = setColumn.SetTrueDBGrid(File_C1Grid, File_ds);
			}
			else
			{
				// Marks the full-backup grid's current row as selected, which
				// All_C1Grid_FetchRowStyle then paints blue.
				All_C1Grid.Columns["IsSelected"].Value = true;

			}
		}
		private void InitialAll_Restore()
		{
			// The name is quoted before it is joined into the query, so a quote in the database
			// name cannot end the literal early.
			string backupSetName = QuoteLiteral(this.databaseName + "备份");
			RestoreAccess da = new RestoreAccess();
			All_ds = new DataSet();
            // Rows are matched on the backup set name, which is the book's database name followed
            // by "备份".
            All_ds.Merge(da.DataSetLoad("backupset", "select backup_set_id,backupmediafamily.physical_device_name,backup_start_date,position,backup_size,Type,0 As IsSelected from backupset left join backupmediafamily on backupset.media_set_id = backupmediafamily.media_set_id   where [Name] = '" + backupSetName + "' order by backupset.backup_set_id", host, password));
			RestoreDataview dv = new RestoreDataview();
            // Only full backups ('D') are shown here, so this grid offers one full restore point
            // at a time.
            All_dv = dv.LoadFileDataView(All_ds, "Type = 'D'");
            All_C1Grid.DataSource = All_dv;
			SetC1DataGrid setColumn = new SetC1DataGrid();
            // The returned grid replaces the field, so later handlers work on whatever
            // SetTrueDBGrid returns.
            All_C1Grid = setColumn.SetTrueDBGrid(All_C1Grid, All_ds);
		}

		private void InitialFile_Restore()
		{
            try
            {
                // The whole load sits in the try, so any failure leaves File_C1Grid unbound and
                // File_dv as it was last set.
                string backupSetName = QuoteLiteral(this.databaseName + "备份");
                File_ds = new DataSet();
                RestoreAccess da = new RestoreAccess();
                File_ds.Merge(da.DataSetLoad("backupset", "select backup_set_id,backupmediafamily.physical_device_name,backup_start_date,position,backup_size,Type,0 As IsSelected from backupset left join backupmediafamily on backupset.media_set_id = backupmediafamily.media_set_id  where [Name] = '" + backupSetName + "' order by backupset.backup_set_id", host, password));
                RestoreDataview dv = new RestoreDataview();
                File_dv = dv.LoadFileDataView(File_ds, "");
                // Assumes the view is sorted by backup_set_id with a 'D' filter, so the last row
                // is the latest full backup; an empty result throws and the empty catch swallows
                // it.
                int bu_Set_ID = Convert.ToInt32(File_dv[File_dv.Count - 1]["backup_set_id"]);
                // Keeps the latest full backup and everything with a higher id, giving the full,
                // incremental and log chain in order.
                File_dv = dv.LoadFileDataView(File_ds, "backup_set_id >= " + bu_Set_ID + "");//去掉最近的完全备份之前的增量，日志备份
                File_C1Grid.DataSource = File_dv;
                SetC1DataGrid setColumn = new SetC1DataGrid();
                File_C1Grid = setColumn.SetTrueDBGrid(File_C1Grid, File_ds);
            }
            catch
            {
            }

		}
		private void File_C1Grid_AfterColEdit(object sender, C1.Win.C1TrueDBGrid.ColEventArgs e)
		{
			try
			{
				// Only edits to the first column, read as the restore check box, change the
				// chain's flags.
				if (e.ColIndex == 0)
				{
					bool restoreChecked = Convert.ToBoolean(File_C1Grid.Columns[0].CellText(File_C1Grid.Row));
					int bu_Set_ID = Convert.ToInt32(File_C1Grid.Columns["backup_set_id"].CellText(File_C1Grid.Row));
					// Find works because the view is sorted on backup_set_id; it returns -1 when
					// the id is not in the view.
					int rowNumber = File_dv.Find(bu_Set_ID);
					
					// keepLogs starts true, so logs before the first incremental other than the
					// chosen one keep their flags.
					bool keepLogs = true;
					// Moving the form's currency manager to the found row yields the DataRowView
					// whose MyType picks the branch below.
					this.BindingContext[File_dv].Position = rowNumber;
					DataRowView rowView = (DataRowView) this.BindingContext[File_dv].Current;
					if (restoreChecked == true)
					{
						if (rowView["MyType"].ToString() == "完全备份")
						{
							return;
						}
						if (rowView["MyType"].ToString() == "增量备份")
						{
							// The full backup at index 0 of the chain is always selected whenever
							// an incremental or a log is chosen.
							File_dv[0]["IsRestore"] = true;
							// With rows D, L1, I1, L2, I2, L3 and I2 chosen, I1 and L2 are
							// cleared, while L1 and L3 keep whatever flag they had.
							for (int i = 0; i < File_dv.Count; i++)
							{
								if (i == rowNumber)
								{
									keepLogs = true;
									
								}
								else
								{  
									// keepLogs turns false after an incremental other than the chosen
									// one, so logs from that point are cleared until the chosen
									// row sets it back to true.
									if (File_dv[i]["MyType"].ToString() == "日志备份" && keepLogs == false)  
									{
										File_dv[i]["IsRestore"] = false;
									}
									if (File_dv[i]["MyType"].ToString() == "增量备份")
									{
										File_dv[i]["IsRestore"] = false;
										keepLogs = false;
									}
								}
							}
							
						}
						if (rowView["MyType"].ToString() == "日志备份")
						{
							File_dv[0]["IsRestore"] = true;
							// With rows D, I1, L1, L2 and L2 chosen, the loop below leaves D, I1,
							// L1 and L2 set; without an incremental it stops at index 0, which is
							// already set.
							for (int i = 1; i < File_dv.Count; i++)
							{
								File_dv[i]["IsRestore"] = false;
							}
							// Walks back from the chosen log, marking each row, until it reaches
							// an incremental, which is also marked.
							int k = rowNumber;
							while (k > 0)
							{
								
								File_dv[k]["IsRestore"] = true;
								k--;
								if (File_dv[k]["MyType"].ToString() == "增量备份")
								{
									File_dv[k]["IsRestore"] = true;
									break;
								}
							}
							
						}
					}
					else
					{
						if (rowView["MyType"].ToString() == "完全备份")
						{
							// Unchecking the full backup clears the whole chain, because nothing
							// after it can be restored alone.
							for (int i = 0; i < File_dv.Count; i++)
							{
								File_dv[i]["IsRestore"] = false;
							}
							
						}
						if (rowView["MyType"].ToString() == "增量备份")
						{
							// Unchecking an incremental leaves only the full backup selected.
							File_dv[0]["IsRestore"] = true;
							for (int i = 1; i < File_dv.Count; i++)
							{
								File_dv[i]["IsRestore"] = false;
							}
						}
						if (rowView["MyType"].ToString() == "日志备份")
						{
							// Clearing a log also clears the logs after it up to the next
							// incremental or the end of the view.
							int k = rowNumber;
							while (true)
							{
								
								File_dv[k]["IsRestore"] = false;
								k++;
								// Reaching the end of the view leaves the handler at once.
								if (k == File_dv.Count)
									return;
								if (File_dv[k]["MyType"].ToString() == "增量备份")
								{
									break;
								}
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Any error in this logic, such as a Find miss leaving an invalid row, is shown as
				// a warning; flags already changed stay changed.
				MessageBox.Show(ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void File_C1Grid_FetchRowStyle(object sender, C1.Win.C1TrueDBGrid.FetchRowStyleEventArgs e)
		{
			C1.Win.C1TrueDBGrid.C1TrueDBGrid myDataGrid = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
			// Colour follows IsSelected, the highlighted row, not IsRestore, so painting does not
			// show what will be restored.
			if (Convert.ToBoolean(myDataGrid.Columns["IsSelected"].CellValue(e.Row)))
			{
				e.CellStyle.BackColor = Color.DodgerBlue;
				e.CellStyle.ForeColor = Color.White;
			}
			else
			{
				e.CellStyle.BackColor = System.Drawing.Color.White;
				e.CellStyle.ForeColor = System.Drawing.Color.Black;
			}
		}

		private void File_C1Grid_RowColChange(object sender, C1.Win.C1TrueDBGrid.RowColChangeEventArgs e)
		{
			try
			{
				// Clears every highlight first, so at most one row in the view is marked at a
				// time.
				for(int i = 0; i < File_dv.Count; i++)
				{
					File_dv[i]["IsSelected"] = false;
				}
		
				// The row is read before the value is set, so RefetchRow repaints the same row
				// that was marked.
				int SaveRow = File_C1Grid.Row;
		
			
				// Setting the column's Value writes to the current row, which is the row the grid
				// has just moved to.
				File_C1Grid.Columns["IsSelected"].Value = true;
				File_C1Grid.RefetchRow(SaveRow);
			}
			catch
			{
				
			}
		}

		/// <summary>
		/// Both panels share one location, so the two CheckedChanged handlers together swap which
		/// grid is visible.
		/// </summary>
		private void File_Enable_CheckedChanged(object sender, System.EventArgs e)
		{
			File_Panel.Visible = ((RadioButton) sender).Checked;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The restore runs on the UI thread, so disabling the form blocks further clicks until
			// it returns.
			this.Enabled = false;
			if (All_Enable.Checked)
			{
				// Only one radio button can be checked, so at most one restore runs per click.
				Restore(All_ds);
			}
			if (File_Enable.Checked)
			{
				Restore(File_ds);
			}
			this.Enabled = true;
		}
		private void Restore(DataSet ds)
		{
			
			this.Cursor = Cursors.WaitCursor;
			// A fresh view on the table ignores any filter or sort that the grids apply, so only
			// the IsRestore flag and load order decide which rows run.
			DataView dv = new DataView(ds.Tables["backupset"]);
			// Rows run in the view's default order, which follows the order they were loaded: the
			// query orders them by backup_set_id, so the chain runs full backup first.
			dv.RowFilter = "IsRestore = 1";
			if (dv.Count == 0)
			{
				this.Cursor = Cursors.Default;
				MessageBox.Show("请设置数据库恢复选项", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
				return;  
			}
			else
			{
				
				// For example, my]db becomes [my]]db].
				string quotedDatabaseName = QuoteName(this.databaseName);
				Wait wait = new Wait();
                wait.ShowText = "账套：(" + this.databaseName + ")" + this.remark + " 正在恢复中，请稍侯......";
				wait.Show();
				// Refresh paints the wait window before the blocking restore starts.
				wait.Refresh();
				SQLServer sql =new SQLServerClass();
				// LoginSecure false makes SQLDMO use SQL Server login with the sa name and
				// password.
				sql.LoginSecure = false;
                sql.Connect(host, "sa", password);
			
  				try
				{
					for (int i = 0; i < dv.Count; i++)
					{
						string Position = dv[i]["Position"].ToString();

						// The path is checked and restored from as the server recorded it; a T-SQL
						// literal takes backslashes as they are.
						string physical_device_name = dv[i]["physical_device_name"].ToString();
						// File.Exists looks at the path from this machine, so it finds the file
						// only when the server's recorded path is reachable here; returning still
						// runs the finally.
						if (System.IO.File.Exists(physical_device_name) == false)
						{
							MessageBox.Show("备份文件" + Position + "不存在", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
							return;
						}
						// With three selected rows, i = 0 and 1 get norecovery and i = 2 gets
						// recovery.
						string restoreSql ="";
						string restoreType ="";
						// Every step but the last uses NORECOVERY so later backups can still be
						// applied; only the last brings the database online.
						if (i + 1 == dv.Count)
							restoreType = "recovery";
						else
							restoreType = "norecovery";
						// A row whose MyType matches no case runs nothing; if it is the last row,
						// no step with recovery runs.
						switch(dv[i]["MyType"].ToString())
						{
							case("完全备份"):
							case("增量备份"):
								// Full and incremental backups both use RESTORE DATABASE; FILE
								// picks the backup set inside the device by its position.
								restoreSql = "use master restore database " + quotedDatabaseName + " from disk  = '" + QuoteLiteral(physical_device_name) + "'  with " + restoreType + ", file =" + Position + "";
								// ExecuteWithResults runs the statement through the master
								// database object and its result is not used.
								sql.Databases.Item("master", "sa").ExecuteWithResults(restoreSql, 0);
								
								break;
							case("日志备份"):
                                restoreSql = "use master restore log " + quotedDatabaseName + " from disk  = '" + QuoteLiteral(physical_device_name) + "'  with " + restoreType + ", file =" + Position + "";
								sql.Databases.Item("master", "sa").ExecuteWithResults(restoreSql, 0);
								break;
						}
					
					}
					wait.Close();
					this.Cursor = Cursors.Default;
                    MessageBox.Show("账套：(" + this.databaseName + ")" + this.remark + "恢复完成", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information); 
					// Setting DialogResult closes the form when it was opened with ShowDialog.
					this.DialogResult = DialogResult.OK;
				}
				catch (Exception ee)
				{
					
					// A failed step is shown here, so btnOK_Click goes on to enable the form again.
					wait.Close();
					this.Cursor = Cursors.Default;
					MessageBox.Show("恢复失败：" + ee.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				finally
				{
					wait.Close();
					// The finally also runs after the early return for a missing file, so the
					// SQLDMO connection is always released.
					sql.DisConnect();

					this.Cursor = Cursors.Default;
				}
			}
			
			
		}

		
		private void All_Enable_CheckedChanged(object sender, System.EventArgs e)
		{
			All_panel.Visible = ((RadioButton) sender).Checked;
		}

		

		private void All_C1Grid_AfterColEdit(object sender, C1.Win.C1TrueDBGrid.ColEventArgs e)
		{
			// Selection is exclusive: all rows are cleared, then only the edited row is marked.
			for (int i = 0; i < All_dv.Count; i++)
			{
				All_dv[i]["IsRestore"] = false;
			}
		
			// Indexes the view by the grid row, which assumes the grid row number matches the
			// DataView order.
			All_dv[All_C1Grid.Row]["IsRestore"] = true;
		
		}

		/// <summary>
		/// Same painting rule as the chain grid: only the highlighted row is blue.
		/// </summary>
		private void All_C1Grid_FetchRowStyle(object sender, C1.Win.C1TrueDBGrid.FetchRowStyleEventArgs e)
		{
			C1.Win.C1TrueDBGrid.C1TrueDBGrid myDataGrid = (C1.Win.C1TrueDBGrid.C1TrueDBGrid)sender;
			if (Convert.ToBoolean(myDataGrid.Columns["IsSelected"].CellValue(e.Row)))
			{
				e.CellStyle.BackColor = Color.DodgerBlue;
				e.CellStyle.ForeColor = Color.White;
			}
			else
			{
				e.CellStyle.BackColor = System.Drawing.Color.White;
				e.CellStyle.ForeColor = System.Drawing.Color.Black;
			}
		}

		private void All_C1Grid_RowColChange(object sender, C1.Win.C1TrueDBGrid.RowColChangeEventArgs e)
		{
			try
			{
				// Clears every highlight in the full-backup view before the current row is marked.
				for(int i = 0; i < All_dv.Count; i++)
				{
					All_dv[i]["IsSelected"] = false;
				}
		
				int SaveRow = All_C1Grid.Row;
		
			
				All_C1Grid.Columns["IsSelected"].Value = true;
		
				All_C1Grid.RefetchRow(SaveRow);
			}
			catch
			{
				
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Closing without setting DialogResult makes ShowDialog return Cancel to the caller.
			this.Close();
		}


		
	}
}
