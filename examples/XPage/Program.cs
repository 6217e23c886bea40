/*
 * Builds a page named Order with an Orders table of two qty rows (3 and 5) and a Customer text
 * box. It prints each sample expression with BelmeRexYaccClass.Parse's result, then what RegexSql
 * makes of a query template.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using BelmeRex.XPage;

namespace XPageExample
{
	/// <summary>
	/// 在一个页上求几个表达式的值并打印
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			XPage page = new XPage();
			page.ID = page.PageName = "Order";
			page.DataSet = new DataSet();
			DataTable t = page.DataSet.Tables.Add("Orders");
			t.Columns.Add("qty", typeof(decimal));
			t.Rows.Add(3m);
			t.Rows.Add(5m);
			page.MainTableName = "Orders";
			TextBox box = new TextBox();
			box.ID = "Customer";
			box.Text = "张三";
			page.Controls.Add(box);

			// The samples cover arithmetic, a date plus a timespan, a control property through
			// "!", the main table's Count and Cols, and Me together with not.
			string[] expressions = new string[]
			{
				"(1+2)*3-4/8",
				"2004-01-31 + 1M",
				"!Customer.Text + '的订单'",
				"Count * Cols['qty']",
				"Me.PageName = 'Order' and not Count > 5",
			};
			foreach (string e in expressions)
				Console.WriteLine(e + "  =>  " + BelmeRexYaccClass.Parse(e, page));
			Console.WriteLine(BelmeRexYaccClass.RegexSql("select * from Orders where 1=1 {and Customer='[!Customer.Text]'}", page));
		}
	}
}
