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
	readonly StandIns si;
	public SheetTests(StandIns si) { this.si = si; }

	[Fact]
	public void SheetToSheetSavesANewSheetAndSheetToCurrSheetFillsAnOpenOne()
	{
		InFolder.Book(si, si.Url, "Sheet", "进销存", "甲", "S1", 1);
		si.Exec(si.Url, "Sheet", "insert into Orders values ('S2', 'C1', 5, '', '2024-03-06'); insert into OrdersDetail values (9, 'S2', N'纸', 1)");
		InFolder.Run(si, "", "SheetTests.Convert", "Sheet");
	}

	static void Convert(string[] a)
	{
		InFolder.OrdersSheet("Orders.xml", "{Where SheetID = '[!txtSheetID.Text]'}");
		InFolder.Schema(Path.Combine(InFolder.Dir, "Xml/Delivery.xsd"), "Delivery", false);
		File.WriteAllText(Path.Combine(InFolder.Dir, "Xml/Delivery.xml"), "<Sheet MainTable=\"Delivery\">"
			+ "<Table Name=\"Delivery\" Load=\"true\" From=\"Orders\" Type=\"单据\"><SQL>Select * From Delivery {Where DeliveryID = '[!txtDeliveryID.Text]'}</SQL>"
			+ "<Column Name=\"CustomerID\" From=\"#CustomerID\"/><Column Name=\"Total\" From=\"#Amount * 2\"/></Table>"
			+ "<Table Name=\"DeliveryDetail\" Load=\"true\" From=\"OrdersDetail\"><SQL>Select * From DeliveryDetail {Where DeliveryID = '[!txtDeliveryID.Text]'}</SQL>"
			+ "<Column Name=\"Goods\" From=\"@Goods\"/><Column Name=\"Qty\" From=\"@Qty + 1\"/></Table></Sheet>");
		string id = null;
		Assert.Equal("", InFolder.Texts(delegate { id = new Transfer().SheetToSheet(Parent("txtSheetID", "S1"), "Delivery", a[0], "Orders.xsd", "Orders.xml", "Delivery.xsd", "Delivery.xml"); }));
		Assert.Equal(DateTime.Today.ToString("yyyyMMdd") + "0001", id);
		Assert.Equal(201m, System.Convert.ToDecimal(InFolder.Value(a[0], "select Total from Delivery where DeliveryID = '" + id + "'")));
		Assert.Equal(7m, System.Convert.ToDecimal(InFolder.Value(a[0], "select sum(Qty) from DeliveryDetail where DeliveryID = '" + id + "'")));

		// the saved delivery, open, takes order S2
		XSheet source = new XSheet(Parent("txtSheetID", "S2"), "Orders", a[0], Path.Combine(InFolder.Dir, "Xml/Orders.xsd"), Path.Combine(InFolder.Dir, "Xml/Orders.xml"));
		XSheet target = new XSheet(Parent("txtDeliveryID", id), "Delivery", a[0], Path.Combine(InFolder.Dir, "Xml/Delivery.xsd"), Path.Combine(InFolder.Dir, "Xml/Delivery.xml"));
		Assert.Equal("", InFolder.Texts(delegate { new Transfer().SheetToCurrSheet(source, target); }));
		Assert.Equal(10m, target.DataSet.Tables["Delivery"].Rows[0]["Total"]);
		DataRow[] rows = target.DataSet.Tables["DeliveryDetail"].Select("Goods = '纸'");
		Assert.Equal(id, rows[0]["DeliveryID"]);
		Assert.Equal(2, rows[0]["Qty"]);
		Assert.Equal(3, target.DataSet.Tables["DeliveryDetail"].Rows.Count);
	}

	/// <summary>The form a sheet's SQL takes its values from: a text box name holding text.</summary>
	static BelmeRex.XForm.XForm Parent(string name, string text)
	{
		BelmeRex.XForm.XForm f = new BelmeRex.XForm.XForm();
		TextBox t = new TextBox();
		t.Name = name;
		t.Text = text;
		f.Controls.Add(t);
		return f;
	}
}
