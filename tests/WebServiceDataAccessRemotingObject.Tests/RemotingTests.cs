/*
 * Calls DataAccess and User through one fixture shared by the whole class, so rows written by one
 * test stay in the database for the others. Each test therefore uses its own GoodsID prefix (Q, S,
 * P, H) to keep out of the others' rows. Calls name the account book RemotingFixture.Book, except
 * ExecuteSQL, which names a logged-in host.
 */
using System;
using System.Data;
using BelmeRex.WebServiceDataAccessRemotingObject;
using Xunit;

// the WebServiceDataAccessRemotingObject proxies against the remoting server stand-in, which works on the SQL Server stand-in.
public class RemotingTests : IClassFixture<RemotingFixture>
{
	/// <summary>
	/// Kept for its User object; da is the fixture's DataAccess.
	/// </summary>
	RemotingFixture f;
	DataAccess da;

	public RemotingTests(RemotingFixture fixture)
	{
		f = fixture;
		da = fixture.Data;
	}

	[Fact]
	public void ExecSqlWritesAndGetDBFieldValueReads()
	{
		// ExecSQL returns true when the statement runs.
		Assert.True(da.ExecSQL(RemotingFixture.Book, "insert into Goods (GoodsID, Name, Qty) values ('Q1', N'螺丝', 5)"));
		da.ExecSQL(RemotingFixture.Book, "update Goods set Qty = 7 where GoodsID = 'Q1'");
		Assert.Equal(7, Convert.ToInt32(da.GetDBFieldValue(RemotingFixture.Book, "select Qty from Goods where GoodsID = 'Q1'")));
	}

	// Added rows are inserted, changed rows updated and deleted rows deleted on their original key.
	[Fact]
	public void DataSetDirectSaveWritesEveryRowStateBack()
	{
		da.ExecSQL(RemotingFixture.Book, "insert into Goods (GoodsID, Name, Qty) values ('S1', N'甲', 1)");
		da.ExecSQL(RemotingFixture.Book, "insert into Goods (GoodsID, Name, Qty) values ('S2', N'乙', 2)");
		string sql = "select * from Goods where GoodsID like 'S%' order by GoodsID";
		// Loads into a table named "Goods", the same name DataSetDirectSave is given below.
		DataSet ds = da.DataSetDirectLoad(RemotingFixture.Book, "Goods", sql);
		DataTable t = ds.Tables["Goods"];
		Assert.Equal(2, t.Rows.Count);
		// The key itself changes from S1 to S0, so the update has to find the row by its original
		// value.
		t.Rows[0]["GoodsID"] = "S0";
		t.Rows[0]["Qty"] = 10;
		t.Rows[1].Delete();
		// Values go by column order: GoodsID, Name, Qty.
		t.Rows.Add("S3", "丙", 3);
		da.DataSetDirectSave(RemotingFixture.Book, ds, "Goods");

		t = da.DataSetDirectLoad(RemotingFixture.Book, "Goods", sql).Tables["Goods"];
		// S1 became S0, S2 was deleted and S3 added: two rows, S0 then S3 in key order.
		Assert.Equal(2, t.Rows.Count);
		Assert.Equal("S0", t.Rows[0]["GoodsID"]);
		Assert.Equal(10, Convert.ToInt32(t.Rows[0]["Qty"]));
		Assert.Equal("丙", t.Rows[1]["Name"]);
	}

	// Sheet numbers are counted per sheet and date.
	[Fact]
	public void SheetNumbersDiffer()
	{
		string first = da.GetDBSheetID(RemotingFixture.Book, "Sale", "2025-03-01");
		// A second call for the same sheet and date moves the counter on.
		string second = da.GetDBSheetID(RemotingFixture.Book, "Sale", "2025-03-01");
		Assert.NotEqual(first, second);
		Assert.StartsWith("20250301", second);
	}

	[Fact]
	public void ExecSPRunsTheStoredProcedureWithItsParameters()
	{
		da.ExecSQL(RemotingFixture.Book, "insert into Goods (GoodsID, Name, Qty) values ('P1', N'钉', 4)");
		// Parameter names come as one comma-separated string, matched in order with the values;
		// AddQty takes Qty from 4 to 10.
		Assert.True(da.ExecSP(RemotingFixture.Book, "AddQty", "@GoodsID,@Qty", new object[] { "P1", 6 }));
		Assert.Equal(10, Convert.ToInt32(da.GetDBFieldValue(RemotingFixture.Book, "select Qty from Goods where GoodsID = 'P1'")));
	}

	// Only a listed account book can be logged into; the host-name calls then use the session's account book.
	[Fact]
	public void AccountBooksAndLoginSessionsThroughUser()
	{
		Assert.Contains(RemotingFixture.Book, f.User.GetDatabaseNameList().ToArray());
		Assert.Equal("测试账套", f.User.GetDatabaseRemark(RemotingFixture.Book));
		// Login is refused for a book that GetDatabaseNameList does not list.
		Assert.False(f.User.ServerLogin("1", "001", "张三", "HostA", "127.0.0.1", "NoSuchBook", false));
		Assert.True(f.User.ServerLogin("1", "001", "张三", "HostA", "127.0.0.1", RemotingFixture.Book, false));
		Assert.Equal(1, f.User.GetLoginUserCount(RemotingFixture.Book));
		// ExecuteSQL takes the host name instead of a book; the session opened by ServerLogin maps
		// HostA to the book.
		da.ExecuteSQL("HostA", "insert into Goods (GoodsID, Name, Qty) values ('H1', N'主机', 1)");
		Assert.Equal("主机", da.GetDBFieldValue(RemotingFixture.Book, "select Name from Goods where GoodsID = 'H1'"));
		// Logout ends the session, so the count falls back to 0.
		Assert.True(f.User.ServerLogout("HostA"));
		Assert.Equal(0, f.User.GetLoginUserCount(RemotingFixture.Book));
	}

	[Fact]
	public void WrongSqlReachesTheCallerAsAnException()
	{
		Exception e = Assert.ThrowsAny<Exception>(() => da.ExecSQL(RemotingFixture.Book, "select * from NoSuchTable"));
		// The server's error text, table name included, reaches the caller.
		Assert.Contains("NoSuchTable", e.Message);
	}
}
