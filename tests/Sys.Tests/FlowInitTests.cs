/*
 * A Flow.xml of rows is written through a DataSet, and an Init.fll of "condition:expression" lines
 * is written through File.WriteAllLines. Each expression calls Mark, so the order of the letters
 * logged shows which rows or lines ran. FlowControl's Mark is resolved on the FlowForm it is
 * given. Init's lines instead name the static Mark with a {Sys.Tests} prefix and log into
 * AppDomain data.
 */
using System;
using System.Data;
using System.IO;
using BelmeRex.Sys;
using TestShared;
using Xunit;

// Flow.FlowControl and Init.Load on definition files written by the test; the expressions call Mark, which notes
// that a row or line ran (on the form, or, for Init, which has no form, in this domain's data).
public class FlowInitTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "flow-" + Guid.NewGuid().ToString("N"));

	public FlowInitTests()
	{
		Directory.CreateDirectory(dir);
	}

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	public class FlowForm : BelmeRex.XForm.XForm
	{
		public string Log = "";
		/// <summary>
		/// Returns true so that the flow goes on to the next row; an action that yields false stops
		/// it.
		/// </summary>
		public bool Mark(string s) { Log += s; return true; }
	}

	public static bool Mark(string s)
	{
		// Appends to a per-domain string, because Init.Load has no form to log on; the test resets
		// the string to "" before loading.
		AppDomain.CurrentDomain.SetData("InitLog", AppDomain.CurrentDomain.GetData("InitLog") + s);
		return true;
	}

	[Fact]
	public void FlowControlRunsTheMatchingRowsUntilAnActionSaysFalse()
	{
		DataSet ds = new DataSet("FlowDefine");
		DataTable t = ds.Tables.Add("Flow");
		t.Columns.Add("Name");
		t.Columns.Add("ExecAfterAcc", typeof(bool));
		t.Columns.Add("Select", typeof(bool));
		t.Columns.Add("Condition");
		t.Columns.Add("Action");
		// The rows are traced for " Save " with false. A runs. B needs ExecAfterAcc true. C is
		// Delete. D's condition fails. E is unselected. F has no name and its condition holds. "1
		// = 2" yields false and stops, so G never runs, giving "AF".
		t.Rows.Add("Save", false, true, null, "Mark('A')");
		t.Rows.Add("Save", true, true, null, "Mark('B')");
		t.Rows.Add("Delete", false, true, null, "Mark('C')");
		t.Rows.Add("Save", null, true, "1 > 2", "Mark('D')");
		t.Rows.Add("Save", null, false, null, "Mark('E')");
		t.Rows.Add(null, null, true, "1 < 2", "Mark('F')");
		t.Rows.Add("Save", false, true, null, "1 = 2");
		t.Rows.Add("Save", false, true, null, "Mark('G')");
		string file = Path.Combine(dir, "Flow.xml");
		ds.WriteXml(file, XmlWriteMode.WriteSchema);
		using (FlowForm f = new FlowForm())
		{
			// The name is padded with spaces and the second argument is false, yet rows named Save
			// still match. The false result comes from the row "1 = 2".
			Assert.Equal(false, new Flow().FlowControl(f, false, " Save ", file));
			Assert.Equal("AF", f.Log);
		}
	}

	[Fact]
	public void InitLoadRunsConditionExpressionLinesAndReportsBadOnes()
	{
		string file = Path.Combine(dir, "Init.fll");
		string mark = "{Sys.Tests}FlowInitTests.Mark";
		// A runs. B's condition fails. The blank line is skipped. C has no condition and runs. "1
		// <" and "NoSuchFunction(" each show one message. E still runs afterwards, so the log is
		// "ACE" and Load returns false.
		File.WriteAllLines(file, new string[] { "1 < 2:" + mark + "('A')", "1 > 2:" + mark + "('B')", "", mark + "('C')",
			"1 <:" + mark + "('D')", "true:NoSuchFunction(", mark + "('E')" });
		AppDomain.CurrentDomain.SetData("InitLog", "");
		using (MessageBoxWatcher w = new MessageBoxWatcher())
		{
			Assert.False(new Init().Load(file));
			Assert.Equal(2, w.Texts.Count);
			Assert.StartsWith("启动加载条件1 <出错，", w.Texts[0]);
			Assert.StartsWith("启动加载条目NoSuchFunction(出错，", w.Texts[1]);
		}
		Assert.Equal("ACE", AppDomain.CurrentDomain.GetData("InitLog"));
	}
}
