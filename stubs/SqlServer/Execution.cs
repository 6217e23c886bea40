// Stand-in for SQL Server: runs a session's T-SQL on SQLite (USE, CREATE DATABASE, BACKUP, RESTORE,
// stored procedures, SET variables, transactions) and sends results as typed TDS result sets.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	internal partial class Session
	{
		string m_Db, m_LoginDb;
		bool m_FmtOnly;
		int m_Return;
		readonly Dictionary<string, SqliteConnection> m_Conns = new Dictionary<string, SqliteConnection>();

		static Dictionary<string, object> NewVars() { return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); }

		SqliteConnection Conn(string db, bool create = false)
		{
			SqliteConnection c;
			string key = db.ToLowerInvariant();
			if (create || !m_Conns.TryGetValue(key, out c) || c.State != ConnectionState.Open) m_Conns[key] = c = m_Host.Storage.Open(db, create);
			return c;
		}

		void CloseConnections()
		{
			foreach (SqliteConnection c in m_Conns.Values) try { c.Close(); } catch (Exception) { }
			m_Conns.Clear();
		}

		void Sqlite(string sql) { Storage.Exec(Conn(m_Db), sql); }

		static SqlError Translate(Exception e)
		{
			string m = e.Message.Replace("SQLite error", "").Trim();
			Match x = Regex.Match(m, "no such table: (?:\\w+\\.)?(.*)");
			if (x.Success) return new SqlError(208, "Invalid object name '" + x.Groups[1].Value.Trim() + "'.");
			x = Regex.Match(m, "no such column: (.*)");
			if (x.Success) return new SqlError(207, "Invalid column name '" + x.Groups[1].Value.Trim() + "'.");
			if (m.Contains("UNIQUE constraint")) return new SqlError(2627, "Violation of PRIMARY KEY or UNIQUE constraint: " + m);
			if (m.Contains("NOT NULL constraint")) return new SqlError(515, "Cannot insert the value NULL: " + m);
			// Any other SQLite failure is reported as error 102, a number SQL Server keeps for
			// syntax errors, so constraint or type failures outside the cases above read as syntax
			// errors.
			return new SqlError(e is SqliteException ? 102 : 50000, m);
		}

		/// Runs every statement of a batch (or procedure body); statements inside an RPC or procedure end with
		/// DONEINPROC, those of a client batch with DONE. Stops at RETURN.
		void RunBatch(TdsWriter w, string sql, Dictionary<string, object> vars, bool inProc)
		{
			// A SqlError or SQLite failure in any statement leaves the rest of the batch unrun,
			// while SQL Server goes on after statement-level errors such as a 2627 key violation.
			foreach (List<Tok> st in Translator.Split(Translator.Tokenize(sql)))
				if (!Statement(w, st, sql, vars, inProc ? 0xFF : 0xFD)) break;
		}

		static string Name(List<Tok> st, int i)
		{
			if (i + 2 < st.Count && st[i + 1].T == "." && (st[i].T.ToLowerInvariant() == "dbo")) i += 2;
			if (i >= st.Count) throw new SqlError(102, "Incorrect syntax near the end of the statement.");
			return st[i].T;
		}

		static int Find(List<Tok> st, string word, int from)
		{
			for (int i = from; i < st.Count; i++) if (st[i].Is(word)) return i;
			return -1;
		}

		bool Statement(TdsWriter w, List<Tok> st, string src, Dictionary<string, object> vars, int done)
		{
			string w0 = st[0].Lower, w1 = st.Count > 1 ? st[1].Lower : "";
			if (w0 == "use")
			{
				string db = Name(st, 1), old = m_Db;
				Conn(db);
				m_Db = db;
				w.EnvChange(1, db, old);
			}
			else if (w0 == "create" && w1 == "database") Conn(Name(st, 2), true);
			else if (w0 == "create" && (w1 == "proc" || w1 == "procedure")) CreateProc(st, src);
			else if (w0 == "create" && w1 == "table")
			{
				Query(w, st, vars, done);
				DateTriggers(Name(st, 2));
				return true;
			}
			else if (w0 == "backup") Backup(st, vars);
			else if (w0 == "restore") Restore(st, vars);
			else if (w0 == "exec" || w0 == "execute") Exec(w, st, vars);
			else if (w0 == "set")
			{
				// SET NOCOUNT and other options besides FMTONLY are accepted and ignored here,
				// while SQL Server applies them; SET @var also skips the declaration check behind
				// SQL Server's error 137.
				if (st[1].K == TK.Var) vars[st[1].T] = Eval(st.GetRange(3, st.Count - 3), vars);
				else if (w1 == "fmtonly") m_FmtOnly = st.Count > 2 && st[2].Is("on");
			}
			else if (w0 == "return")
			{
				m_Return = st.Count > 1 ? Convert.ToInt32(Eval(st.GetRange(1, st.Count - 1), vars)) : 0;
				return false;
			}
			else
			{
				Query(w, st, vars, done);
				return true;
			}
			if (w0 != "exec" && w0 != "execute") w.Done(done, 0, 0, 0);
			return true;
		}

		SqliteCommand Command(List<Tok> st, Dictionary<string, object> vars, string sql)
		{
			SqliteCommand cmd = Conn(m_Db).CreateCommand();
			cmd.CommandText = sql;
			List<string> seen = new List<string>();
			foreach (Tok t in st)
			{
				if (t.K != TK.Var || t.T.StartsWith("@@") || seen.Contains(t.T)) continue;
				object v;
				if (!vars.TryGetValue(t.T, out v)) throw new SqlError(137, "Must declare the scalar variable \"" + t.T + "\".");
				seen.Add(t.T);
				cmd.Parameters.Add(new SqliteParameter(t.T, ToSqlite(v)));
			}
			return cmd;
		}

		internal static object ToSqlite(object v)
		{
			if (v == null || v is DBNull) return DBNull.Value;
			if (v is bool) return (bool)v ? 1L : 0L;
			if (v is Guid) return v.ToString();
			if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			if (v is decimal) return decimal.Truncate((decimal)v) == (decimal)v && Math.Abs((decimal)v) < long.MaxValue ? (object)(long)(decimal)v : (double)(decimal)v;
			if (v is byte || v is short || v is int) return Convert.ToInt64(v);
			if (v is float) return Convert.ToDouble(v);
			return v;
		}

		object Eval(List<Tok> expr, Dictionary<string, object> vars)
		{
			using (SqliteCommand cmd = Command(expr, vars, "SELECT " + Translator.ToSqlite(expr)))
			{
				object v = cmd.ExecuteScalar();
				return v == null ? DBNull.Value : v;
			}
		}

		void Query(TdsWriter w, List<Tok> st, Dictionary<string, object> vars, int done)
		{
			string w0 = st[0].Lower;
			int cmdCode = w0 == "select" ? 0xC1 : w0 == "insert" ? 0xC3 : w0 == "delete" ? 0xC4 : w0 == "update" ? 0xC5 : 0;
			if (m_FmtOnly && cmdCode != 0xC1) { w.Done(done, 0, 0, 0); return; }
			using (SqliteCommand cmd = Command(st, vars, Translator.ToSqlite(st)))
			using (SqliteDataReader r = cmd.ExecuteReader())
			{
				if (r.FieldCount > 0) { w.Done(done, TdsWriter.Count, 0xC1, Rows(w, r, TextCasts(st))); return; }
				int n = r.RecordsAffected;
				if (cmdCode >= 0xC3) w.Done(done, TdsWriter.Count, cmdCode, n < 0 ? 0 : n); else w.Done(done, 0, 0, 0);
			}
		}

		static string Q(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

		/// A value written into a datetime or smalldatetime column is stored as a date: triggers after INSERT and
		/// UPDATE put it in the ISO text of ToSqlite (Storage.DateFunction); the column's collation compares dates.
		void DateTriggers(string table)
		{
			string set = "";
			using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM pragma_table_info(@t) WHERE type LIKE '%datetime%'", Conn(m_Db)))
			{
				cmd.Parameters.Add(new SqliteParameter("@t", table));
				using (SqliteDataReader r = cmd.ExecuteReader())
					while (r.Read()) set += (set == "" ? "" : ", ") + Q(r.GetString(0)) + " = __date(" + Q(r.GetString(0)) + ")";
			}
			if (set == "") return;
			foreach (string e in new string[] { "INSERT", "UPDATE" })
				Sqlite("CREATE TRIGGER " + Q("__date_" + e + "_" + table) + " AFTER " + e + " ON " + Q(table) + " BEGIN UPDATE " + Q(table) + " SET " + set + " WHERE rowid = new.rowid; END");
		}

		/// Which items of a SELECT's list are CAST(... AS a character type): those are text, whatever they hold.
		static List<bool> TextCasts(List<Tok> st)
		{
			List<bool> text = new List<bool>();
			int depth = 0, start = 1;
			string type = "";
			for (int i = 1; st[0].Is("select") && i < st.Count && !(depth == 0 && st[i].Is("from")); i++)
			{
				if (st[i].T == "(") depth++;
				else if (st[i].T == ")") depth--;
				else if (depth == 0 && st[i].T == ",") { text.Add(type.Contains("char") || type.Contains("text")); type = ""; start = i + 1; }
				else if (depth == 1 && st[i].Is("as") && st[start].Is("cast") && i + 1 < st.Count) type = st[i + 1].Lower;
			}
			text.Add(type.Contains("char") || type.Contains("text"));
			return text;
		}

		static readonly Regex DateText = new Regex(@"^\d{4}-\d\d-\d\d( \d\d:\d\d(:\d\d(\.\d+)?)?)?$");

		/// Sends one result set: the TDS type of each column comes from its declared SQLite type and its values.
		long Rows(TdsWriter w, SqliteDataReader r, List<bool> text)
		{
			int n = r.FieldCount;
			List<object[]> rows = new List<object[]>();
			while (!m_FmtOnly && r.Read())
			{
				object[] row = new object[n];
				for (int i = 0; i < n; i++)
				{
					if (r.IsDBNull(i)) { row[i] = DBNull.Value; continue; }
					try { row[i] = r.GetValue(i); } catch (Exception) { row[i] = r.GetString(i); }
				}
				rows.Add(row);
			}
			List<ColType> types = new List<ColType>();
			List<string> names = new List<string>();
			for (int i = 0; i < n; i++)
			{
				string decl = (r.GetDataTypeName(i) ?? "").ToLowerInvariant();
				names.Add(r.GetName(i));
				types.Add(Column(decl, r.GetFieldType(i), rows, i, i < text.Count && text[i]));
			}
			w.ColMetadata(types, names);
			foreach (object[] row in rows)
			{
				w.B(0xD1);
				for (int i = 0; i < n; i++) types[i].WriteValue(w, row[i]);
			}
			return rows.Count;
		}

		static ColType Column(string decl, Type field, List<object[]> rows, int i, bool text)
		{
			Type t = null;
			bool mixed = false, numeric = true, big = decl.Contains("text") || decl.Contains("image");
			int scale = 0;
			foreach (object[] row in rows)
			{
				object v = row[i];
				if (v is DBNull) continue;
				if (t != null && v.GetType() != t) mixed = true;
				t = v.GetType();
				if (!(v is long || v is int || v is short || v is byte || v is double || v is float || v is decimal)) numeric = false;
				if (v is decimal) scale = Math.Max(scale, (decimal.GetBits((decimal)v)[3] >> 16) & 0xFF);
				if ((v is string && ((string)v).Length > 4000) || (v is byte[] && ((byte[])v).Length > 8000)) big = true;
			}
			if (mixed) t = numeric ? typeof(double) : typeof(string);
			// A column with no non-null values and no declared type, such as an expression over an
			// empty result, is sent as int here, while SQL Server sends the expression's own type.
			if (t == null) t = decl == "" ? typeof(int) : field != typeof(object) ? field : decl.Contains("date") || decl.Contains("time") ? typeof(DateTime) : decl.Contains("money") ? typeof(decimal) : typeof(string);
			if (t == typeof(object)) t = typeof(string);
			// A plain string literal that reads as a date is sent as datetime here unless it is
			// CAST to a character type, whereas SQL Server sends it as varchar.
			if (t == typeof(string) && (decl.Contains("date") || decl.Contains("time") || (decl == "" && rows.Count > 0 && !text)))
			{
				bool dates = true;
				foreach (object[] row in rows)
				{
					DateTime d;
					if (!(row[i] is DBNull) && !(DateText.IsMatch(Convert.ToString(row[i])) && DateTime.TryParse(Convert.ToString(row[i]), CultureInfo.InvariantCulture, DateTimeStyles.None, out d))) dates = false;
				}
				if (dates) t = typeof(DateTime);
			}
			if (t == typeof(long) && !decl.Contains("bigint"))
			{
				t = typeof(int);
				foreach (object[] row in rows) if (row[i] is long && ((long)row[i] > int.MaxValue || (long)row[i] < int.MinValue)) t = typeof(long);
			}
			if (t == typeof(decimal))
			{
				Match m = Regex.Match(decl, @"\(\s*\d+\s*,\s*(\d+)\s*\)");
				scale = m.Success ? int.Parse(m.Groups[1].Value) : decl.Contains("money") ? 4 : scale;
			}
			ColType ct = ColType.For(t, scale, big);
			foreach (object[] row in rows) row[i] = Coerce(row[i], ct.NetType);
			return ct;
		}

		static object Coerce(object v, Type t)
		{
			if (v == null || v is DBNull || v.GetType() == t) return v;
			if (t == typeof(string)) return v is byte[] ? Convert.ToBase64String((byte[])v) : Convert.ToString(v, CultureInfo.InvariantCulture);
			if (t == typeof(DateTime) && v is string) return DateTime.Parse((string)v, CultureInfo.InvariantCulture);
			if (t == typeof(Guid)) return new Guid(Convert.ToString(v));
			if (t == typeof(byte[])) return v is string ? System.Text.Encoding.UTF8.GetBytes((string)v) : v;
			if (t == typeof(bool) && v is string) return ((string)v) == "1" || string.Compare((string)v, "true", true) == 0;
			return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}

		static object Typed(object v, string type)
		{
			if (v is DBNull || v == null) return DBNull.Value;
			if (type.Contains("int") || type.StartsWith("bit")) return Convert.ToInt64(v, CultureInfo.InvariantCulture);
			// Decimal, numeric and money parameter values become double here, so they lose the
			// exact decimal value SQL Server keeps.
			if (type.Contains("float") || type.Contains("real") || type.Contains("dec") || type.Contains("numeric") || type.Contains("money")) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
			if (type.Contains("char") || type.Contains("text")) return Convert.ToString(v, CultureInfo.InvariantCulture);
			return v;
		}

		/// CREATE PROCEDURE name @a type [= default] [OUTPUT], ... AS body: kept in __procedures of the database.
		void CreateProc(List<Tok> st, string src)
		{
			string name = Name(st, 2);
			int i = st[3].T == "." ? 5 : 3, a = Find(st, "as", i);
			if (a < 0) throw new SqlError(156, "Incorrect syntax near the keyword 'PROCEDURE'.");
			List<string> ps = new List<string>();
			for (; i < a; i++)
			{
				if (st[i].K != TK.Var) continue;
				int j = i + 1, depth = 0, eq = -1;
				bool output = false;
				for (; j < a; j++)
				{
					if (st[j].T == "(") depth++;
					if (st[j].T == ")") { if (depth == 0) break; depth--; }
					if (depth == 0 && st[j].T == ",") break;
					if (depth == 0 && st[j].T == "=") eq = j;
					if (st[j].Is("output") || st[j].Is("out")) output = true;
				}
				int typeEnd = eq > 0 ? eq : j;
				for (int k = i + 1; k < typeEnd; k++) if (st[k].Is("output") || st[k].Is("out")) { typeEnd = k; break; }
				string def = "";
				if (eq > 0) { int e = eq + 1; while (e < j && !st[e].Is("output") && !st[e].Is("out")) e++; def = Translator.Emit(st.GetRange(eq + 1, e - eq - 1)); }
				ps.Add(st[i].T + "\t" + Translator.Emit(st.GetRange(i + 1, typeEnd - i - 1)) + "\t" + def + "\t" + (output ? "1" : "0"));
				i = j;
			}
			SqliteConnection c = Conn(m_Db);
			using (SqliteCommand cmd = new SqliteCommand("SELECT count(*) FROM __procedures WHERE name = @n", c))
			{
				cmd.Parameters.Add(new SqliteParameter("@n", name));
				if (Convert.ToInt32(cmd.ExecuteScalar()) > 0) throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
			}
			Storage.Exec(c, "INSERT INTO __procedures(name, params, body) VALUES(@n, @p, @b)", "@n", name, "@p", string.Join("\n", ps.ToArray()), "@b", src.Substring(st[a].Pos + 2));
		}

		/// EXEC [@status =] name [@p =] value [OUTPUT], ... inside a batch.
		void Exec(TdsWriter w, List<Tok> st, Dictionary<string, object> vars)
		{
			int i = 1;
			string statusVar = null;
			if (st.Count > 2 && st[1].K == TK.Var && st[2].T == "=") { statusVar = st[1].T; i = 3; }
			string name = Name(st, i);
			i += st[i].T.ToLowerInvariant() == "dbo" && i + 1 < st.Count && st[i + 1].T == "." ? 3 : 1;
			List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
			Dictionary<string, string> outVars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			while (i < st.Count)
			{
				string pname = "";
				if (st[i].K == TK.Var && i + 1 < st.Count && st[i + 1].T == "=") { pname = st[i].T; i += 2; }
				int j = i, depth = 0;
				for (; j < st.Count; j++)
				{
					if (st[j].T == "(") depth++;
					if (st[j].T == ")") depth--;
					if (depth == 0 && st[j].T == ",") break;
				}
				int end = j;
				if (end - 1 > i && (st[end - 1].Is("output") || st[end - 1].Is("out"))) { end--; if (st[i].K == TK.Var) outVars[pname == "" ? "#" + args.Count : pname] = st[i].T; }
				args.Add(new KeyValuePair<string, object>(pname, Eval(st.GetRange(i, end - i), vars)));
				i = j + 1;
			}
			Dictionary<string, object> outs = NewVars();
			int status = RunProc(w, name, args, outs);
			foreach (KeyValuePair<string, string> o in outVars) { object v; if (outs.TryGetValue(o.Key, out v)) vars[o.Value] = v; }
			if (statusVar != null) vars[statusVar] = (long)status;
			w.B(0x79); w.I32(status);
			w.Done(0xFE, 0, 0, 0);
		}

		/// Runs a stored procedure: binds arguments (by name, or by position) to its parameters, runs the body,
		/// and hands back output parameters by the caller's names. Returns the RETURN status.
		int RunProc(TdsWriter w, string name, List<KeyValuePair<string, object>> args, Dictionary<string, object> outs)
		{
			if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name.Substring(4);
			Dictionary<string, object> vars = NewVars();
			if (string.Compare(name, "sp_pkeys", true) == 0)
			{
				vars["@t"] = args.Count > 0 ? args[0].Value : DBNull.Value;
				foreach (KeyValuePair<string, object> a in args) if (string.Compare(a.Key, "@table_name", true) == 0) vars["@t"] = a.Value;
				// Unlike SQL Server's sp_pkeys, TABLE_OWNER is always dbo here and PK_NAME is
				// built from the table name rather than read from the key constraint.
				RunBatch(w, "select null as TABLE_QUALIFIER, 'dbo' as TABLE_OWNER, @t as TABLE_NAME, name as COLUMN_NAME, pk as KEY_SEQ, 'PK_' || @t as PK_NAME from pragma_table_info(@t) where pk > 0 order by pk", vars, true);
				return 0;
			}
			string ps = null, body = null;
			using (SqliteCommand cmd = new SqliteCommand("SELECT params, body FROM __procedures WHERE name = @n", Conn(m_Db)))
			{
				cmd.Parameters.Add(new SqliteParameter("@n", name));
				using (SqliteDataReader r = cmd.ExecuteReader()) if (r.Read()) { ps = r.GetString(0); body = r.GetString(1); }
			}
			if (body == null) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
			string[] decl = ps == "" ? new string[0] : ps.Split('\n');
			for (int k = 0; k < decl.Length; k++)
			{
				string[] p = decl[k].Split('\t');
				object v = null;
				bool found = false;
				// An argument named for no parameter, or positional arguments beyond the parameter
				// list, are ignored here, while SQL Server rejects them with errors 8145 and 8144.
				foreach (KeyValuePair<string, object> a in args)
					if (string.Compare(a.Key, p[0], true) == 0) { v = a.Value; found = true; }
				if (!found && k < args.Count && args[k].Key == "") { v = args[k].Value; found = true; }
				if (!found && p[2] != "") { v = Eval(Translator.Tokenize(p[2]), vars); found = true; }
				// An OUTPUT parameter with no default that is not supplied gets null here; SQL
				// Server raises error 201 for it like any other parameter.
				if (!found && p[3] != "1") throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '" + p[0] + "', which was not supplied.");
				vars[p[0]] = Typed(v, p[1].ToLowerInvariant());
			}
			m_Return = 0;
			RunBatch(w, body, vars, true);
			for (int k = 0; k < decl.Length; k++)
			{
				string[] p = decl[k].Split('\t');
				if (p[3] != "1") continue;
				outs[p[0]] = vars[p[0]];
				outs["#" + k] = vars[p[0]];
			}
			return m_Return;
		}

		/// BACKUP DATABASE|LOG db TO DISK = 'file' [WITH DIFFERENTIAL, NAME = '...', INIT, ...]
		void Backup(List<Tok> st, Dictionary<string, object> vars)
		{
			string db = Name(st, 2);
			string file = Storage.NormPath(Option(st, "disk", vars, null));
			int with = Find(st, "with", 3);
			bool diff = with > 0 && Find(st, "differential", with) > 0, init = with > 0 && (Find(st, "init", with) > 0 || Find(st, "format", with) > 0);
			string name = with > 0 ? Option(st, "name", vars, "") : "";
			// DIFFERENTIAL and LOG only change the type recorded in msdb; the same Storage.Backup
			// copy is taken either way, while SQL Server writes only changed data or the log for
			// them.
			string type = st[1].Is("log") ? "L" : diff ? "I" : "D";
			DateTime start = DateTime.Now;
			long size;
			int position = m_Host.Storage.Backup(Conn(db), file, init, out size);
			SqliteConnection msdb = Conn("msdb");
			Storage.Exec(msdb, "INSERT INTO backupmediafamily(family_sequence_number, physical_device_name) VALUES(1, @f)", "@f", file);
			Storage.Exec(msdb, "INSERT INTO backupset(media_set_id, name, type, backup_start_date, backup_finish_date, position, backup_size, database_name)" +
				" VALUES(last_insert_rowid(), @n, @t, @s, @e, @p, @z, @d)", "@n", name, "@t", type, "@s", ToSqlite(start), "@e", ToSqlite(DateTime.Now), "@p", position, "@z", size, "@d", db);
		}

		/// RESTORE DATABASE|LOG db FROM DISK = 'file' [WITH FILE = n, RECOVERY|NORECOVERY, REPLACE, MOVE ...]
		void Restore(List<Tok> st, Dictionary<string, object> vars)
		{
			if (!st[1].Is("database") && !st[1].Is("log")) throw new SqlError(102, "Incorrect syntax near '" + st[1].T + "'.");
			string db = Name(st, 2);
			string file = Storage.NormPath(Option(st, "disk", vars, null));
			// Only FILE is read from the WITH options; NORECOVERY, REPLACE and MOVE change nothing
			// here, unlike SQL Server, where NORECOVERY leaves the database in restoring state.
			int position = Convert.ToInt32(Option(st, "file", vars, "1"));
			m_Conns.Remove(db.ToLowerInvariant());
			m_Host.Storage.Restore(db, file, position);
		}

		/// The value after "word =" in a BACKUP/RESTORE statement.
		string Option(List<Tok> st, string word, Dictionary<string, object> vars, string missing)
		{
			for (int i = 0; i + 2 < st.Count; i++)
				if (st[i].Is(word) && st[i + 1].T == "=")
				{
					Tok v = st[i + 2];
					if (v.K == TK.Var) return Convert.ToString(vars[v.T]);
					return v.T;
				}
			if (missing == null) throw new SqlError(102, "Incorrect syntax: " + word.ToUpperInvariant() + " = value expected.");
			return missing;
		}
	}
}
