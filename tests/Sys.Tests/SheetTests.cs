/*
 * Drives Transfer end to end: each Fact books a database through InFolder, then runs a static
 * method of this class by name with that database as a[0]. The method writes the sheet XML and
 * schema files, calls Transfer and checks the saved rows with SQL. Convert first saves a new
 * delivery from order S1, then pours order S2 into that same delivery opened as an XSheet, so its
 * second half depends on the id made by the first. Bill builds its schema in code to check how
 * detail rows are found through DataSet relations, with or without a From on the main table.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using BelmeRex.Sys;
using BelmeRex.XSheet;
using Xunit;

// Transfer.SheetToSheet and SheetToCurrSheet: an order sheet becomes a delivery sheet by the delivery's From
// expressions (#column of the order, @column of its detail row), numbered as a 单据.
[Collection("StandIns")]
public class SheetTests
{
	/// <summary>
	/// Fixture from the collection named on the class, shared with that collection's other test
	/// classes; it gives the server URL and runs SQL on a booked database.
	/// </summary>
	readonly StandIns si;
	public SheetTests(StandIns si) { this.si = si; }

	[Fact]
	public void SheetToSheetSavesANewSheetAndSheetToCurrSheetFillsAnOpenOne()
	{
		InFolder.Book(si, si.Url, "Sheet", "进销存", "甲", "S1", 1);
		// Order S2 gets one detail row (纸, Qty 1); its 5 is the amount that #Amount * 2 turns into
		// Total 10 further down.
		si.Exec(si.Url, "Sheet", "insert into Orders values ('S2', 'C1', 5, '', '2024-03-06'); insert into OrdersDetail values (9, 'S2', N'纸', 1)");
		// Convert runs with a[0] = "Sheet", the database every call inside it reads and writes.
		InFolder.Run(si, "", "SheetTests.Convert", "Sheet");
	}

	static void Convert(string[] a)
	{
		// The braced part is the optional filter; the text box from Parent fills
		// [!txtSheetID.Text], so only one order loads.
		InFolder.OrdersSheet("Orders.xml", "{Where SheetID = '[!txtSheetID.Text]'}");
		InFolder.Schema(Path.Combine(InFolder.Dir, "Xml/Delivery.xsd"), "Delivery", false);
		File.WriteAllText(Path.Combine(InFolder.Dir, "Xml/Delivery.xml"), "<Sheet MainTable=\"Delivery\">"
			+ "<Table Name=\"Delivery\" Load=\"true\" From=\"Orders\" Type=\"单据\"><SQL>Select * From Delivery {Where DeliveryID = '[!txtDeliveryID.Text]'}</SQL>"
			+ "<Column Name=\"CustomerID\" From=\"#CustomerID\"/><Column Name=\"Total\" From=\"#Amount * 2\"/></Table>"
			+ "<Table Name=\"DeliveryDetail\" Load=\"true\" From=\"OrdersDetail\"><SQL>Select * From DeliveryDetail {Where DeliveryID = '[!txtDeliveryID.Text]'}</SQL>"
			+ "<Column Name=\"Goods\" From=\"@Goods\"/><Column Name=\"Qty\" From=\"@Qty + 1\"/></Table></Sheet>");
		string id = null;
		// Texts returns the messages shown while the delegate runs; an empty string means Transfer
		// showed none.
		Assert.Equal("", InFolder.Texts(delegate { id = new Transfer().SheetToSheet(Parent("txtSheetID", "S1"), "Delivery", a[0], "Orders.xsd", "Orders.xml", "Delivery.xsd", "Delivery.xml"); }));
		// The first sheet of the day is numbered with today's date followed by the counter 0001.
		Assert.Equal(DateTime.Today.ToString("yyyyMMdd") + "0001", id);
		// 201 from #Amount * 2 means order S1 holds an Amount of 100.5.
		Assert.Equal(201m, System.Convert.ToDecimal(InFolder.Value(a[0], "select Total from Delivery where DeliveryID = '" + id + "'")));
		// Each detail row gets @Qty + 1; S1's quantities add up to 5 over two rows, so the sum is
		// 5 + 2 = 7, and the count of 3 below relies on those two rows.
		Assert.Equal(7m, System.Convert.ToDecimal(InFolder.Value(a[0], "select sum(Qty) from DeliveryDetail where DeliveryID = '" + id + "'")));

		// the saved delivery, open, takes order S2
		XSheet source = new XSheet(Parent("txtSheetID", "S2"), "Orders", a[0], Path.Combine(InFolder.Dir, "Xml/Orders.xsd"), Path.Combine(InFolder.Dir, "Xml/Orders.xml"));
		// Opens the delivery saved above by its id, so its DataSet already holds the two detail
		// rows made from S1.
		XSheet target = new XSheet(Parent("txtDeliveryID", id), "Delivery", a[0], Path.Combine(InFolder.Dir, "Xml/Delivery.xsd"), Path.Combine(InFolder.Dir, "Xml/Delivery.xml"));
		Assert.Equal("", InFolder.Texts(delegate { new Transfer().SheetToCurrSheet(source, target); }));
		// Row 0 of the open main table is overwritten from S2: 5 * 2 = 10 replaces 201.
		Assert.Equal(10m, target.DataSet.Tables["Delivery"].Rows[0]["Total"]);
		DataRow[] rows = target.DataSet.Tables["DeliveryDetail"].Select("Goods = '纸'");
		// The added detail row takes the open delivery's key instead of a new number.
		Assert.Equal(id, rows[0]["DeliveryID"]);
		Assert.Equal(2, rows[0]["Qty"]);
		// Two rows from S1 plus the one from S2.
		Assert.Equal(3, target.DataSet.Tables["DeliveryDetail"].Rows.Count);
	}

	[Fact]
	public void SheetToSheetLinksDetailRowsByTheRelationsChildColumns()
	{
		// "Orders" becomes the From of the Bill main table.
		Bills("BillA", "Orders");
	}

	[Fact]
	public void SheetToSheetWithoutAMainSourceTakesAllSourceDetailRows()
	{
		// No second argument, so Bill.xml gives the main table no From.
		Bills("BillB");
	}

	/// <summary>
	/// a[0] names the database booked and passed on to Bill; a[1], when present, is the From of
	/// Bill's main table.
	/// </summary>
	void Bills(params string[] a)
	{
		InFolder.Book(si, si.Url, a[0], "进销存", "甲", "S1", 1);
		// Bill and BillLine are created in the booked database before Bill writes to them.
		si.Exec(si.Url, a[0], "create table Bill (BillID varchar(20) primary key, CustomerID varchar(20));"
			+ "create table BillLine (LineID uniqueidentifier primary key, BillNo varchar(20), Goods nvarchar(50), Qty int)");
		InFolder.Run(si, "", "SheetTests.Bill", a);
	}

	/// <summary>Order S1 becomes a Bill (its From, if any, is a[1]); the order's detail links by OrderNo, the bill's lines by BillNo.</summary>
	static void Bill(string[] a)
	{
		DataSet ds = new DataSet("Bill");
		DataTable o = ds.Tables.Add("Orders"), d = ds.Tables.Add("OrdersDetail"), b = ds.Tables.Add("Bill"), l = ds.Tables.Add("BillLine");
		o.PrimaryKey = new DataColumn[] { o.Columns.Add("SheetID") };
		b.PrimaryKey = new DataColumn[] { b.Columns.Add("BillID") };
		d.PrimaryKey = new DataColumn[] { d.Columns.Add("DetailID", typeof(int)) };
		l.PrimaryKey = new DataColumn[] { l.Columns.Add("LineID", typeof(Guid)) };
		// Each table gets one more column: OrderNo on the order detail, BillNo on the bill lines,
		// CustomerID on both main tables; the child columns are named unlike their parents' keys,
		// so only the relations tie them together.
		foreach (DataTable t in ds.Tables)
			t.Columns.Add(t == d ? "OrderNo" : t == l ? "BillNo" : "CustomerID");
		foreach (DataTable t in new DataTable[] { d, l })
		{
			t.Columns.Add("Goods");
			t.Columns.Add("Qty", typeof(int));
		}
		// These relations are the only link from each detail table to its main table, so
		// SheetToSheet has to go through their child columns OrderNo and BillNo.
		ds.Relations.Add(o.Columns["SheetID"], d.Columns["OrderNo"]);
		ds.Relations.Add(b.Columns["BillID"], l.Columns["BillNo"]);
		Directory.CreateDirectory(Path.Combine(InFolder.Dir, "Xml"));
		// One schema holds all four tables, so Bill.xsd serves as both the source and the target
		// schema in the call below.
		ds.WriteXmlSchema(Path.Combine(InFolder.Dir, "Xml/Bill.xsd"));
		// The detail SQL renames SheetID to OrderNo so the loaded rows fit the relation's child
		// column.
		File.WriteAllText(Path.Combine(InFolder.Dir, "Xml/Orders.xml"), "<Sheet MainTable=\"Orders\"><Table Name=\"Orders\" Load=\"true\"><SQL>Select * From Orders Where SheetID = 'S1'</SQL></Table>"
			+ "<Table Name=\"OrdersDetail\" Load=\"true\"><SQL>Select DetailID, SheetID As OrderNo, Goods, Qty From OrdersDetail Where SheetID = 'S1'</SQL></Table></Sheet>");
		// The From attribute is written only when a[1] is given.
		File.WriteAllText(Path.Combine(InFolder.Dir, "Xml/Bill.xml"), "<Sheet MainTable=\"Bill\"><Table Name=\"Bill\" Type=\"单据\"" + (a.Length > 1 ? " From=\"" + a[1] + "\"" : "")
			+ "><Column Name=\"CustomerID\" From=\"#CustomerID\"/></Table><Table Name=\"BillLine\" From=\"OrdersDetail\"><Column Name=\"Goods\" From=\"@Goods\"/><Column Name=\"Qty\" From=\"@Qty\"/></Table></Sheet>");
		string id = null;
		// No form is passed, as neither sheet's SQL has a [..] placeholder to fill.
		Assert.Equal("", InFolder.Texts(delegate { id = new Transfer().SheetToSheet(null, "Bill", a[0], "Bill.xsd", "Orders.xml", "Bill.xsd", "Bill.xml"); }));
		// Both cases copy S1's lines with @Qty unchanged, so their quantities sum to 5 under the
		// new bill's number.
		Assert.Equal(5, System.Convert.ToInt32(InFolder.Value(a[0], "select sum(Qty) from BillLine where BillNo = '" + id + "'")));
	}

	/// <summary>The form a sheet's SQL takes its values from: a text box name holding text.</summary>
	static BelmeRex.XForm.XForm Parent(string name, string text)
	{
		// The sheet's SQL finds the text box by its Name among the form's Controls.
		BelmeRex.XForm.XForm f = new BelmeRex.XForm.XForm();
		TextBox t = new TextBox();
		t.Name = name;
		t.Text = text;
		f.Controls.Add(t);
		return f;
	}
}
