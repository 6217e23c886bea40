/*
 * Shows a fixed-size, screen-centred window without a control box, whose only content is one
 * centred label. ShowText reads and writes that label's text. Because there is no control box, the
 * user gets no close button, so code must close the form.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace BelmeRex.XBackup
{
	/// <summary>
	/// Wait 的摘要说明。
	/// </summary>
	public class Wait : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Label label1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;


		public Wait()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}


		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(504, 32);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Wait
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.Text = "数据恢复";
            this.ClientSize = new System.Drawing.Size(520, 47);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Wait";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

		}
		#endregion

        public string ShowText
        {
            set { this.label1.Text = value; }
            get { return label1.Text; }
        }
	}
}
