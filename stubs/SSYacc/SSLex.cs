// Stand-in for the Visual Parse++ lexer runtime (SSLex, SSLexTable, SSLexStringConsumer, SSLexLexeme):
// a scanner driven by a table of token patterns (regular expressions), longest match first,
// ties won by the pattern listed first, white space skipped between tokens.
using System;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// 词法表：记号名与其正则表达式，成对列出（正则为 null 即照记号名原样匹配）。
/// 记号号 = 记号在表中的序号。
/// </summary>
public class SSLexTable
{
	private static Hashtable s_Compiled = new Hashtable();
	internal string[] m_Names;
	internal Regex[] m_Patterns;

	public SSLexTable(string[] tokens)
	{
		lock (s_Compiled)
		{
			SSLexTable built = (SSLexTable)s_Compiled[tokens];
			if (built == null)
			{
				built = this;
				m_Names = new string[tokens.Length / 2];
				m_Patterns = new Regex[m_Names.Length];
				for (int i = 0; i < m_Names.Length; i++)
				{
					m_Names[i] = tokens[2 * i];
					string p = tokens[2 * i + 1];
					if (p == null) p = Regex.Escape(m_Names[i]);
					m_Patterns[i] = new Regex("\\G(?:" + p + ")");
				}
				s_Compiled[tokens] = built;
			}
			m_Names = built.m_Names;
			m_Patterns = built.m_Patterns;
		}
	}

	/// <summary>记号号对应的记号名（未知为 null）</summary>
	public string tokenName(int token)
	{
		return token >= 0 && token < m_Names.Length ? m_Names[token] : null;
	}
}

/// <summary>
/// 被扫描的字符串
/// </summary>
public class SSLexStringConsumer
{
	internal string m_Text;
	internal int m_Pos;
	public SSLexStringConsumer(string text)
	{
		m_Text = text == null ? "" : text;
	}
}

/// <summary>
/// 词素：文本与记号号
/// </summary>
public class SSLexLexeme
{
	private string m_Text;
	private int m_Token;
	public SSLexLexeme(string text, int token)
	{
		m_Text = text == null ? "" : text;
		m_Token = token;
	}
	public char[] lexeme() { return m_Text.ToCharArray(); }
	public int token() { return m_Token; }
	public override string ToString() { return m_Text; }
}

/// <summary>
/// 词法分析器：每次取下一个词素，到末尾返回 null；不认识的字符成为记号号 -1 的词素（语法分析报错）。
/// </summary>
public class SSLex
{
	private SSLexTable m_Table;
	private SSLexStringConsumer m_Consumer;

	public SSLex(SSLexTable table, SSLexStringConsumer consumer)
	{
		m_Table = table;
		m_Consumer = consumer;
	}

	public SSLexTable table() { return m_Table; }

	public virtual SSLexLexeme nextLexeme()
	{
		string text = m_Consumer.m_Text;
		int pos = m_Consumer.m_Pos;
		while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
		if (pos >= text.Length)
		{
			m_Consumer.m_Pos = pos;
			return null;
		}
		int best = -1, bestLen = 0;
		for (int i = 0; i < m_Table.m_Patterns.Length; i++)
		{
			Match m = m_Table.m_Patterns[i].Match(text, pos);
			if (m.Success && m.Length > bestLen)
			{
				best = i;
				bestLen = m.Length;
			}
		}
		if (best < 0) bestLen = 1;
		m_Consumer.m_Pos = pos + bestLen;
		return new SSLexLexeme(text.Substring(pos, bestLen), best);
	}
}
