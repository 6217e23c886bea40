/*
 * Evaluates expression text against an XForm. Run splits the text on ';' and builds a fresh parser
 * for each statement over the shared BelmeRex grammar and lexer tables, copying in the form and
 * any source rows. During parsing, reduce is called for every production and computes values
 * bottom-up into stack elements; the top-level production stores the result in Value. Hard errors
 * go through Fail, which records ErrorMessage and aborts, while softer lookups only record
 * ErrorMessage and yield null. RegexSql builds on Parse to fill bracketed expressions into SQL
 * templates, and ToSheetParse also allows @ and # column references.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BelmeRex.XPage;
using P = BelmeRex.XPage.BelmeRexYaccClass;
using XC = BelmeRex.XmlControl.XmlControl;

namespace BelmeRex.XForm
{
	/// <summary>Windows窗体表达式扫描、分析、求值：与BelmeRexYaccClass同一文法表、词法和运行库，
	/// 窗体上下文是XForm（Me、Forms["名称"]、Parent、!控件、Cols、Count、DataSet）。
	/// DataGrid Web 服务器控件的表达式在此出错。
	/// </summary>
	public sealed class XFormYaccClass : SSYacc
	{
		#region 静态数据成员
		/// <summary>查询语句正则表达式替换：{ ... [表达式] ... } 或 { ... [全部时的表达式|表达式] ... }，
		/// 值为空时整个{}段去掉
		/// </summary>
		public static string RegexSql(string Sql,XForm bf)
		{
			if(Sql==null)
				return null;

			// Matches innermost segments only, since a segment may not contain another brace.
			Regex r = new Regex("{[^{}]*}");
			// [表达式]：方括号成对配平，表达式中可含Cols['列名']之类的方括号
			Regex r1 = new Regex(@"\[(?>[^\[\]\?]|\[(?<n>)|\](?<-n>))*(?(n)(?!))\]");
			for(Match m = r.Match(Sql);m.Success;m = m.NextMatch())
			{
				// 段的当前文本：逐个换入值（单引号双写，值留在SQL的字符串常量内），有值为空时整段去掉
				string sSeg = m.Value;
				for(Match m1 = r1.Match(m.Value);m1.Success;m1 = m1.NextMatch())
				{
					// '[E]' evaluates E with the text Null as its fallback; '[A|E]' evaluates E
					// and falls back to A; with more than one '|' only the text before the first
					// is evaluated.
					string[] x = m1.Value.Substring(1, m1.Value.Length - 2).Split('|');
					string strE1o2 = x.Length == 2 ? x[0] : "Null";
					string strE2 = x.Length == 2 ? x[1] : x[0];
					object objRval = TryParse(strE2,bf);
					if (objRval!=null)
					{
						string sTemp = objRval.ToString().Trim();
						// These results mean 'all', including an empty or whitespace-only value,
						// and send control to the fallback below, as does a null or failing E.
						if(sTemp != "(全部)" && sTemp != "全部" && sTemp != "" && sTemp.ToLower() != "all" && sTemp != "%")
						{
							// The first argument is read before sSeg is reassigned, so Sql swaps
							// the old segment text for the new one and sSeg keeps tracking the
							// segment for its next bracket; identical text elsewhere in Sql
							// changes too. Example: E yielding O'Neil puts O''Neil in place of the
							// bracket.
							Sql = Sql.Replace(sSeg, sSeg = sSeg.Replace(m1.Value,objRval.ToString().Replace("'","''")));
							continue;
						}
					}
					// A null fallback drops the whole segment from Sql; any further brackets of
					// that segment then no longer occur in Sql.
					objRval = TryParse(strE1o2,bf);
					if(objRval == null)
						Sql = Sql.Replace(sSeg, "");
					else
						Sql = Sql.Replace(sSeg, sSeg = sSeg.Replace(m1.Value,objRval.ToString().Replace("'","''")));
				}
			}
			// Kept segments lose their braces, leaving only their filled contents in the SQL.
			return Sql.Replace("{","").Replace("}","");
		}

		/// <summary>求值，出错时为空
		/// </summary>
		private static object TryParse(string StringExpression,XForm bf)
		{
			try
			{
				// Any parse or evaluation error is swallowed, so RegexSql treats a failing
				// expression like a null one.
				return Parse(StringExpression,bf);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>数据转换表达式扫描、分析、求值：#列取源主表行drsMain，@列取源表当前行drsCurrent
		/// </summary>
		public static object ToSheetParse(string StringExpression,XForm BForm,DataRow drsMain,DataRow drsCurrent)
		{
			// Setting IsToSheet allows @ and # column references; without it GetRowValue fails.
			return Run(StringExpression,BForm,true,drsMain,drsCurrent);
		}

		/// <summary>普通表达式扫描、分析、求值
		/// </summary>
		public static object Parse(string StringExpression)
		{
			// With no form, Me, Parent, Forms[...] and GetProperty evaluate to null, and functions
			// skip the form lookup.
			return Parse(StringExpression,null);
		}

		/// <summary>普通表达式扫描、分析、求值
		/// </summary>
		public static object Parse(string StringExpression,XForm BForm)
		{
			return Run(StringExpression,BForm,false,null,null);
		}

		/// <summary>按;分成语句逐句分析，返回最后一句的值；有错时抛出异常
		/// </summary>
		private static object Run(string StringExpression,XForm BForm,bool IsToSheet,DataRow drsMain,DataRow drsCurrent)
		{
			if (StringExpression == null)	return null;

			string strExpr = StringExpression.Trim();
			if (strExpr.Length < 1) 	return null;
			// A leading '=' or '$' is dropped, so '=1+2' and '1+2' evaluate the same.
			if (strExpr[0] == '=' || strExpr[0] == '$')
				strExpr = strExpr.Substring(1);

			bool isError = false;
			string eMsg = "";
			object objRval = null;

			// Every ';' separates statements, including one inside a quoted string. Empty
			// statements are skipped and each kept one is re-terminated with ';' before lexing.
			// Example: '1+2;3*4' runs two parsers and returns 12 as a decimal.
			foreach (string str1 in strExpr.Split(';'))
			{
				strExpr = str1.Trim();
				if (strExpr.Length < 1) 	continue;
				strExpr += ";";

				objRval = null;
				// A new parser per statement keeps Value and ErrorMessage from carrying over; the
				// context fields must be set before parse runs.
				XFormYaccClass xc = new XFormYaccClass(new BelmeRexYaccTable()
					,new BelmeRexLexClass(new BelmeRexLexTable(),new SSLexStringConsumer(strExpr)));
				xc.MainForm = BForm;
				xc.IsToSheetParse = IsToSheet;
				xc.drSourceMain = drsMain;
				xc.drSourceCurrent = drsCurrent;

				try
				{
					xc.parse();
				}
				catch (Exception e)
				{
					// eMsg is overwritten, so after several failures only the last message is
					// reported; later statements still run.
					eMsg = "表达式" +  strExpr + "语法分析出错：" +  xc.ErrorMessage + "，" +  e.Message + "\n";
					isError = true;
					continue;
				}

				if (xc.wasError() || xc.wasAborted())
				{
					eMsg = "表达式" +  strExpr + "语法分析出错：" +  xc.ErrorMessage + "\n";
					isError = true;
				}
				else
				{
					// Value is filled only by the top-level single-expression reduction; a
					// statement that never reaches it leaves null.
					objRval = xc.Value;
				}
			}

			if (isError)
			{
				// Thrown only after all statements ran, so effects of the statements that
				// succeeded remain.
				throw new Exception(eMsg);
			}
			return objRval;
		}
		#endregion

		/// <summary>
		/// Indexed by production number minus BelmeRexYaccProdExprGthan, so the comparison
		/// productions must be numbered consecutively in this order.
		/// </summary>
		private static readonly string[] Relations = new string[]{">", "<", "=", ">=", "<=", "!="};
		/// <summary>
		/// Lets method lookup find static and instance members of any visibility; property lookup
		/// does not use it.
		/// </summary>
		private const BindingFlags AllMembers = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// 是否在转换到表上下文
		/// </summary>
		private bool IsToSheetParse = false;
		/// <summary>
		/// 源主表的当前数据行
		/// </summary>
		private DataRow drSourceMain = null;
		/// <summary>
		/// 源表的当前数据行
		/// </summary>
		private DataRow drSourceCurrent = null;
		/// <summary>
		/// Form
		/// </summary>
		private XForm MainForm = null;
		/// <summary>
		/// 表达式运算的结果值
		/// </summary>
		private object Value = null;
		/// <summary>
		/// 语法分析的出错信息
		/// </summary>
		private string ErrorMessage = "";

		private XFormYaccClass(SSYaccTable q_table, SSLex q_lex) : base(q_table, q_lex)
		{}

#region 虚拟函数实现 stackElement(),reduce()
		/// <summary>
		///		值栈元素
		/// </summary>
		public override SSYaccStackElement stackElement()
		{
			return new BelmeRexYaccStackElement();
		}

		/// <summary>
		///		规约执行的动作入口；返回元素的词素是产生式各元素词素的连接
		/// </summary>
		public override SSYaccStackElement reduce(int q_prod, int q_size)
		{
			BelmeRexYaccStackElement se = (BelmeRexYaccStackElement)stackElement();
			// s is the concatenated lexeme text of the production's elements and serves both as
			// literal text and as the source shown in error messages.
			string s = "";
			for (int i = 0; i < q_size; i++)
				s += Text(i);
			se.setLexeme(new SSLexLexeme(s, 0));

			switch(q_prod)
			{
				case P.BelmeRexYaccProdExprSingle:
					// Only this reduction writes the parser-level Value that Run returns.
					this.Value = E(0).Value;
					break;
				case P.BelmeRexYaccProdExprError:
					this.setAbort();
					break;
				case P.BelmeRexYaccProdExprNegate:
					se.Value = Negative(E(1).Value, s);
					break;
				case P.BelmeRexYaccProdExprPlus:
				case P.BelmeRexYaccProdExprMinus:
				case P.BelmeRexYaccProdExprMult:
				case P.BelmeRexYaccProdExprDiv:
				case P.BelmeRexYaccProdExprMod:
					// Plus, Minus, Mult, Div and Mod must be numbered consecutively; e.g. Mult is
					// Plus+2 and picks '*'.
					se.Value = Calculate(E(0).Value, "+-*/%"[q_prod - P.BelmeRexYaccProdExprPlus].ToString(), E(2).Value, s);
					break;
				case P.BelmeRexYaccProdExprNested:
					se.Value = E(1).Value;
					break;
				case P.BelmeRexYaccProdExprNot:
					se.Value = LogicOperation("not", E(1).Value, null, s);
					break;
				case P.BelmeRexYaccProdExprAnd:
				case P.BelmeRexYaccProdExprOr:
					se.Value = LogicOperation(q_prod == P.BelmeRexYaccProdExprAnd ? "and" : "or", E(0).Value, E(2).Value, s);
					break;
				case P.BelmeRexYaccProdExprGthan:
				case P.BelmeRexYaccProdExprLthan:
				case P.BelmeRexYaccProdExprEq:
				case P.BelmeRexYaccProdExprQeq:
				case P.BelmeRexYaccProdExprLeq:
				case P.BelmeRexYaccProdExprNeq:
					se.Value = RelationOperation(Relations[q_prod - P.BelmeRexYaccProdExprGthan], E(0).Value, E(2).Value, s);
					break;
				case P.BelmeRexYaccProdExprObject:
				case P.BelmeRexYaccProdExprFunc:
				case P.BelmeRexYaccProdExprBool:
				case P.BelmeRexYaccProdFuncNameComproperty:
				case P.BelmeRexYaccProdActionProperty:
				case P.BelmeRexYaccProdExtendProperty1:
					se.Value = E(0).Value;
					break;
				case P.BelmeRexYaccProdQualified:
					se.Value = E(0).Value;
					// se.Value first holds the qualified text, which Invoke reads to find the
					// class and property before overwriting it with the result.
					Invoke(s, null, se);
					break;
				case P.BelmeRexYaccProdGetProperty:
					// Elements 2, 4 and 6 are the form, control and property arguments;
					// SetProperty adds the value at element 8.
					se.Value = GetProperty(E(2).Value, E(4).Value, E(6).Value, null, false);
					break;
				case P.BelmeRexYaccProdSetProperty:
					se.Value = GetProperty(E(2).Value, E(4).Value, E(6).Value, E(8).Value, true);
					break;
				case P.BelmeRexYaccProdExprFloat:
					// Every numeric literal becomes decimal, the common numeric type the operators
					// below work in.
					se.Value = Convert.ToDecimal(s);
					break;
				case P.BelmeRexYaccProdExprString:
				case P.BelmeRexYaccProdExprString1:
					se.Value = TrimQuotation(s);
					break;
				case P.BelmeRexYaccProdExprDateTime:
					try
					{
						se.Value = DateTime.Parse(s);
					}
					catch (FormatException)
					{
						Fail("日期和时间" + s + "的格式不正确");
					}
					break;
				case P.BelmeRexYaccProdExprTimeSpan:
				case P.BelmeRexYaccProdAssemblyProperty:
				case P.BelmeRexYaccProdProperty1:
				case P.BelmeRexYaccProdProperty2:
				case P.BelmeRexYaccProdExtendProperty:
				case P.BelmeRexYaccProdQualifiedSimple:
					// These keep their raw text; a time span such as 3D is interpreted later by
					// GetTimeSpan when it meets a date in Calculate.
					se.Value = s;
					break;
				case P.BelmeRexYaccProdBoolExprTrue:
				case P.BelmeRexYaccProdBoolExprFalse:
					// Case-insensitive, so TRUE and True both yield true.
					se.Value = s.ToLower() == "true";
					break;
				// Forms[名称]和Parent的七个产生式编号连续，次序同FormMember的成员
				case P.BelmeRexYaccProdOForm:
				case P.BelmeRexYaccProdOFormDataSet:
				case P.BelmeRexYaccProdOFormProperty:
				case P.BelmeRexYaccProdOFormControl:
				case P.BelmeRexYaccProdOFormControlProperty:
				case P.BelmeRexYaccProdOFormCount:
				case P.BelmeRexYaccProdOFormCol:
					// what is the offset from BelmeRexYaccProdOForm (0 form through 6 column),
					// with the name text at element 5 and the property or column at element 7;
					// e.g. OFormControlProperty is OForm+4 and reads a control property.
					se.Value = FormMember(FormByName(E(2).Value), q_prod - P.BelmeRexYaccProdOForm, 5, 7);
					break;
				case P.BelmeRexYaccProdParentD:
				case P.BelmeRexYaccProdParentDataSet:
				case P.BelmeRexYaccProdParentProperty:
				case P.BelmeRexYaccProdParentControl:
				case P.BelmeRexYaccProdParentControlProperty:
				case P.BelmeRexYaccProdParentCount:
				case P.BelmeRexYaccProdParentCol:
					// Same offsets as Forms[...]; for Parent the name sits at element 2 and the
					// property or column at element 4.
					se.Value = FormMember(ParentForm(), q_prod - P.BelmeRexYaccProdParentD, 2, 4);
					break;
				case P.BelmeRexYaccProdMe:
					se.Value = FormMember(MeForm(), 0, 0, 0);
					break;
				case P.BelmeRexYaccProdDataSet:
					se.Value = FormMember(MeForm(), 1, 0, 0);
					break;
				case P.BelmeRexYaccProdMeProperty:
					se.Value = FormMember(MeForm(), 2, 2, 0);
					break;
				case P.BelmeRexYaccProdControl:
					se.Value = FormMember(MeForm(), 3, 1, 0);
					break;
				case P.BelmeRexYaccProdControlProperty:
					se.Value = FormMember(MeForm(), 4, 1, 3);
					break;
				case P.BelmeRexYaccProdCount:
					se.Value = FormMember(MeForm(), 5, 0, 0);
					break;
				case P.BelmeRexYaccProdCol:
					se.Value = FormMember(MeForm(), 6, 0, 2);
					break;
				case P.BelmeRexYaccProdColumnNameAT:
					// Text(1) is the column name after the mark; valid only under ToSheetParse.
					se.Value = GetRowValue(drSourceCurrent, Text(1), "@", "源表");
					break;
				case P.BelmeRexYaccProdColumnNameSharp:
					se.Value = GetRowValue(drSourceMain, Text(1), "#", "源主表");
					break;
				case P.BelmeRexYaccProdFunction:
					// Text(0) is the function name and element 2 carries the collected argument
					// list.
					Invoke(Text(0), E(2).Param, se);
					break;
				case P.BelmeRexYaccProdParamList:
					// Left-recursive: the list so far is copied and the next value appended, so
					// arguments keep source order.
					se.Param.AddRange(E(0).Param);
					se.Param.Add(E(2).Value);
					break;
				case P.BelmeRexYaccProdParamListSimple:
					// The child's value is added only when the child itself carried a parameter;
					// otherwise the list stays empty.
					if (E(0).Param.Count > 0)
					{
						se.Param.Add(E(0).Value);
						se.Value = E(0).Value;
					}
					break;
				case P.BelmeRexYaccProdParamExpr:
					se.Param.Add(E(0).Value);
					se.Value = E(0).Value;
					break;
				case P.BelmeRexYaccProdWebDataGridTemplateColumnControl:
				case P.BelmeRexYaccProdWebDataGridTemplateColumnControlProperty:
				case P.BelmeRexYaccProdWebDataGridBoundColumnControl:
				case P.BelmeRexYaccProdWebDataGridBoundColumnControlProperty:
					Fail("Windows窗体中没有DataGrid Web 服务器控件，不能用表达式：" + s);
					break;
			}
			return se;
		}
#endregion

#region 被调用的函数
		/// <summary>
		/// 产生式第k个元素
		/// </summary>
		private BelmeRexYaccStackElement E(int k)
		{
			return (BelmeRexYaccStackElement)elementFromProduction(k);
		}

		/// <summary>
		/// 产生式第k个元素的词素文本
		/// </summary>
		private string Text(int k)
		{
			SSYaccStackElement se = elementFromProduction(k);
			SSLexLexeme le = se == null ? null : se.lexeme();
			// A missing element or lexeme reads as an empty string rather than null.
			if (le == null || le.lexeme() == null)	return "";
			return new string(le.lexeme());
		}

		/// <summary>
		/// 出错并中止分析
		/// </summary>
		private void Fail(string msg)
		{
			// Unlike the plain ErrorMessage assignments elsewhere, this aborts the parse, so Run
			// reports an error.
			ErrorMessage = msg;
			this.setAbort();
		}

		/// <summary>
		/// 判断是否数值型
		/// </summary>
		private static bool IsNumerical(object o)
		{
			// Any of these is converted to decimal by the operators; char and bool do not count as
			// numeric.
			return o is byte || o is sbyte || o is short || o is int || o is long || o is ushort
				|| o is uint || o is ulong || o is decimal || o is float || o is double;
		}

		/// <summary>
		/// 时间片（数字后跟Y M D h m s之一）的数值；mark为其单位，不是时间片时为空格
		/// </summary>
		private static int GetTimeSpan(object oValue, out char mark)
		{
			mark = ' ';
			string str = oValue as string;
			// The last character selects the unit and is case-sensitive (M months, m minutes).
			// Example: '12D' gives 12 with mark 'D'; 'xD' or a count beyond int range gives 0 with
			// mark ' '; 'D' alone is too short.
			if (str == null || str.Length < 2 || "YMDhms".IndexOf(str[str.Length-1]) < 0)	return 0;
			try
			{
				int i = Convert.ToInt32(str.Substring(0,str.Length-1));
				mark = str[str.Length-1];
				return i;
			}
			catch(Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// 删除引号
		/// </summary>
		private static string TrimQuotation(string strExpr)
		{
			if (strExpr.Length < 1) return strExpr;

			string strRval = strExpr;
			// At most one quote of either kind is stripped from each end independently, so
			// mismatched quotes are removed too.
			if (strRval[0] == '\"' || strRval[0] == '\'')
				strRval = strRval.Substring(1);
			if (strRval.Length > 0 && (strRval[strRval.Length-1] == '\"' || strRval[strRval.Length-1] == '\''))
				strRval = strRval.Substring(0,strRval.Length-1);
			return strRval;
		}

		#region 运算类
		/// <summary>
		/// 负号
		/// </summary>
		private object Negative(object a, string s)
		{
			// Null propagates; a number is negated as decimal.
			if (a == null)	return null;
			if (IsNumerical(a))	return decimal.Negate(Convert.ToDecimal(a));
			Fail(s + "不是数值型不能做负号运算");
			return null;
		}

		/// <summary>
		/// 算数计算
		/// </summary>
		private object Calculate(object a, string op, object b, string s)
		{
			// With one null operand, + yields the other operand, - yields a or the negated b, and
			// *, / and % yield null. Example: null - 5 gives -5.
			if (a == null && b == null)	return null;
			if (a == null || b == null)
			{
				if (op == "+")	return a != null ? a : b;
				if (op == "-")	return a != null ? a : (object)(-Convert.ToDecimal(b));
				return null;
			}

			if (IsNumerical(a) && IsNumerical(b))
			{
				decimal value0 = Convert.ToDecimal(a);
				decimal value2 = Convert.ToDecimal(b);
				switch(op)
				{
					case "+":
						return value0 + value2;
					case "-":
						return value0 - value2;
					case "*":
						return value0 * value2;
				}
				// Reached only for / and %, since the switch returned for the others.
				if (value2 == 0)
				{
					Fail(s + "： 0不能作为" + (op == "/" ? "除数" : "模除数"));
					return null;
				}
				return op == "/" ? value0 / value2 : value0 % value2;
			}
			// Two strings only concatenate, even if one looks like a span: 'ab' + '3D' gives
			// 'ab3D'.
			if (a is string && b is string)
			{
				if (op == "+")	return (string)a + (string)b;
				Fail(s + "： 字符串类型不能做除加法以外的算数运算");
				return null;
			}

			// What remains must be a DateTime and a span string, on either side for + but with the
			// date on the left for -. Example: a date - '3M' becomes AddMonths(-3), while '3M' - a
			// date fails.
			object date = a is DateTime ? a : b;
			object span = a is DateTime ? b : a;
			char mark;
			int iVal = GetTimeSpan(span, out mark);
			if (!(date is DateTime) || mark == ' ')
			{
				Fail(s + "： 非数值类型不能做算数运算");
				return null;
			}
			if (op != "+" && op != "-")
			{
				Fail(s + "： 日期类型不能做除加减法以外的算数运算");
				return null;
			}
			if (op == "-" && !(a is DateTime))
			{
				Fail(s + "： 时间片类型不能减日期类型");
				return null;
			}
			// Also catches '0D', whose count is zero but whose unit is valid.
			if (iVal == 0)
			{
				Fail("时间片" + span + "： 格式不正确或数值超出范围");
				return null;
			}
			if (op == "-")
				iVal = -iVal;
			DateTime dtVale = (DateTime)date;
			try
			{
				switch(mark)
				{
					case 'Y':
						return dtVale.AddYears(iVal);
					case 'M':
						return dtVale.AddMonths(iVal);
					case 'D':
						return dtVale.AddDays(iVal);
					case 'h':
						return dtVale.AddHours(iVal);
					case 'm':
						return dtVale.AddMinutes(iVal);
					default:
						// 's' is the only unit left here.
						return dtVale.AddSeconds(iVal);
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				// Adding past DateTime's range throws; this turns that into a parse failure.
				Fail(s + "： 超出日期类型范围");
				return null;
			}
		}

		/// <summary>
		/// 逻辑
		/// </summary>
		private object LogicOperation(string op, object a, object b, string s)
		{
			if (op == "not")
			{
				if (a == null)	return null;
				if (a is bool)	return !(bool)a;
			}
			else
			{
				// A null operand yields the other operand unchanged, without checking its type;
				// e.g. null and true gives true.
				if (a == null)	return b;
				if (b == null)	return a;
				if (a is bool && b is bool)
					return op == "and" ? (bool)a && (bool)b : (bool)a || (bool)b;
			}
			Fail(s + "： 不是布尔型不能做逻辑运算");
			return null;
		}

		/// <summary>
		/// 关系判断
		/// </summary>
		private object RelationOperation(string op, object a, object b, string s)
		{
			// Two nulls count as equal: =, >= and <= give true, the rest false. With one null, =
			// gives false, != true and the orderings null.
			if (a == null && b == null)	return op == "=" || op == ">=" || op == "<=";
			if (a == null || b == null)
			{
				if (op == "=")	return false;
				if (op == "!=")	return true;
				return null;
			}

			int c;
			// Numbers compare as decimal and strings with string.Compare, and mixing the two
			// fails; two DateTimes compare by time; other types support only = and != through
			// Equals.
			if ((IsNumerical(a) || a is string) && (IsNumerical(b) || b is string))
			{
				if (IsNumerical(a) != IsNumerical(b))
				{
					Fail(s + "： 数值型与字符串型不能做关系比较运算");
					return null;
				}
				if (IsNumerical(a))
					c = decimal.Compare(Convert.ToDecimal(a), Convert.ToDecimal(b));
				else
					c = string.Compare((string)a, (string)b);
			}
			else if (a is DateTime && b is DateTime)
				c = DateTime.Compare((DateTime)a, (DateTime)b);
			else if (op == "=" || op == "!=")
				return a.Equals(b) == (op == "=");
			else
			{
				Fail(s + "： 不是数值型、日期类型、字符串型不能做关系比较运算");
				return null;
			}

			switch(op)
			{
				case ">":
					return c > 0;
				case "<":
					return c < 0;
				case ">=":
					return c >= 0;
				case "<=":
					return c <= 0;
				case "=":
					return c == 0;
				default:
					return c != 0;
			}
		}
		#endregion

		#region 窗体
		/// <summary>
		/// Forms[名称]：本窗口或父窗口
		/// </summary>
		private XForm FormByName(object name)
		{
			if (!(name is string))
			{
				Fail("Form名应该是字符串类型(Forms[名称=" + name + "])");
				return null;
			}
			// Only this form and its direct parent are searched; any other name records a message
			// without aborting, so evaluation goes on with null.
			if (MainForm != null && MainForm.FormName == (string)name)
				return MainForm;
			if (MainForm != null && MainForm.ParentXForm != null && MainForm.ParentXForm.FormName == (string)name)
				return MainForm.ParentXForm;
			ErrorMessage = "Form：" + name + "没找到或没打开";
			return null;
		}

		/// <summary>
		/// Parent：父窗口
		/// </summary>
		private XForm ParentForm()
		{
			XForm f = MeForm();
			if (f != null && f.ParentXForm == null)
				ErrorMessage = "父Form 为空";
			return f == null ? null : f.ParentXForm;
		}

		/// <summary>
		/// Me：本窗口
		/// </summary>
		private XForm MeForm()
		{
			if (MainForm == null)
				ErrorMessage = "Form 为空";
			return MainForm;
		}

		/// <summary>
		/// 窗口的成员：what 0 窗口 1 DataSet 2 属性 3 控件 4 控件属性 5 主表记录数 6 主表当前行列值；
		/// kName为属性名或控件名在产生式中的位置，kProp为控件属性名或列名表达式的位置；窗口为空时值为空
		/// </summary>
		private object FormMember(XForm f, int what, int kName, int kProp)
		{
			// A missing form gives null without aborting; the message left by the form lookup
			// stays in ErrorMessage.
			if (f == null)	return null;
			// For what 2 to 4 the member name is the raw lexeme text at kName.
			string name = what >= 2 && what <= 4 ? Text(kName) : null;
			switch(what)
			{
				case 0:
					return f;
				case 1:
					return f.DataSet;
				case 2:
					return GetPropertyValue(f, name, "取" + f.FormName + "的属性");
				case 3:
					return GetControl(f, name);
				case 4:
					object obj = GetControl(f, name);
					return obj == null ? null : GetPropertyValue(obj, Text(kProp), "取控件" + name + "的属性");
			}

			// what 5 and 6 need the form's main table to be named and present in its DataSet.
			string TableName = f.MainTableName;
			if (TableName == null || TableName == "")
			{
				Fail("Forms[" + f.FormName + "]表名为空或没设主表");
				return null;
			}
			if (f.DataSet == null || !f.DataSet.Tables.Contains(TableName))
			{
				Fail(f.FormName + "数据集中没有表" + TableName);
				return null;
			}
			if (what == 5)
				return Convert.ToDecimal(f.DataSet.Tables[TableName].Rows.Count);

			// The current row comes from the form's BindingContext for the main table, so it
			// follows the bound position; an empty list or a current item that is not a row gives
			// null.
			CurrencyManager cm = (CurrencyManager)f.BindingContext[f.DataSet, TableName];
			if (cm.Count == 0 || !(cm.Current is DataRowView))	return null;
			try
			{
				// Unlike the member names above, the column name is the evaluated value at kProp,
				// so any expression may supply it.
				object objRval = ((DataRowView)cm.Current).Row[Convert.ToString(E(kProp).Value)];
				return objRval is DBNull ? null : objRval;
			}
			catch (Exception e)
			{
				Fail("取" + f.FormName + "的列" + E(kProp).Value + "时出错：" + e.Message);
				return null;
			}
		}

		/// <summary>
		/// 取属性值，出错时记下出错信息
		/// </summary>
		private object GetPropertyValue(object obj, string PropertyName, string Tip)
		{
			try
			{
				return XC.GetPropertyValue(obj, PropertyName);
			}
			catch(Exception e)
			{
				// Records the message without aborting, so the property reads as null.
				ErrorMessage = Tip + PropertyName + "时出错：" + e.Message;
				return null;
			}
		}

		/// <summary>
		/// 在窗口的控件（包括子控件）中按名字找控件
		/// </summary>
		private object GetControl(XForm f, string ControlName)
		{
			// Searches nested controls too and takes the first match when several share the name.
			Control[] found = f.Controls.Find(ControlName, true);
			if (found.Length > 0)	return found[0];
			ErrorMessage = "Form：" + f.FormName + " 中没有名为" + ControlName + "控件";
			return null;
		}

		/// <summary>
		/// GetProperty(窗口名, 控件名, 属性名)和SetProperty(窗口名, 控件名, 属性名, 值)，窗口名为空时是本窗口
		/// </summary>
		private object GetProperty(object FormName, object ControlName, object PropertyName, object oValue, bool IsSet)
		{
			// Only a non-string property name aborts; bad form or control names merely record a
			// message and return null.
			if (!(PropertyName is string))
			{
				Fail("属性名应该是字符串类型");
				return null;
			}
			if (FormName != null && !(FormName is string))
			{
				ErrorMessage = "Form名应该是字符串类型";
				return null;
			}
			if (!(ControlName is string))
			{
				ErrorMessage = "控件名应该是字符串类型";
				return null;
			}
			// A null form name means the current form.
			XForm f = FormName == null ? MeForm() : FormByName(FormName);
			object obj = f == null ? null : GetControl(f, (string)ControlName);
			if (obj == null)	return null;
			if (IsSet)
				return XC.SetProperty(obj, (string)PropertyName, oValue);
			// Reads pass the name through XC.GetPropertyName with the control's type name first;
			// writes use the name as given.
			return GetPropertyValue(obj, XC.GetPropertyName(obj.GetType().Name, (string)PropertyName), "取控件" + ControlName + "的属性");
		}

		/// <summary>
		/// 取数据行的列值（仅在转换数据中）
		/// </summary>
		private object GetRowValue(DataRow dr, string ColumnName, string Mark, string Tip)
		{
			if (!IsToSheetParse)
			{
				Fail("不是在转换数据中不能用数据列表达式(" + Mark + ColumnName + ")");
				return null;
			}
			if (dr == null)
			{
				Fail(Tip + "数据行为空");
				return null;
			}
			if (!dr.Table.Columns.Contains(ColumnName))
			{
				Fail("在" + Tip + "(" + dr.Table.TableName + ")中没有列：" + ColumnName);
				return null;
			}
			// DBNull becomes null so the operators' null rules apply.
			return dr[ColumnName] is DBNull ? null : dr[ColumnName];
		}
		#endregion

		#region 属性和函数运用
		/// <summary>
		/// 属性(Param为空)或函数运用：先在本窗口中找，再在文件FuncInfo.txt定义的动态链接库中找
		/// </summary>
		private void Invoke(string strName, ArrayList Param, BelmeRexYaccStackElement seBY)
		{
			// A null Param marks a property reference; a function call always passes a list,
			// possibly empty.
			bool IsProperty = Param == null;
			int iType = -1;
			// The form's own members are tried first unless the name starts with '{', there is no
			// form, or a property name has a non-null XC.GetPrefixName.
			if (!strName.Trim().StartsWith("{") && MainForm != null && (!IsProperty || XC.GetPrefixName(strName) == null))
				iType = InvokeMember(MainForm, MainForm.GetType(), strName, Param, seBY, "在Form中，");
			// Only 'not found' (-1) falls through to the assemblies; an error (0) on the form
			// stops here.
			if (iType == -1)
			{
				string dllName, strQualified, strTip;
				if (IsProperty)
				{
					dllName = XC.GetAssemblyName(strName);
					// Takes the last two dot-separated parts of XC.GetQualified applied to
					// seBY.Value, e.g. a.b.c gives b.c; that pair names the assembly when the name
					// itself finds none.
					string[] split = XC.GetQualified(Convert.ToString(seBY.Value)).Split('.');
					string classPropertyName = split.Length >= 2 ? split[split.Length-2] + "." + split[split.Length-1] : null;
					strQualified = XC.GetQualified(strName);
					if (dllName == null && classPropertyName != null && classPropertyName != strQualified)
						dllName = XC.GetAssemblyName(classPropertyName);
					strTip = "在文件FuncInfo.Txt中没有定义属性" + classPropertyName;
				}
				else
				{
					// Functions are looked up under their name with '()' appended.
					dllName = XC.GetAssemblyName(strName + "()");
					strQualified = XC.GetQualified(strName);
					strTip = "(在函数列表文件FuncInfo.txt中没有定义函数" + strQualified + "()，或在SheetsDef.Xml文件中类型定义不正确)";
				}
				Assembly assembly = dllName == null ? null : XC.GetAssembly(dllName);
				if (assembly != null)
					iType = InvokeFromAssembly(assembly, dllName, strQualified, Param, seBY);
				if (iType == -1)
					ErrorMessage += strTip;
			}
			// Any outcome but success aborts the parse, so the recorded message surfaces through
			// Run.
			if (iType != 1)
				setAbort();
		}

		/// <summary>
		/// 在动态链接库中找类型（属性要有类名；函数无类名时找有该函数的类型）再运用
		/// </summary>
		/// <returns>1成功；0出错；-1未找到</returns>
		private int InvokeFromAssembly(Assembly assembly, string dllName, string Name, ArrayList Param, BelmeRexYaccStackElement seBY)
		{
			string strError = "在动态链接库" + dllName + "中，";
			string strClassName = XC.GetPrefixName(Name);
			string strMemberName = XC.GetLastName(Name);
			bool HasClass = strClassName != null && strClassName != "";
			Type DLLType = null;
			try
			{
				foreach (Type t in assembly.GetTypes())
				{
					// With a class prefix the type is matched by its simple name; without one only
					// a function can match, through the first type declaring a method of that
					// name.
					if (HasClass ? t.Name == XC.GetLastName(strClassName) : Param != null && t.GetMethod(strMemberName, AllMembers) != null)
					{
						DLLType = t;
						break;
					}
				}
			}
			catch (AmbiguousMatchException)
			{
				// GetMethod throws this when the name is overloaded.
				ErrorMessage = strError + "找到不止一个具有" + strMemberName + "名称的方法，方法必须唯一，本系统不支持方法重载";
				return 0;
			}
			if (DLLType == null)
			{
				ErrorMessage = strError + (HasClass ? "找不到类：" + strClassName : "找不到方法：" + Name + "()");
				return 0;
			}
			// obj is null here, so an instance member gets a fresh instance of the type.
			return InvokeMember(null, DLLType, Name, Param, seBY, strError);
		}

		/// <summary>
		/// 运用对象（为空时按需创建类型实例）的属性(Param为空)或函数
		/// </summary>
		/// <returns>1成功；0出错；-1未找到，但可继续调用</returns>
		private int InvokeMember(object obj, Type t, string Name, ArrayList Param, BelmeRexYaccStackElement seBY, string Tip)
		{
			string strMemberName = XC.GetLastName(Name);
			MethodInfo mi;
			object[] objArgs = null;
			try
			{
				if (Param == null)
				{
					// Only public properties are found, but a non-public getter is accepted.
					PropertyInfo pi = t.GetProperty(strMemberName);
					if (pi == null)
					{
						ErrorMessage = Tip + "找不到公共(pubic)属性：" + Name + "，也可能该属性不是公共(pubic)";
						// -1 lets Invoke go on to the assemblies.
						return -1;
					}
					mi = pi.CanRead ? pi.GetGetMethod(true) : null;
					if (mi == null)
					{
						ErrorMessage = Tip + "属性" + Name + "不是Get属性(不可读)";
						return 0;
					}
				}
				else
				{
					mi = t.GetMethod(strMemberName, AllMembers);
					if (mi == null)
					{
						ErrorMessage = Tip + "找不到方法：" + Name + "()";
						return -1;
					}
					objArgs = GetArguments(mi, Param, Name, Tip);
					if (objArgs == null)	return 0;
				}
				// Needs a parameterless constructor; for form members obj is already MainForm.
				if (!mi.IsStatic && obj == null)
					obj = Activator.CreateInstance(t);
				seBY.Value = mi.Invoke(mi.IsStatic ? null : obj, objArgs);
				// Numeric results are turned into decimal like literals.
				if (IsNumerical(seBY.Value))
					seBY.Value = Convert.ToDecimal(seBY.Value);
			}
			catch (AmbiguousMatchException)
			{
				ErrorMessage = Tip + "找到不止一个具有" + strMemberName + "名称的成员，成员必须唯一，本系统不支持重载";
				return 0;
			}
			catch (TargetParameterCountException)
			{
				ErrorMessage = Tip + "方法" + Name + "()的参数数目不正确";
				return 0;
			}
			catch (ArgumentException)
			{
				// Numeric values travel as decimal, so a method declaring int for such an argument
				// ends up here.
				ErrorMessage = Tip + "方法" + Name + "()的参数的类型与此实例签名不匹配";
				return 0;
			}
			catch (TargetInvocationException e)
			{
				// The method's own exception arrives wrapped; its inner message is shown.
				ErrorMessage = Tip + "调用" + Name + "时，" + (e.InnerException != null ? e.InnerException.Message : e.Message);
				return 0;
			}
			catch (Exception e)
			{
				ErrorMessage = Tip + "调用" + Name + "时出错：" + e.Message;
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// 实参：Object[]形参及其后的实参合为一个数组
		/// </summary>
		private object[] GetArguments(MethodInfo mi, ArrayList Param, string Name, string Tip)
		{
			object[] objParams = Param.ToArray();
			foreach (ParameterInfo pi in mi.GetParameters())
			{
				if (pi.IsOut)
				{
					ErrorMessage = Tip + "方法" + Name + "()的参数不应该有输出类型！";
					return null;
				}
				// The first object[] parameter gathers its argument and all later ones into one
				// array. Example: F(string s, object[] rest) called with 'x', 1, 2 gets 'x' and
				// {1, 2}; called with none it gets null and an empty array. Parameters after the
				// array receive nothing, so such a call fails the count check.
				if (pi.ParameterType == typeof(object[]))
				{
					int iArrayPos = pi.Position;
					object[] objArgs = new object[iArrayPos+1];
					object[] objRest = new object[Math.Max(objParams.Length - iArrayPos, 0)];
					Array.Copy(objParams, 0, objArgs, 0, Math.Min(iArrayPos, objParams.Length));
					Array.Copy(objParams, Math.Min(iArrayPos, objParams.Length), objRest, 0, objRest.Length);
					objArgs[iArrayPos] = objRest;
					return objArgs;
				}
			}
			// Without an object[] parameter the arguments pass unchanged and Invoke checks their
			// count.
			return objParams;
		}
		#endregion
#endregion
	}
}
