/*
 * A fixed dialog with a progress bar and a cancel button. A long-running caller updates it through
 * SetProgressBarValue and polls Cancel; the button only sets a flag and never closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelmeRex.Sys
{
	/// <summary>
	/// 进度条窗口
	/// </summary>
	public class ProgressBar : Form
	{
		private System.Windows.Forms.ProgressBar pbProgress;
		private Button btnCancel;
		private bool bCancel = false;

		public ProgressBar(string Caption)
		{
			this.Text = Caption;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.ClientSize = new Size(320, 80);

			pbProgress = new System.Windows.Forms.ProgressBar();
			pbProgress.SetBounds(10, 12, 300, 20);
			btnCancel = new Button();
			btnCancel.Text = "取消";
			btnCancel.SetBounds(235, 45, 75, 25);
			btnCancel.Click += new EventHandler(btnCancel_Click);

			this.Controls.Add(pbProgress);
			this.Controls.Add(btnCancel);
		}

		/// <summary>
		/// 用户已取消
		/// </summary>
		public bool Cancel
		{
			get { return bCancel; }
		}

		/// <summary>
		/// 设置进度
		/// </summary>
		/// <param name="Value">当前值</param>
		/// <param name="Max">最大值</param>
		public void SetProgressBarValue(int Value, int Max)
		{
			// Maximum is set first so Value is checked against the new range; a Value outside
			// 0..Max throws.
			pbProgress.Maximum = Max;
			pbProgress.Value = Value;
			// Repaints at once rather than waiting for the next paint message.
			pbProgress.Refresh();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Once set, the flag is never cleared for this window.
			bCancel = true;
		}
	}
}
