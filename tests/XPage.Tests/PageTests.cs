/*
 * Evaluates expressions against a page: Pages builds a parent page Head and a child page Main,
 * each with a DataSet, a main table and text boxes, and each test parses with the child as
 * context. Names resolve to the page's own properties and methods, its controls after !, pages by
 * name through Forms[...] or the parent, and columns of the main table. Names outside the page
 * resolve to classes in an assembly named in braces or listed in FuncInfo.txt. RegexSql fills the
 * [..] placeholders of optional {..} parts of SQL from the same kind of expressions.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Web.UI.WebControls;
using BelmeRex.XPage;
using Xunit;

namespace XPageTests
{
	/// <summary>
	/// 表达式里按程序集调用的类
	/// </summary>
	public class Calc
	{
		public decimal Twice(decimal x) { return x * 2; }
		public decimal Sum(string label, params object[] xs)
		{
			decimal s = 0;
			// Each value is unboxed as decimal, the type numeric literals parse to.
			foreach (object o in xs) s += (decimal)o;
			return s;
		}
		public string Version { get { return "v1"; } }
	}

	/// <summary>
	/// 带一个方法的页（表达式先在页上找方法）
	/// </summary>
	public class OrderPage : XPage
	{
		public string Greet(string who) { return "你好" + who; }
	}

	public class PageTests
	{
		internal static DataTable Table(string name, string column, params object[] values)
		{
			DataTable t = new DataTable(name);
			// The column's type is the first value's, so qty stays int and Cols['qty'] returns 3,
			// not 3m.
			t.Columns.Add(column, values[0].GetType());
			foreach (object v in values) t.Rows.Add(v);
			return t;
		}

		internal static TextBox Box(string id, string text)
		{
			TextBox b = new TextBox();
			b.ID = id;
			b.Text = text;
			return b;
		}

		internal static OrderPage Pages()
		{
			OrderPage parent = new OrderPage();
			// Forms['Head'] and Forms['Main'] below find the pages by this name.
			parent.ID = parent.PageName = "Head";
			parent.DataSet = new DataSet();
			parent.DataSet.Tables.Add(Table("H", "No", "A01"));
			parent.MainTableName = "H";
			parent.Controls.Add(Box("PBox", "p"));
			OrderPage page = new OrderPage();
			page.ID = page.PageName = "Main";
			// Links Main to Head; Parent and the parent's controls and columns are read through
			// it.
			page.ParentPage = parent;
			page.DataSet = new DataSet();
			page.DataSet.Tables.Add(Table("Orders", "qty", 3, 4));
			page.MainTableName = "Orders";
			page.Controls.Add(Box("Box", "hello"));
			page.Controls.Add(Box("Empty", ""));
			page.Controls.Add(Box("All", "全部"));
			return page;
		}

		[Fact]
		public void PageContextReachesPropertiesControlsFormsParentAndColumns()
		{
			OrderPage page = Pages();
			XPage parent = page.ParentPage;
			Func<string, object> p = delegate(string e) { return BelmeRexYaccClass.Parse(e, page); };
			Assert.Equal("Main", p("Me.PageName"));
			Assert.Same(page, p("Me"));
			Assert.Equal("hello", p("!Box.Text"));
			Assert.Same(page.FindControl("Box"), p("!Box"));
			// Count is the main table's row count, 2 for qty 3 and 4, returned as decimal.
			Assert.Equal(2m, p("Count"));
			// Cols reads the first row of the main table.
			Assert.Equal(3, p("Cols['qty']"));
			Assert.Same(page.DataSet, p("DataSet"));
			Assert.Same(parent, p("Forms[\"Head\"]"));
			Assert.Equal("Main", p("Forms['Main'].PageName"));
			Assert.Equal("p", p("Forms['Head']!PBox.Text"));
			Assert.Same(parent.FindControl("PBox"), p("Forms['Head']!PBox"));
			Assert.Equal(1m, p("Forms['Head'].Count"));
			Assert.Equal("A01", p("Forms['Head'].Cols['No']"));
			Assert.Same(parent.DataSet, p("Forms['Head'].DataSet"));
			Assert.Same(parent, p("Parent"));
			Assert.Equal("Head", p("Parent.PageName"));
			Assert.Equal("p", p("Parent!PBox.Text"));
			Assert.Same(parent.FindControl("PBox"), p("Parent!PBox"));
			Assert.Equal(1m, p("Parent.Count"));
			Assert.Equal("A01", p("Parent.Cols['No']"));
			Assert.Same(parent.DataSet, p("Parent.DataSet"));
			// The property name 'text' is matched without regard to case.
			Assert.Equal("hello", p("GetProperty('Main', 'Box', 'text')"));
			// SetProperty returns the value it set and changes the parent's box.
			Assert.Equal("new", p("SetProperty('Head', 'PBox', 'Text', 'ne'+'w')"));
			Assert.Equal("new", ((TextBox)parent.FindControl("PBox")).Text);
			Assert.Equal("你好Me", p("Greet('Me')"));
			// A missing control gives null instead of an error.
			Assert.Null(p("!Missing.Text"));
		}

		[Fact]
		public void APropertyOfAnUnknownFormIsNull()
		{
			Assert.Null(BelmeRexYaccClass.Parse("Forms['Nope'].PageName", Pages()));
		}

		[Fact]
		public void BareNamesReadThePagesOwnProperties()
		{
			OrderPage page = Pages();
			Assert.Equal("Main", BelmeRexYaccClass.Parse("PageName", page));
			Assert.Equal("Orders!", BelmeRexYaccClass.Parse("MainTableName + '!'", page));
			Exception e = Assert.ThrowsAny<Exception>(() => BelmeRexYaccClass.Parse("Missing", page));
			// A bare name that is no page property fails with a message naming both places
			// searched.
			Assert.Contains("在Form中，找不到公共(pubic)属性：Missing", e.Message);
			Assert.Contains("在文件FuncInfo.Txt中没有定义属性", e.Message);
		}

		[Fact]
		public void MethodsAndPropertiesAreCalledInAssembliesNamedInBracesOrInFuncInfo()
		{
			// {XPage.Tests} names the assembly that holds Calc.
			Assert.Equal(42m, BelmeRexYaccClass.Parse("{XPage.Tests}Calc.Twice(21)"));
			// The label 's' is not summed: 1 + 2 + 3 = 6.
			Assert.Equal(6m, BelmeRexYaccClass.Parse("{XPage.Tests}Calc.Sum('s', 1, 2, 3)"));
			Assert.Equal("v1", BelmeRexYaccClass.Parse("{XPage.Tests}Calc.Version"));
			// Without FuncInfo.txt in the base directory a bare function name cannot be resolved.
			Assert.Contains("FuncInfo.txt", Assert.ThrowsAny<Exception>(() => BelmeRexYaccClass.Parse("Twice(4)+1")).Message);
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FuncInfo.txt");
			// Each line maps a function (written with ()) or a Class.Property to the assembly
			// holding it.
			File.WriteAllText(file, "Twice()=XPage.Tests\nCalc.Version=XPage.Tests\n");
			try
			{
				// Twice(4) is 8, plus 1 gives 9.
				Assert.Equal(9m, BelmeRexYaccClass.Parse("Twice(4)+1"));
				Assert.Equal("v1", BelmeRexYaccClass.Parse("Calc.Version"));
				Assert.Contains("FuncInfo.Txt", Assert.ThrowsAny<Exception>(() => BelmeRexYaccClass.Parse("Calc.Missing")).Message);
			}
			finally
			{
				// Deleted so the other tests see no FuncInfo.txt.
				File.Delete(file);
			}
		}

		[Fact]
		public void RegexSqlDropsAnOptionalPartWhoseValueIsEmptyOrAllAndFillsItOtherwise()
		{
			OrderPage page = Pages();
			// A part whose value is non-empty is kept without its braces.
			Assert.Equal("select * from t where 1=1 and a='hello'",
				BelmeRexYaccClass.RegexSql("select * from t where 1=1 {and a='[!Box.Text]'}", page));
			Assert.Equal("select * from t where 1=1 ",
				BelmeRexYaccClass.RegexSql("select * from t where 1=1 {and a='[!Empty.Text]'}", page));
			// "全部" drops the part just as an empty value does.
			Assert.Equal("select * from t where 1=1 ",
				BelmeRexYaccClass.RegexSql("select * from t where 1=1 {and a='[!All.Text]'}", page));
			// With 10|!All.Text the part is kept and filled with 10, although !All.Text alone
			// would drop it.
			Assert.Equal("select * from t where 1=1 and q=10",
				BelmeRexYaccClass.RegexSql("select * from t where 1=1 {and q=[10|!All.Text]}", page));
		}

		[Fact]
		public void RegexSqlKeepsAQuoteOfTheValueInsideTheLiteral()
		{
			OrderPage page = Pages();
			((TextBox)page.FindControl("Box")).Text = "O'Neil";
			// The single quote is doubled so the value stays inside the SQL literal.
			Assert.Equal("select * from t where a='O''Neil'", BelmeRexYaccClass.RegexSql("select * from t where {a='[!Box.Text]'}", page));
		}

		[Fact]
		public void RegexSqlFillsEachPlaceholderOfAPart()
		{
			OrderPage page = Pages();
			Assert.Equal("select * from t where a='hello' and b='Main'",
				BelmeRexYaccClass.RegexSql("select * from t where {a='[!Box.Text]' and b='[Me.PageName]'}", page));
			// One empty value drops the whole part, including the placeholders that have values.
			Assert.Equal("select * from t where 1=1 ",
				BelmeRexYaccClass.RegexSql("select * from t where 1=1 {and a='[!Box.Text]' and b='[!Empty.Text]'}", page));
		}
	}
}
