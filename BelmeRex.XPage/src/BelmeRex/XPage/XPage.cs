using System;
using System.Data;
using System.Web.UI;

namespace BelmeRex.XPage
{
	/// <summary>
	/// 表达式在其上求值的网页：页名、父页、数据集和主表名
	/// </summary>
	public class XPage : System.Web.UI.Page
	{
		private string m_PageName = null;
		private XPage m_ParentPage = null;
		private DataSet m_DataSet = null;
		private string m_MainTableName = null;

		/// <summary>
		/// 页名（Forms["页名"] 按它找页）
		/// </summary>
		public string PageName
		{
			get { return m_PageName; }
			set { m_PageName = value; }
		}

		/// <summary>
		/// 父页（表达式中的 Parent）
		/// </summary>
		public XPage ParentPage
		{
			get { return m_ParentPage; }
			set { m_ParentPage = value; }
		}

		/// <summary>
		/// 页的数据集
		/// </summary>
		public DataSet DataSet
		{
			get { return m_DataSet; }
			set { m_DataSet = value; }
		}

		/// <summary>
		/// 主表名（Count、Cols[...] 用它）
		/// </summary>
		public string MainTableName
		{
			get { return m_MainTableName; }
			set { m_MainTableName = value; }
		}

		/// <summary>
		/// 按ID找控件；页的ID找到页自己（Forms["页名"].属性 由此取页的属性）
		/// </summary>
		public override Control FindControl(string id)
		{
			if (id != null && id == this.ID)
				return this;
			return base.FindControl(id);
		}
	}
}
