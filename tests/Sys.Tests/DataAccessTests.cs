/*
 * xUnit gives each test a fresh instance. The constructor therefore builds SqlBook and its Goods
 * table only once per process, guarded by the static bBook, and then resets Goods to its single
 * row before every test. Each test changes that row through DataAccess and reads Qty back through
 * GetFieldValue.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using BelmeRex.Sys;
using BelmeRex.XBackup;
using TestShared;
using Xunit;
using XForm = BelmeRex.XForm.XForm;

// BelmeRex.Sys.DataAccess and Database on this site's server stand-in; book SqlBook holds Goods (G1, 5).
[Collection("StandIns")]
public class DataAccessTests
{
	readonly StandIns si;
	readonly DataAccess da = new DataAccess();
	/// <summary>
	/// Static so that it outlives the per-test instances; without it, the second test would try to
	/// create the book and table again.
	/// </summary>
	static bool bBook;

	public DataAccessTests(StandIns si)
	{
		this.si = si;
		if (!bBook)
		{
			si.CreateBook(si.Url, "SqlBook");
			si.Exec(si.Url, "SqlBook", "create table Goods (GoodsID varchar(20) primary key, Qty int)");
			bBook = true;
		}
		// Runs before every test, because the update, placeholder and procedure tests all change
		// Qty and each expects to start from 5.
		si.Exec(si.Url, "SqlBook", "delete from Goods; insert into Goods values ('G1', 5)");
	}

	int Qty()
	{
		return Convert.ToInt32(da.GetFieldValue("SqlBook", "select Qty from Goods where GoodsID = 'G1'"));
	}

	[Fact]
	public void ExecuteSQLThenGetFieldValue()
	{
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			da.ExecuteSQL("SqlBook", "update Goods set Qty = 6 where GoodsID = 'G1'");
			Assert.Equal(6, Qty());
			// A statement on a table that does not exist must not throw out of ExecuteSQL; the
			// test expects exactly one message box instead.
			da.ExecuteSQL("SqlBook", "update NoTable set Qty = 1");
			Assert.Single(w.Texts);
		}
	}

	[Fact]
	public void ParseExecuteSQLFillsFormValues()
	{
		using (XForm f = new XForm())
		{
			TextBox t = new TextBox();
			t.Name = "txtQty";
			t.Text = "9";
			f.Controls.Add(t);
			f.DataSet = new DataSet();
			f.DataSet.Tables.Add("Goods").Columns.Add("GoodsID");
			f.DataSet.Tables[0].Rows.Add("G1");
			f.MainTableName = "Goods";
			// The test expects {[!txtQty.Text]} to take the text box's 9 and {[Cols["GoodsID"]]}
			// to take G1 from the main table's row, which gives Qty = 9 for G1.
			da.ParseExecuteSQL(f, "SqlBook", "update Goods set Qty = {[!txtQty.Text]} where GoodsID = '{[Cols[\"GoodsID\"]]}'");
		}
		Assert.Equal(9, Qty());
	}

	[Fact]
	public void ExecuteSPRunsAProcedure()
	{
		si.Exec(si.Url, "SqlBook", "create procedure AddQty @GoodsID varchar(20), @Qty int as update Goods set Qty = Qty + @Qty where GoodsID = @GoodsID");
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			// Parameter names come as one comma-separated string and pair with the values in
			// order. The procedure adds 2 to 5, giving 7, and the only message is the caption
			// followed by 完毕.
			da.ExecuteSP("加数量", "SqlBook", "AddQty", "@GoodsID,@Qty", "G1", 2);
			Assert.Equal(new string[] { "加数量完毕" }, w.Texts.ToArray());
		}
		Assert.Equal(7, Qty());
	}

	[Fact]
	public void SaveToXmlWritesRowsUnderTheSchema()
	{
		string dir = Path.Combine(si.Folder, "xml");
		Directory.CreateDirectory(dir);
		DataSet schema = new DataSet("GoodsSet");
		DataTable t = schema.Tables.Add("Goods");
		t.Columns.Add("GoodsID");
		t.Columns.Add("Qty", typeof(int));
		t.Columns.Add("Remark");
		schema.WriteXmlSchema(Path.Combine(dir, "Goods.xsd"));
		Assert.Equal(1, da.SaveToXml("SqlBook", "Goods", Path.Combine(dir, "Goods.xsd"), Path.Combine(dir, "Goods.xml"), "select GoodsID, Qty from Goods"));
		DataSet ds = new DataSet();
		ds.ReadXml(Path.Combine(dir, "Goods.xml"), XmlReadMode.ReadSchema);
		Assert.Equal("GoodsSet", ds.DataSetName);
		Assert.Equal(typeof(int), ds.Tables["Goods"].Columns["Qty"].DataType);
		Assert.Equal(5, ds.Tables["Goods"].Rows[0]["Qty"]);
		// A schema file that does not exist makes SaveToXml return 0 rows instead of throwing.
		Assert.Equal(0, da.SaveToXml("SqlBook", "Goods", Path.Combine(dir, "No.xsd"), Path.Combine(dir, "No.xml"), "select * from Goods"));
	}

	[Fact]
	public void BackupAndRestoreOpenTheirDialogsForTheBook()
	{
		string[] labels = new string[2];
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			// Each handler reads label2 off its dialog and closes it, so the backup and restore
			// calls return; w.Check then fails if any handler did not run.
			w.When(delegate(Form f) { return f is Backup; }, delegate(Form f) { labels[0] = MessageBoxWatcher.Find<Label>(f, "label2").Text; f.Close(); });
			w.When(delegate(Form f) { return f is RestoreDataBase; }, delegate(Form f) { labels[1] = MessageBoxWatcher.Find<Label>(f, "label2").Text; f.Close(); });
			new Database().DatabaseBackup(si.SqlServer, "SqlBook", "测试", StandIns.SaPassword);
			new Database().DatabaseRestore(si.SqlServer, "SqlBook", "测试", StandIns.SaPassword);
			w.Check();
			Assert.Empty(w.Texts);
		}
		Assert.Equal(new string[] { "账套：（SqlBook）测试", "账套：（SqlBook）测试" }, labels);
	}
}
