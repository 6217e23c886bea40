/*
 * Checks that BelmeRexYaccClass.Parse evaluates a whole expression string to a value: numbers come
 * back as decimal, text as string, comparisons and logic as bool, dates as DateTime, and faults as
 * exceptions whose message names the fault.
 */
using System;
using BelmeRex.XPage;
using Xunit;

namespace XPageTests
{
	public class OperatorTests
	{
		static object P(string e) { return BelmeRexYaccClass.Parse(e); }

		[Fact]
		public void ArithmeticStringRelationalAndLogicalOperatorsKeepTheirPrecedence()
		{
			Assert.Equal(7m, P("1+2*3"));
			Assert.Equal(9m, P("(1+2)*3"));
			// -6 + 10 % 4 = -6 + 2 = -4.
			Assert.Equal(-4m, P("-2*3+10%4"));
			Assert.Equal(3.5m, P("=7/2"));
			Assert.Equal("abcd", P("'ab'+\"cd\""));
			Assert.Equal(true, P("1+1=2 and not 2>3"));
			// and binds tighter: true or (false and false).
			Assert.Equal(true, P("true or false and false"));
			Assert.Equal(false, P("NOT (True Or false) AND true"));
			Assert.Equal(true, P("'a'<'b' and 2>=2 and 2<=3 and 1!=2"));
			// Statements separated by ; run in order and the last one's value is returned.
			Assert.Equal(5m, P("1+1;2+3"));
		}

		[Fact]
		public void BooleansAreEqualByValue()
		{
			Assert.Equal(true, P("true=true"));
			Assert.Equal(false, P("false!=false"));
		}

		[Fact]
		public void AOneCharacterExpressionHasItsValue()
		{
			Assert.Equal(5m, P("5"));
		}

		[Fact]
		public void DatesMoveByTimeSpans()
		{
			// A month added to 31 January lands on the month's last day, 29 February in the leap
			// year 2004.
			Assert.Equal(new DateTime(2004, 2, 29), P("2004-01-31+1M"));
			Assert.Equal(new DateTime(2004, 1, 12), P("2004-01-15 - 3D"));
			Assert.Equal(new DateTime(2005, 1, 15), P("1Y + 2004/1/15"));
			Assert.Equal(new DateTime(2004, 1, 15, 15, 0, 0), P("2004-01-15 10:00 + 5h"));
			Assert.Equal(true, P("2004-3-1 > 2004-2-1"));
		}

		[Fact]
		public void NullsPassThroughOperators()
		{
			// Null acts as zero in + and -, but * and > give null.
			Assert.Equal(5m, P("null+5"));
			Assert.Equal(-5m, P("null-5"));
			Assert.Null(P("null*5"));
			Assert.Equal(true, P("Null=null"));
			Assert.Equal(true, P("null!=3"));
			Assert.Null(P("null>3"));
			Assert.Equal(true, P("null or true"));
		}

		[Theory]
		[InlineData("1/0", "0不能作为除数")]
		[InlineData("5%0", "0不能作为模除数")]
		[InlineData("'a'-'b'", "字符串类型不能做除加法以外的算数运算")]
		[InlineData("3D-2004-01-01", "时间片类型不能减日期类型")]
		[InlineData("2004-01-01*2", "非数值类型不能做算数运算")]
		[InlineData("1>'a'", "数值型与字符串型不能做关系比较运算")]
		[InlineData("not 5", "不是布尔型不能做逻辑运算")]
		[InlineData("1+*2", "语法分析出错")]
		[InlineData("2004-13-45", "格式不正确")]
		public void ErrorsAbortAndThrow(string expression, string message)
		{
			Exception e = Assert.ThrowsAny<Exception>(() => P(expression));
			Assert.Contains(message, e.Message);
		}
	}
}
