// Stand-in for SQL Server: its databases, one SQLite file each in the data folder, and its backup files
// (a zip holding one copy of the database per backup position).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	internal class Storage
	{
		readonly string m_Dir;
		readonly List<KeyValuePair<string, SqliteConnection>> m_Open = new List<KeyValuePair<string, SqliteConnection>>();

		const string Catalog =
			"CREATE TABLE IF NOT EXISTS __procedures(name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT);" +
			"CREATE TEMP VIEW sysobjects AS SELECT name AS name, rowid AS id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype," +
			" CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type FROM main.sqlite_master WHERE type IN ('table','view')" +
			" AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name <> '__procedures'" +
			" UNION ALL SELECT name, 1000000 + rowid, 'P', 'P' FROM main.__procedures;" +
			"CREATE TEMP VIEW syscolumns AS SELECT p.name AS name, o.id AS id, p.cid + 1 AS colid, p.type AS typename," +
			" 1 - p.\"notnull\" AS isnullable FROM sysobjects o JOIN pragma_table_info(o.name) p WHERE o.xtype IN ('U','V');";

		const string Msdb =
			"CREATE TABLE IF NOT EXISTS backupset(backup_set_id INTEGER PRIMARY KEY AUTOINCREMENT, media_set_id int, name nvarchar(128)," +
			" type char(1), backup_start_date datetime, backup_finish_date datetime, position int, backup_size bigint, database_name nvarchar(128));" +
			"CREATE TABLE IF NOT EXISTS backupmediafamily(media_set_id INTEGER PRIMARY KEY AUTOINCREMENT, family_sequence_number int," +
			" physical_device_name nvarchar(260));";

		public Storage(string dir) { m_Dir = Path.GetFullPath(NormPath(dir)); }

		/// __date(v): a date text, in any form DateTime.Parse reads with the invariant culture, as ToSqlite's ISO text;
		/// other values as they are.
		[SqliteFunction(Name = "__date", Arguments = 1, FuncType = FunctionType.Scalar)]
		internal class DateFunction : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				DateTime d;
				return args[0] is string && DateFunction.Parse((string)args[0], out d) ? Session.ToSqlite(d) : args[0];
			}

			internal static bool Parse(string s, out DateTime d) { return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d); }
		}

		/// Collation of datetime columns: two date texts compare as dates, anything else as text.
		[SqliteFunction(Name = "__date", FuncType = FunctionType.Collation)]
		internal class DateCollation : SqliteFunction
		{
			public override int Compare(string a, string b)
			{
				DateTime x, y;
				return DateFunction.Parse(a, out x) && DateFunction.Parse(b, out y) ? x.CompareTo(y) : string.CompareOrdinal(a, b);
			}
		}

		/// Backslash paths (as the project writes them) work on Unix: '\' becomes '/', doubled separators collapse.
		public static string NormPath(string p)
		{
			if (Path.DirectorySeparatorChar != '/') return p;
			p = p.Replace('\\', '/');
			while (p.Contains("//")) p = p.Replace("//", "/");
			return p;
		}

		public string FileOf(string db)
		{
			string name = db.ToLowerInvariant();
			foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
			return Path.Combine(m_Dir, name.Replace('\\', '_') + ".db");
		}

		/// master and msdb always exist; other databases once CREATE DATABASE or RESTORE DATABASE made their file.
		public bool Exists(string db)
		{
			string name = db.ToLowerInvariant();
			return name == "master" || name == "msdb" || File.Exists(FileOf(db));
		}

		public SqliteConnection Open(string db, bool create)
		{
			if (!create && !Exists(db))
				throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
			Directory.CreateDirectory(m_Dir);
			SqliteConnection c = new SqliteConnection("Data Source=" + FileOf(db) + ";Default Timeout=5");
			c.Open();
			Exec(c, (db.ToLowerInvariant() == "msdb" ? Msdb : "") + Catalog);
			m_Open.Add(new KeyValuePair<string, SqliteConnection>(db.ToLowerInvariant(), c));
			return c;
		}

		public static void Exec(SqliteConnection c, string sql, params object[] nameValues)
		{
			using (SqliteCommand cmd = c.CreateCommand())
			{
				cmd.CommandText = sql;
				for (int i = 0; i + 1 < nameValues.Length; i += 2) cmd.Parameters.Add(new SqliteParameter((string)nameValues[i], nameValues[i + 1]));
				cmd.ExecuteNonQuery();
			}
		}

		/// Closes every open connection to db (all sessions); each session opens a new one on its next use.
		public void Close(string db)
		{
			db = db == null ? null : db.ToLowerInvariant();
			for (int i = m_Open.Count - 1; i >= 0; i--)
			{
				if (db != null && m_Open[i].Key != db) continue;
				try { m_Open[i].Value.Close(); } catch (Exception) { }
				m_Open.RemoveAt(i);
			}
		}

		public void CloseAll() { Close(null); }

		/// Writes a copy of the database into the backup file at the next position; returns position and size.
		public int Backup(SqliteConnection c, string file, bool init, out long size)
		{
			string tmp = Path.Combine(m_Dir, "backup-" + Guid.NewGuid().ToString("N") + ".tmp");
			try
			{
				Exec(c, "VACUUM INTO " + Translator.Quote(tmp));
				size = new FileInfo(tmp).Length;
				if (init) File.Delete(file);
				using (FileStream fs = new FileStream(file, FileMode.OpenOrCreate))
				using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Update))
				{
					int position = zip.Entries.Count + 1;
					using (Stream s = zip.CreateEntry(position + ".db").Open())
					using (FileStream src = File.OpenRead(tmp))
						src.CopyTo(s);
					return position;
				}
			}
			finally { File.Delete(tmp); }
		}

		/// Brings the database back to the copy at that position of the backup file.
		public void Restore(string db, string file, int position)
		{
			if (!File.Exists(file)) throw new SqlError(3201, "Cannot open backup device '" + file + "'. Operating system error 2(The system cannot find the file specified.).");
			using (ZipArchive zip = ZipFile(file))
			{
				ZipArchiveEntry e = zip.GetEntry(position + ".db");
				if (e == null) throw new SqlError(3013, "RESTORE DATABASE is terminating abnormally. The backup set at position " + position + " of '" + file + "' does not exist.");
				Close(db);
				string target = FileOf(db);
				File.Delete(target + "-journal");
				using (Stream s = e.Open())
				using (FileStream fs = new FileStream(target, FileMode.Create))
					s.CopyTo(fs);
			}
		}

		static ZipArchive ZipFile(string file) { return new ZipArchive(File.OpenRead(file), ZipArchiveMode.Read); }
	}
}
