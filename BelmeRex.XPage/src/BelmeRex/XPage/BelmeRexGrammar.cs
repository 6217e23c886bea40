/*
 * Declares the expression language as data. BelmeRexLexTable passes its token list to SSLexTable,
 * and BelmeRexYaccTable passes numbered productions and precedence levels to SSYaccTable.
 * BelmeRexLexClass pairs a lex table with a string consumer. During parsing,
 * BelmeRexYaccStackElement entries carry each reduced expression's Value and collect function
 * arguments in Param. Terminal names in the productions must match the token names of the lex
 * table exactly.
 */
using System;
using System.Collections;

namespace BelmeRex.XPage
{
	/// <summary>
	/// 表达式的词法表：记号名, 正则（null 即照记号名原样匹配）。
	/// 最长匹配优先，一样长时先列的优先（所以关键字列在标识符前面）；记号之间的空白跳过。
	/// </summary>
	public class BelmeRexLexTable : SSLexTable
	{
		/// <summary>
		/// Flat list of pairs: even index is the token name, odd index its pattern. Keywords such
		/// as and/or/true are case-insensitive through (?i:...), while Me, Parent, Forms and the
		/// other null-pattern names match only as written. Longest match decides cases like these:
		/// 2004-01-15 is one DATETIME rather than NUMBER 2004 then "-", 12M is a TIMESPAN (3 chars)
		/// rather than NUMBER 12, and Meter is an IDENT rather than Me followed by ter.
		/// </summary>
		private static readonly string[] Tokens = new string[]
		{
			";", null,		",", null,		"(", null,		")", null,
			"[", null,		"]", null,		"{", null,		"}", null,
			".", null,		"!", null,		"@", null,		"#", null,
			"+", null,		"-", null,		"*", null,		"/", null,		"%", null,
			">=", null,		"<=", null,		"!=", null,		">", null,		"<", null,		"=", null,
			"not", "(?i:not)",		"and", "(?i:and)",		"or", "(?i:or)",
			"null", "(?i:null)",	"true", "(?i:true)",	"false", "(?i:false)",
			"Me", null,		"Parent", null,		"Forms", null,		"Report", null,
			"DataSet", null,	"Count", null,		"Cols", null,
			"GetProperty", null,	"SetProperty", null,
			// 日期时间：2004-01-15、2004/1/15，可带时间 10:30 或 10:30:15
			"DATETIME", @"[0-9]{4}[-/][0-9]{1,2}[-/][0-9]{1,2}(\s+[0-9]{1,2}:[0-9]{1,2}(:[0-9]{1,2})?)?",
			// 时间片：数字后跟 Y M D h m s 之一（年 月 日 时 分 秒）
			"TIMESPAN", @"[0-9]+[YMDhms]",
			"NUMBER", @"[0-9]+(\.[0-9]+)?",
			"STRING", "\"[^\"]*\"",
			"STRING1", "'[^']*'",
			"IDENT", @"[\p{L}_][\p{L}\p{Nd}_]*",
		};

		public BelmeRexLexTable() : base(Tokens)
		{}
	}

	/// <summary>
	/// 表达式的词法分析器
	/// </summary>
	public class BelmeRexLexClass : SSLex
	{
		/// <summary>
		/// Adds no logic of its own; its behaviour comes from the table and consumer passed to the
		/// base class.
		/// </summary>
		public BelmeRexLexClass(BelmeRexLexTable table, SSLexStringConsumer consumer) : base(table, consumer)
		{}
	}

	/// <summary>
	/// 表达式的文法：编号即 BelmeRexYaccClass 的 BelmeRexYaccProd* 常量，reduce() 按编号求值。
	/// 终结符名同 BelmeRexLexTable 的记号名。
	/// </summary>
	public class BelmeRexYaccTable : SSYaccTable
	{
		/// <summary>
		/// Each entry reads "number lhs -&gt; symbols", and %prec names a level from Precedence.
		/// Rule 4 uses the yacc error token, so a bad statement is dropped up to its ";" and later
		/// statements still parse. Rule 73 allows an empty argument, as in f(1,,2).
		/// "!Customer.Text" matches rule 54, and "Cols['qty']" matches rule 58.
		/// </summary>
		private static readonly string[] Productions = new string[]
		{
			"1  start -> stmt",
			"2  start -> start stmt",
			"3  stmt -> expr ;",
			"4  stmt -> error ;",
			"5  expr -> - expr %prec UMINUS",
			"6  expr -> expr + expr",
			"7  expr -> expr - expr",
			"8  expr -> expr * expr",
			"9  expr -> expr / expr",
			"10 expr -> expr % expr",
			"11 expr -> ( expr )",
			"12 expr -> not expr",
			"13 expr -> expr and expr",
			"14 expr -> expr or expr",
			"15 expr -> expr > expr",
			"16 expr -> expr < expr",
			"17 expr -> expr = expr",
			"18 expr -> expr >= expr",
			"19 expr -> expr <= expr",
			"20 expr -> expr != expr",
			"21 expr -> object",
			"22 expr -> property",
			"22 expr -> simple",		// 不带点的单个标识符：页面自己的公共属性
			"23 expr -> function",
			"24 expr -> GetProperty ( expr , expr , expr )",
			"25 expr -> SetProperty ( expr , expr , expr , expr )",
			"26 expr -> NUMBER",
			"27 expr -> STRING",
			"28 expr -> STRING1",
			"29 expr -> boolean",
			"30 expr -> DATETIME",
			"31 expr -> TIMESPAN",
			"32 object -> Forms [ expr ]",
			"33 object -> Forms [ expr ] . DataSet",
			"34 object -> Forms [ expr ] . IDENT",
			"35 object -> Forms [ expr ] ! IDENT",
			"36 object -> Forms [ expr ] ! IDENT . IDENT",
			"37 object -> Forms [ expr ] . Count",
			"38 object -> Forms [ expr ] . Cols [ expr ]",
			"39 object -> Parent",
			"40 object -> Parent . DataSet",
			"41 object -> Parent . IDENT",
			"42 object -> Parent ! IDENT",
			"43 object -> Parent ! IDENT . IDENT",
			"44 object -> Parent . Count",
			"45 object -> Parent . Cols [ expr ]",
			"46 object -> Report . IDENT",
			"47 object -> Report ! IDENT",
			"48 object -> Report ! IDENT . IDENT",
			"49 object -> Me",
			"50 object -> DataSet",
			"51 object -> Me . IDENT",
			"52 object -> null",
			"53 object -> ! IDENT",
			"54 object -> ! IDENT . IDENT",
			"55 object -> @ IDENT",
			"56 object -> # IDENT",
			"57 object -> Count",
			"58 object -> Cols [ expr ]",
			"59 boolean -> true",
			"60 boolean -> false",
			"61 function -> funcname ( params )",
			"62 funcname -> asmname",
			"63 asmname -> { qname } qname",
			"64 funcname -> qname",
			"65 property -> { qname } qname",
			"66 property -> qname . IDENT",
			"67 qname -> qname . IDENT",
			"68 qname -> simple",
			"69 simple -> IDENT",
			"70 params -> params , param",
			"71 params -> param",
			"72 param -> expr",
			"73 param ->",
			"74 object -> [ NUMBER ] ! IDENT",
			"75 object -> [ NUMBER ] ! IDENT . IDENT",
			"76 object -> [ NUMBER ]",
			"77 object -> [ NUMBER ] . IDENT",
		};

		/// <summary>
		/// 优先级由低到高
		/// </summary>
		private static readonly string[] Precedence = new string[]
		{
			"left or",
			"left and",
			"right not",
			"left > < = >= <= !=",
			"left + -",
			"left * / %",
			"right UMINUS",
		};

		/// <summary>
		/// Later lines in Precedence bind tighter. So 1+2*3 reduces 2*3 first, "not Count &gt; 5"
		/// is not (Count &gt; 5), and "a &gt; b or c" is (a &gt; b) or c.
		/// </summary>
		public BelmeRexYaccTable() : base(Productions, Precedence)
		{}
	}

	/// <summary>
	/// 值栈元素：Value 是求得的值，Param 是函数的参数表
	/// </summary>
	public class BelmeRexYaccStackElement : SSYaccStackElement
	{
		public object Value = null;
		/// <summary>
		/// Each element gets its own list, so the argument lists of nested calls never share
		/// storage.
		/// </summary>
		public ArrayList Param = new ArrayList();
	}
}
