/*
 * Evaluates the page expression language. Each static entry point strips a leading '=' or '$',
 * splits the text on ';', and for each piece builds a fresh lexer and parser, sets context fields,
 * calls parse() and keeps the last successful Value, throwing one Exception if any piece failed.
 * During parsing the base class calls reduce() for every grammar production. The handlers combine
 * operand stack elements into new ones that carry a Value and rebuilt source text. Failures set
 * ErrorMessage and call setAbort, which the entry points detect through wasError or wasAborted.
 * RegexSql uses Parse to fill or drop braced SQL segments.
 */
using System;
using System.Collections;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Text.RegularExpressions;
using BelmeRex.XmlControl;

namespace BelmeRex.XPage
{
	public sealed class BelmeRexYaccClass : SSYacc
	{
		#region 静态数据成员
		/// <summary>
		/// 查询语句正则表达式替换
		/// </summary>
		/// <param name="Sql"></param>
		/// <param name="bf"></param>
		public static string RegexSql(string Sql,XPage bf)
		{
			// Null input returns null. Otherwise each innermost {…} segment is an optional SQL
			// fragment: every balanced [expr] inside is evaluated with Parse against bf and its
			// text substituted, or the whole segment is removed when the value and its fallback
			// are both null. Example: when [Cols['Name']] evaluates to abc, " where 1=1 {and
			// Name='[Cols['Name']]'}" becomes " where 1=1 and Name='abc'"; when it evaluates to
			// null the braced part disappears.
			if(Sql==null)
				return null;

			// Neither brace may occur inside a match, so only innermost braced segments are found
			// and nested braces are never taken as one segment.
			Regex r = new Regex("{[^{}]*}");
			// [表达式]：方括号成对配平，表达式中可含Cols['列名']之类的方括号
			Regex r1 = new Regex(@"\[(?>[^\[\]\?]|\[(?<n>)|\](?<-n>))*(?(n)(?!))\]");
			// Matches come from the original Sql text while the replacements rewrite Sql itself;
			// String.Replace acts on every copy, so identical segments are filled together and a
			// later match of the same text finds nothing left to change.
			for(Match m = r.Match(Sql);m.Success;m = m.NextMatch())
			{				
				// 段的当前文本：逐个换入值（单引号双写，值留在SQL的字符串常量内），有值为空时整段去掉
				string sSeg = m.Value;
				for(Match m1 = r1.Match(m.Value);m1.Success;m1 = m1.NextMatch())
				{
					string strE2,strE1o2;
					string[] x;
					string sInner = m1.Value;
					// Every r1 match starts with '[' and ends with ']', so this strips the outer
					// pair and leaves the inner expression text.
					if (sInner.StartsWith("[") && sInner.EndsWith("]"))
						sInner = sInner.Substring(1, sInner.Length - 2);
					// Splitting on '|' gives the form [fallback|expr]. With one part the fallback
					// stays the text "Null". With three or more parts only the first part is
					// evaluated and the fallback also stays "Null".
					x = sInner.Split('|');
					strE1o2 = "Null";
					strE2 = null;
					if (x.Length == 2)
					{
						strE1o2 = x[0];
						strE2 = x[1];
					}
					else
					{
						strE2 = x[0];
					}
					object objRval=null;
					// A Parse failure is swallowed and treated as no value, so a bad expression
					// leads to the fallback rather than to an exception from this method.
					try
					{
						objRval = Parse(strE2,bf);
					}
					catch
					{
						objRval = null;
					}

					if (objRval!=null)
					{
						string sTemp = objRval.ToString().Trim();
						// Values meaning "any" also switch to the fallback: text that is empty
						// after trimming, 全部, (全部), all in any letter case, or %. The segment is
						// then removed, or filled with the fallback's text when the fallback
						// yields a value.
						if(sTemp == "(全部)" || sTemp == "全部" || sTemp == "" || sTemp.ToLower() == "all" || sTemp == "%")
						{
							try
							{
								objRval = Parse(strE1o2,bf);
							}
							catch
							{
								objRval = null;
							}
							if(objRval == null)
							{
								// Removing the segment leaves sSeg holding the old text, so any
								// later placeholder in the same segment finds nothing to replace
								// in Sql.
								Sql = Sql.Replace(sSeg, "");
							}
							else
							{
								// The first argument is read before the assignment runs, so Sql
								// swaps the old segment text for the new one and sSeg then holds
								// the updated text for the next placeholder.
								Sql = Sql.Replace(sSeg, sSeg = sSeg.Replace(m1.Value,objRval.ToString().Replace("'","''")));
							} 
						}
						else
						{
							Sql = Sql.Replace(sSeg, sSeg = sSeg.Replace(m1.Value,objRval.ToString().Replace("'","''")));
						}
					}
					else
					{
						// A null main value goes straight to the fallback without the "any" check
						// above.
						try
						{
							objRval = Parse(strE1o2, bf);
						}
						catch
						{
							objRval = null;
						}

						if (objRval == null)
						{
							Sql = Sql.Replace(sSeg, "");
						}					
						else
						{
							Sql = Sql.Replace(sSeg, sSeg = sSeg.Replace(m1.Value,objRval.ToString().Replace("'","''")));
						}
					}
				}
			}
			// Surviving segments lose their braces; braces that arrived inside substituted values
			// are stripped as well.
			return Sql.Replace("{","").Replace("}","");
		}

		/// <summary>
		/// 数据列表达式扫描、分析、求值
		/// </summary>
		/// <param name="StringExpression">数据列表达式字符串</param>
		/// <param name="BForm">Form</param>
		/// <param name="DataColumnName">数据列名</param>
		/// <param name="dccea">DataColumnChangeEventArgs 用于数据行的数据列</param>
		/// <param name="dcec">DataColumnExpressionCollection 用于存储数据列表达式，每一个数据列的表达式的值是唯一的</param>
		/// <param name="relatingTree">树
		/// 1.计算递归条件判断；
		/// 2.记录计算节点信息；
		/// </param>
		/// <returns></returns>
		public static object DataColumnExpressionParse(string StringExpression
			,XPage BForm,string DataColumnName,DataColumnChangeEventArgs dccea
			,ArrayList dcec,ArrayList relatingTree)
		{
			// Same statement pipeline as Parse, with the data-column context switched on.
			// DataColumnName names the column being computed and dccea supplies its row. dcec
			// holds the DataColumnExpression entries of the other columns, and relatingTree
			// collects the columns this evaluation depended on. GetDataColumnValue calls back into
			// this method with the same dcec, so dependent columns are evaluated on demand. Null
			// or blank text returns null.
			if (StringExpression == null)	return null;

			StringExpression = StringExpression.Trim();
			if (StringExpression.Length < 1) 	return null;

			string strExpr;
			// A single leading '=' or '$' marks the text as an expression and is dropped; "==x"
			// keeps its second '='.
			if (StringExpression[0] == '=' || StringExpression[0] == '$')
				strExpr = StringExpression.Substring(1);
			else strExpr = StringExpression;

			bool isError = false;
			string eMsg = "";
			object objRval = null;
		
			// Each ';'-separated statement is parsed independently by a new parser, and objRval is
			// reset per statement, so only the last statement's value is returned. Example: for
			// "1+1;2*3" both are evaluated and 6m is returned.
			foreach (string str1 in strExpr.Split(';'))
			{
				strExpr = str1.Trim();
				// Empty pieces from doubled or trailing separators are skipped.
				if (strExpr.Length < 1) 	continue;
				// After Split and Trim the piece never ends with ';', so a terminating ';' is
				// always appended and the lexer receives a closed statement.
				if (strExpr[strExpr.Length-1] != ';') strExpr += ";";

				objRval = null;
				// Lexer table, lexer, parser table and parser are all created anew for every
				// statement, so no parse state or context field carries over from the previous
				// statement.
				SSLexStringConsumer lsc = new SSLexStringConsumer(strExpr);
				BelmeRexLexTable lt = new BelmeRexLexTable();
				BelmeRexLexClass lc = new BelmeRexLexClass(lt,lsc);
				BelmeRexYaccTable xt = new BelmeRexYaccTable();
				BelmeRexYaccClass xc = new BelmeRexYaccClass(xt,lc);
				// Context fields must be assigned before parse(), because the reduction handlers
				// read them while the parser runs.
				xc.MainForm = BForm;
				xc.ErrorMessage = "";
				xc.ParseExpression = str1;
				// This flag, together with the collection and tree below, enables the @column
				// dependency resolution in GetDataColumnValue. The two ArrayLists are shared by
				// reference, so entries marked computed and names added during this parse remain
				// visible to the caller.
				xc.IsDataColumnExpressionParse = true;
				xc.DataColumnName = DataColumnName;
				xc.dccea = dccea;
				xc.DataColumnExpressionCollection = dcec;
				xc.RelatingTree = relatingTree;

				try
				{
					// parse() runs the whole statement and calls reduce() for every production;
					// the statement's value ends up in xc.Value through ExpressionReduceEnd.
					xc.parse();
				}
				catch (Exception e)
				{
					// An exception escaping a handler is recorded with the handler's ErrorMessage
					// and the exception text, and evaluation continues with the next statement.
					objRval = null;
					eMsg = "表达式" +  strExpr + "语法分析出错：" +  xc.ErrorMessage + "，" +  e.Message + "\n";
					isError = true;
					continue;
				}

				// Handlers report failure through setAbort rather than by throwing, so both flags
				// are checked after a normal return.
				if (xc.wasError() || xc.wasAborted())
				{
					// eMsg is overwritten, so when several statements fail the thrown message
					// describes the last failing one.
					eMsg = "表达式" +  strExpr + "语法分析出错：" +  xc.ErrorMessage + "\n";
					isError = true;
				}
				else
				{
					objRval = xc.Value;
				}
			}

			// Every statement has been attempted before this throw, so side effects of the
			// statements that succeeded remain even though the call fails.
			if (isError)
			{
				throw new Exception(eMsg);
			}
			return objRval;
		}
		/// <summary>
		/// 数据转换表达式扫描、分析、求值
		/// </summary>
		public static object ToSheetParse( string StringExpression,XPage BForm
										,DataRow drsMain,DataRow drsCurrent)
		{
			// Statement pipeline for data conversion. drsMain serves #column references through
			// GetMainSourceDataColumnValue, and drsCurrent serves @column references through
			// GetDataColumnValue. Either row may be null; only a reference that needs the missing
			// row aborts.
			if (StringExpression == null)	return null;
			StringExpression = StringExpression.Trim();
			if (StringExpression.Length < 1) 	return null;

			string strExpr;
			if (StringExpression[0] == '=' || StringExpression[0] == '$')
				strExpr = StringExpression.Substring(1);
			else strExpr = StringExpression;

			bool isError = false;
			string eMsg = "";
			object objRval = null;
		
			foreach (string str1 in strExpr.Split(';'))
			{
				strExpr = str1.Trim();
				if (strExpr.Length < 1) 	continue;
				if (strExpr[strExpr.Length-1] != ';') strExpr += ";";

				objRval = null;
				SSLexStringConsumer lsc = new SSLexStringConsumer(strExpr);
				BelmeRexLexTable lt = new BelmeRexLexTable();
				BelmeRexLexClass lc = new BelmeRexLexClass(lt,lsc);
				BelmeRexYaccTable xt = new BelmeRexYaccTable();
				BelmeRexYaccClass xc = new BelmeRexYaccClass(xt,lc);
				xc.MainForm = BForm;
				// GetMainSourceDataColumnValue and GetDataColumnValue check this flag before
				// touching the two rows; without it both reject # and @ references.
				xc.IsToSheetParse = true;
				xc.drSourceMain = drsMain;
				xc.drSourceCurrent = drsCurrent;
				xc.ErrorMessage = "";
				xc.ParseExpression = str1;

				try
				{
					xc.parse();
				}
				catch (Exception e)
				{
					objRval = null;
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
					objRval = xc.Value;
				}
			}

			if (isError)
			{
				throw new Exception(eMsg);
			}
			return objRval;
		}

		/// <summary>
		/// AddItem表达式扫描、分析、求值
		/// </summary>
		/// <param name="StringExpression"></param>
		/// <param name="BForm"></param>
		/// <param name="drsCurrent"></param>
		/// <returns></returns>
		public static object AddItemParse(string StringExpression
			,XPage BForm,DataRow drsCurrent)
		{
			// Statement pipeline for adding items. @column reads come from drsCurrent, while
			// #column references abort because the conversion flag stays false.
			if (StringExpression == null)	return null;
			StringExpression = StringExpression.Trim();
			if (StringExpression.Length < 1) 	return null;

			string strExpr;
			if (StringExpression[0] == '=' || StringExpression[0] == '$')
				strExpr = StringExpression.Substring(1);
			else strExpr = StringExpression;

			bool isError = false;
			string eMsg = "";
			object objRval = null;
		
			foreach (string str1 in strExpr.Split(';'))
			{
				strExpr = str1.Trim();
				if (strExpr.Length < 1) 	continue;
				if (strExpr[strExpr.Length-1] != ';') strExpr += ";";

				objRval = null;
				SSLexStringConsumer lsc = new SSLexStringConsumer(strExpr);
				BelmeRexLexTable lt = new BelmeRexLexTable();
				BelmeRexLexClass lc = new BelmeRexLexClass(lt,lsc);
				BelmeRexYaccTable xt = new BelmeRexYaccTable();
				BelmeRexYaccClass xc = new BelmeRexYaccClass(xt,lc);
				xc.MainForm = BForm;
				// IsAddItem makes GetDataColumnValue read @column from drSourceCurrent, and its
				// error texts then carry no source prefix.
				xc.IsAddItem = true;
				xc.drSourceCurrent = drsCurrent;
				xc.ErrorMessage = "";
				xc.ParseExpression = str1;

				try
				{
					xc.parse();
				}
				catch (Exception e)
				{
					objRval = null;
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
					objRval = xc.Value;
				}
			}

			if (isError)
			{
				throw new Exception(eMsg);
			}
			return objRval;
		}

		/// <summary>
		/// WebDataGridUpdateCommand表达式扫描、分析、求值
		/// </summary>
		/// <param name="StringExpression">数据列表达式字符串</param>
		/// <param name="BForm">Form</param>
		/// <returns></returns>
		public static object WebDataGridUpdateCommandParse( string StringExpression
			,XPage BForm,DataGridCommandEventArgs dgcea)
		{
			// Statement pipeline for a grid item's update command. dgcea.Item supplies the row, so
			// [i], [i].Prop, [i]!Name and [i]!Name.Prop reach cell controls, and @Name returns the
			// control found by that ID in the item rather than a data value.
			if (StringExpression == null)	return null;

			StringExpression = StringExpression.Trim();
			if (StringExpression.Length < 1) 	return null;

			string strExpr;
			if (StringExpression[0] == '=' || StringExpression[0] == '$')
				strExpr = StringExpression.Substring(1);
			else strExpr = StringExpression;

			bool isError = false;
			string eMsg = "";
			object objRval = null;
		
			foreach (string str1 in strExpr.Split(';'))
			{
				strExpr = str1.Trim();
				if (strExpr.Length < 1) 	continue;
				if (strExpr[strExpr.Length-1] != ';') strExpr += ";";

				objRval = null;
				SSLexStringConsumer lsc = new SSLexStringConsumer(strExpr);
				BelmeRexLexTable lt = new BelmeRexLexTable();
				BelmeRexLexClass lc = new BelmeRexLexClass(lt,lsc);
				BelmeRexYaccTable xt = new BelmeRexYaccTable();
				BelmeRexYaccClass xc = new BelmeRexYaccClass(xt,lc);
				xc.MainForm = BForm;
				// With this flag set, GetDataColumnValue returns controls from dgcea.Item before
				// any other @column rule is considered.
				xc.IsWebDataGridUpdate = true;
				xc.dgcea = dgcea;
				xc.ErrorMessage = "";
				xc.ParseExpression = str1;

				try
				{
					xc.parse();
				}
				catch (Exception e)
				{
					objRval = null;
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
					objRval = xc.Value;
				}
			}

			if (isError)
			{
				throw new Exception(eMsg);
			}
			return objRval;
		}

		/// <summary>
		/// 普通表达式扫描、分析、求值
		/// </summary>
		/// <param name="StringExpression"></param>
		/// <returns></returns>
		public static object Parse(string StringExpression)
		{
			// Evaluates without a page, so references needing MainForm yield null with a message,
			// or abort where the handler calls setAbort.
			return Parse(StringExpression,null);
		}

		/// <summary>
		/// 普通表达式扫描、分析、求值
		/// </summary>
		/// <param name="StringExpression"></param>
		/// <param name="BForm"></param>
		/// <returns></returns>
		public static object Parse(string StringExpression,XPage BForm)
		{
			// General evaluation with only the page context. The specialised flags stay false, so
			// @column and #column references abort with a context error. Null or whitespace-only
			// input returns null without parsing. RegexSql evaluates its placeholders through this
			// overload.
			if (StringExpression == null)	return null;

			StringExpression = StringExpression.Trim();
			if (StringExpression.Length < 1) 	return null;

			string strExpr;
			if (StringExpression[0] == '=' || StringExpression[0] == '$')
				strExpr = StringExpression.Substring(1);
			else strExpr = StringExpression;

			bool isError = false;
			string eMsg = "";
			object objRval = null;
		
			foreach (string str1 in strExpr.Split(';'))
			{
				strExpr = str1.Trim();
				if (strExpr.Length < 1) 	continue;
				if (strExpr[strExpr.Length-1] != ';') strExpr += ";";

				objRval = null;
				SSLexStringConsumer lsc = new SSLexStringConsumer(strExpr);
				BelmeRexLexTable lt = new BelmeRexLexTable();
				BelmeRexLexClass lc = new BelmeRexLexClass(lt,lsc);
				BelmeRexYaccTable xt = new BelmeRexYaccTable();
				BelmeRexYaccClass xc = new BelmeRexYaccClass(xt,lc);
				// BForm may be null; MainForm then stays null for every handler in this parse.
				xc.MainForm = BForm;
				xc.ErrorMessage = "";
				xc.ParseExpression = str1;

				try
				{
					xc.parse();
				}
				catch (Exception e)
				{
					objRval = null;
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
					objRval = xc.Value;
				}
			}

			if (isError)
			{
				throw new Exception(eMsg);
			}
			return objRval;
		}
		#endregion
		/// <summary>
		/// Production numbers that reduce() receives as q_prod and switches on; they identify
		/// productions of BelmeRexYaccTable, so renumbering one without that table would route
		/// reductions to the wrong handler.
		/// </summary>
		public const int BelmeRexYaccProdStart = 1;
		public const int BelmeRexYaccProdStartList = 2;
		public const int BelmeRexYaccProdExprSingle = 3;
		public const int BelmeRexYaccProdExprError = 4;
		public const int BelmeRexYaccProdExprNegate = 5;
		public const int BelmeRexYaccProdExprPlus = 6;
		public const int BelmeRexYaccProdExprMinus = 7;
		public const int BelmeRexYaccProdExprMult = 8;
		public const int BelmeRexYaccProdExprDiv = 9;
		public const int BelmeRexYaccProdExprMod = 10;
		public const int BelmeRexYaccProdExprNested = 11;
		public const int BelmeRexYaccProdExprNot = 12;
		public const int BelmeRexYaccProdExprAnd = 13;
		public const int BelmeRexYaccProdExprOr = 14;
		public const int BelmeRexYaccProdExprGthan = 15;
		public const int BelmeRexYaccProdExprLthan = 16;
		public const int BelmeRexYaccProdExprEq = 17;
		public const int BelmeRexYaccProdExprQeq = 18;
		public const int BelmeRexYaccProdExprLeq = 19;
		public const int BelmeRexYaccProdExprNeq = 20;
		public const int BelmeRexYaccProdExprObject = 21;
		public const int BelmeRexYaccProdQualified = 22;
		public const int BelmeRexYaccProdExprFunc = 23;
		public const int BelmeRexYaccProdGetProperty = 24;
		public const int BelmeRexYaccProdSetProperty = 25;
		public const int BelmeRexYaccProdExprFloat = 26;
		public const int BelmeRexYaccProdExprString = 27;
		public const int BelmeRexYaccProdExprString1 = 28;
		public const int BelmeRexYaccProdExprBool = 29;
		public const int BelmeRexYaccProdExprDateTime = 30;
		public const int BelmeRexYaccProdExprTimeSpan = 31;
		public const int BelmeRexYaccProdOForm = 32;
		public const int BelmeRexYaccProdOFormDataSet = 33;
		public const int BelmeRexYaccProdOFormProperty = 34;
		public const int BelmeRexYaccProdOFormControl = 35;
		public const int BelmeRexYaccProdOFormControlProperty = 36;
		public const int BelmeRexYaccProdOFormCount = 37;
		public const int BelmeRexYaccProdOFormCol = 38;
		public const int BelmeRexYaccProdParentD = 39;
		public const int BelmeRexYaccProdParentDataSet = 40;
		public const int BelmeRexYaccProdParentProperty = 41;
		public const int BelmeRexYaccProdParentControl = 42;
		public const int BelmeRexYaccProdParentControlProperty = 43;
		public const int BelmeRexYaccProdParentCount = 44;
		public const int BelmeRexYaccProdParentCol = 45;
		public const int BelmeRexYaccProdReportProperty = 46;
		public const int BelmeRexYaccProdReportControl = 47;
		public const int BelmeRexYaccProdReportControlProperty = 48;
		public const int BelmeRexYaccProdMe = 49;
		public const int BelmeRexYaccProdDataSet = 50;
		public const int BelmeRexYaccProdMeProperty = 51;
		public const int BelmeRexYaccProdNull = 52;
		public const int BelmeRexYaccProdControl = 53;
		public const int BelmeRexYaccProdControlProperty = 54;
		public const int BelmeRexYaccProdColumnNameAT = 55;
		public const int BelmeRexYaccProdColumnNameSharp = 56;
		public const int BelmeRexYaccProdCount = 57;
		public const int BelmeRexYaccProdCol = 58;
		public const int BelmeRexYaccProdBoolExprTrue = 59;
		public const int BelmeRexYaccProdBoolExprFalse = 60;
		public const int BelmeRexYaccProdFunction = 61;
		public const int BelmeRexYaccProdFuncNameComproperty = 62;
		public const int BelmeRexYaccProdAssemblyProperty = 63;
		public const int BelmeRexYaccProdActionProperty = 64;
		public const int BelmeRexYaccProdProperty1 = 65;
		public const int BelmeRexYaccProdProperty2 = 66;
		public const int BelmeRexYaccProdExtendProperty = 67;
		public const int BelmeRexYaccProdExtendProperty1 = 68;
		public const int BelmeRexYaccProdQualifiedSimple = 69;
		public const int BelmeRexYaccProdParamList = 70;
		public const int BelmeRexYaccProdParamListSimple = 71;
		public const int BelmeRexYaccProdParamExpr = 72;
		public const int BelmeRexYaccProdParamNull = 73;
		public const int BelmeRexYaccProdWebDataGridTemplateColumnControl = 74;
		public const int BelmeRexYaccProdWebDataGridTemplateColumnControlProperty = 75;
		public const int BelmeRexYaccProdWebDataGridBoundColumnControl = 76;
		public const int BelmeRexYaccProdWebDataGridBoundColumnControlProperty = 77;

		/// <summary>
		/// DataColumn Changed事件的参数
		/// </summary>
		private DataColumnChangeEventArgs dccea = null;
		/// <summary>
		/// DataColumn数据列表达式集合
		/// </summary>
		private ArrayList DataColumnExpressionCollection = null;
		/// <summary>
		/// DataColumn数据列名
		/// </summary>
		private string DataColumnName = null;
		/// <summary>
		/// DataColumn数据列表达式中相关数据列递归条件判断和节点信息
		/// </summary>
		private ArrayList RelatingTree = null;

		/// <summary>
		/// 是否在计算数据列上下文
		/// </summary>
		private bool IsDataColumnExpressionParse = false;
		/// <summary>
		/// 是否在转换到表上下文
		/// </summary>
		private bool IsToSheetParse = false;
		/// <summary>
		/// 是否在添加子项上下文
		/// </summary>
		private bool IsAddItem = false;
		/// <summary>
		/// 是否在WebDataGridUpdate命令上下文
		/// </summary>
		private bool IsWebDataGridUpdate = false;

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
		private XPage MainForm = null;
		/// <summary>
		/// DataGrid Web 服务器控件 ItemCommand 的 DataGridCommandEventArgs
		/// </summary>
		private DataGridCommandEventArgs dgcea = null;
		/// <summary>
		/// 表达式运算的结果值
		/// </summary>
		private object Value = null;
		/// <summary>
		/// 语法分析的出错信息
		/// </summary>
		private string ErrorMessage = null;
		/// <summary>
		/// 被语法分析的表达式
		/// </summary>
		private string ParseExpression = null;

		/// <summary>
		/// Takes the parser table and the lexer that supplies tokens; the static entry points build
		/// both anew for every statement.
		/// </summary>
		public BelmeRexYaccClass(SSYaccTable q_table, SSLex q_lex) : base(q_table, q_lex)
		{}
#region 虚拟函数实现 stackElement(),reduce()
		/// <summary>
		///		值栈元素 
		/// </summary>
		public override SSYaccStackElement stackElement()
		{
			// The base parser pushes whatever this returns, so every stack element is a
			// BelmeRexYaccStackElement and the casts in the handlers hold.
			return new BelmeRex.XPage.BelmeRexYaccStackElement();
		}
		/// <summary>
		///		规约执行的动作入口 
		/// </summary>
		public override SSYaccStackElement reduce(int q_prod, int q_size)
		{
			// Called by the base parser with the production number and the count of right-hand
			// symbols; the returned element replaces those symbols on the stack. Productions with
			// no handler, and ExprSingle and ExprError, yield this fresh element with a null
			// Value.
			BelmeRex.XPage.BelmeRexYaccStackElement _returnSE = (BelmeRex.XPage.BelmeRexYaccStackElement)stackElement();
			switch(q_prod)
			{
				case BelmeRexYaccProdStart:
					break;
				case BelmeRexYaccProdStartList:
					break;
				// Statement end: the finished value is copied into this.Value while an empty
				// element is pushed; if a parse reduces this production more than once, the last
				// copy wins.
				case BelmeRexYaccProdExprSingle:
					ExpressionReduceEnd();
					break;
				// The error production only aborts; ErrorMessage keeps whatever an earlier handler
				// set, which may be empty.
				case BelmeRexYaccProdExprError:
					DisplayError();
					break;
				case BelmeRexYaccProdExprNegate:
					_returnSE = Negative();
					break;
				case BelmeRexYaccProdExprPlus:
					_returnSE = Calculate("+");
					break;
				case BelmeRexYaccProdExprMinus:
					_returnSE = Calculate("-");
					break;
				case BelmeRexYaccProdExprMult:
					_returnSE = Calculate("*");
					break;
				case BelmeRexYaccProdExprDiv:
					_returnSE = Calculate("/");
					break;
				case BelmeRexYaccProdExprMod:
					_returnSE = Calculate("%");
					break;
				case BelmeRexYaccProdExprNested:
					_returnSE = Parentheses();
					break;
				case BelmeRexYaccProdExprNot:
					_returnSE = LogicOperation("not");
					break;
				case BelmeRexYaccProdExprAnd:
					_returnSE = LogicOperation("and");
					break;
				case BelmeRexYaccProdExprOr:
					_returnSE = LogicOperation("or");
					break;
				case BelmeRexYaccProdExprGthan:
					_returnSE = RelationOperation(">");
					break;
				case BelmeRexYaccProdExprLthan:
					_returnSE = RelationOperation("<");
					break;
				case BelmeRexYaccProdExprEq:
					_returnSE = RelationOperation("=");
					break;
				case BelmeRexYaccProdExprQeq:
					_returnSE = RelationOperation(">=");
					break;
				case BelmeRexYaccProdExprLeq:
					_returnSE = RelationOperation("<=");
					break;
				case BelmeRexYaccProdExprNeq:
					_returnSE = RelationOperation("!=");
					break;
				// Pass-through productions return element 0 unchanged, keeping both its Value and
				// its lexeme.
				case BelmeRexYaccProdExprObject:
					_returnSE = Expression();
					break;
				// A dotted name is evaluated as a property read, first on the page and then in an
				// assembly.
				case BelmeRexYaccProdQualified:
					_returnSE = PropertyInvoke();
					break;
				case BelmeRexYaccProdExprFunc:
					_returnSE = Expression();
					break;
				case BelmeRexYaccProdGetProperty:
					_returnSE = GetProperty();
					break;
				case BelmeRexYaccProdSetProperty:
					_returnSE = SetProperty();
					break;
				case BelmeRexYaccProdExprFloat:
					_returnSE = DecimalToken();
					break;
				case BelmeRexYaccProdExprString:
					_returnSE = StringToken();
					break;
				case BelmeRexYaccProdExprString1:
					_returnSE = StringToken();
					break;
				case BelmeRexYaccProdExprBool:
					_returnSE = Expression();
					break;
				case BelmeRexYaccProdExprDateTime:
					_returnSE = DateTimeToken();
					break;
				case BelmeRexYaccProdExprTimeSpan:
					_returnSE = TimeSpanToken();
					break;
				case BelmeRexYaccProdOForm:
					_returnSE = FormsObject();
					break;
				case BelmeRexYaccProdOFormDataSet:
					_returnSE = FormDataSetObject();
					break;
				case BelmeRexYaccProdOFormProperty:
					_returnSE = GetFormsProperty();
					break;
				case BelmeRexYaccProdOFormControl:
					_returnSE = FormsControlObject();
					break;
				case BelmeRexYaccProdOFormControlProperty:
					_returnSE = GetFormControlProperty();
					break;
				case BelmeRexYaccProdOFormCount:
					_returnSE = GetFormsMainTableRecordCount();
					break;
				case BelmeRexYaccProdOFormCol:
					_returnSE = GetFormsColsValue();
					break;
				case BelmeRexYaccProdParentD:
					_returnSE = ParentObject();
					break;
				case BelmeRexYaccProdParentDataSet:
					_returnSE = ParentDataSetObject();
					break;
				case BelmeRexYaccProdParentProperty:
					_returnSE = GetParentProperty();
					break;
				case BelmeRexYaccProdParentControl:
					_returnSE = ParentControlObject();
					break;
				case BelmeRexYaccProdParentControlProperty:
					_returnSE = GetParentControlProperty();
					break;
				case BelmeRexYaccProdParentCount:
					_returnSE = GetParentMainTableRecordCount();
					break;
				case BelmeRexYaccProdParentCol:
					_returnSE = GetParentColsValue();
					break;
				// Report productions have no handler and evaluate to null.
				case BelmeRexYaccProdReportProperty:
					break;
				case BelmeRexYaccProdReportControl:
					break;
				case BelmeRexYaccProdReportControlProperty:
					break;
				case BelmeRexYaccProdMe:
					_returnSE = MeToken();
					break;
				case BelmeRexYaccProdDataSet:
					_returnSE = DataSetObject();
					break;
				case BelmeRexYaccProdMeProperty:
					_returnSE = GetMeProperty();
					break;
				case BelmeRexYaccProdNull:
					_returnSE = NullToken();
					break;
				case BelmeRexYaccProdControl:
					_returnSE = ControlObject();
					break;
				case BelmeRexYaccProdControlProperty:
					_returnSE = GetControlProperty();
					break;
				case BelmeRexYaccProdColumnNameAT:
					_returnSE = GetDataColumnValue();
					break;
				case BelmeRexYaccProdColumnNameSharp:
					_returnSE = GetMainSourceDataColumnValue();
					break;
				case BelmeRexYaccProdCount:
					_returnSE = GetMainTableRecordCount();
					break;
				case BelmeRexYaccProdCol:
					_returnSE = GetColsValue();
					break;
				// Both Boolean literals go through BooleanToken, which decides the value from the
				// lexeme text.
				case BelmeRexYaccProdBoolExprTrue:
					_returnSE = BooleanToken();
					break;
				case BelmeRexYaccProdBoolExprFalse:
					_returnSE = BooleanToken();
					break;
				// Function call: the name and the evaluated argument list are handed to
				// reflection.
				case BelmeRexYaccProdFunction:
					_returnSE = MethodInvoke();
					break;
				case BelmeRexYaccProdFuncNameComproperty:
					_returnSE = Expression();
					break;
				case BelmeRexYaccProdAssemblyProperty:
					_returnSE = GetAssemblyProperty();
					break;
				case BelmeRexYaccProdActionProperty:
					_returnSE = Expression();
					break;
				case BelmeRexYaccProdProperty1:
					_returnSE = GetAssemblyProperty();
					break;
				case BelmeRexYaccProdProperty2:
					_returnSE = Qualified();
					break;
				case BelmeRexYaccProdExtendProperty:
					_returnSE = Qualified();
					break;
				case BelmeRexYaccProdExtendProperty1:
					_returnSE = Expression();
					break;
				case BelmeRexYaccProdQualifiedSimple:
					_returnSE = IdToken();
					break;
				// Argument lists are built left to right from ParamExpr, ParamListSimple and
				// ParamList reductions before MethodInvoke sees them.
				case BelmeRexYaccProdParamList:
					_returnSE = ParameterList();
					break;
				case BelmeRexYaccProdParamListSimple:
					_returnSE = Parameter();
					break;
				case BelmeRexYaccProdParamExpr:
					_returnSE = ParameterToken();
					break;
				case BelmeRexYaccProdParamNull:
					_returnSE = ParameterNull();
					break;
				case BelmeRexYaccProdWebDataGridTemplateColumnControl:
					_returnSE = GetWebDataGridTemplateColumnControl();
					break;
				case BelmeRexYaccProdWebDataGridTemplateColumnControlProperty:
					_returnSE = GetWebDataGridTemplateColumnControlProperty();
					break;
				case BelmeRexYaccProdWebDataGridBoundColumnControl:
					_returnSE = GetWebDataGridBoundColumnControl();
					break;
				case BelmeRexYaccProdWebDataGridBoundColumnControlProperty:
					_returnSE = GetWebDataGridBoundColumnControlProperty();
					break;
			}
			return _returnSE;
		}
#endregion
#region 被调用的函数
		private void DisplayError()
		{
			this.setAbort();
		}

		/// <summary>
		/// 取表达式的值
		/// </summary>
		private void ExpressionReduceEnd()
		{
			// Element 0 is the finished expression; its Value becomes the parse result that the
			// entry points read.
			BelmeRexYaccStackElement seED = (BelmeRexYaccStackElement)elementFromProduction(0);
			this.Value = seED.Value;
		}

		/// <summary>
		/// 主表达式
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement Expression()
		{
			// Returns the first right-hand element itself, not a copy.
			return (BelmeRexYaccStackElement)elementFromProduction(0);
		}

		/// <summary>
		/// 判断是否布尔型
		/// </summary>
		/// <param name="oValue"></param>
		/// <returns></returns>
		private bool IsBoolean(object oValue)
		{
			// Only a boxed bool passes; a string such as "true" does not count as Boolean here.
			if (oValue == null)	return false;

			bool isBoolean = false;
			Type type = oValue.GetType();
			if (type == typeof(bool))	isBoolean = true;
			return isBoolean;
		}

		/// <summary>
		/// 判断是否整型
		/// </summary>
		/// <param name="oValue"></param>
		/// <returns></returns>
		private bool IsInteger(object oValue)
		{
			// Only Int16, Int32 and Int64 count; unsigned and floating types return false.
			if (oValue == null)	return false;
			bool isInteger = false;
			Type type = oValue.GetType();

			if ( type == typeof(Int16) || type == typeof(Int32) || type == typeof(Int64))
				isInteger = true;
			return isInteger;
		}

		/// <summary>
		/// 判断是否数值型
		/// </summary>
		/// <param name="oValue"></param>
		/// <returns></returns>
		private bool IsNumerical(object oValue)
		{
			// Matching is on the exact runtime type, so a numeric string such as "12" is not
			// numerical; "12" + 3 therefore aborts in Calculate.
			if (oValue == null)	return false;
			bool Is = false;
			Type type = oValue.GetType();

			if (type == typeof(Byte))	Is = true;
			else if (type == typeof(SByte))	Is = true;
			else if (type == typeof(Int16))	Is = true;
			else if (type == typeof(Int32))	Is = true;
			else if (type == typeof(Int64))	Is = true;
			else if (type == typeof(UInt16))	Is = true;
			else if (type == typeof(UInt32))	Is = true;
			else if (type == typeof(UInt64))	Is = true;
			else if (type == typeof(Decimal))	Is = true;
			else if (type == typeof(Single))	Is = true;
			else if (type == typeof(Double))	Is = true;
			return Is;
		}

		/// <summary>
		/// 判断是否字符串型
		/// </summary>
		/// <param name="oValue"></param>
		/// <returns></returns>
		private bool IsString(object oValue)
		{
			// Exact string type only; null is not a string.
			if (oValue == null)	return false;
			bool isString = false;
			Type type = oValue.GetType();
			if (type == typeof(string))	isString = true;
			return isString;
		}

		/// <summary>
		/// 判断是否日期时间型
		/// </summary>
		/// <param name="oValue"></param>
		/// <returns></returns>
		private bool IsDateTime(object oValue)
		{
			if (oValue == null)	return false;

			bool isDateTime = false;
			Type type = oValue.GetType();
			if (type == typeof(DateTime))	isDateTime = true;
			return isDateTime;
		}

		/// <summary>
		/// 判断是否时间片
		/// </summary>
		/// <param name="oValue"></param>
		/// <returns></returns>
		private bool IsTimeSpan(object oValue)
		{
			// A time span is a string holding an Int32 followed by one unit letter: Y years, M
			// months, D days, h hours, m minutes, s seconds, case-sensitive. Examples: "3D" and
			// "-2M" are spans, "D" is too short, and "1.5h" fails the Int32 conversion.
			if (oValue == null)	return false;

			Type type = oValue.GetType();
			if (type != typeof(string))	return false;
			
			string str = (string)oValue;
			if (str.Length < 2)	return false;
			string strMark = str.Substring(str.Length-1,1);
			if (strMark == "Y" || strMark == "M" || strMark == "D"
				|| strMark == "h" || strMark == "m" || strMark == "s")
			{
				string sNum = str.Substring(0,str.Length-1);
				try
				{
					Convert.ToInt32(sNum);
				}
				catch(Exception)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Expects a string already accepted by IsTimeSpan; returns its unit letter, or null for
		/// any other last character.
		/// </summary>
		private string GetTimeSpanMark(object oValue)
		{
			string str = (string)oValue;
			string strRval = str.Substring(str.Length-1,1);
			switch(strRval)
			{
				case "Y":
				case "M":
				case "D":
				case "h":
				case "m":
				case "s":
					return strRval;
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns the number before the unit letter, or 0 when it does not convert; Calculate
		/// treats 0 as invalid, so "0D" is rejected along with malformed text.
		/// </summary>
		private int GetTimeSpan(object oValue)
		{
			string str = (string)oValue;
			string sNum = str.Substring(0,str.Length-1);
			int iRval = 0;
			try
			{
				iRval = Convert.ToInt32(sNum);
			}
			catch(Exception)
			{
				return 0;
			}
			return iRval;
		}

		/// <summary>
		/// Normalises reflected return values by declared type. Every listed integer and floating
		/// type becomes decimal, so results join the decimal arithmetic of Calculate and
		/// RelationOperation. bool, string and DateTime pass through, as does any type missing from
		/// the table. Example: a method declared int that returns 5 yields 5m. A method declared
		/// object that returns a boxed int keeps the int, which IsNumerical still accepts.
		/// </summary>
		private object TypeConvert(Type Typ,object obj)
		{
			// TypeCodeTable.Entries is shared static state; building it under a lock on the type
			// keeps concurrent callers from filling it twice, and later lookups read the finished
			// table outside the lock.
			lock (typeof(TypeCodeTable))
			{
				if (TypeCodeTable.Entries == null)
				{
					TypeCodeTable.Entries = new Hashtable(30,(float)0.5);
					TypeCodeTable.Entries.Add("System.Byte",0);
					TypeCodeTable.Entries.Add("System.SByte",1);
					TypeCodeTable.Entries.Add("System.Int16",2);
					TypeCodeTable.Entries.Add("System.Int32",3);
					TypeCodeTable.Entries.Add("System.Int64",4);
					TypeCodeTable.Entries.Add("System.UInt16",5);
					TypeCodeTable.Entries.Add("System.UInt32",6);
					TypeCodeTable.Entries.Add("System.UInt64",7);
					TypeCodeTable.Entries.Add("System.decimal",8);
					TypeCodeTable.Entries.Add("System.Single",9);	
					TypeCodeTable.Entries.Add("System.Double",10);	
					TypeCodeTable.Entries.Add("System.Boolean",11);	
					TypeCodeTable.Entries.Add("System.String",12);	
					TypeCodeTable.Entries.Add("System.DateTime",13);	
				}
			}

			// Null results stay null without a lookup.
			if (obj == null)	
				return null;

			string sType = Typ.ToString();
			if (TypeCodeTable.Entries[sType] == null)
				return obj;
			switch((int)TypeCodeTable.Entries[sType])
			{
				case 0:	
					// Each cast unboxes the exact declared type, which the returned value has
					// whenever the declared type is one of these value types.
					return (decimal)((byte)obj);
				case 1:
					return (decimal)((sbyte)obj);
				case 2:
					return (decimal)((short)obj);
				case 3:
					return (decimal)((int)obj);
				case 4:
					return (decimal)((long)obj);
				case 5:
					return (decimal)((ushort)obj);
				case 6:
					return (decimal)((uint)obj);
				case 7:
					return (decimal)((ulong)obj);
				case 8:
					return (decimal)obj;
				case 9:
					return (decimal)(float)obj;
				case 10:
					return (decimal)(double)obj;
				case 11:
					return (bool)obj;
				case 12:
					return (string)obj;
				case 13:
					return (DateTime)obj;
				default:
					return obj;
			}

		}

		/// <summary>
		/// 字符数组转为字符串
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		private string ConvertToString(char[] data)
		{
			// Returns null for an empty array, so an empty lexeme becomes null and concatenates as
			// empty text in the messages built from it.
			string strData = "";
			if (data.Length == 0)	return null;
			foreach (char i in data)
				strData = strData + i;
			return strData;
		}

		/// <summary>
		/// 删除双引号
		/// </summary>
		/// <param name="strExpr"></param>
		/// <returns></returns>
		private string TrimQuotation(string strExpr)
		{
			// Drops at most one leading and one trailing quote, each independently and of either
			// kind: 'abc' and "abc' both become abc, while inner quotes and escape sequences are
			// left as they are.
			if (strExpr.Length < 1) return strExpr;

			string strRval = strExpr;
			if (strRval[0] == '\"' || strRval[0] == '\'')
				strRval = strRval.Substring(1);
			if (strRval[strRval.Length-1] == '\"' || strRval[strRval.Length-1] == '\'')
				strRval = strRval.Substring(0,strRval.Length-1);
			return strRval;
		}

		/// <summary>
		/// 取类型
		/// </summary>
		/// <param name="Types"></param>
		/// <param name="TypeFullName"></param>
		/// <returns></returns>
		private Type GetType(Type[] Types,string TypeFullName)
		{
			// Compares only the last segment of TypeFullName with Type.Name, so namespaces are
			// ignored and the first type in Types with that simple name wins.
			string strTypeName = BelmeRex.XmlControl.XmlControl.GetLastName(TypeFullName);
			foreach (Type t in Types)
			{
				if (strTypeName == t.Name)	
				{
					return t;
				}
			}
			return null;
		}

		/// <summary>
		/// 取Form
		/// </summary>
		/// <param name="strFormName"></param>
		/// <returns></returns>
		private XPage GetForm(string strFormName)
		{
			// Only two pages are reachable by name, the current page and its direct parent; any
			// other name, or no current page, yields null.
			if (strFormName == null || strFormName == "")
				return null;

			if(MainForm == null)
				return null;

			if(MainForm.PageName == strFormName)
				return MainForm;
			else if(MainForm.ParentPage != null && MainForm.ParentPage.PageName == strFormName)
				return MainForm.ParentPage;				

			return null;
		}

		/// <summary>
		/// 取对象
		/// </summary>
		/// <param name="FormName"></param>
		/// <param name="ControlName"></param>
		/// <returns></returns>
		private object GetControlObject(string FormName, string ControlName)
		{
			// A null FormName means the current page. Failures set ErrorMessage and return null
			// without aborting, leaving the decision to abort to the calling handler.
			if (FormName != null && !IsString(FormName))
			{
				ErrorMessage = "Form名应该是字符串类型";				
				return null;
			}

			if(!IsString(ControlName))
			{
				ErrorMessage = "控件名应该是字符串类型";				
				return null;
			}

			XPage tForm;
			if(FormName != null)
			{
				tForm = GetForm(FormName);
				if(tForm ==null)
				{
					ErrorMessage = "Form：" + FormName + "没找到或没打开";					
					return null;				
				}
			}
			else
			{
				if(MainForm == null)
				{
					ErrorMessage = "Form 为空";
					return null;				
				}			
				tForm = MainForm;
			}

			// FindControl searches tForm's naming container; null means no control with that ID
			// there.
			object obj = GetControl(tForm, ControlName);
			if(obj ==null)
			{	
				this.ErrorMessage = "Form：" + FormName + " 中没有名为" + ControlName + "控件";		
			}
			return obj;
		}

		/// <summary>
		/// 取控件对象
		/// </summary>
		/// <param name="CrtObj">WebForm1</param>
		/// <param name="strCrlName">控件名字</param>
		/// <returns></returns>
		private object GetControl(System.Web.UI.Control CrtObj, string strCrlName)
		{
			// Delegates to Control.FindControl, so only controls within CrtObj's naming container
			// are found by ID.
			return CrtObj.FindControl(strCrlName);
		}

		/// <summary>
		/// 取控件的属性
		/// </summary>
		/// <param name="bfForm"></param>
		/// <param name="ControlName"></param>
		/// <param name="PropertyName"></param>
		/// <returns></returns>
		private object GetControlProperty(XPage bfForm, string ControlName, string PropertyName)
		{
			// Reads PropertyName from the control named ControlName on bfForm through
			// XmlControl.GetPropertyValue. Every failure, including an exception during the read,
			// leaves a message in ErrorMessage and returns null without aborting, so callers
			// cannot tell a failure from a property whose value is null.
			if(bfForm ==null)
			{
				ErrorMessage = "Form 为空";
				return null;				
			}

			if(!IsString(ControlName))
			{
				ErrorMessage = "控件名" + ControlName+"应该是字符串类型" ;				
				return null;
			}

			if(!IsString(PropertyName))
			{
				ErrorMessage = "属性名" + PropertyName+"应该是字符串类型" ;				
				return null;
			}

			object objControl = GetControl(bfForm, ControlName);
			if (objControl == null)
			{
				ErrorMessage = "没找到名为" + ControlName+"控件";
				return null;
			}
			object objRval = null;
			try
			{
				objRval = BelmeRex.XmlControl.XmlControl.GetPropertyValue(objControl,PropertyName);
			}
			catch(Exception e)
			{
				ErrorMessage = "取控件" + ControlName+"的属性" + PropertyName + "时出错：" + e.Message;				
			}
			return objRval;
			
		}

		/// <summary>
		/// 取Web DataGrid 绑定列控件
		/// </summary>
		/// <param name="strIndex"></param>
		/// <returns></returns>
		private object GetWebDataGridBoundColumnControl(string strIndex)
		{
			// Grid update context only. The lexeme text is the cell index: "2" selects Cells[2],
			// and that cell's first child control is returned as the bound column's edit control.
			// Non-numeric or out-of-range indexes and cells without controls return null with a
			// message.
			if (!(IsWebDataGridUpdate))
			{
				ErrorMessage = "不是在数据列(DataColumn)的Update属性中不能用表达式：[" +  strIndex + "]";	
				return null;
			}

			int index = 0;
			try
			{
				index = Convert.ToInt32(strIndex);
			}
			catch
			{
				ErrorMessage = strIndex +"名应该是数字类型([i=" +  strIndex + "])";
				return null;				
			}
			// Valid indexes are 0 through Cells.Count - 1; with 5 cells, [5] is rejected.
			if (index < 0 || index >= dgcea.Item.Cells.Count)
			{
				ErrorMessage = "[i=" +  strIndex + "]超出范围(应该在0---" + dgcea.Item.Cells.Count.ToString()
					+ "之间)";
				return null;		
			}

			if (dgcea.Item.Cells[index].Controls.Count <= 0)
			{
				ErrorMessage = "第" + strIndex +  "绑定列没有编辑控件";
				return null;				
			}

			return dgcea.Item.Cells[index].Controls[0];
		}

		/// <summary>
		/// 取Web DataGrid 模板列控件
		/// </summary>
		/// <param name="strIndex"></param>
		/// <param name="ControlName"></param>
		/// <returns></returns>
		private object GetWebDataGridTemplateColumnControl(string strIndex, string ControlName)
		{
			// Grid update context only. Finds ControlName inside cell strIndex of dgcea.Item and
			// returns null with a message on any failure.
			if (!(IsWebDataGridUpdate))
			{
				ErrorMessage = "不是在数据列(DataColumn)的Update属性中不能用表达式：[" +
					strIndex + "]!" + ControlName;
				return null;
			}
			
			if (dgcea == null)
			{
				ErrorMessage = "DataGrid Web 服务器控件的行为空";
				return null;			
			}

			int index = 0;
			try
			{
				index = Convert.ToInt32(strIndex);
			}
			catch
			{
				ErrorMessage = strIndex +"应该是数字类型([i=" +  strIndex + "])";
				return null;				
			}

			if (!IsString(ControlName))
			{
				ErrorMessage = "DataGrid Web 服务器控件的模板列控件名"+ ControlName +"应该是字符串类型";
				return null;				
			}
			object obj = null;
			if (index < 0 || index >= dgcea.Item.Cells.Count)
			{
				ErrorMessage = "[i=" +  strIndex + "]超出范围(应该在0---" + dgcea.Item.Cells.Count.ToString()
					+ "之间)";
				return null;		
			}

			// FindControl on the cell searches only the controls of that template column.
			obj = dgcea.Item.Cells[index].FindControl(ControlName);
			if (obj == null)
			{
				this.ErrorMessage = "在DataGrid Web 服务器控件模板列(Cells[" + strIndex + "])控件中没找到名为"
					+ ControlName + "控件";

			}
			return obj;
		}

		#region 运算类

		/// <summary>
		/// 负号
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement Negative()
		{
			// Element 1 is the operand and element 0 the minus sign. The rebuilt text is "-" plus
			// the operand text, so enclosing handlers can quote it in messages. A null operand
			// stays null, a numeric one becomes a negated decimal (int 3 gives -3m), and anything
			// else aborts.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(1);
			decimal value;

			SSLexLexeme le0 = se0.lexeme();
			string strExpr0 = ConvertToString(le0.lexeme());
			returnSE.setLexeme(new SSLexLexeme("-" + strExpr0, le0.token()));

			if (se0.Value == null)	return returnSE;

			if (IsNumerical(se0.Value))
			{
				value = Convert.ToDecimal(se0.Value);
				returnSE.Value = decimal.Negate(value);
			}
			else
			{
				ErrorMessage = strExpr0 + "不是数值型不能做负号运算";
				this.setAbort();
			}
			return returnSE;
		}

		/// <summary>
		/// 算数计算
		/// </summary>
		/// <param name="op"></param>
		/// <returns></returns>
		private BelmeRexYaccStackElement Calculate(string op)
		{
			// Elements 0 and 2 are the operands and element 1 is the operator symbol. The rebuilt
			// text strExpr0 op strExpr2 lets outer handlers name the whole sub-expression in
			// messages. The operand types choose the case: nulls first, then numbers, strings, and
			// a DateTime with a span string; anything else aborts.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le0 = se0.lexeme();
			SSLexLexeme le2 = se2.lexeme();
			string strExpr0 = ConvertToString(le0.lexeme());
			string strExpr2 = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme(strExpr0 + op + strExpr2, le2.token()));

			// Both operands null: the fresh element is returned and the result is null.
			if (se0.Value == null && se2.Value == null)	return returnSE;

			// One null operand: + returns the non-null operand's element itself (null + 5 is 5,
			// "a" + null is "a"). - keeps a non-null left operand (5 - null is 5) and negates a
			// right one (null - 5 is -5m). *, / and % give null.
			if ((se0.Value == null && se2.Value != null) || (se0.Value != null && se2.Value == null))
			{
				switch(op)
				{
					case "+" :	
						if (se0.Value != null)
							returnSE = se0;
						else	returnSE = se2;
						break;
					case "-":	
						if (se0.Value != null)
							returnSE = se0;
						else
						{
							decimal d = Convert.ToDecimal(se2.Value);
							returnSE.Value = -d;
						}
						break;
					case "*" :
					case "/" :
					case "%" :
						returnSE.Value = null;
						break;
				}
				return returnSE;
			}

			decimal value0,value2;
			DateTime dtVale;
			int iVal;
			string Mark;
			// Mixed numeric types are widened to decimal first, so 7 (int) + 2.5 (double) gives
			// 9.5m and every numeric result is decimal.
			if (IsNumerical(se0.Value) && IsNumerical(se2.Value))
			{
				value0 = Convert.ToDecimal(se0.Value);
				value2 = Convert.ToDecimal(se2.Value); 
				switch(op)
				{
					case "+" :	
						returnSE.Value = value0 + value2;  
						break;
					case "-":	
						returnSE.Value = value0 - value2;  
						break;
					case "*" :
						returnSE.Value = value0 * value2;  
						break;
					case "/" :
						// A zero divisor aborts and leaves the result null instead of throwing
						// DivideByZeroException; % behaves the same way.
						if (value2 == 0)
						{
							ErrorMessage = strExpr2 + "： 0不能作为除数";	
							this.setAbort();
						}
						else
							returnSE.Value = value0 / value2;  
						break;
					case "%" :
						if (value2 == 0)
						{
							ErrorMessage = strExpr2 + "： 0不能作为模除数";
							this.setAbort();
						}
						else
							returnSE.Value = value0 % value2;  
						break;
				}
			}
			else if (IsString(se0.Value) && IsString(se2.Value))
			{
				if (op == "+")
					returnSE.Value = Convert.ToString(se0.Value) + Convert.ToString(se2.Value);
				else
				{
					ErrorMessage = strExpr0 + "，" + strExpr2 + "： 字符串类型不能做除加法以外的算数运算";	
					this.setAbort();
				}
			}
			else if (((IsDateTime(se0.Value) && IsTimeSpan(se2.Value)) 
				|| (IsDateTime(se2.Value) && IsTimeSpan(se0.Value))))
			{
				if (op == "+" || op == "-")
				{
					if(op == "-" && IsDateTime(se2.Value) && IsTimeSpan(se0.Value))
					{
						ErrorMessage = strExpr0 + op + strExpr2  + "： 时间片类型不能减日期类型";	
						this.setAbort();
					}
					else
					{
						iVal = 0;
						Mark = null;
						if (IsDateTime(se0.Value))
						{
							dtVale = Convert.ToDateTime(se0.Value);
							iVal = GetTimeSpan(se2.Value);
							Mark = GetTimeSpanMark(se2.Value);
							// GetTimeSpan returns 0 for text it cannot convert, so a zero amount
							// is rejected here with the same message as malformed text.
							if (iVal == 0)
							{
								ErrorMessage = "时间片" + strExpr2 + "： 格式不正确或数值超出范围";
								this.setAbort();
								return returnSE;
							}
						}
						else
						{
							dtVale = Convert.ToDateTime(se2.Value);
							iVal = GetTimeSpan(se0.Value);
							Mark = GetTimeSpanMark(se0.Value);
							if (iVal == 0)
							{
								ErrorMessage = "时间片" + strExpr0 + "： 格式不正确或数值超出范围";
								this.setAbort();
								return returnSE;
							}
						}
						// Subtraction negates the amount and then uses the same Add call as
						// addition.
						if (op == "-")
							iVal = -iVal;
						// The Add methods throw ArgumentOutOfRangeException when the result falls
						// outside the DateTime range; that becomes an abort with a message.
						try
						{
							switch(Mark)
							{
								case "Y":
									returnSE.Value = dtVale.AddYears(iVal);
									break;
								case "M":
									returnSE.Value = dtVale.AddMonths(iVal);
									break;
								case "D":
									returnSE.Value = dtVale.AddDays(iVal);
									break;
								case "h":
									returnSE.Value = dtVale.AddHours(iVal);
									break;
								case "m":
									returnSE.Value = dtVale.AddMinutes(iVal);
									break;
								case "s":
									returnSE.Value = dtVale.AddSeconds(iVal);
									break;
							}
						}
						catch (ArgumentOutOfRangeException)
						{
							ErrorMessage = "日期" + strExpr0 + op + "时间片" + strExpr2 + "： 超出日期类型范围";	
							this.setAbort();
						}
					}
				}
				else
				{
					ErrorMessage = strExpr0 + op + strExpr2 + "： 日期类型不能做除加减法以外的算数运算";	
					this.setAbort();
				}
			}
			else
			{
				// Remaining combinations, such as a number with a string or two Booleans, cannot
				// be computed and abort.
				ErrorMessage = strExpr0 + "，" + strExpr2  + "： 非数值类型不能做算数运算";	
				this.setAbort();
			}
			return returnSE;
		}

		/// <summary>
		/// 括号
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement Parentheses()
		{
			// Element 1 is the inner expression; its value passes through and its text is wrapped
			// in parentheses for messages.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			SSLexLexeme le1 = se1.lexeme();
			string strExpr1 = ConvertToString(le1.lexeme());
			returnSE.setLexeme(new SSLexLexeme("(" + strExpr1 + ")", le1.token()));
			returnSE.Value = se1.Value;

			return returnSE;
		}

		/// <summary>
		/// 逻辑
		/// </summary>
		/// <param name="op"></param>
		/// <returns></returns>
		private BelmeRexYaccStackElement LogicOperation(string op)
		{
			// Handles not, with its operand at element 1, and binary and/or, with operands at
			// elements 0 and 2. Both operands have already been reduced when this runs, so and and
			// or combine two computed Booleans and no operand is skipped. Non-Boolean operands
			// abort.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0;
			// se2 starts as an empty element so it is never null on the not path, where no second
			// operand exists.
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)stackElement();
			SSLexLexeme le0,le2;
			string strExpr0;
			string strExpr2 = "";

			if(op == "not")
				se0 = (BelmeRexYaccStackElement)elementFromProduction(1);
			else
				se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			le0 = se0.lexeme();
			strExpr0 = ConvertToString(le0.lexeme());
			if(op == "not")
			{
				returnSE.setLexeme(new SSLexLexeme(" not " + strExpr0, le0.token()));
				// not applied to null stays null.
				if (se0.Value == null)
				{
					returnSE.Value = null;
					return returnSE;
				}
			}
			else
			{
				se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
				le2 = se2.lexeme();
				strExpr2 = ConvertToString(le2.lexeme());
				returnSE.setLexeme(new SSLexLexeme(strExpr0 + " " + op + " " + strExpr2, le2.token()));

				// For and/or, both null gives null, and a single null returns the other operand's
				// value unchanged, so null and false is false and true or null is true.
				if (se0.Value == null && se2.Value == null)
				{
					returnSE.Value = null;
					return returnSE;
				}
				if (se0.Value != null && se2.Value == null)
				{
					returnSE.Value = se0.Value;
					return returnSE;				
				}
				if (se0.Value == null && se2.Value != null)
				{
					returnSE.Value = se2.Value;
					return returnSE;	
				}
			}

			switch(op)
			{
				case "not":	
					if (IsBoolean(se0.Value))
						returnSE.Value = !Convert.ToBoolean(se0.Value);
					else
					{
						ErrorMessage = strExpr0 + "： 不是布尔型不能做逻辑运算";
						this.setAbort();
					}
					break;
				case "and":	
					if (IsBoolean(se0.Value) && IsBoolean(se2.Value))
						returnSE.Value = Convert.ToBoolean(se0.Value) && Convert.ToBoolean(se2.Value);
					else
					{
						ErrorMessage = strExpr0 + "，" + strExpr2 + "： 不是布尔型不能做逻辑运算";
						this.setAbort();
					}
					break;
				case "or":	
					if (IsBoolean(se0.Value) && IsBoolean(se2.Value))
						returnSE.Value = Convert.ToBoolean(se0.Value) || Convert.ToBoolean(se2.Value);
					else
					{
						ErrorMessage = strExpr0 + "，" + strExpr2 + "： 不是布尔型不能做逻辑运算";	
						this.setAbort();
					}
					break;
			}

			return returnSE;
		}

		/// <summary>
		/// 关系判断
		/// </summary>
		/// <param name="op"></param>
		/// <returns></returns>
		private BelmeRexYaccStackElement RelationOperation(string op)
		{
			// Compares elements 0 and 2 and yields a bool, or null in the one-null case for
			// ordering operators. When both are null, =, >= and <= are true and >, < and != are
			// false. When one is null, = is false and != is true.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le0 = se0.lexeme();
			SSLexLexeme le2 = se2.lexeme();
			string strExpr0 = ConvertToString(le0.lexeme());
			string strExpr2 = ConvertToString(le2.lexeme());

			returnSE.setLexeme(new SSLexLexeme(strExpr0 + op + strExpr2, le2.token()));

			if (se0.Value == null && se2.Value == null)
			{
				returnSE.Value = (op == "=" || op == ">=" || op == "<=");
				return returnSE;
			}

			if ((se0.Value == null && se2.Value != null) || (se0.Value != null && se2.Value == null))
			{
				switch(op)
				{
					case "=":
						returnSE.Value = false;
						break;
					case "!=":
						returnSE.Value = true;
						break;
					default:
						returnSE.Value = null;
						break;
				}
				return returnSE;
			}

			decimal value0,value2;
			// Numbers and strings are handled together, and a number against a string aborts: 3 =
			// "3" is rejected rather than converted.
			if ((IsNumerical(se0.Value) || IsString(se0.Value)))
			{
				if ((IsNumerical(se2.Value) || IsString(se2.Value)))
				{
					if ((IsNumerical(se0.Value) && IsString(se2.Value))
						|| (IsNumerical(se2.Value)	&& IsString(se0.Value)))
					{
						ErrorMessage = strExpr0 + "，" + strExpr2 + "： 数值型与字符串型不能做关系比较运算";	
						this.setAbort();
						return returnSE;
					}

					switch(op)
					{
						case ">":	
							// Strings compare with string.Compare, which is culture-sensitive and
							// case-sensitive, so "b" > "a" is true.
							if (IsString(se0.Value) && IsString(se2.Value))
							{
								if (string.Compare(Convert.ToString(se0.Value),Convert.ToString(se2.Value)) > 0)	
									returnSE.Value = true;
								else returnSE.Value = false;
								break;
							}
							// Numbers compare as decimal, so 3 (int) = 3.0 (double) is true.
							value0 = Convert.ToDecimal(se0.Value);
							value2 = Convert.ToDecimal(se2.Value);
							if (value0 > value2)	returnSE.Value = true;
							else returnSE.Value = false;
							break;
						case "<":	
							if (IsString(se0.Value) && IsString(se2.Value))
							{
								if (string.Compare(Convert.ToString(se0.Value),Convert.ToString(se2.Value)) < 0)	
									returnSE.Value = true;
								else returnSE.Value = false;
								break;
							}
							value0 = Convert.ToDecimal(se0.Value);
							value2 = Convert.ToDecimal(se2.Value);
							if (value0 < value2)	returnSE.Value = true;
							else returnSE.Value = false;
							break;
						case ">=":	
							if (IsString(se0.Value) && IsString(se2.Value))
							{
								if (string.Compare(Convert.ToString(se0.Value),Convert.ToString(se2.Value)) >= 0)	
									returnSE.Value = true;
								else returnSE.Value = false;
								break;
							}

							value0 = Convert.ToDecimal(se0.Value);
							value2 = Convert.ToDecimal(se2.Value);
							if (value0 >= value2)	returnSE.Value = true;
							else returnSE.Value = false;
							break;
						case "<=":	
							if (IsString(se0.Value) && IsString(se2.Value))
							{
								if (string.Compare(Convert.ToString(se0.Value),Convert.ToString(se2.Value)) <= 0)	
									returnSE.Value = true;
								else returnSE.Value = false;
								break;
							}
							value0 = Convert.ToDecimal(se0.Value);
							value2 = Convert.ToDecimal(se2.Value);
							if (value0 <= value2)	returnSE.Value = true;
							else returnSE.Value = false;
							break;
						case "=" :
							if (IsString(se0.Value) && IsString(se2.Value))
							{
								if (string.Compare(Convert.ToString(se0.Value),Convert.ToString(se2.Value)) == 0)	
									returnSE.Value = true;
								else returnSE.Value = false;
								break;
							}
							value0 = Convert.ToDecimal(se0.Value);
							value2 = Convert.ToDecimal(se2.Value);
							if (value0 == value2)	returnSE.Value = true;
							else returnSE.Value = false;
							break;
						case "!=" :
							if (IsString(se0.Value) && IsString(se2.Value))
							{
								if (string.Compare(Convert.ToString(se0.Value),Convert.ToString(se2.Value)) != 0)	
									returnSE.Value = true;
								else returnSE.Value = false;
								break;
							}
							value0 = Convert.ToDecimal(se0.Value);
							value2 = Convert.ToDecimal(se2.Value);
							if (value0 != value2)	returnSE.Value = true;
							else returnSE.Value = false;
							break;
					}
					return returnSE;
				}
			}
			// Two DateTimes compare by value with all six operators. A number against a DateTime
			// also arrives here after failing the first test, falls through to the Equals branch,
			// and gives false for = or aborts for >.
			if (IsDateTime(se0.Value) && IsDateTime(se2.Value))
			{
				switch(op)
				{
					case ">":	
						if (Convert.ToDateTime(se0.Value) > Convert.ToDateTime(se2.Value))
							returnSE.Value = true;
						else returnSE.Value = false;
						break;
					case "<":	
						if (Convert.ToDateTime(se0.Value) < Convert.ToDateTime(se2.Value))
							returnSE.Value = true;
						else returnSE.Value = false;
						break;
					case ">=":	
						if (Convert.ToDateTime(se0.Value) >= Convert.ToDateTime(se2.Value))
							returnSE.Value = true;
						else returnSE.Value = false;
						break;
					case "<=":	
						if (Convert.ToDateTime(se0.Value) <= Convert.ToDateTime(se2.Value))
							returnSE.Value = true;
						else returnSE.Value = false;
						break;
					case "=" :
						if (Convert.ToDateTime(se0.Value) == Convert.ToDateTime(se2.Value))
							returnSE.Value = true;
						else returnSE.Value = false;
						break;
					case "!=" :
						if (Convert.ToDateTime(se0.Value) != Convert.ToDateTime(se2.Value))
							returnSE.Value = true;
						else returnSE.Value = false;
						break;
				}
			}			
			else if (op == "=" || op == "!=")
			{
				if (op == "=")
				{
					if (se0.Value.Equals(se2.Value))	returnSE.Value = true;
					else	returnSE.Value = false;
				}
				else
				{
					if (!se0.Value.Equals(se2.Value))	returnSE.Value = true;
					else	returnSE.Value = false;
				}					
			}
			else
			{
				// Ordering operators on any other types abort.
				ErrorMessage = strExpr0 + "，" + strExpr2  
					+ "： 不是数值型、日期类型、字符串型不能做关系比较运算";	
				this.setAbort();
			}
			return returnSE;
		}

		/// <summary>
		/// 小数
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement DecimalToken()
		{
			// Numeric literals always become decimal, converted from the lexeme text with the
			// current culture's number format; the stack element is updated in place and returned.
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			string strExpr = ConvertToString(le0.lexeme());
			se0.Value = Convert.ToDecimal(strExpr);
			return se0;
		}

		/// <summary>
		/// 布尔型
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement BooleanToken()
		{
			// Case-insensitive: the lexeme "TRUE" is true, and any other text, including "false",
			// gives false.
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			string strExpr = ConvertToString(le0.lexeme()).ToLower();
			bool bValue;
			if	(strExpr == "true")	bValue = true;
			else	bValue = false;
			se0.Value = bValue;
			return se0;
		}

		/// <summary>
		/// 字符串
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement StringToken()
		{
			// A string literal's value is its lexeme with one quote removed from each end by
			// TrimQuotation; the lexeme itself keeps its quotes for messages.
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			string strExpr = ConvertToString(le0.lexeme());
			se0.Value = TrimQuotation(strExpr);
			return se0;
		}

		/// <summary>
		/// 标识符
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement IdToken()
		{
			// An identifier's value is its own text; a new element carries the same lexeme so
			// Qualified can join the name or PropertyInvoke can resolve it.
			BelmeRexYaccStackElement seID = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			seID.setLexeme(le0);
			string str = ConvertToString(le0.lexeme());
			se0.Value = str;
			seID.Value = se0.Value;
			return seID;
		}

		/// <summary>
		/// 空
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement NullToken()
		{
			// Null literal: element 0 is reused with Value null, and the null rules of Calculate,
			// LogicOperation and RelationOperation then apply to it.
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			se0.Value = null;
			return se0;
		}

		/// <summary>
		/// 日期时间
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement DateTimeToken()
		{
			// Parses the literal text with DateTime.Parse under the current culture; an unparsable
			// literal aborts and leaves Value null.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			string str = ConvertToString(le0.lexeme());
			returnSE.setLexeme(new SSLexLexeme(str,le0.token()));
			try
			{
				returnSE.Value = DateTime.Parse(str);
			}
			catch (FormatException)
			{
				ErrorMessage = "日期和时间" + str + "的格式不正确";
				this.setAbort();
			}
			return returnSE;
		}

		/// <summary>
		/// 时间片
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement TimeSpanToken()
		{
			// Span literals stay raw strings such as "3D"; Calculate interprets them only when
			// they are paired with a DateTime, and elsewhere they behave as ordinary strings.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			string str = ConvertToString(le0.lexeme());
			returnSE.setLexeme(new SSLexLexeme(str,le0.token()));
			returnSE.Value = str;

			return returnSE;
		}
		#endregion

		#region 属性运用函数

		/// <summary>
		/// 属性运用函数
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement PropertyInvoke()
		{
			// Evaluates a dotted name as a property read. Text not starting with '{' is first
			// tried on MainForm. There, 1 means found, 0 means found but failed and aborts, and -1
			// falls through; -1 covers no page, a class-qualified name and no such property. The
			// assembly route then reads the property from an instance of the named class, aborting
			// on 0 or -1.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le = se.lexeme();
			string strQualified = ConvertToString(le.lexeme());
			returnSE.setLexeme(new SSLexLexeme(strQualified, le.token()));
			returnSE.Value = se.Value;
			int iType;
			// Braced names are sent straight to the assembly route without trying the page.
			if (!strQualified.Trim().StartsWith("{"))
			{				
				iType = InvokePropertyFromObject(MainForm,strQualified,returnSE);
				switch(iType)
				{
					case 1:
						return returnSE;
					case 0:
						setAbort();
						return returnSE;
				}
			}

			string dllName = BelmeRex.XmlControl.XmlControl.GetAssemblyName(strQualified);
			string PropertyName = BelmeRex.XmlControl.XmlControl.GetQualified((string)se.Value);
			string classPropertyName = null;
			string[] split;
			split = PropertyName.Split('.');
			// classPropertyName keeps the last two dotted parts: "A.B.C" gives "B.C". When the
			// text named no assembly and this pair differs from the qualified name, the assembly
			// name is looked up from the pair instead.
			if (split.Length >= 2)
				classPropertyName = split[split.Length-2] + "." + split[split.Length-1];
			strQualified = BelmeRex.XmlControl.XmlControl.GetQualified(strQualified);
			if (dllName == null && classPropertyName != strQualified )
			{
				dllName = BelmeRex.XmlControl.XmlControl.GetAssemblyName(classPropertyName);
			}

			iType = InvokePropertyFormDLL(dllName, strQualified, returnSE);
			switch(iType)
			{
				case 0:
					setAbort();
					break;
				case -1:
					// Appended with +=, so a message left by the failed page lookup stays in front
					// of this one.
					this.ErrorMessage += "在文件FuncInfo.Txt中没有定义属性" + classPropertyName;
					this.setAbort();
					break;
			}
			return returnSE;
		}

		/// <summary>
		/// Form属性运用函数
		/// </summary>
		/// <param name="dllName"></param>
		/// <param name="PropertyName"></param>
		/// <param name="seBY"></param>
		/// <returns></returns>
		private int InvokePropertyFormDLL(string dllName
			,string PropertyName,BelmeRexYaccStackElement seBY)
		{
			// Returns -1 when no assembly name is given or the assembly does not load, and 0 when
			// the class is missing or cannot be instantiated. Otherwise it returns the
			// InvokeProperty result. The class is found by simple name and created with its public
			// parameterless constructor, even when the property turns out to be static.
			if (dllName == null)	return -1;

			Type DLLType = null;
			object objInstance = null;
			string strError = "在动态链接库" + dllName + "中，";

			Assembly assembly = BelmeRex.XmlControl.XmlControl.GetAssembly(dllName);

			if (assembly == null)	return -1;

			string ClassName = BelmeRex.XmlControl.XmlControl.GetPrefixName(PropertyName);
			string PropName = BelmeRex.XmlControl.XmlControl.GetLastName(PropertyName);

			DLLType = GetType(assembly.GetTypes(),ClassName);

			if (DLLType == null)
			{
				this.ErrorMessage = strError + "找不到类型：" + ClassName;
				return 0;
			}

			try
			{
				objInstance = System.Activator.CreateInstance(DLLType);
			}
			catch (ArgumentNullException)
			{
				this.ErrorMessage = strError + "调用属性" + PropertyName  + "创建类型实例时失败";
				return 0;
			}
			catch (ArgumentException)
			{
				this.ErrorMessage = strError + "调用属性" + PropertyName  + "创建类型实例时不是RuntimeType类型";
				return 0;
			}
			catch (TargetInvocationException)
			{
				this.ErrorMessage = strError + "调用属性" + PropertyName  + "创建类型实例时调用的构造函数出错";
				return 0;
			}
			catch (MethodAccessException)
			{
				this.ErrorMessage = strError + "调用属性" + PropertyName  + "创建类型实例时无调用构造函数权限";
				return 0;
			}
			catch (MissingMethodException)
			{
				this.ErrorMessage = strError + "调用属性" + PropertyName  + "创建类型实例时未找到匹配的构造函数";
				return 0;
			}

			return InvokeProperty(objInstance,DLLType,PropertyName,seBY,strError);
		}

		/// <summary>
		/// Form属性运用函数
		/// </summary>
		/// <param name="objForm">Form</param>
		/// <param name="PropertyName">属性名</param>
		/// <param name="seBY"></param>
		/// <returns></returns>
		private int InvokePropertyFromObject(object objForm, string PropertyName
			,BelmeRexYaccStackElement seBY)
		{
			// Only unqualified names are read from the page; a name with a class prefix returns -1
			// so that PropertyInvoke moves on to the assembly route.
			if (objForm == null)	return -1;

			string ClassName = BelmeRex.XmlControl.XmlControl.GetPrefixName(PropertyName);
			string PropName = BelmeRex.XmlControl.XmlControl.GetLastName(PropertyName);

			if (ClassName != null)	return -1;

			Type t = null;
			t = objForm.GetType();

			return InvokeProperty(objForm,t,PropName,seBY,"在Form中，");
		}

		/// <summary>
		/// 属性运用函数
		/// </summary>
		/// <param name="objForm"></param>
		/// <param name="t"></param>
		/// <param name="PropertyName"></param>
		/// <param name="seBY"></param>
		/// <param name="Tip"></param>
		/// <returns></returns>
		private int InvokeProperty(object objForm,Type t,string PropertyName
			,BelmeRexYaccStackElement seBY,string Tip)
		{
			// Looks up the last dotted segment as a public property of t, instance or static.
			// Returns -1 when no such property exists, so callers may try another source. Returns
			// 0 for ambiguity, a write-only property or a failed read, and 1 after storing the
			// converted value in seBY.Value. An exception thrown inside the getter is not caught
			// here and reaches the entry point's catch.
			if (t == null)	return -1;

			PropertyInfo pi = null;
			MethodInfo mthInfo = null;
			object oBy = null;
			object objReturn = null;

			string[] split;
			split = PropertyName.Split('.');

			try
			{
				// Only the segment after the last dot is looked up on t, so "Util.Today" reads
				// Today.
				pi = t.GetProperty(split[split.Length-1]);
			}
			catch (AmbiguousMatchException)
			{
				this.ErrorMessage = Tip + "找到不止一个具有" +  split[split.Length-1] + "名称的属性，属性必须唯一";
				return 0;
			}
			if (pi == null)
			{
				this.ErrorMessage = Tip + "找不到公共(pubic)属性：" +  PropertyName
					+ "，也可能该属性不是公共(pubic)";
				return -1;
			}

			// 属性没有Get
			if (!(pi.CanRead))
			{
				this.ErrorMessage = Tip + "属性" +  PropertyName  + "不是Get属性(不可读)";	
				return 0;
			}

			// 属性的Get不是公共
			mthInfo = pi.GetGetMethod(true);
			if (mthInfo == null)
			{
				this.ErrorMessage = Tip + "属性" +  PropertyName + "不是公共的(public)";	
				return 0;
			}

			// Static getters are invoked with a null target; instance getters use objForm.
			if (!(mthInfo.IsStatic))
			{
				oBy = objForm;
			}

			// 调用属性
			try
			{
				objReturn = pi.GetValue(oBy,null);
			}
			catch (ArgumentException)
			{
				this.ErrorMessage = Tip + "未找到该属性" +  PropertyName + "的 Get 方法";	
				return 0;
			}
			catch (System.Reflection.TargetException)
			{
				this.ErrorMessage = Tip + "属性" +  PropertyName + "的调用对象为空";	
				return 0;
			}
			catch (TargetParameterCountException)
			{
				this.ErrorMessage = Tip + "属性" +  PropertyName
					+ "的参数的数目不匹配索引的属性所采用的参数的数目";		
				return 0;
			}
			catch (MethodAccessException)
			{
				this.ErrorMessage = Tip + "无权访问该属性" + PropertyName;	
				return 0;
			}

			// Conversion uses the getter's declared return type, so an Int32 property yields a
			// decimal.
			seBY.Value = TypeConvert(mthInfo.ReturnType,objReturn);	
			return 1;
		}

		/// <summary>
		/// 限定名标识符
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement Qualified()
		{
			// Joins element 0 and element 2 with a dot into both text and value: "A" and "B" give
			// "A.B". Nothing is resolved until PropertyInvoke or MethodInvoke sees the full name.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le0 = se0.lexeme();
			SSLexLexeme le2 = se2.lexeme();
			string strQualified = ConvertToString(le0.lexeme());
			string strName = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme(strQualified + "." + strName, le2.token()));
			returnSE.Value = strQualified + "." + strName;
			return returnSE;
		}

		/// <summary>
		/// 程序集属性
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetAssemblyProperty()
		{
			// Builds the text "{x}y" from elements 1 and 3; PropertyInvoke and MethodInvoke send
			// this braced form straight to the assembly route.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			BelmeRexYaccStackElement se3 = (BelmeRexYaccStackElement)elementFromProduction(3);
			SSLexLexeme le1 = se1.lexeme();
			SSLexLexeme le3 = se3.lexeme();
			string strQualified = ConvertToString(le1.lexeme());
			string strName = ConvertToString(le3.lexeme());
			returnSE.setLexeme(new SSLexLexeme("{" + strQualified + "}" + strName, le3.token()));
			returnSE.Value = "{" + strQualified + "}" + strName;
			return returnSE;
		}

		/// <summary>
		/// 函数运用函数
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement MethodInvoke()
		{
			// Element 0 is the function name and element 2 the argument element, whose Param list
			// holds the evaluated arguments in order. Names not starting with '{' are tried on
			// MainForm first: 1 returns, -1 aborts, and 0 falls through to the assembly route; 0
			// covers no page and no method of that name. On the assembly route -1 aborts, and 0
			// aborts with an extra hint.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le0 = se0.lexeme();
			SSLexLexeme le2 = se2.lexeme();
			string strFuncName = ConvertToString(le0.lexeme());
			string strParam = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme(strFuncName + "(" + strParam + ")", le2.token()));

			int iType;
			if (!strFuncName.Trim().StartsWith("{"))
			{
				iType = InvokeMethodFromObject(MainForm,strFuncName,se2.Param,returnSE);
				switch(iType)
				{
					case 1:
						return returnSE;
					case -1:
						this.setAbort();
						return returnSE;
				}
			}

			// The assembly is resolved from the name with "()" appended, and the name is then
			// reduced to its qualified form for the call.
			string dllName = BelmeRex.XmlControl.XmlControl.GetAssemblyName(strFuncName + "()");
			strFuncName = BelmeRex.XmlControl.XmlControl.GetQualified(strFuncName);
			string strFunc = BelmeRex.XmlControl.XmlControl.GetLastName(strFuncName);

			iType = InvokeMethodFromDLL(dllName,strFuncName,se2.Param,returnSE);
			switch(iType)
			{
				case -1:
					this.setAbort();
					break;
				case 0:
					this.ErrorMessage += "(在函数列表文件FuncInfo.txt中没有定义函数"
						+ strFuncName 
						+ "()，或在SheetsDef.Xml文件中类型定义不正确)";
					this.setAbort();
					break;
			}
			return returnSE;
		}

		/// <summary>
		/// 类型动态链接库函数运用函数
		/// </summary>
		/// <param name="dllName"></param>
		/// <param name="MethodName"></param>
		/// <param name="ParameterList"></param>
		/// <param name="seBY"></param>
		/// <returns></returns>
		private int InvokeMethodFromDLL(string dllName, string MethodName 
			, ArrayList ParameterList, BelmeRexYaccStackElement seBY)
		{
			// Returns 0 when the assembly cannot be named or loaded. Returns -1 for a missing
			// class or method, an ambiguous name or a failed construction. Otherwise it returns
			// the InvokeMethod result.
			if (dllName == null)
			{
				ErrorMessage = "方法" + MethodName + "()的动态库接库没找到";
				return 0;
			}

			Type DLLType = null;
			MethodInfo mi = null;
			object objInstance = null;
			string strError = "在动态链接库" + dllName + "中，";

			string strClassName = BelmeRex.XmlControl.XmlControl.GetPrefixName(MethodName);
			string strMethodName = BelmeRex.XmlControl.XmlControl.GetLastName(MethodName);

			Assembly assembly = BelmeRex.XmlControl.XmlControl.GetAssembly(dllName);

			if(assembly ==null)
			{
				ErrorMessage = "找不到动态库接库" + dllName + ".dll";
				return 0;
			}

			// With a class prefix the type is found by simple name. Without one, types are scanned
			// in assembly order, and the first that declares a method of that name, public or not,
			// static or instance, is used. Overloads in a scanned type raise
			// AmbiguousMatchException and abort.
			if (strClassName != null && strClassName != "")
			{
				DLLType = GetType(assembly.GetTypes(),strClassName);
			}
			else
			{
				DLLType = null;
				foreach (Type t in assembly.GetTypes())
				{
					try
					{
						mi = t.GetMethod(strMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
						if (mi != null)
						{
							DLLType = t;
							break;
						}
					}
					catch (AmbiguousMatchException)
					{
						ErrorMessage = strError + "找到不止一个具有" +  strMethodName  +
							"名称的方法，方法必须唯一，本系统不支持方法重载";
						return -1;
					}
				}
			}

			if (DLLType == null)
			{
				if (strClassName != null)
					ErrorMessage = strError + "找不到类：" + strClassName;
				else
					ErrorMessage = strError + "找不到方法：" + MethodName + "()";
				return -1;
			}

			try
			{
				// A public parameterless constructor is always run, even when the method turns out
				// to be static.
				objInstance = System.Activator.CreateInstance(DLLType);
			}
			catch (ArgumentNullException)
			{
				ErrorMessage = strError + "调用方法" + MethodName + "()创建类型实例时失败";
				return -1;
			}
			catch (ArgumentException)
			{
				ErrorMessage = strError + "调用方法" + MethodName + "()创建类型实例时，不是RuntimeType类型";
				return -1;
			}
			catch (TargetInvocationException)
			{
				ErrorMessage = strError + "调用方法" + MethodName + "()创建类型实例时调用的构造函数出错";
				return -1;
			}
			catch (MethodAccessException)
			{
				ErrorMessage = strError + "调用方法" + MethodName + "()时创建类型实例无调用调用的构造函数权限";
				return -1;
			}
			catch (MissingMethodException)
			{
				ErrorMessage = strError + "调用方法" + MethodName + "()创建类型时实例未找到匹配的构造函数";
				return -1;
			}

			return InvokeMethod(objInstance,DLLType,ParameterList,MethodName,strError,seBY);
		}

		/// <summary>
		/// 对象函数运用函数
		/// </summary>
		/// <param name="objForm">当前对象</param>
		/// <param name="MethodName">函数名</param>
		/// <param name="ParameterList">系统保留参数</param>
		/// <param name="seBY">InvokeMethodFromObject的参数</param>
		/// <returns>返回1成功；返回0失败；返回-1未找到，但可继续调用</returns>
		private int InvokeMethodFromObject(object objForm, string MethodName
			,ArrayList ParameterList,BelmeRexYaccStackElement seBY)
		{
			// Returns 0 when there is no page, which MethodInvoke takes as not found and answers
			// by moving on to the assembly route.
			Type t = null;

			if (objForm == null)	return 0;

			t = objForm.GetType();

			return InvokeMethod(objForm,t,ParameterList,MethodName,"在Form中，",seBY);
		}

		/// <summary>
		/// 函数运用函数
		/// </summary>
		/// <param name="objForm"></param>
		/// <param name="t"></param>
		/// <param name="ParameterList"></param>
		/// <param name="MethodName"></param>
		/// <param name="Tip"></param>
		/// <param name="seBY"></param>
		/// <returns></returns>
		private int InvokeMethod(object objForm,Type t,ArrayList ParameterList
			,string MethodName,string Tip,BelmeRexYaccStackElement seBY)
		{
			// Finds the method by simple name with public, non-public, instance and static
			// binding, so overloads abort as ambiguous. Returns 0 only when no method of that name
			// exists, -1 for every other failure, and 1 after storing the converted result in
			// seBY.Value.
			object oBy = null;
			object objReturn = null;
			MethodInfo mi = null;

			string strMethodName = BelmeRex.XmlControl.XmlControl.GetLastName(MethodName);
			try
			{
				mi = t.GetMethod(strMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			}
			catch (AmbiguousMatchException)
			{
				ErrorMessage = Tip + "找到不止一个具有" + MethodName + "名称的方法，方法必须唯一，本系统不支持方法重载";
				return -1;
			}

			// 没有找到名字相符的函数
			if (mi == null)
			{
				ErrorMessage = Tip + "找不到方法：" + MethodName + "()";	
				return 0;
			}

			// 略过构造函数
			if (mi.IsConstructor)
			{
				ErrorMessage = Tip + "方法" + MethodName + "()是构造方法，因此不能调用";
				return -1;
			}
			object[] objParams; 
			object[] objArgs;
			int iArrayPos = -1;
			// Any out parameter aborts the call. The first parameter of type object[] marks where
			// the remaining arguments are gathered, and the scan stops there.
			ParameterInfo[] pis = mi.GetParameters();
			foreach (ParameterInfo pi in pis)
			{
				if (pi.IsOut)
				{
					ErrorMessage = Tip + "方法" + MethodName + "()的参数不应该有输出类型！";	
					return -1;	
				}
				if (pi.ParameterType.Name == "Object[]")
				{
					iArrayPos = pi.Position;
					break;
				}
			}
			
			#region 调用
			// Packing example: for M(string a, object[] rest) called with ("x", 1, 2), the call
			// receives ("x", [1, 2]). Without an object[] parameter the argument list is passed as
			// it is.
			objParams = ParameterList.ToArray();
			if (iArrayPos >= 0)
			{
				objArgs = new object[iArrayPos+1];
				if (iArrayPos > 0)
				{
					for (int i=0;i<iArrayPos;i++)	objArgs[i] = objParams[i];
				}
				object[] objRest = new object[objParams.Length - iArrayPos];
				for (int i=iArrayPos;i<objParams.Length;i++)	
				{
					objRest[i-iArrayPos] = objParams[i];	
				}
				objArgs[iArrayPos] = objRest;
			}
			else	objArgs = objParams;

			// Static methods are invoked with a null target; instance methods use objForm.
			if (mi.IsStatic)	oBy = null;
			else	oBy = objForm;

			try
			{
				objReturn = mi.Invoke(oBy,objArgs);
			}
			catch (TargetParameterCountException)
			{
				ErrorMessage = Tip + "方法" + MethodName + "()的参数数目不正确";	
				return -1;
			}
			catch (ArgumentException)
			{
				// Numeric literals arrive as decimal, so a parameter declared int receives a boxed
				// decimal that reflection does not convert, and this ArgumentException results.
				ErrorMessage = Tip + "方法" + MethodName + "()的参数的类型与此实例签名不匹配";	
				return -1;
			}
			catch (TargetInvocationException e)
			{
				// Exceptions thrown inside the invoked method arrive wrapped in
				// TargetInvocationException; only the wrapper's message is kept.
				ErrorMessage = Tip + "调用方法" + MethodName + "()时，" + e.Message;	
				return -1;
			}
			catch (MethodAccessException)
			{
				ErrorMessage = Tip + "没有调用方法" + MethodName + "()的权限";	
				return -1;
			}
			// The result is normalised by the declared return type: a method declared double that
			// returns 1.5 yields 1.5m, and a void method leaves null.
			seBY.Value = TypeConvert(mi.ReturnType,objReturn);
			return 1;

			#endregion

		}

		/// <summary>
		/// 参数列表
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement ParameterList()
		{
			// Extends an argument list: element 0's Param entries are copied in order and element
			// 2's Value is appended, so f(1, 2, 3) builds [1], then [1, 2], then [1, 2, 3]. A null
			// argument is still added as an entry.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le0 = se0.lexeme();
			SSLexLexeme le2 = se2.lexeme();
			string strExpr0 = ConvertToString(le0.lexeme());
			string strExpr2 = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme(strExpr0 + ", " + strExpr2, le2.token()));

			foreach(object o in se0.Param)
				returnSE.Param.Add(o);

			returnSE.Param.Add(se2.Value);
			return returnSE;
		}

		/// <summary>
		/// 参数
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement Parameter()
		{
			// When the inner element has no entries, Param stays empty and the call gets no
			// arguments; otherwise the inner value is copied as the only entry.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			returnSE.setLexeme(le0);

			if (se0.Param.Count > 0)
			{
				returnSE.Param.Add(se0.Value);
				returnSE.Value = se0.Value;
			}
			return returnSE;
		}

		/// <summary>
		/// 空参数
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement ParameterNull()
		{
			// Empty argument list for f(): no entries and an empty lexeme, so the rebuilt call
			// text reads "f()".
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			returnSE.Param.Clear();
			returnSE.setLexeme(new SSLexLexeme("",0));
			return returnSE;
		}

		/// <summary>
		/// 参数表达式
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement ParameterToken()
		{
			// Turns one argument expression into a one-entry list; a null value still counts as an
			// entry, so Parameter keeps it.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			returnSE.setLexeme(le0);
			returnSE.Param.Add(se0.Value);
			returnSE.Value = se0.Value;
			return returnSE;
		}

		#endregion

		/// <summary>
		/// Forms[编号]运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetFormsProperty()
		{
			// Forms[name].Prop, where element 2 holds the page name value and element 5 the
			// property name. A non-string name aborts, and an unknown page leaves null without
			// aborting. Otherwise the property is read through GetControlProperty, with the page's
			// own ID as the control name.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement se5 = (BelmeRexYaccStackElement)elementFromProduction(5);
			SSLexLexeme le2 = se2.lexeme();
			SSLexLexeme le5 = se5.lexeme();
			string strName = ConvertToString(le2.lexeme());
			string strProp1 = ConvertToString(le5.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Forms[" + strName + "]." + strProp1, le5.token()));

			if(!IsString(se2.Value))
			{
				ErrorMessage = "Form名应该是字符串类型(Forms[名称=" + (string)se2.Value + "])";				
				setAbort();
				return returnSE;
			}
			XPage tForm = GetForm((string)se2.Value);				
			if (tForm == null)	return returnSE;

			returnSE.Value = GetControlProperty(tForm,tForm.ID,strProp1);
			return returnSE;
		}

		/// <summary>
		/// WebDataGrid Cell绑定列控件属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetWebDataGridBoundColumnControlProperty()
		{
			// [i].Prop, where element 1 is the cell index text and element 4 the property name; a
			// missing control or a failed read aborts.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			BelmeRexYaccStackElement se4 = (BelmeRexYaccStackElement)elementFromProduction(4);
			SSLexLexeme le1 = se1.lexeme();
			SSLexLexeme le4 = se4.lexeme();
			string strIndex = ConvertToString(le1.lexeme());
			string strProp1 = ConvertToString(le4.lexeme());

			returnSE.setLexeme(new SSLexLexeme("[" + strIndex + "]." + strProp1,le4.token()));
			
			object tCtl = GetWebDataGridBoundColumnControl(strIndex);
			if (tCtl == null)
			{
				setAbort();
				return returnSE;
			}
			try
			{
				returnSE.Value = BelmeRex.XmlControl.XmlControl.GetPropertyValue(tCtl,strProp1);
			}
			catch(Exception e)
			{
				ErrorMessage = "取DataGrid Web 服务器控件中Cells[" + strIndex
					+ "]的属性" + strProp1 + "时出错：" + e.Message;				
				setAbort();
			}

			return returnSE;
		}

		/// <summary>
		/// WebDataGrid Cell绑定列控件运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetWebDataGridBoundColumnControl()
		{
			// [i] evaluates to the bound column's edit control and aborts when none is found.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			SSLexLexeme le1 = se1.lexeme();
			string strIndex = ConvertToString(le1.lexeme());
			returnSE.setLexeme(new SSLexLexeme("[" + strIndex + "]",le1.token()));

			returnSE.Value = GetWebDataGridBoundColumnControl(strIndex);		
			if (returnSE.Value == null)
			{
				setAbort();
				return returnSE;
			}
			return returnSE;
		}

		/// <summary>
		/// Forms[编号]运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement FormsObject()
		{
			// Forms[name] evaluates to the page itself, either the current page or its parent, or
			// to null for any other name.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			string strName = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Forms[" + strName + "]",le2.token()));

			if(!IsString(se2.Value))
			{
				ErrorMessage = "Form名应该是字符串类型(Forms[名称=" + (string)se2.Value + "])";				
				setAbort();
				return returnSE;
			}
			returnSE.Value = GetForm((string)se2.Value);
			return returnSE;
		}

		/// <summary>
		/// Forms[编号]的DataSet运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement FormDataSetObject()
		{
			// Forms[name].DataSet is null when the page is not found.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			string strName = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Forms[" + strName + "].DataSet",le2.token()));

			if(!IsString(se2.Value))
			{
				ErrorMessage = "Form名应该是字符串类型(Forms[名称=" + (string)se2.Value + "])";				
				setAbort();
				return returnSE;
			}
			object obj = GetForm((string)se2.Value);
			if (obj != null)
				returnSE.Value = ((XPage)obj).DataSet;
			return returnSE;
		}

		/// <summary>
		/// Forms[编号]的控件运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement FormsControlObject()
		{
			// Forms[name]!Control, where element 2 is the page name value and element 5 the
			// control name text; failures leave a message and a null value but do not abort.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement se5 = (BelmeRexYaccStackElement)elementFromProduction(5);
			SSLexLexeme le2 = se2.lexeme();
			SSLexLexeme le5 = se5.lexeme();
			string strName = ConvertToString(le2.lexeme());
			string strCntrlName = ConvertToString(le5.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Forms[" + strName + "]!" + strCntrlName,le5.token()));
			returnSE.Value = GetControlObject((string)se2.Value,strCntrlName);
			return returnSE;
		}

		/// <summary>
		/// Forms[编号]的控件属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetFormControlProperty()
		{
			// Forms[name]!Control.Prop: an unknown page is passed on as null, and
			// GetControlProperty reports it without aborting.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement se5 = (BelmeRexYaccStackElement)elementFromProduction(5);
			BelmeRexYaccStackElement se7 = (BelmeRexYaccStackElement)elementFromProduction(7);
			SSLexLexeme le2 = se2.lexeme();
			SSLexLexeme le5 = se5.lexeme();
			SSLexLexeme le7 = se7.lexeme();
			string strFromEnd = ConvertToString(le2.lexeme());
			string strCtrlEnd = ConvertToString(le5.lexeme());
			string strPropEnd = ConvertToString(le7.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Forms[" + strFromEnd + 
				"]!" + strCtrlEnd + "." + strPropEnd,le7.token()));

			if(!IsString(se2.Value))
			{
				ErrorMessage = "Form名应该是字符串类型(Forms[名称=" + (string)se2.Value + "])";				
				setAbort();
				return returnSE;
			}
			XPage bfForm = GetForm((string)se2.Value);				

			returnSE.Value = GetControlProperty(bfForm,strCtrlEnd,strPropEnd);
			return returnSE;
		}

		/// <summary>
		/// Forms[编号]主表记录数运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetFormsMainTableRecordCount()
		{
			// Forms[name].Count gives the row count of that page's main table as a decimal, or
			// null when the page is not found.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement se5 = (BelmeRexYaccStackElement)elementFromProduction(5);
			SSLexLexeme le2 = se2.lexeme();
			SSLexLexeme le5 = se5.lexeme();
			string strFromEnd = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Forms[" + strFromEnd + "].Count",le5.token()));

			XPage bfForm = GetForm((string)se2.Value);				
			if (bfForm == null)	return returnSE;
			returnSE.Value = GetTableRecordCount(bfForm,bfForm.MainTableName);
			return returnSE;
		}

		/// <summary>
		/// Form[]的当前值运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetFormsColsValue()
		{
			// Forms[name].Cols[col] reads the column from row 0 of that page's main table; element
			// 7 holds the column name value.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement se7 = (BelmeRexYaccStackElement)elementFromProduction(7);
			SSLexLexeme le2 = se2.lexeme();
			SSLexLexeme le7 = se7.lexeme();
			string strFromEnd = ConvertToString(le2.lexeme());
			string strColEnd = ConvertToString(le7.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Forms[" + strFromEnd + 
				"].Cols[" + strColEnd + "]",le7.token()));

			XPage bfForm = GetForm((string)se2.Value);			
			if (bfForm == null)	return returnSE;

			returnSE.Value = GetTableColCurrentValue(bfForm,bfForm.MainTableName,(string)se7.Value);
			return returnSE;
		}

		/// <summary>
		/// Me运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement MeToken()
		{
			// Me evaluates to the current page, or to null when there is none.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)elementFromProduction(0);
			returnSE.Value = MainForm;	
			return returnSE;
		}

		/// <summary>
		/// DataSet运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement DataSetObject()
		{
			// DataSet reads the current page's DataSet directly, so it depends on a page being
			// set.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)elementFromProduction(0);
			returnSE.Value = MainForm.DataSet;	
			return returnSE;
		}

		/// <summary>
		/// Me属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetMeProperty()
		{
			// Me.Prop reads the property through XmlControl.GetPropertyValue; a missing page or a
			// failed read leaves a message and null without aborting.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			string ProperName = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Me." + ProperName,le2.token()));

			if(!IsString(ProperName))
			{
				ErrorMessage = "属性名" + ProperName + "应该是字符串类型";				
				setAbort();
				return returnSE;
			}

			if(MainForm == null)
			{
				ErrorMessage = "Form 为空";
				return returnSE;
			}

			try
			{
				returnSE.Value = BelmeRex.XmlControl.XmlControl.GetPropertyValue(MainForm,ProperName);
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;			
			}
			return returnSE;
		}

		/// <summary>
		/// 对象控件运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement ControlObject()
		{
			// !Name looks up a control on the current page by ID; a miss leaves a message and null
			// without aborting.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			SSLexLexeme le1 = se1.lexeme();
			string strExpr1 = ConvertToString(le1.lexeme());
			returnSE.setLexeme(new SSLexLexeme("!" + strExpr1,le1.token()));


			if(MainForm == null)
			{
				ErrorMessage = "Form 为空";
				return returnSE;
			}

			returnSE.Value = GetControl(MainForm,strExpr1);
			if(returnSE.Value == null)
			{
				ErrorMessage = "找不到名字为：" + strExpr1 + "的控件";		
			}
			return returnSE;
		}

		/// <summary>
		/// 对象控件属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetControlProperty()
		{
			// !Name.Prop: a null property value and a missing control both produce the same
			// message, and neither aborts.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			BelmeRexYaccStackElement se3 = (BelmeRexYaccStackElement)elementFromProduction(3);
			SSLexLexeme le1 = se1.lexeme();
			SSLexLexeme le3 = se3.lexeme();
			string strControlName1 = ConvertToString(le1.lexeme());
			string strPropName3 = ConvertToString(le3.lexeme());
			returnSE.setLexeme(new SSLexLexeme("!" + strControlName1 + "." + strPropName3
				,le3.token()));

		
			if(MainForm == null)
			{
				ErrorMessage = "Form 为空";
				return returnSE;
			}

			returnSE.Value = GetControlProperty(MainForm,strControlName1,strPropName3);
			if(returnSE.Value == null)
			{
				ErrorMessage = "找不到控件属性：" + strControlName1  + "."
					+ strPropName3 + "的控件";		
			}

			return returnSE;
		}

		/// <summary>
		/// Web DataGrid 模板列控件运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetWebDataGridTemplateColumnControl()
		{
			// [i]!Name evaluates to the template column control; a null result aborts.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			BelmeRexYaccStackElement se4 = (BelmeRexYaccStackElement)elementFromProduction(4);
			SSLexLexeme le1 = se1.lexeme();
			SSLexLexeme le4 = se4.lexeme();
			string strIndex = ConvertToString(le1.lexeme());
			string strControlName = ConvertToString(le4.lexeme());
			returnSE.setLexeme(new SSLexLexeme("[" + strIndex + "]!"
				+ strControlName,le4.token()));

					
			returnSE.Value = GetWebDataGridTemplateColumnControl(strIndex
				,strControlName);
			if(returnSE.Value == null)
			{
				setAbort();
			}
			return returnSE;
		}

		/// <summary>
		/// WebDataGrid 模板列控件属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetWebDataGridTemplateColumnControlProperty()
		{
			// [i]!Name.Prop reads a property of a template column control; a failed read and a
			// property whose value is null both abort.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			BelmeRexYaccStackElement se4 = (BelmeRexYaccStackElement)elementFromProduction(4);
			BelmeRexYaccStackElement se6 = (BelmeRexYaccStackElement)elementFromProduction(6);
			SSLexLexeme le1 = se1.lexeme();
			SSLexLexeme le4 = se4.lexeme();
			SSLexLexeme le6 = se6.lexeme();
			string strIndex = ConvertToString(le1.lexeme());
			string strControlName = ConvertToString(le4.lexeme());
			string strControlPropName = ConvertToString(le6.lexeme());

			returnSE.setLexeme(new SSLexLexeme("[" + strIndex + 
				"]!" + strControlName + "." + strControlPropName,le6.token()));

			if (!IsString(strControlPropName))
			{
				ErrorMessage = "DataGrid Web 服务器控件模板列控件属性名"+ strControlPropName 
					+"应该是字符串类型";
				setAbort();
				return returnSE;				
			}
			object objControl = GetWebDataGridTemplateColumnControl(strIndex,strControlName);
			try
			{
				returnSE.Value = BelmeRex.XmlControl.XmlControl.GetPropertyValue(objControl,strControlPropName);
			}
			catch(Exception e)
			{
				ErrorMessage = "取DataGrid Web 服务器控件模板列(Cells[" + strIndex + "])控件"
					+ strControlName
					+ "的属性" + strControlPropName + "时出错：" + e.Message;				

			}
			if(returnSE.Value == null)
			{
				setAbort();
			}
			return returnSE;
		}

		/// <summary>
		/// 主表记录数运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetMainTableRecordCount()
		{
			// Count is the row count of the current page's main table, or null when there is no
			// page.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se0 = (BelmeRexYaccStackElement)elementFromProduction(0);
			SSLexLexeme le0 = se0.lexeme();
			returnSE.setLexeme(new SSLexLexeme("Count",le0.token()));

			returnSE.Value = GetTableRecordCount(MainForm,MainForm == null ? null : MainForm.MainTableName);
			return returnSE;
		}

		/// <summary>
		/// 取表记录数
		/// </summary>
		/// <param name="bfForm"></param>
		/// <param name="TableName"></param>
		/// <returns></returns>
		private object GetTableRecordCount(XPage bfForm,string TableName)
		{
			// Returns the row count as a decimal so it combines with other numbers: 12 rows give
			// 12m. A missing table name, DataSet or table aborts, while a null page returns null
			// quietly.
			if (bfForm == null)	return null;

			if(TableName == null || TableName =="")
			{
				ErrorMessage = "Forms[" + bfForm.PageName + "]表名为空或没设主表";				
				setAbort();
				return null;
			}
			if (bfForm.DataSet == null)
			{
				ErrorMessage = "数据集(DataSet)为空";				
				setAbort();
				return null;
			}
			if (!bfForm.DataSet.Tables.Contains(TableName))
			{
				ErrorMessage = bfForm.PageName + "没有绑定表" + TableName;				
				setAbort();
				return null;
			}
			return Convert.ToDecimal(bfForm.DataSet.Tables[TableName].Rows.Count);
		}

		/// <summary>
		/// 主表当前字段值运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetColsValue()
		{
			// Cols[col]: element 2's value must be a string column name; a quoted literal such as
			// 'Name' arrives here already unquoted by StringToken.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			string strColName = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Cols[" + strColName + "]",le2.token()));

			if(MainForm == null)
			{
				ErrorMessage = "Form 为空";
				return returnSE;
			}

			returnSE.Value = GetTableColCurrentValue(MainForm
				,MainForm.MainTableName
				,(string)se2.Value);
			return returnSE;
		}

		/// <summary>
		/// 取表当前值
		/// </summary>
		/// <param name="bfForm"></param>
		/// <param name="TableName"></param>
		/// <param name="FieldName"></param>
		/// <returns></returns>
		private object GetTableColCurrentValue(XPage bfForm,string TableName,string FieldName)
		{
			// Always reads row 0 of the table, whatever row is selected elsewhere. An empty table
			// gives null and DBNull becomes null. A missing column throws inside the try and
			// aborts with the exception's message.
			if (bfForm == null)	return null;

			if(TableName == null || TableName =="")
			{
				ErrorMessage = "Forms[" + bfForm.PageName + "]表名为空或没设主表";				
				setAbort();
				return null;
			}
			if (bfForm.DataSet == null)
			{
				ErrorMessage = "数据集(DataSet)为空";				
				setAbort();
				return null;
			}

			if (!bfForm.DataSet.Tables.Contains(TableName))
			{
				ErrorMessage = bfForm.PageName + "数据集中没有表" + TableName;				
				setAbort();
				return null;
			}
			if (bfForm.DataSet.Tables[TableName].Rows.Count == 0)	return null;

			object objRval = null;
			try
			{
				DataRow dr = bfForm.DataSet.Tables[TableName].Rows[0];
				if ( dr[FieldName].GetType() != typeof(DBNull) )
					objRval = dr[FieldName];
			}
			catch (Exception e)
			{
				ErrorMessage = "取" + bfForm.PageName + "的列" + FieldName + "时出错：" + e.Message;
				setAbort();
			}

			return objRval;
		}

		/// <summary>
		/// 父Form运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement ParentObject()
		{
			// Parent evaluates to the current page's ParentPage, so it depends on a current page.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)elementFromProduction(0);
			returnSE.Value = MainForm.ParentPage;
			return returnSE;
		}

		/// <summary>
		/// 父DataSet运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement ParentDataSetObject()
		{
			// Parent.DataSet reads the parent page's DataSet; both the page and its parent must be
			// set.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			returnSE.setLexeme(new SSLexLexeme("Parent.DataSet",le2.token()));

			returnSE.Value = MainForm.ParentPage.DataSet;
			return returnSE;
		}

		/// <summary>
		/// 父 Form 属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetParentProperty()
		{
			// Parent.Prop reads a property of the parent page; a missing page or parent, or a
			// failed read, leaves a message and null without aborting.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			string ProperName = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Parent." + ProperName,le2.token()));

			if(!IsString(ProperName))
			{
				ErrorMessage = "属性名" + ProperName + "应该是字符串类型";				
				setAbort();
				return returnSE;
			}

			if (IsMeAndParentNull())	return returnSE;

			try
			{
				returnSE.Value = BelmeRex.XmlControl.XmlControl.GetPropertyValue(MainForm.ParentPage,ProperName);
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;			
			}
			return returnSE;
		}

		/// <summary>
		/// 父Form控件运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement ParentControlObject()
		{
			// Parent!Name finds a control on the parent page by ID; a miss leaves a message
			// without aborting.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			string strExpr2 = ConvertToString(le2.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Parent!"  + strExpr2,le2.token()));

			if(!IsString(strExpr2))
			{
				ErrorMessage = "控件名应该是字符串类型(Parent!控件名=" + strExpr2 + ")";				
				setAbort();
				return returnSE;
			}
			if (IsMeAndParentNull())	return returnSE;

			returnSE.Value = GetControl(MainForm.ParentPage,strExpr2);
			if(returnSE.Value == null)
			{
				ErrorMessage = "找不到控件Parent!" + strExpr2;		
			}
			return returnSE;
		}

		/// <summary>
		/// 父Form控件属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetParentControlProperty()
		{
			// Parent!Name.Prop: a null result, whether it comes from a failure or from a property
			// that is null, replaces ErrorMessage with a not-found text.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement se4 = (BelmeRexYaccStackElement)elementFromProduction(4);
			SSLexLexeme le2 = se2.lexeme();
			SSLexLexeme le4 = se4.lexeme();
			string strExpr2 = ConvertToString(le2.lexeme());
			string strExpr4 = ConvertToString(le4.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Parent!" + strExpr2 + "." + strExpr4,le4.token()));
			if (IsMeAndParentNull())	return returnSE;

			returnSE.Value = GetControlProperty(MainForm.ParentPage,strExpr2,strExpr4);
			if(returnSE.Value == null)
			{
				ErrorMessage = "找不到控件属性Parent!" + strExpr2 + "." + strExpr4;		
			}

			return returnSE;
		}

		/// <summary>
		/// 取父Form 当前字段值运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetParentColsValue()
		{
			// Parent.Cols[col] reads row 0 of the parent's main table, with element 4 holding the
			// column name; a blank main table name returns null with a message instead of
			// aborting.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se4 = (BelmeRexYaccStackElement)elementFromProduction(4);
			SSLexLexeme le4 = se4.lexeme();
			string strColName = ConvertToString(le4.lexeme());
			returnSE.setLexeme(new SSLexLexeme("Parent.Cols[" + strColName + "]",le4.token()));

			if (IsMeAndParentNull())	return returnSE;

			if (MainForm.ParentPage.MainTableName == null || MainForm.ParentPage.MainTableName == "")
			{
				ErrorMessage = "父Form的主表名为空";				
				return returnSE;
			}

			returnSE.Value = GetTableColCurrentValue(MainForm.ParentPage
				,MainForm.ParentPage.MainTableName,(string)se4.Value);
			return returnSE;
		}

		/// <summary>
		/// 父Form主表记录数运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetParentMainTableRecordCount()
		{
			// Parent.Count is the row count of the parent's main table as a decimal.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se2 = (BelmeRexYaccStackElement)elementFromProduction(2);
			SSLexLexeme le2 = se2.lexeme();
			returnSE.setLexeme(new SSLexLexeme("Parent.Count",le2.token()));

			if (IsMeAndParentNull())	return returnSE;

			returnSE.Value = GetTableRecordCount(MainForm.ParentPage,MainForm.ParentPage.MainTableName);
			return returnSE;
		}

		/// <summary>
		/// 判断Me和父Form是否为空指针
		/// </summary>
		/// <returns></returns>
		private bool IsMeAndParentNull()
		{
			// Shared guard for the Parent handlers: sets a message and returns true when either
			// page is missing, and callers then return null without aborting.
			if(MainForm == null)
			{
				ErrorMessage = "Form 为空";
				return true;
			}

			if(MainForm.ParentPage == null)
			{
				ErrorMessage = "父Form 为空";
				return true;
			}
			return false;
		}

		/// <summary>
		/// 取控件属性运用
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetProperty()
		{
			// GetProperty(form, control, prop), with elements 2, 4 and 6 holding the three values.
			// The control is found through GetControlObject. XmlControl.GetPropertyName then maps
			// the property name, using the control's runtime type name, before the value is read.
			// A missing control returns null without aborting; a non-string property name aborts.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement seFromeName = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement seControlName = (BelmeRexYaccStackElement)elementFromProduction(4);
			BelmeRexYaccStackElement sePropertyName = (BelmeRexYaccStackElement)elementFromProduction(6);
			SSLexLexeme leFromeName = seFromeName.lexeme();
			SSLexLexeme leControlName = seControlName.lexeme();
			SSLexLexeme lePropertyName = sePropertyName.lexeme();
			string strFromeName = ConvertToString(leFromeName.lexeme());
			string strControlName = ConvertToString(leControlName.lexeme());
			string strPropertyName = ConvertToString(lePropertyName.lexeme());
			returnSE.setLexeme(new SSLexLexeme("GetProperty(" + strFromeName + "," + strControlName +
				"," + strPropertyName + ")",lePropertyName.token()));

			if(!IsString(sePropertyName.Value))
			{
				ErrorMessage = "属性名应该是字符串类型";				
				setAbort();
				return returnSE;
			}

			object obj = GetControlObject((string)seFromeName.Value,(string)seControlName.Value);
			if (obj == null)	return returnSE;
			string strFromeTypeName = obj.GetType().Name;
			string propertyUpperName = BelmeRex.XmlControl.XmlControl.GetPropertyName(strFromeTypeName, 
				(string)sePropertyName.Value); 
			try
			{
				returnSE.Value = BelmeRex.XmlControl.XmlControl.GetPropertyValue(obj,propertyUpperName);
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;			
			}
			return returnSE;
		}

		/// <summary>
		/// 设置属性
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement SetProperty()
		{
			// SetProperty(form, control, prop, value), with element 8 holding the value to assign;
			// the result is whatever XmlControl.SetProperty returns. The property name is passed
			// without the mapping GetProperty applies. The assignment happens during this
			// reduction, so it stays in effect even if a later part of the statement aborts.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement seFromeName = (BelmeRexYaccStackElement)elementFromProduction(2);
			BelmeRexYaccStackElement seControlName = (BelmeRexYaccStackElement)elementFromProduction(4);
			BelmeRexYaccStackElement sePropertyName = (BelmeRexYaccStackElement)elementFromProduction(6);
			BelmeRexYaccStackElement seProperty = (BelmeRexYaccStackElement)elementFromProduction(8);
			SSLexLexeme leFromeName = seFromeName.lexeme();
			SSLexLexeme leControlName = seControlName.lexeme();
			SSLexLexeme lePropertyName = sePropertyName.lexeme();
			SSLexLexeme leProperty = seProperty.lexeme();
			string strFromeName = ConvertToString(leFromeName.lexeme());
			string strControlName = ConvertToString(leControlName.lexeme());
			string strPropertyName = ConvertToString(lePropertyName.lexeme());
			string strProperty = ConvertToString(leProperty.lexeme());
			returnSE.setLexeme(new SSLexLexeme("SetProperty(" + strFromeName + ", " + strControlName + 
				", " + strPropertyName + "," + strProperty + ")",leProperty.token()));

			if(!IsString(sePropertyName.Value))
			{
				ErrorMessage = "属性名应该是字符串类型";				
				setAbort();
				return returnSE;
			}

			object obj = GetControlObject((string)seFromeName.Value,(string)seControlName.Value);
			if (obj == null)	return returnSE;
			returnSE.Value = BelmeRex.XmlControl.XmlControl.SetProperty(obj,(string)sePropertyName.Value,seProperty.Value);	
			return returnSE;
		}

		/// <summary>
		/// 取数据列值
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetDataColumnValue()
		{
			// @col: element 1's text is the column name, resolved according to context by
			// GetDataColumnValue.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			SSLexLexeme le1 = se1.lexeme();
			string strColumnName = ConvertToString(le1.lexeme());
			returnSE.setLexeme(new SSLexLexeme("@" + strColumnName,le1.token()));

			returnSE.Value = GetDataColumnValue(strColumnName);
			return returnSE;
		}

		/// <summary>
		/// 取主表源数据列值
		/// </summary>
		/// <returns></returns>
		private BelmeRexYaccStackElement GetMainSourceDataColumnValue()
		{
			// #col: element 1's text is the column name in the source main row.
			BelmeRexYaccStackElement returnSE = (BelmeRexYaccStackElement)stackElement();
			BelmeRexYaccStackElement se1 = (BelmeRexYaccStackElement)elementFromProduction(1);
			SSLexLexeme le1 = se1.lexeme();
			string strColumnName = ConvertToString(le1.lexeme());
			returnSE.setLexeme(new SSLexLexeme("#" + strColumnName,le1.token()));

			returnSE.Value = GetMainSourceDataColumnValue(strColumnName);
			return returnSE;
		}

		/// <summary>
		/// 取主表数据列值
		/// </summary>
		/// <param name="ColumnName"></param>
		/// <returns></returns>
		private object GetMainSourceDataColumnValue(string ColumnName)
		{
			// Allowed only during ToSheetParse; any other context aborts. A missing row or column
			// also aborts, and DBNull reads as null.
			if (!IsToSheetParse)
			{
				ErrorMessage = "不是在转换数据中不能用数据列表达式(#" +  ColumnName + ")";	
				setAbort();
				return null;
			}
			if (drSourceMain == null)
			{
				ErrorMessage = "源主表数据行为空(drSourceMain)";	
				setAbort();
				return null;
			}
			if (!drSourceMain.Table.Columns.Contains(ColumnName))
			{
				ErrorMessage = "在源主表(" + drSourceMain.Table.TableName +
					")中没有列：" + ColumnName;	
				setAbort();
				return null;
			}
			if (drSourceMain[ColumnName].GetType() == typeof(DBNull))	return null;

			return drSourceMain[ColumnName];
		}

		/// <summary>
		/// 取数据列值
		/// </summary>
		/// <param name="ColumnName"></param>
		/// <returns></returns>
		private object GetDataColumnValue(string ColumnName)
		{
			// Resolves @col by context. In a grid update it returns the control with that ID in
			// the grid item, not a data value. For conversion and add-item it reads
			// drSourceCurrent. In data-column mode it returns the row's current value unless
			// another column's expression must be evaluated first, recording every column visited
			// in RelatingTree.
			if (IsWebDataGridUpdate)
			{
				if (dgcea == null)
				{
					ErrorMessage = "DataGrid Web 服务器控件的行为空";	
					setAbort();
					return null;
				}

				return dgcea.Item.FindControl(ColumnName);
			}
			if (!IsDataColumnExpressionParse && !IsToSheetParse && !IsAddItem)
			{
				ErrorMessage = "不是在数据列表和转换数据中不能用数据列表达式(@" +  ColumnName + ")";	
				setAbort();
				return null;
			}

			string strTip;
			if (IsToSheetParse || IsAddItem)
			{
				strTip = "";
				if (IsToSheetParse)
					strTip = "源";
				if (drSourceCurrent == null)
				{
					ErrorMessage = strTip + "表数据行为空(drSourceMain)";	
					setAbort();
					return null;
				}
				if (!drSourceCurrent.Table.Columns.Contains(ColumnName))
				{
					ErrorMessage = "在" + strTip + "表(" + drSourceCurrent.Table.TableName +
						")中没有列：" + ColumnName;	
					setAbort();
					return null;
				}
				if (drSourceCurrent[ColumnName].GetType() == typeof(DBNull))	return null;

				return drSourceCurrent[ColumnName];
			}

			// The column being computed is never evaluated again: it is recorded and its stored
			// row value is used, which ends recursion on self-references.
			if (ColumnName == DataColumnName)
			{
				RelatingTreeAddNewColmun(RelatingTree,ColumnName);
				return GetDataColumnTokenValue(ColumnName); 
			}

			else if (RelatingTree.Contains(ColumnName))		//该列已经被计算，无需进入递归
			{
				return GetDataColumnTokenValue(ColumnName); 
			}

			// Looks for an expression defined for this column. Worked example with DataColumnName
			// "Price" and Total = @Price * @Qty: reading @Total evaluates Total's expression.
			// @Price hits the rule above, and @Qty has no expression, so Total's tree becomes
			// [Total, Price, Qty]. Because that tree contains Price, the computed Total is
			// returned and the trees are merged. Had Total not depended on Price, the stored row
			// value of Total would be used.
			foreach (DataColumnExpression dce in DataColumnExpressionCollection)
			{
				if (dce.ColumnName == ColumnName)
				{
					if (dce.IsComputed)		//此列的值已经是确定的 无需重新计算
					{
						// A cached value is used only when it depended on the changing column;
						// otherwise the loop breaks and the row's stored value is read below.
						if (!dce.RelatingTree.Contains(DataColumnName))		
							break;
						else
						{
							CatRelatingTree(RelatingTree,dce.RelatingTree);
							return dce.Value; 
						}
					}

					try
					{
						// The entry is marked computed before recursing, so if its expression
						// leads back to this column, the inner call takes the IsComputed branch
						// above instead of evaluating it again.
						dce.RelatingTree.Clear();
						dce.RelatingTree.Add(ColumnName);
						dce.IsComputed = true;
						// The nested parse shares DataColumnName, the event args and the
						// collection, but collects its dependencies into this entry's own tree.
						dce.Value = DataColumnExpressionParse(dce.Expression,MainForm,DataColumnName,dccea
							,DataColumnExpressionCollection,dce.RelatingTree);				
					}
					catch (Exception e)
					{
						// On failure the mark is removed, so a later evaluation can retry this
						// column.
						dce.IsComputed = false;
						ErrorMessage =  e.Message;				
						setAbort();
						return null;						
					}

					// A result that does not depend on the changing column is set aside and the
					// stored row value is read below; the entry stays marked computed.
					if (!dce.RelatingTree.Contains(DataColumnName))	break;


					RelatingTreeAddNewColmun(RelatingTree,ColumnName);
					CatRelatingTree(RelatingTree,dce.RelatingTree);
					return dce.Value; 
				}
			}

			// Columns with no expression, or whose expression did not depend on the changing
			// column, are recorded and read from the row.
			RelatingTreeAddNewColmun(RelatingTree,ColumnName);
			return GetDataColumnTokenValue(ColumnName);
		}

		/// <summary>
		/// 取数据列令牌值（仅在取数据列值函数（GetDataColumnValue）中调用）
		/// </summary>
		/// <param name="ColumnName"></param>
		/// <returns></returns>
		private object GetDataColumnTokenValue(string ColumnName)
		{
			// Reads from dccea.Row, turning DBNull into null; a missing column or absent event
			// args abort with the exception's message.
			try
			{
				if (dccea.Row[ColumnName].GetType() != typeof(DBNull))
					return dccea.Row[ColumnName];
				else
					return null;
			}
			catch (Exception e)
			{
				ErrorMessage =  e.Message;				
				setAbort();
				return null;						
			}
		}

		/// <summary>
		/// 树合并（只有一个集合元素）
		/// </summary>
		/// <param name="slRelatingTree">主树</param>
		/// <param name="ColmunName">合并树的元素</param>
		private void RelatingTreeAddNewColmun(ArrayList slRelatingTree,string ColmunName)
		{
			// Adds one name to the tree unless it is already there, which keeps the list free of
			// duplicates; null arguments are ignored.
			if (slRelatingTree == null || ColmunName == null)	return;
			if (slRelatingTree.Contains(ColmunName))	return;
			slRelatingTree.Add(ColmunName);
		}

		/// <summary>
		/// 树合并（集合合并）
		/// </summary>
		/// <param name="sl1">主树</param>
		/// <param name="sl2">合并树的集合</param>
		private void CatRelatingTree(ArrayList sl1,ArrayList sl2)
		{
			// Appends the names from sl2 that sl1 lacks, in sl2's order, so sl1 becomes the union
			// of both lists.
			if (sl1 == null || sl2 == null)	return;
			if (sl2.Count == 0)	return;
			foreach (object o in sl2)
			{
				if (!sl1.Contains(o))
				{
					sl1.Add(o);		
				}
			}
		}
#endregion
	}
}
