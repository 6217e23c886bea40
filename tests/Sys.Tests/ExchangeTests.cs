/*
 * Exchange.xml is built as text from Entry strings, and the order sheet is defined through
 * InFolder.OrdersSheet. Transfer then packs the sheets into a zip and unpacks them into another
 * book, or sends them up and fetches them down between the local server and the one started by
 * StartServer. Which books and server the static methods use is passed to them as strings through
 * InFolder.Run.
 */
using System;
using System.IO;
using BelmeRex.Sys;
using Xunit;

// Transfer's data exchange by the entries of an Exchange.xml: through a zip file between two account books, and
// up and down between this site's server and a remote one.
[Collection("StandIns")]
public class ExchangeTests
{
	readonly StandIns si;
	public ExchangeTests(StandIns si) { this.si = si; }

	/// <summary>An Exchange.xml entry of the order sheet defined by Xml/xml.</summary>
	static string Entry(int id, bool select, string type, string sheet, string xml, string condition, string action, string saveCondition, string saveAction)
	{
		// The Select flag is written as lowercase true or false, and Zip later flips an entry by
		// matching "<Select>false</Select>" in this text.
		return "<Exchange><ID>" + id + "</ID><Select>" + select.ToString().ToLower() + "</Select><Caption>订单" + id + "</Caption><Type>" + type
			+ "</Type><SheetName>" + sheet + "</SheetName><XsdFile>Orders.xsd</XsdFile><XmlFile>" + xml + "</XmlFile><Condition>" + condition
			+ "</Condition><Action>" + action + "</Action><SaveCondition>" + saveCondition + "</SaveCondition><SaveAction>" + saveAction + "</SaveAction></Exchange>";
	}

	[Fact]
	public void ExchangeToFileThenFileToExchangeMovesTheSelectedSheets()
	{
		InFolder.Book(si, si.Url, "ZipA", "进销存", "甲", "S1", 1);
		si.Exec(si.Url, "ZipA", "insert into Orders values ('S2', 'C1', 5, '', '2024-03-06'); insert into OrdersDetail values (9, 'S2', N'纸', 1)");
		InFolder.Book(si, si.Url, "ZipB", "进销存", "乙", null, 0);
		InFolder.Run(si, "", "ExchangeTests.Zip", "ZipA", "ZipB");
	}

	static void Zip(string[] a)
	{
		InFolder.OrdersSheet("Orders.xml", "");
		string file = Path.Combine(InFolder.Dir, "Exchange.xml"), zip = Path.Combine(InFolder.Dir, "Orders.zip");
		// ZipA has two orders, so the Condition "Count = 2" holds and the Action writes
		// action.xml. In ZipB, "Count > 5" does not hold, so save.xml must not appear.
		string text = "<Exchanges>" + Entry(1, true, "", "Orders", "Orders.xml", "Count = 2", "SaveDataToXml(\"" + InFolder.Dir + "/action.xml\")",
			"Count > 5", "SaveDataToXml(\"" + InFolder.Dir + "/save.xml\")") + Entry(2, false, "", "", "", "", "", "", "") + "</Exchanges>";
		File.WriteAllText(file, text);
		Assert.Equal("数据压缩完毕，压缩文件是：" + zip, InFolder.Texts(delegate { new Transfer().ExchangeToFile(zip, file, a[0]); }));
		Assert.True(File.Exists(Path.Combine(InFolder.Dir, "action.xml")));

		string folder = Path.Combine(InFolder.Dir, "In");
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "Keep.xml"), "<Keep/>");
		Assert.Equal("数据解压缩并导入完毕", InFolder.Texts(delegate { new Transfer().FileToExchange(zip, folder, "Exchange.xml", a[1]); }));
		// the files taken from the zip are removed, the folder's own file stays
		Assert.False(File.Exists(Path.Combine(folder, "Exchange.xml")));
		Assert.True(File.Exists(Path.Combine(folder, "Keep.xml")));
		Assert.Equal(2, Convert.ToInt32(InFolder.Value(a[1], "select count(*) from Orders")));
		// Both S1 and S2 arrive in ZipB. Their quantities, 5 for S1's details and 1 for S2's, sum
		// to 6.
		Assert.Equal(6, Convert.ToInt32(InFolder.Value(a[1], "select sum(Qty) from OrdersDetail")));
		Assert.False(File.Exists(Path.Combine(InFolder.Dir, "save.xml")));

		// the entry without SheetName, once selected, stops the packing
		File.Delete(zip);
		File.WriteAllText(file, text.Replace("<Select>false</Select>", "<Select>true</Select>"));
		// Once the empty entry is selected, the packing stops with a message naming entry 2, and
		// no zip is written.
		Assert.Equal("第2条，单据名SheetName为空", InFolder.Texts(delegate { new Transfer().ExchangeToFile(zip, file, a[0]); }));
		Assert.False(File.Exists(zip));
	}

	[Fact]
	public void ExchangeSendsUpAndFetchesDownOnlyWithARemoteServer()
	{
		string remote = si.StartServer();
		InFolder.Book(si, si.Url, "Ex", "进销存", "甲", "S1", 1);
		InFolder.Book(si, remote, "Ex", "进销存", "乙", "R1", 11);
		// The book Ex exists on both servers, holding S1 locally and R1 remotely. UpDown receives
		// the remote address, while NoRemote runs with "" as the remote.
		InFolder.Run(si, remote, "ExchangeTests.UpDown", "Ex", remote);
		InFolder.Run(si, "", "ExchangeTests.NoRemote", "Ex");
	}

	static string Write()
	{
		InFolder.OrdersSheet("Up.xml", "Where SheetID = 'S1'");
		InFolder.OrdersSheet("Down.xml", "Where SheetID = 'R1'");
		string file = Path.Combine(InFolder.Dir, "Exchange.xml");
		File.WriteAllText(file, "<Exchanges>" + Entry(1, true, "up", "Orders", "Up.xml", "", "", "", "")
			+ Entry(2, true, "down", "Orders", "Down.xml", "", "", "", "") + "</Exchanges>");
		return file;
	}

	static void UpDown(string[] a)
	{
		string file = Write();
		Assert.Equal("远程数据交换完毕", InFolder.Texts(delegate { new Transfer().Exchange(file, a[0]); }));
		// The down entry brought R1 into the local book, and its detail quantities sum to 5.
		Assert.Equal(5, Convert.ToInt32(InFolder.Value(a[0], "select sum(Qty) from OrdersDetail where SheetID = 'R1'")));
		// The up entry's S1 is checked on the remote server, through a DataAccess pointed at a[1].
		object o = new BelmeRex.WebServiceDataAccessRemotingObject.DataAccess(a[1]).GetDBFieldValue(a[0], "select sum(Qty) from OrdersDetail where SheetID = 'S1'");
		Assert.Equal(5, Convert.ToInt32(o));
	}

	static void NoRemote(string[] a)
	{
		string file = Write();
		Assert.Equal("没有进行远程连接，无法进行远程数据交换", InFolder.Texts(delegate { new Transfer().Exchange(file, a[0]); }));
	}
}
