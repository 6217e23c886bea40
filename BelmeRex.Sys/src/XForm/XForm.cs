/*
 * A Form carrying what expressions evaluate against: a lookup name, a parent window, a DataSet and
 * the name of its main table. FormName falls back to the control's Name until it is set
 * explicitly.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace BelmeRex.XForm
{
	/// <summary>表达式运行所针对的窗口：名称、父窗口、数据集和主表
	/// </summary>
	public class XForm : Form
	{
		private string strFormName=null;
		private XForm xfParent=null;
		private DataSet dsData=null;
		private string strMainTableName=null;

		/// <summary>窗口名，表达式Forms["名称"]按此查找；未设时取控件名Name
		/// </summary>
		public string FormName
		{
			get{return strFormName!=null?strFormName:Name;}
			set{strFormName=value;}
		}

		/// <summary>父窗口，表达式中的Parent
		/// </summary>
		public XForm ParentXForm
		{
			get{return xfParent;}
			set{xfParent=value;}
		}

		/// <summary>窗口的数据集
		/// </summary>
		public DataSet DataSet
		{
			get{return dsData;}
			set{dsData=value;}
		}

		/// <summary>数据集中的主表名
		/// </summary>
		public string MainTableName
		{
			get{return strMainTableName;}
			set{strMainTableName=value;}
		}
	}
}
