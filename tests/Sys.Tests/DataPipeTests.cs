using System;
using System.Data;
using System.IO;
using BelmeRex.Sys;
using Xunit;

// DataOut (export of a sheet by DataPipe.xml and PipeXsd) and DataIn (import of such a file) on this site's server.
// Book PipeA (domain 甲) holds order S1 of customer C1 with two detail rows and a note, and order S2.
[Collection("StandIns")]
public class DataPipeTests
{
	readonly StandIns si;
	public DataPipeTests(StandIns si) { this.si = si; }

	void BookA(string book)
	{
		InFolder.Book(si, si.Url, book, "进销存", "甲", "S1", 1);
		si.Exec(si.Url, book, "insert into Orders values ('S2', 'C1', 5, '', '2024-03-06'); insert into OrdersDetail values (9, 'S2', N'纸', 1)");
	}

	[Fact]
	public void PipeoutWritesTheSheetWithTheTablesAllowed()
	{
		BookA("PipeA");
		InFolder.Run(si, "", "DataPipeTests.Pipeout", "PipeA");
	}

	static void Pipeout(string[] a)
	{
		string texts = InFolder.Texts(delegate { Export(a[0], true); });
		// The message holds the file path with a backslash before Data, so the expected text
		// depends on that separator.
		Assert.Equal("数据文件" + InFolder.Dir + @"\Data\Orders.xml导出完成", texts);
		DataSet ds = new DataSet();
		ds.ReadXml(Path.Combine(InFolder.Dir, "Data/Orders.xml"), XmlReadMode.ReadSchema);
		Assert.Equal("S1", ds.Tables["Orders"].Rows[0]["SheetID"]);
		// Only S1 is exported, even though S2 is in the same book.
		Assert.Equal(1, ds.Tables["Orders"].Rows.Count);
		Assert.Equal(2, ds.Tables["OrdersDetail"].Rows.Count);
		// Customer, the parent of the order, goes along with the sheet. OrdersNote is not in the
		// allow string "Orders-OrdersDetail", so the file has the table but no rows.
		Assert.Equal("张三", ds.Tables["Customer"].Rows[0]["Name"]);
		Assert.Equal(0, ds.Tables["OrdersNote"].Rows.Count);
		Assert.Equal("甲", ds.Tables["Version"].Rows[0]["DomainName"]);
	}

	/// <summary>Writes DataPipe.xml (order sheets: the children allow go along, notes and Remark do not) and
	/// PipeXsd/Orders.xsd, then exports order S1 of book.</summary>
	static void Export(string book, bool message, string allow = "Orders-OrdersDetail")
	{
		// The Remark column of Orders is passed as the column not to carry, which is why a later
		// import leaves Remark null.
		Pipe("Orders", allow, "表单", "Orders.Remark").WriteXml(Path.Combine(InFolder.Dir, "DataPipe.xml"), XmlWriteMode.WriteSchema);
		InFolder.Schema(Path.Combine(InFolder.Dir, "PipeXsd/Orders.xsd"), "Orders", true);
		// With book null, only the definition files are written; Deep, OtherDirectory and
		// CopySheet use this and then run the export or copy themselves.
		if (book != null) new DataOut().Pipeout(book, "Orders", "S1", message);
	}

	/// <summary>A data exchange definition: the row of table (children allow, columns nout not carried) and the Version row.</summary>
	static DataSet Pipe(string table, string allow, string type, string nout)
	{
		DataSet ds = new DataSet("DataPipe");
		DataTable t = ds.Tables.Add("TablesDefine");
		// Rows.Add fills these columns in this order, so Pipe's arguments must follow the same
		// order.
		foreach (string c in "MianName ChinessName AllowChild Type FilterSQL NOutColumns IsIn".Split(' ')) t.Columns.Add(c);
		t.Rows.Add(table, "订单", allow, type, null, nout, null);
		DataTable v = ds.Tables.Add("Version");
		foreach (string c in "ID Version VersionName DomainName".Split(' ')) v.Columns.Add(c);
		v.Rows.Add("1", "1.0", "进销存", "");
		return ds;
	}

	[Fact]
	public void DataOutReadsDataPipeFromItsFolderWhateverTheCurrentDirectory()
	{
		InFolder.Run(si, "", "DataPipeTests.OtherDirectory");
	}

	static void OtherDirectory(string[] a)
	{
		Export(null, false);
		// The current directory changes after DataPipe.xml is written. The test passes when the
		// DataOut constructor still finds the file and does not throw.
		Environment.CurrentDirectory = Path.GetTempPath();
		new DataOut();
	}

	[Fact]
	public void PipeoutFailsWhenATableFurtherOnFails()
	{
		BookA("DeepA");
		InFolder.Run(si, "", "DataPipeTests.Deep", "DeepA");
	}

	/// <summary>Region, parent of Customer, is in the schema but not in the book.</summary>
	static void Deep(string[] a)
	{
		Export(null, false);
		string xsd = Path.Combine(InFolder.Dir, "PipeXsd/Orders.xsd");
		DataSet ds = new DataSet();
		ds.ReadXmlSchema(xsd);
		ds.Tables.Add("Region").Columns.Add("CustomerID");
		// createConstraints is false, so only the relation is added. Region becomes a parent of
		// Customer in the schema, which the export must then follow into a table the book lacks.
		ds.Relations.Add("RegionCustomer", ds.Tables["Region"].Columns[0], ds.Tables["Customer"].Columns[0], false);
		ds.WriteXmlSchema(xsd);
		Assert.DoesNotContain("导出完成", InFolder.Texts(delegate { new DataOut().Pipeout(a[0], "Orders", "S1", true); }));
		// A failed export must leave no partial Data/Orders.xml behind.
		Assert.False(File.Exists(Path.Combine(InFolder.Dir, "Data/Orders.xml")));
	}

	[Fact]
	public void ASheetWithoutAllowChildGoesOutAndInWithoutChildren()
	{
		BookA("NoChildA");
		InFolder.Book(si, si.Url, "NoChildB", "进销存", "乙", null, 0);
		InFolder.Run(si, "", "DataPipeTests.NoChild", "NoChildA", "NoChildB");
	}

	static void NoChild(string[] a)
	{
		bool b = false;
		// With allow null, no child table goes along. With message false, the export itself shows
		// nothing.
		Assert.Equal("", InFolder.Texts(delegate { Export(a[0], false, null); }));
		string file = Path.Combine(InFolder.Dir, "Data/Orders.xml");
		Assert.Equal("", InFolder.Texts(delegate { b = new DataIn(file, a[1], false).DataPipeIn("Orders", false); }));
		Assert.True(b);
		Assert.Equal("C1", InFolder.Value(a[1], "select CustomerID from Orders where SheetID = 'S1'"));
		// The sheet's header arrives in NoChildB, but none of its detail rows do.
		Assert.Equal(0, Convert.ToInt32(InFolder.Value(a[1], "select count(*) from OrdersDetail")));
	}

	[Fact]
	public void DataInLeavesOutOnlyTheColumnsNamed()
	{
		DataSet ds = Pipe("Goods", null, null, "Goods.NameEn");
		DataTable g = ds.Tables.Add("Goods");
		foreach (string c in "GoodsID Name NameEn".Split(' ')) g.Columns.Add(c);
		g.PrimaryKey = new DataColumn[] { g.Columns[0] };
		g.Rows.Add("G1", "笔", "pen");
		string file = Path.Combine(si.Folder, "Goods.xml");
		ds.WriteXml(file, XmlWriteMode.WriteSchema);
		foreach (string book in new string[] { "NameA", "NameB" })
		{
			InFolder.Book(si, si.Url, book, "进销存", "乙", null, 0);
			si.Exec(si.Url, book, "create table Goods (GoodsID varchar(20) primary key, Name nvarchar(50), NameEn nvarchar(50))");
			// The third argument to DataIn is true for NameA only. Both books must still end with
			// Name filled and NameEn null, because NameEn is the column not carried.
			Assert.Equal("", InFolder.Texts(delegate { Assert.True(new DataIn(file, book, book == "NameA").DataPipeIn("Goods", false)); }));
			Assert.Equal("笔", InFolder.Value(book, "select Name from Goods"));
			Assert.Equal(DBNull.Value, InFolder.Value(book, "select NameEn from Goods"));
		}
	}

	[Fact]
	public void DataInChecksVersionAndDomainAndSkipsKeysThatExist()
	{
		BookA("InA");
		InFolder.Book(si, si.Url, "InB", "进销存", "乙", null, 0);
		si.Exec(si.Url, "InB", "insert into Customer values ('C1', N'老客户')");
		InFolder.Book(si, si.Url, "InC", "旧版", "丙", null, 0);
		InFolder.Run(si, "", "DataPipeTests.Import", "InA", "InB", "InC");
	}

	static void Import(string[] a)
	{
		Export(a[0], false);
		string file = Path.Combine(InFolder.Dir, "Data/Orders.xml");
		// InC was made with the version name 旧版, so opening the file against it fails in the
		// constructor and sets the static OpenSuecced to false.
		Assert.Equal("数据传输文件版本与当前数据库版本冲突", InFolder.Texts(delegate { new DataIn(file, a[2], false); }));
		Assert.False(DataIn.OpenSuecced);
		bool b = true;
		// Importing back into InA, whose domain 甲 matches the exported Version row, is refused
		// with the domain message and returns false.
		Assert.Equal("数据传输定义文件域名与当前数据库域名冲突", InFolder.Texts(delegate { b = new DataIn(file, a[0], false).DataPipeIn("Orders", true); }));
		Assert.False(b);
		Assert.Equal("数据导入完成，在账套InB中导入的订单单据号为：", InFolder.Texts(delegate { b = new DataIn(file, a[1], false).DataPipeIn("Orders", true); }));
		Assert.True(b);
		Assert.Equal(DBNull.Value, InFolder.Value(a[1], "select Remark from Orders where SheetID = 'S1'"));
		Assert.Equal(5, Convert.ToInt32(InFolder.Value(a[1], "select sum(Qty) from OrdersDetail where SheetID = 'S1'")));
		// C1 already existed in InB, so its name 老客户 stays and the exported customer does not
		// replace it.
		Assert.Equal("老客户", InFolder.Value(a[1], "select Name from Customer where CustomerID = 'C1'"));
		Assert.Equal(0, Convert.ToInt32(InFolder.Value(a[1], "select count(*) from OrdersNote")));
		// The import must keep PDate as a date that a range query can find.
		DateFound(a[1], "S1");
	}

	/// <summary>The sheet's PDate reads back as the source's DateTime and a date-range query finds it; read through a
	/// DataSet, as a single DateTime value does not pass Mono's SOAP formatter.</summary>
	static void DateFound(string book, string sheet)
	{
		DataTable t = new BelmeRex.DataAccessProxy.DataAccess().DataSetDirectLoad("", book, "Orders",
			"select PDate from Orders where SheetID = '" + sheet + "' and PDate >= '2024-03-01' and PDate < '2024-03-06'").Tables[0];
		Assert.Equal(1, t.Rows.Count);
		Assert.Equal(new DateTime(2024, 3, 5), t.Rows[0]["PDate"]);
	}

	[Fact]
	public void DataPipeOutSingleCopiesTheSheetUnderANewNumber()
	{
		BookA("OneA");
		InFolder.Book(si, si.Url, "OneB", "进销存", "乙", null, 0);
		InFolder.Run(si, "", "DataPipeTests.CopySheet", "OneA", "OneB");
	}

	static void CopySheet(string[] a)
	{
		Export(null, false);
		string texts = InFolder.Texts(delegate { new DataOut().DataPipeOutSingle(a[0], a[1], "Orders", "S1"); });
		// OneB starts with no sheets, so the copied sheet gets today's date in yyyyMMdd form
		// followed by 0001.
		string id = DateTime.Today.ToString("yyyyMMdd") + "0001";
		Assert.Equal("数据导入完成，在账套OneB中导入的订单单据号为：" + id, texts);
		Assert.Equal(100.5m, Convert.ToDecimal(InFolder.Value(a[1], "select Amount from Orders where SheetID = '" + id + "'")));
		Assert.Equal(2, Convert.ToInt32(InFolder.Value(a[1], "select count(*) from OrdersDetail where SheetID = '" + id + "'")));
		DateFound(a[1], id);
		Assert.Equal("张三", InFolder.Value(a[1], "select Name from Customer where CustomerID = 'C1'"));
	}
}
