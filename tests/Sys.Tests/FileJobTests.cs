/*
 * Each test gets its own temporary folder, which is also made the current directory while the test
 * runs, because ExportToExcel's output is read back from Excel/Goods.xls under that folder.
 * Dispose restores the previous directory before deleting the folder, since the folder could not
 * be removed while it was still the current directory. Compression and zip jobs are checked by
 * round trips: pack, unpack into out, then compare the text.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BelmeRex.Sys;
using C1.Win.C1TrueDBGrid;
using TestShared;
using Xunit;

// Local file jobs of DataOut and Transfer, in a temporary folder that is also the current directory.
public class FileJobTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "files-" + Guid.NewGuid().ToString("N"));
	readonly string cwd = Environment.CurrentDirectory;

	public FileJobTests()
	{
		Directory.CreateDirectory(Path.Combine(dir, "out"));
		Environment.CurrentDirectory = dir;
	}

	public void Dispose()
	{
		Environment.CurrentDirectory = cwd;
		Directory.Delete(dir, true);
	}

	string Write(string name, string text)
	{
		File.WriteAllText(Path.Combine(dir, name), text, Encoding.UTF8);
		return Path.Combine(dir, name);
	}

	[Fact]
	public void CompressFileThenExpandFile()
	{
		// The line is repeated 5000 times, giving a large input with Chinese text that must come
		// back unchanged after compressing and expanding.
		string text = new StringBuilder().Insert(0, "账套数据 0123456789\n", 5000).ToString();
		string src = Write("data.xml", text);
		Assert.True(DataOut.CompressFile(Path.Combine(dir, "data.z"), src));
		Assert.True(DataOut.ExpandFile(Path.Combine(dir, "out/data.xml"), Path.Combine(dir, "data.z")));
		Assert.Equal(text, File.ReadAllText(Path.Combine(dir, "out/data.xml")));
		// A source file that does not exist makes ExpandFile return false instead of throwing.
		Assert.False(DataOut.ExpandFile(Path.Combine(dir, "out/none.xml"), Path.Combine(dir, "none.z")));
	}

	[Fact]
	public void CompressFilesThenExtractFiles()
	{
		Transfer tr = new Transfer();
		tr.CompressFiles(Path.Combine(dir, "all.zip"), new string[] { Write("a.xml", "甲"), Write("b.xsd", "乙") });
		tr.ExtractFiles(Path.Combine(dir, "all.zip"), Path.Combine(dir, "out"));
		Assert.Equal("甲", File.ReadAllText(Path.Combine(dir, "out/a.xml")));
		Assert.Equal("乙", File.ReadAllText(Path.Combine(dir, "out/b.xsd")));
		// A target folder that does not exist throws a plain Exception, and its message names the
		// folder.
		Exception e = Assert.Throws<Exception>(delegate { tr.ExtractFiles(Path.Combine(dir, "all.zip"), Path.Combine(dir, "none")); });
		Assert.Equal("文件夹" + Path.Combine(dir, "none") + "不存在", e.Message);
	}

	[Fact]
	public void ExportToExcelWritesVisibleColumnsCaptionsAndFooters()
	{
		DataTable t = new DataTable("Goods");
		t.Columns.Add("GoodsID");
		t.Columns.Add("Cost");
		t.Columns.Add("Qty", typeof(int));
		using (Form f = new Form())
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			C1TrueDBGrid grid = new C1TrueDBGrid();
			f.Controls.Add(grid);
			foreach (string c in new string[] { "GoodsID:货号", "Cost:成本", "Qty:数量" })
			{
				C1DataColumn col = new C1DataColumn();
				col.DataField = c.Split(':')[0];
				col.Caption = c.Split(':')[1];
				grid.Columns.Add(col);
			}
			// Cost is hidden, so the file must hold only 货号 and 数量. The footer line starts with a
			// tab because GoodsID has no footer text.
			grid.Splits[0].DisplayColumns[1].Visible = false;
			grid.ColumnFooters = true;
			grid.Columns[2].FooterText = "合计 3";
			grid.DataSource = t;
			f.Show();
			new Transfer().ExportToExcel(grid, "Goods");
			// An empty table shows this message. No file is expected from this call, as the later
			// check covers only the second export.
			Assert.Equal("没有数据可供保存", w.Texts[0]);
			t.Rows.Add("G1", "9", 1);
			t.Rows.Add("G2", "8", 2);
			new Transfer().ExportToExcel(grid, "Goods");
			Assert.StartsWith("Goods导出完毕，在", w.Texts[1]);
		}
		Assert.Equal(new string[] { "货号\t数量", "G1\t1", "G2\t2", "\t合计 3" }, File.ReadAllLines(Path.Combine(dir, "Excel/Goods.xls")));
	}
}
