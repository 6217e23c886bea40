/*
 * Checks the parse entry points that read data rows or grid cells: DataColumnExpressionParse with
 * a changed column and a list of column expressions, ToSheetParse and AddItemParse with main and
 * current rows, and WebDataGridUpdateCommandParse with a grid item in edit mode. Parse alone,
 * given none of these, rejects the @, # and [n] forms.
 */
using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;
using BelmeRex.XPage;
using Xunit;

namespace XPageTests
{
	public class RowTests
	{
		static DataRow Row(params object[] nameValues)
		{
			DataTable t = new DataTable("T");
			// Names and values alternate; each column takes its value's type.
			for (int i = 0; i < nameValues.Length; i += 2) t.Columns.Add((string)nameValues[i], nameValues[i + 1].GetType());
			DataRow r = t.NewRow();
			for (int i = 0; i < nameValues.Length; i += 2) r[(string)nameValues[i]] = nameValues[i + 1];
			t.Rows.Add(r);
			return r;
		}

		[Fact]
		public void DataColumnExpressionsFollowColumnReferencesWithoutLooping()
		{
			DataRow r = Row("qty", 2m, "price", 5m, "tax", 1m, "amount", 0m, "total", 0m, "x", 7m, "y", 8m);
			DataColumnChangeEventArgs args = new DataColumnChangeEventArgs(r, r.Table.Columns["qty"], 2m);
			ArrayList dcec = new ArrayList();
			dcec.Add(new DataColumnExpression("amount", "=@qty*@price"));
			dcec.Add(new DataColumnExpression("x", "@y+1"));
			dcec.Add(new DataColumnExpression("y", "@x+1"));
			ArrayList tree = new ArrayList();
			// amount 依赖改动的 qty：重算；tax 不是表达式列：取行中的值
			Assert.Equal(11m, BelmeRexYaccClass.DataColumnExpressionParse("@amount+@tax", null, "qty", args, dcec, tree));
			// tree records each column reached, in order: amount, then qty and price inside it,
			// then tax.
			Assert.Equal(new object[] { "amount", "qty", "price", "tax" }, tree.ToArray());
			// x、y 互相引用又不依赖 qty：不循环，取行中的值
			Assert.Equal(7m, BelmeRexYaccClass.DataColumnExpressionParse("@x", null, "qty", args, dcec, new ArrayList()));
			Assert.Contains("数据列表达式", Assert.ThrowsAny<Exception>(() => BelmeRexYaccClass.Parse("@qty")).Message);
		}

		[Fact]
		public void ToSheetReadsSharpFromTheMainRowAndAtFromTheCurrentRowAndAddItemOnlyAt()
		{
			DataRow main = Row("qty", 2m);
			DataRow current = Row("price", 1.5m);
			// #qty from the main row (2) times @price from the current row (1.5) gives 3.
			Assert.Equal(3m, BelmeRexYaccClass.ToSheetParse("#qty*@price", null, main, current));
			Assert.Contains("没有列：nope", Assert.ThrowsAny<Exception>(() => BelmeRexYaccClass.ToSheetParse("#nope", null, main, current)).Message);
			// 1.5 * 2 = 3; AddItemParse has only a current row, so # has nothing to read.
			Assert.Equal(3m, BelmeRexYaccClass.AddItemParse("@price*2", null, current));
			Assert.Contains("不是在转换数据中", Assert.ThrowsAny<Exception>(() => BelmeRexYaccClass.AddItemParse("#qty", null, current)).Message);
		}

		[Fact]
		public void WebDataGridUpdateReadsBoundAndTemplateCells()
		{
			DataGridItem item = new DataGridItem(0, 0, ListItemType.EditItem);
			item.Cells.Add(new TableCell());
			TableCell bound = new TableCell();
			// A bound column's edit box has no ID, so only its cell index [1] reaches it.
			bound.Controls.Add(PageTests.Box(null, "12"));
			item.Cells.Add(bound);
			TableCell template = new TableCell();
			template.Controls.Add(PageTests.Box("Box", "abc"));
			item.Cells.Add(template);
			DataGridCommandEventArgs e = new DataGridCommandEventArgs(item, null, new CommandEventArgs("Update", null));
			Func<string, object> p = delegate(string s) { return BelmeRexYaccClass.WebDataGridUpdateCommandParse(s, null, e); };
			// [n] is the cell index within the item.
			Assert.Equal("12", p("[1].Text"));
			Assert.Same(bound.Controls[0], p("[1]"));
			Assert.Equal("abc", p("[2]!Box.Text"));
			Assert.Same(template.Controls[0], p("[2]!Box"));
			// @Box finds the control by ID without naming its cell.
			Assert.Same(template.Controls[0], p("@Box"));
			// Cell 0 holds no control.
			Assert.Contains("绑定列没有编辑控件", Assert.ThrowsAny<Exception>(() => p("[0]")).Message);
			Assert.Contains("超出范围", Assert.ThrowsAny<Exception>(() => p("[5].Text")).Message);
			Assert.Contains("Update属性", Assert.ThrowsAny<Exception>(() => BelmeRexYaccClass.Parse("[1].Text")).Message);
		}
	}
}
