using BelmeRex.XForm;
using Xunit;

// XFormYaccClass, the WinForms twin of the page expression engine, without a form.
public class XFormYaccTests
{
	[Fact]
	public void RegexSqlFillsEachPlaceholderOfAPartAsALiteral()
	{
		Assert.Equal("select * from t where a='O''Neil' and b=10",
			XFormYaccClass.RegexSql("select * from t where {a='[\"O'Neil\"]' and b=[10]}", null));
	}

	[Fact]
	public void AOneCharacterExpressionHasItsValue()
	{
		Assert.Equal(5m, XFormYaccClass.Parse("5"));
	}
}
