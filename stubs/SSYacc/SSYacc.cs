// Stand-in for the Visual Parse++ parser runtime (SSYacc, SSYaccTable, SSYaccStackElement):
// an LR parser whose LALR(1) tables are built once from readable productions and yacc-style
// precedence declarations; reduce(production, size) is called for every production.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 语法表：产生式 "编号 左部 -> 右部符号 ... [%prec 记号]"（右部为空即空产生式），第一条的左部是开始符号；
/// 只在右部出现的符号是终结符，名字同词法表的记号名；error 是出错恢复记号。
/// 优先级每行 "left|right|nonassoc 记号 ..."，由低到高。移进/规约冲突按优先级解决，解决不了的冲突抛出异常。
/// 同一文法（同一个产生式数组）的分析表只造一次。
/// </summary>
public class SSYaccTable
{
	private static Hashtable s_Built = new Hashtable();

	internal Dictionary<string, int> m_Symbols = new Dictionary<string, int>();
	internal List<string> m_Names = new List<string>();
	internal List<bool> m_IsTerm = new List<bool>();
	internal List<int> m_Lhs = new List<int>();
	internal List<int[]> m_Rhs = new List<int[]>();
	internal List<int> m_Number = new List<int>();
	internal List<int> m_Prec = new List<int>();
	internal Dictionary<int, int> m_TermPrec = new Dictionary<int, int>();
	internal Dictionary<int, string> m_TermAssoc = new Dictionary<int, string>();
	/// <summary>动作：>0 移进到状态 值-1；&lt;0 按产生式 -值-1 规约（产生式 0 即接受）；0 出错</summary>
	internal List<Dictionary<int, int>> m_Action = new List<Dictionary<int, int>>();
	internal List<Dictionary<int, int>> m_Goto = new List<Dictionary<int, int>>();
	internal int m_End, m_Error;

	public SSYaccTable(string[] productions, string[] precedence)
	{
		SSYaccTable built;
		lock (s_Built)
		{
			built = (SSYaccTable)s_Built[productions];
			if (built == null)
			{
				built = new SSYaccTable();
				built.Build(productions, precedence);
				s_Built[productions] = built;
			}
		}
		m_Symbols = built.m_Symbols; m_Names = built.m_Names; m_IsTerm = built.m_IsTerm;
		m_Lhs = built.m_Lhs; m_Rhs = built.m_Rhs; m_Number = built.m_Number;
		m_Action = built.m_Action; m_Goto = built.m_Goto; m_End = built.m_End; m_Error = built.m_Error;
	}

	private SSYaccTable() {}

	/// <summary>终结符号（不在文法中为 -1）</summary>
	internal int Terminal(string name)
	{
		int s;
		if (name != null && m_Symbols.TryGetValue(name, out s) && m_IsTerm[s]) return s;
		return -1;
	}

	private int Symbol(string name, bool isTerm)
	{
		int s;
		if (m_Symbols.TryGetValue(name, out s)) return s;
		m_Symbols[name] = m_Names.Count;
		m_Names.Add(name);
		m_IsTerm.Add(isTerm);
		return m_Names.Count - 1;
	}

	private void Build(string[] productions, string[] precedence)
	{
		List<string[]> rules = new List<string[]>();
		Dictionary<string, bool> lhsNames = new Dictionary<string, bool>();
		foreach (string p in productions)
		{
			string[] w = p.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length < 3 || w[2] != "->") throw new ArgumentException("产生式格式不对：" + p);
			rules.Add(w);
			lhsNames[w[1]] = true;
		}
		m_End = Symbol("$end", true);
		m_Error = Symbol("error", true);
		int accept = Symbol("$accept", false);
		foreach (string n in lhsNames.Keys) Symbol(n, false);
		for (int level = 0; level < precedence.Length; level++)
		{
			string[] w = precedence[level].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 1; i < w.Length; i++)
			{
				int t = Symbol(w[i], true);
				m_TermPrec[t] = level + 1;
				m_TermAssoc[t] = w[0];
			}
		}
		// 产生式 0：$accept -> 开始符号
		m_Lhs.Add(accept); m_Rhs.Add(new int[] { m_Symbols[rules[0][1]] }); m_Number.Add(0); m_Prec.Add(0);
		foreach (string[] w in rules)
		{
			List<int> rhs = new List<int>();
			int prec = 0, explicitPrec = 0;
			for (int i = 3; i < w.Length; i++)
			{
				if (w[i] == "%prec")
				{
					explicitPrec = m_TermPrec[m_Symbols[w[++i]]];
					continue;
				}
				int s = Symbol(w[i], !lhsNames.ContainsKey(w[i]));
				rhs.Add(s);
				if (m_TermPrec.ContainsKey(s)) prec = m_TermPrec[s];
			}
			m_Lhs.Add(m_Symbols[w[1]]); m_Rhs.Add(rhs.ToArray()); m_Number.Add(int.Parse(w[0]));
			m_Prec.Add(explicitPrec > 0 ? explicitPrec : prec);
		}
		BuildTables();
	}

	private bool[] m_Nullable;
	private List<HashSet<int>> m_First = new List<HashSet<int>>();

	/// <summary>
	/// LALR(1)：LR(1) 项目集按核心合并，向前看集合扩大时重算其后继，直到不再变化
	/// </summary>
	private void BuildTables()
	{
		int n = m_Names.Count;
		m_Nullable = new bool[n];
		for (int s = 0; s < n; s++)
		{
			m_First.Add(new HashSet<int>());
			if (m_IsTerm[s]) m_First[s].Add(s);
		}
		bool changed = true;
		while (changed)
		{
			changed = false;
			for (int p = 0; p < m_Lhs.Count; p++)
			{
				int a = m_Lhs[p];
				bool all = true;
				foreach (int s in m_Rhs[p])
				{
					if (s != a)
					{
						int before = m_First[a].Count;
						m_First[a].UnionWith(m_First[s]);
						if (m_First[a].Count != before) changed = true;
					}
					if (!m_Nullable[s]) { all = false; break; }
				}
				if (all && !m_Nullable[a]) m_Nullable[a] = changed = true;
			}
		}

		List<Dictionary<int, HashSet<int>>> kernels = new List<Dictionary<int, HashSet<int>>>();
		List<Dictionary<int, int>> trans = new List<Dictionary<int, int>>();
		Dictionary<string, int> byCore = new Dictionary<string, int>();
		List<bool> queued = new List<bool>();
		Queue<int> work = new Queue<int>();
		Dictionary<int, HashSet<int>> k0 = new Dictionary<int, HashSet<int>>();
		k0[0] = new HashSet<int>();
		k0[0].Add(m_End);
		kernels.Add(k0); trans.Add(new Dictionary<int, int>()); byCore["0"] = 0; queued.Add(true); work.Enqueue(0);
		while (work.Count > 0)
		{
			int st = work.Dequeue();
			queued[st] = false;
			Dictionary<int, Dictionary<int, HashSet<int>>> next = new Dictionary<int, Dictionary<int, HashSet<int>>>();
			foreach (KeyValuePair<int, HashSet<int>> it in Closure(kernels[st]))
			{
				int p = it.Key >> 8, d = it.Key & 255;
				if (d >= m_Rhs[p].Length) continue;
				Dictionary<int, HashSet<int>> k;
				if (!next.TryGetValue(m_Rhs[p][d], out k)) next[m_Rhs[p][d]] = k = new Dictionary<int, HashSet<int>>();
				HashSet<int> la;
				if (!k.TryGetValue(it.Key + 1, out la)) k[it.Key + 1] = la = new HashSet<int>();
				la.UnionWith(it.Value);
			}
			foreach (KeyValuePair<int, Dictionary<int, HashSet<int>>> e in next)
			{
				List<int> core = new List<int>(e.Value.Keys);
				core.Sort();
				string key = string.Join(",", core);
				int t;
				if (byCore.TryGetValue(key, out t))
				{
					bool grown = false;
					foreach (KeyValuePair<int, HashSet<int>> it in e.Value)
					{
						int before = kernels[t][it.Key].Count;
						kernels[t][it.Key].UnionWith(it.Value);
						if (kernels[t][it.Key].Count != before) grown = true;
					}
					if (grown && !queued[t]) { queued[t] = true; work.Enqueue(t); }
				}
				else
				{
					t = kernels.Count;
					kernels.Add(e.Value); trans.Add(new Dictionary<int, int>()); byCore[key] = t; queued.Add(true); work.Enqueue(t);
				}
				trans[st][e.Key] = t;
			}
		}

		for (int st = 0; st < kernels.Count; st++)
		{
			Dictionary<int, int> act = new Dictionary<int, int>();
			Dictionary<int, int> go = new Dictionary<int, int>();
			foreach (KeyValuePair<int, int> e in trans[st])
			{
				if (m_IsTerm[e.Key]) act[e.Key] = e.Value + 1;
				else go[e.Key] = e.Value;
			}
			foreach (KeyValuePair<int, HashSet<int>> it in Closure(kernels[st]))
			{
				int p = it.Key >> 8;
				if ((it.Key & 255) < m_Rhs[p].Length) continue;
				foreach (int a in it.Value) SetReduce(st, act, a, p);
			}
			m_Action.Add(act);
			m_Goto.Add(go);
		}
	}

	/// <summary>
	/// LR(1) 闭包：项目（产生式 &lt;&lt; 8 | 点的位置）到向前看集合
	/// </summary>
	private Dictionary<int, HashSet<int>> Closure(Dictionary<int, HashSet<int>> kernel)
	{
		Dictionary<int, HashSet<int>> c = new Dictionary<int, HashSet<int>>();
		Stack<int> work = new Stack<int>();
		foreach (KeyValuePair<int, HashSet<int>> it in kernel)
		{
			c[it.Key] = new HashSet<int>(it.Value);
			work.Push(it.Key);
		}
		while (work.Count > 0)
		{
			int item = work.Pop();
			int[] rhs = m_Rhs[item >> 8];
			int d = item & 255;
			if (d >= rhs.Length || m_IsTerm[rhs[d]]) continue;
			HashSet<int> f = new HashSet<int>();
			bool nullable = true;
			for (int i = d + 1; i < rhs.Length && nullable; i++)
			{
				f.UnionWith(m_First[rhs[i]]);
				nullable = m_Nullable[rhs[i]];
			}
			if (nullable) f.UnionWith(c[item]);
			for (int q = 0; q < m_Lhs.Count; q++)
			{
				if (m_Lhs[q] != rhs[d]) continue;
				HashSet<int> la;
				bool isNew = !c.TryGetValue(q << 8, out la);
				if (isNew) c[q << 8] = la = new HashSet<int>();
				int before = la.Count;
				la.UnionWith(f);
				if (isNew || la.Count != before) work.Push(q << 8);
			}
		}
		return c;
	}

	/// <summary>
	/// 填规约动作；与移进冲突时按 yacc 的规则用优先级和结合性解决
	/// </summary>
	private void SetReduce(int st, Dictionary<int, int> act, int a, int p)
	{
		int old;
		if (!act.TryGetValue(a, out old)) { act[a] = -p - 1; return; }
		if (old == -p - 1) return;
		if (old > 0 && m_Prec[p] > 0 && m_TermPrec.ContainsKey(a))
		{
			int tp = m_TermPrec[a];
			if (m_Prec[p] > tp || (m_Prec[p] == tp && m_TermAssoc[a] == "left")) act[a] = -p - 1;
			else if (m_Prec[p] == tp && m_TermAssoc[a] == "nonassoc") act[a] = 0;
			return;
		}
		throw new InvalidOperationException("文法冲突：状态" + st + "遇到" + m_Names[a] + "时"
			+ (old > 0 ? "可移进" : "可按产生式" + m_Number[-old - 1] + "规约") + "，又可按产生式" + m_Number[p] + "规约");
	}
}

/// <summary>
/// 值栈元素
/// </summary>
public class SSYaccStackElement
{
	private SSLexLexeme m_Lexeme;
	public SSLexLexeme lexeme() { return m_Lexeme; }
	public void setLexeme(SSLexLexeme lexeme) { m_Lexeme = lexeme; }
}

/// <summary>
/// LR 语法分析器：移进时用 stackElement() 造元素并放入词素，规约时调用 reduce(产生式编号, 右部长度)，
/// 其返回值成为左部的元素。语法错误时 wasError() 为真，并按含 error 记号的产生式恢复；setAbort() 使分析停止。
/// </summary>
public class SSYacc
{
	private SSYaccTable m_Table;
	private SSLex m_Lex;
	private List<int> m_States = new List<int>();
	private List<SSYaccStackElement> m_Elements = new List<SSYaccStackElement>();
	private int m_Base;
	private bool m_Error, m_Abort;
	private SSLexLexeme m_Lexeme;
	private int m_Token;

	public SSYacc(SSYaccTable table, SSLex lex)
	{
		m_Table = table;
		m_Lex = lex;
	}

	public virtual SSYaccStackElement stackElement() { return new SSYaccStackElement(); }
	public virtual SSYaccStackElement reduce(int prod, int size) { return stackElement(); }
	/// <summary>正在规约的产生式右部第 k 个（从 0 起）元素</summary>
	public SSYaccStackElement elementFromProduction(int k) { return m_Elements[m_Base + k]; }
	public bool wasError() { return m_Error; }
	public bool wasAborted() { return m_Abort; }
	public void setAbort() { m_Abort = true; }

	public void parse()
	{
		m_States.Clear();
		m_Elements.Clear();
		Push(0, null);
		Next();
		while (!m_Abort)
		{
			int act = Action(m_Token);
			if (act > 0)
			{
				Push(act - 1, m_Lexeme);
				Next();
			}
			else if (act < 0)
			{
				int p = -act - 1;
				if (p == 0) return;
				int size = m_Table.m_Rhs[p].Length;
				m_Base = m_Elements.Count - size;
				SSYaccStackElement se = reduce(m_Table.m_Number[p], size);
				if (se == null) se = stackElement();
				m_States.RemoveRange(m_Base, size);
				m_Elements.RemoveRange(m_Base, size);
				m_States.Add(m_Table.m_Goto[m_States[m_States.Count - 1]][m_Table.m_Lhs[p]]);
				m_Elements.Add(se);
			}
			else if (!Recover()) return;
		}
	}

	private int Action(int token)
	{
		int act;
		if (token >= 0 && m_Table.m_Action[m_States[m_States.Count - 1]].TryGetValue(token, out act)) return act;
		return 0;
	}

	private void Push(int state, SSLexLexeme lexeme)
	{
		SSYaccStackElement se = null;
		if (lexeme != null)
		{
			se = stackElement();
			se.setLexeme(lexeme);
		}
		m_States.Add(state);
		m_Elements.Add(se);
	}

	private void Next()
	{
		m_Lexeme = m_Lex.nextLexeme();
		m_Token = m_Lexeme == null ? m_Table.m_End : m_Table.Terminal(m_Lex.table().tokenName(m_Lexeme.token()));
	}

	/// <summary>
	/// 出错恢复：退栈到能移进 error 的状态，移进 error，再丢弃记号直到有动作可做
	/// </summary>
	private bool Recover()
	{
		m_Error = true;
		while (m_States.Count > 0 && Action(m_Table.m_Error) <= 0)
		{
			m_States.RemoveAt(m_States.Count - 1);
			m_Elements.RemoveAt(m_Elements.Count - 1);
		}
		if (m_States.Count == 0) return false;
		Push(Action(m_Table.m_Error) - 1, m_Lexeme == null ? new SSLexLexeme("", -1) : m_Lexeme);
		while (Action(m_Token) == 0)
		{
			if (m_Lexeme == null) return false;
			Next();
		}
		return true;
	}
}
