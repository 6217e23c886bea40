/*
 * Collects a backup folder and a backup type (full, differential or log), then runs a BACKUP
 * statement on the given SQL Server through SQL-DMO. The browse button fills the path. OK checks
 * that the path is not blank, disables the form and calls BackupDataBase. BackupDataBase builds
 * the statement, shows a Wait window, connects as sa and runs the statement in master, then
 * reports either success or the error. On success DialogResult becomes OK, which closes a modally
 * shown form; on failure the form stays open for another try.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using SQLDMO;

namespace BelmeRex.XBackup
{
	/// <summary>
	/// 数据库备份：完全、增量或日志备份到所选文件夹下的"数据库名.bak"，备份集名为"数据库名备份"，
	/// 恢复窗口按这个名字列出它们。
	/// </summary>
	public class Backup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton Full_Enable;
		private System.Windows.Forms.RadioButton Differential_Enable;
		private System.Windows.Forms.RadioButton Log_Enable;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Connection and display values from the constructor. host and password serve every
		/// backup, and databaseName also names the file and the backup set.
		/// </summary>
		private string host;
		private string databaseName;
		private string password;
		private string remark;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="Host">主机名</param>
		/// <param name="DataBaseName">数据库名</param>
		/// <param name="Remark">账套备注</param>
		/// <param name="Password">数据库连接口令</param>
		public Backup(string Host, string DataBaseName, string Remark, string Password)
		{
			InitializeComponent();

			this.host = Host;
			this.databaseName = DataBaseName;
			this.password = Password;
			this.remark = Remark;
			label2.Text = "账套：（" + this.databaseName + "）" + this.remark;
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.Full_Enable = new System.Windows.Forms.RadioButton();
			this.Differential_Enable = new System.Windows.Forms.RadioButton();
			this.Log_Enable = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(424, 24);
			this.label2.TabIndex = 0;
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 24);
			this.label1.TabIndex = 1;
			this.label1.Text = "备份路径：";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(72, 40);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(288, 21);
			this.txtPath.TabIndex = 2;
			this.txtPath.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(368, 40);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(64, 24);
			this.btnBrowse.TabIndex = 3;
			this.btnBrowse.Text = "浏  览";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.Full_Enable);
			this.groupBox1.Controls.Add(this.Differential_Enable);
			this.groupBox1.Controls.Add(this.Log_Enable);
			this.groupBox1.Location = new System.Drawing.Point(8, 72);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(424, 56);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "备份方式";
			// 
			// Full_Enable
			// 
			this.Full_Enable.Checked = true;
			this.Full_Enable.Location = new System.Drawing.Point(16, 20);
			this.Full_Enable.Name = "Full_Enable";
			this.Full_Enable.Size = new System.Drawing.Size(88, 24);
			this.Full_Enable.TabIndex = 0;
			this.Full_Enable.Text = "完全备份";
			// 
			// Differential_Enable
			// 
			this.Differential_Enable.Location = new System.Drawing.Point(152, 20);
			this.Differential_Enable.Name = "Differential_Enable";
			this.Differential_Enable.Size = new System.Drawing.Size(88, 24);
			this.Differential_Enable.TabIndex = 1;
			this.Differential_Enable.Text = "增量备份";
			// 
			// Log_Enable
			// 
			this.Log_Enable.Location = new System.Drawing.Point(288, 20);
			this.Log_Enable.Name = "Log_Enable";
			this.Log_Enable.Size = new System.Drawing.Size(88, 24);
			this.Log_Enable.TabIndex = 2;
			this.Log_Enable.Text = "日志备份";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(288, 144);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "确  定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(368, 144);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(64, 24);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "取 消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// Backup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.Text = "数据库备份设置";
			this.ClientSize = new System.Drawing.Size(442, 183);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "Backup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderDialog fDialog = new FolderDialog();
			// Path is copied only when the dialog returns OK, so cancelling keeps the earlier
			// text.
			if (fDialog.DisplayDialog("请选择备份文件夹") == DialogResult.OK)
				txtPath.Text = fDialog.Path;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Only a blank path is rejected here. A folder that does not exist fails inside SQL
			// Server and shows up in the failure message.
			if (txtPath.Text.Trim() == "")
			{
				MessageBox.Show("请选择备份路径", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// The backup blocks the UI thread, and the form stays disabled until it ends so a
			// second backup can't be started.
			this.Enabled = false;
			// Folder D:\bak with database acc01 gives the device D:\bak\acc01.bak.
			BackupDataBase(Path.Combine(txtPath.Text.Trim(), this.databaseName + ".bak"));
			this.Enabled = true;
		}

		/// <summary>
		/// 每次备份都追加到同一个备份文件，恢复时用备份集的 position 取出。
		/// </summary>
		private void BackupDataBase(string physical_device_name)
		{
			string quotedDatabaseName = RestoreDataBase.QuoteName(this.databaseName);
			string backupSql = " to disk = '" + RestoreDataBase.QuoteLiteral(physical_device_name) + "' with ";
			// Log is tested before differential, and full is the fallback; Full_Enable starts
			// checked.
			if (Log_Enable.Checked)
				backupSql = "use master backup log " + quotedDatabaseName + backupSql;
			else if (Differential_Enable.Checked)
				backupSql = "use master backup database " + quotedDatabaseName + backupSql + "differential, ";
			else
				backupSql = "use master backup database " + quotedDatabaseName + backupSql;
			// The WITH list always ends with the name option. A differential backup inserts
			// "differential, " before it, so the list stays comma-separated.
			backupSql += "name = '" + RestoreDataBase.QuoteLiteral(this.databaseName + "备份") + "'";

			this.Cursor = Cursors.WaitCursor;
			Wait wait = new Wait();
			wait.Text = "数据备份";
			wait.ShowText = "账套：(" + this.databaseName + ")" + this.remark + " 正在备份中，请稍侯......";
			// The Wait window is shown and refreshed before the blocking call, so its text gets
			// painted.
			wait.Show();
			wait.Refresh();
			try
			{
				SQLServer sql = new SQLServerClass();
				// LoginSecure false selects SQL Server authentication, so the sa login and the
				// stored password are used.
				sql.LoginSecure = false;
				sql.Connect(host, "sa", password);
				sql.Databases.Item("master", "sa").ExecuteWithResults(backupSql, 0);
				sql.DisConnect();
				wait.Close();
				this.Cursor = Cursors.Default;
				MessageBox.Show("账套：(" + this.databaseName + ")" + this.remark + "备份完成", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ee)
			{
				// The failure path also closes the Wait window and restores the cursor, and it
				// leaves DialogResult unset.
				wait.Close();
				this.Cursor = Cursors.Default;
				MessageBox.Show("备份失败：" + ee.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
