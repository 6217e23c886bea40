// Stand-in for SQL Server: turns the T-SQL the project sends into SQLite statements (tokens, statement
// splitting, TOP, [names], N'' strings, dbo., getdate(), @@IDENTITY/@@VERSION, identity columns, datetime columns).
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>
	/// Turns T-SQL text into SQLite text in three passes. Tokenize cuts a batch into Tok values,
	/// and each one keeps its kind, its text, its start offset and whether whitespace or a comment
	/// came before it. Split groups these tokens into statements. ToSqlite rewrites one statement's
	/// tokens, and Emit joins them back into text, putting identifiers in double quotes and strings
	/// in single quotes.
	/// </summary>
	internal enum TK { Word, Ident, Str, Num, Var, Op }

	internal class Tok
	{
		public TK K;
		public string T;
		public bool Sp;
		public int Pos;
		public Tok(TK k, string t, bool sp, int pos) { K = k; T = t; Sp = sp; Pos = pos; }
		public bool Is(string word) { return K == TK.Word && string.Compare(T, word, true) == 0; }
		public string Lower { get { return T.ToLowerInvariant(); } }
	}

	internal class Translator
	{
		public static List<Tok> Tokenize(string s)
		{
			List<Tok> list = new List<Tok>();
			int i = 0, n = s.Length;
			bool sp = false;
			while (i < n)
			{
				char c = s[i];
				int start = i;
				if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
				if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; sp = true; continue; }
				if (c == '/' && i + 1 < n && s[i + 1] == '*')
				{
					int e = s.IndexOf("*/", i + 2);
					i = e < 0 ? n : e + 2; sp = true; continue;
				}
				if (c == '[' || c == '"')
				{
					char close = c == '[' ? ']' : '"';
					StringBuilder sb = new StringBuilder();
					i++;
					while (i < n)
					{
						if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
						sb.Append(s[i++]);
					}
					list.Add(new Tok(TK.Ident, sb.ToString(), sp, start));
				}
				else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
				{
					if (c != '\'') i++;
					StringBuilder sb = new StringBuilder();
					i++;
					while (i < n)
					{
						if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
						sb.Append(s[i++]);
					}
					list.Add(new Tok(TK.Str, sb.ToString(), sp, start));
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
				{
					while (i < n && (char.IsDigit(s[i]) || s[i] == '.' || ((s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')))) i += (s[i] == 'e' || s[i] == 'E') ? 2 : 1;
					list.Add(new Tok(TK.Num, s.Substring(start, i - start), sp, start));
				}
				else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
				{
					i++;
					if (c == '@' && i < n && s[i] == '@') i++;
					while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
					list.Add(new Tok(c == '@' ? TK.Var : TK.Word, s.Substring(start, i - start), sp, start));
				}
				else
				{
					string two = i + 1 < n ? s.Substring(i, 2) : "";
					if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "==") i += 2; else i++;
					list.Add(new Tok(TK.Op, s.Substring(start, i - start), sp, start));
				}
				sp = false;
			}
			return list;
		}

		static readonly string[] Starters = { "select", "insert", "update", "delete", "create", "use", "backup", "restore", "exec", "execute", "set", "return" };

		/// Splits a batch into statements at ';' and where a statement keyword starts a new statement at depth 0.
		/// CREATE PROCEDURE takes the rest of the batch as its body.
		public static List<List<Tok>> Split(List<Tok> toks)
		{
			List<List<Tok>> res = new List<List<Tok>>();
			List<Tok> cur = new List<Tok>();
			int depth = 0;
			for (int i = 0; i < toks.Count; i++)
			{
				Tok t = toks[i];
				if (cur.Count >= 2 && cur[0].Is("create") && (cur[1].Is("proc") || cur[1].Is("procedure")))
				{
					cur.Add(t); continue;
				}
				if (t.K == TK.Op && t.T == ";" && depth == 0) { if (cur.Count > 0) res.Add(cur); cur = new List<Tok>(); continue; }
				if (t.K == TK.Op && t.T == "(") depth++;
				if (t.K == TK.Op && t.T == ")") depth--;
				if (depth == 0 && cur.Count > 0 && t.K == TK.Word && Array.IndexOf(Starters, t.Lower) >= 0 && StartsHere(cur, t))
				{
					res.Add(cur); cur = new List<Tok>();
				}
				cur.Add(t);
			}
			if (cur.Count > 0) res.Add(cur);
			return res;
		}

		static bool StartsHere(List<Tok> cur, Tok t)
		{
			string first = cur[0].Lower, w = t.Lower;
			Tok prev = cur[cur.Count - 1];
			if (prev.Is("on") || prev.Is("for")) return false;
			if (w == "select") return !(first == "insert" || first == "create" || prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect"));
			if (w == "set") return first != "update";
			if (w == "exec" || w == "execute") return first != "insert";
			if (w == "delete" || w == "update" || w == "insert") return first != "create";
			return true;
		}

		public static string Emit(List<Tok> toks)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Tok t in toks)
			{
				if (t.Sp && sb.Length > 0) sb.Append(' ');
				if (t.K == TK.Ident) sb.Append('"').Append(t.T.Replace("\"", "\"\"")).Append('"');
				else if (t.K == TK.Str) sb.Append('\'').Append(t.T.Replace("'", "''")).Append('\'');
				else sb.Append(t.T);
			}
			return sb.ToString();
		}

		public static string Quote(string s) { return "'" + s.Replace("'", "''") + "'"; }

		static List<Tok> Parse(string s) { List<Tok> l = Tokenize(s); foreach (Tok t in l) t.Sp = true; return l; }

		/// Rewrites one statement's tokens from T-SQL to SQLite.
		public static string ToSqlite(List<Tok> src)
		{
			List<Tok> o = new List<Tok>();
			bool createTable = src.Count > 1 && src[0].Is("create") && src[1].Is("table");
			for (int i = 0; i < src.Count; i++)
			{
				Tok t = src[i];
				Tok next = i + 1 < src.Count ? src[i + 1] : null;
				bool call = next != null && next.K == TK.Op && next.T == "(";
				if ((t.Is("dbo") || (t.K == TK.Ident && t.T.ToLowerInvariant() == "dbo")) && next != null && next.T == ".")
				{
					if (i + 2 < src.Count) src[i + 2] = new Tok(src[i + 2].K, src[i + 2].T, t.Sp || src[i + 2].Sp, src[i + 2].Pos);
					i++; continue;
				}
				if (t.K == TK.Var && t.T.StartsWith("@@"))
				{
					string v = t.T.ToLowerInvariant();
					// Any @@ variable other than @@IDENTITY and @@VERSION becomes NULL in this
					// stub, whereas SQL Server returns that variable's value.
					string r = v == "@@identity" ? "last_insert_rowid()" : v == "@@version" ? Quote(SqlServerHost.Version) : "NULL";
					Add(o, r, t.Sp); continue;
				}
				if (t.Is("getdate") && call) { Add(o, "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", t.Sp); i += 2; continue; }
				if (t.Is("top") && o.Count > 0 && (o[o.Count - 1].Is("select") || o[o.Count - 1].Is("distinct")) && next != null)
				{
					List<Tok> n = new List<Tok>();
					int j = i + 1;
					if (next.T == "(") { int d = 0; do { if (src[j].T == "(") d++; if (src[j].T == ")") d--; n.Add(src[j]); j++; } while (d > 0 && j < src.Count); }
					else { n.Add(next); j++; }
					// A PERCENT after TOP is dropped here, so TOP n PERCENT becomes LIMIT n rows,
					// whereas SQL Server returns n percent of the rows.
					if (j < src.Count && src[j].Is("percent")) j++;
					// LIMIT goes where this SELECT ends: at the closing bracket of its level or the end.
					int d2 = 0, end = j;
					for (; end < src.Count; end++)
					{
						if (src[end].T == "(") d2++;
						if (src[end].T == ")") { if (d2 == 0) break; d2--; }
					}
					List<Tok> copy = new List<Tok>(src);
					copy.InsertRange(end, new Tok[] { new Tok(TK.Word, "LIMIT", true, 0) });
					copy.InsertRange(end + 1, n);
					copy.RemoveRange(i, j - i);
					src = copy; i--; continue;
				}
				o.Add(t);
				if (createTable && (t.Is("datetime") || t.Is("smalldatetime"))) Add(o, "COLLATE __date", true);
			}
			if (createTable) Identity(o);
			return Emit(o);
		}

		static void Add(List<Tok> o, string sql, bool sp)
		{
			List<Tok> l = Parse(sql);
			l[0].Sp = sp;
			o.AddRange(l);
		}

		/// A column declared IDENTITY becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT; any other primary key
		/// of the table becomes UNIQUE, as SQLite allows one primary key.
		static void Identity(List<Tok> o)
		{
			int id = o.FindIndex(delegate(Tok t) { return t.Is("identity"); });
			if (id < 0) return;
			int end = id + 1;
			// The seed and increment in IDENTITY(seed, increment) are skipped, so numbering
			// follows SQLite's AUTOINCREMENT from 1, whereas SQL Server starts at the seed and
			// steps by the increment.
			if (end < o.Count && o[end].T == "(") { while (end < o.Count && o[end].T != ")") end++; end++; }
			int start = id - 1, depth = 0;
			for (; start > 0; start--)
			{
				if (o[start].T == ")") depth++;
				if (o[start].T == "(") { if (depth == 0) break; depth--; }
				if (o[start].T == "," && depth == 0) break;
			}
			// start is the ',' or '(' before the column; start + 1 is its name; the type follows up to IDENTITY.
			o.RemoveRange(start + 2, end - start - 2);
			for (int i = 0; i < o.Count; i++)
				if (o[i].Is("primary") && i + 1 < o.Count && o[i + 1].Is("key")) { o[i] = new Tok(TK.Word, "UNIQUE", true, 0); o.RemoveAt(i + 1); }
			o.InsertRange(start + 2, Parse("INTEGER PRIMARY KEY AUTOINCREMENT"));
		}
	}
}
