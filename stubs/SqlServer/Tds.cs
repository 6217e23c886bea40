// Stand-in for SQL Server: the TDS 7.4 pieces it answers with (tokens, typed column and parameter values)
// and the parameter values it reads from RPC requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
	/// The response being built: tokens written into memory, sent as packets by the session.
	internal class TdsWriter
	{
		public MemoryStream Ms = new MemoryStream();
		int m_LastDone = -1;

		public void B(int b) { Ms.WriteByte((byte)b); }
		public void U16(int v) { B(v); B(v >> 8); }
		public void I32(int v) { U16(v); U16(v >> 16); }
		public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
		public void Bytes(byte[] b) { Ms.Write(b, 0, b.Length); }
		public void BVarChar(string s) { B(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
		public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

		/// Writes a length-prefixed token: the body comes from fill, the USHORT length is patched afterwards.
		public void Token(int token, Action<TdsWriter> fill)
		{
			B(token);
			long at = Ms.Position;
			U16(0);
			fill(this);
			long end = Ms.Position;
			Ms.Position = at; U16((int)(end - at - 2)); Ms.Position = end;
		}

		public void EnvChange(int type, string newValue, string oldValue)
		{
			Token(0xE3, delegate(TdsWriter w) { w.B(type); w.BVarChar(newValue); w.BVarChar(oldValue); });
		}

		public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
		{
			Token(0xE3, delegate(TdsWriter w) { w.B(type); w.B(newValue.Length); w.Bytes(newValue); w.B(oldValue.Length); w.Bytes(oldValue); });
		}

		public void Message(int token, int number, int state, int cls, string text)
		{
			Token(token, delegate(TdsWriter w)
			{
				w.I32(number); w.B(state); w.B(cls);
				w.UsVarChar(text.Length > 4000 ? text.Substring(0, 4000) : text);
				w.BVarChar(SqlServerHost.ServerName); w.BVarChar(""); w.I32(1);
			});
		}

		public const int More = 0x01, Error = 0x02, Count = 0x10, Attn = 0x20;

		/// DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); written with "more" set, Finish clears it on the last.
		public void Done(int token, int status, int curCmd, long rows)
		{
			B(token);
			m_LastDone = (int)Ms.Position;
			U16(status | More); U16(curCmd); I64(rows);
		}

		public void Finish()
		{
			if (m_LastDone < 0) Done(0xFD, 0, 0, 0);
			byte[] buf = Ms.GetBuffer();
			buf[m_LastDone] = (byte)(buf[m_LastDone] & ~More);
		}

		public void ColMetadata(List<ColType> cols, List<string> names)
		{
			B(0x81); U16(cols.Count);
			for (int i = 0; i < cols.Count; i++)
			{
				I32(0); U16(0x0001 | 0x0004);
				cols[i].WriteInfo(this);
				BVarChar(names[i]);
			}
		}
	}

	/// A TDS data type chosen for a result column or an output parameter, and how its values are written.
	internal class ColType
	{
		public int Tds, Len, Scale;
		public ColType(int tds, int len) { Tds = tds; Len = len; }

		public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };

		public static ColType For(Type t, int scale, bool big)
		{
			if (t == typeof(int)) return new ColType(0x26, 4);
			if (t == typeof(long)) return new ColType(0x26, 8);
			if (t == typeof(short)) return new ColType(0x26, 2);
			if (t == typeof(byte)) return new ColType(0x26, 1);
			if (t == typeof(bool)) return new ColType(0x68, 1);
			if (t == typeof(double)) return new ColType(0x6D, 8);
			if (t == typeof(float)) return new ColType(0x6D, 4);
			if (t == typeof(decimal)) { ColType c = new ColType(0x6A, 17); c.Scale = scale; return c; }
			if (t == typeof(DateTime)) return new ColType(0x6F, 8);
			if (t == typeof(Guid)) return new ColType(0x24, 16);
			if (t == typeof(byte[])) return new ColType(0xA5, big ? 0xFFFF : 8000);
			return new ColType(0xE7, big ? 0xFFFF : 8000);
		}

		public Type NetType
		{
			get
			{
				switch (Tds)
				{
					case 0x26: return Len == 8 ? typeof(long) : Len == 2 ? typeof(short) : Len == 1 ? typeof(byte) : typeof(int);
					case 0x68: return typeof(bool);
					case 0x6D: return Len == 4 ? typeof(float) : typeof(double);
					case 0x6A: return typeof(decimal);
					case 0x6F: return typeof(DateTime);
					case 0x24: return typeof(Guid);
					case 0xA5: return typeof(byte[]);
					default: return typeof(string);
				}
			}
		}

		public void WriteInfo(TdsWriter w)
		{
			w.B(Tds);
			if (Tds == 0xA5 || Tds == 0xE7) w.U16(Len); else w.B(Len);
			// Precision is always sent as 38, whereas SQL Server reports the precision the column
			// or parameter was declared with.
			if (Tds == 0x6A) { w.B(38); w.B(Scale); }
			if (Tds == 0xE7) w.Bytes(Collation);
		}

		public void WriteValue(TdsWriter w, object v)
		{
			bool plp = Len == 0xFFFF;
			if (v == null || v is DBNull)
			{
				if (plp) w.I64(-1); else if (Tds == 0xA5 || Tds == 0xE7) w.U16(0xFFFF); else w.B(0);
				return;
			}
			if (Tds == 0xE7 || Tds == 0xA5)
			{
				byte[] b = Tds == 0xE7 ? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)) : (byte[])v;
				if (!plp) { w.U16(b.Length); w.Bytes(b); return; }
				w.I64(b.Length);
				if (b.Length > 0) { w.I32(b.Length); w.Bytes(b); }
				w.I32(0);
				return;
			}
			w.B(Len);
			switch (Tds)
			{
				case 0x26:
					long l = Convert.ToInt64(v);
					if (Len == 1) w.B((int)l); else if (Len == 2) w.U16((int)l); else if (Len == 4) w.I32((int)l); else w.I64(l);
					break;
				case 0x68: w.B(Convert.ToBoolean(v) ? 1 : 0); break;
				case 0x6D:
					if (Len == 4) w.Bytes(BitConverter.GetBytes(Convert.ToSingle(v)));
					else w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v)));
					break;
				case 0x6A:
					decimal d = Math.Round(Convert.ToDecimal(v), Scale);
					for (int i = 0; i < Scale; i++) d *= 10;
					w.B(d < 0 ? 0 : 1);
					int[] bits = decimal.GetBits(Math.Abs(decimal.Truncate(d)));
					w.I32(bits[0]); w.I32(bits[1]); w.I32(bits[2]); w.I32(0);
					break;
				case 0x6F:
					DateTime dt = (DateTime)v;
					int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
					int ticks = (int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
					if (ticks >= 25920000) { days++; ticks = 0; }
					w.I32(days); w.I32(ticks);
					break;
				case 0x24: w.Bytes(((Guid)v).ToByteArray()); break;
			}
		}
	}

	/// One RPC parameter as read from the request.
	internal class RpcParam
	{
		public string Name;
		public bool Output;
		public object Value;
		public ColType Type;
	}

	/// Reads the parameters of an RPC request (TYPE_INFO and value of each type SqlClient sends).
	internal class TdsReader
	{
		byte[] m_B;
		public int P;
		public TdsReader(byte[] b, int pos) { m_B = b; P = pos; }
		public bool Eof { get { return P >= m_B.Length; } }
		public int B() { return m_B[P++]; }
		public int U16() { int v = m_B[P] | (m_B[P + 1] << 8); P += 2; return v; }
		public int I32() { int v = BitConverter.ToInt32(m_B, P); P += 4; return v; }
		public long I64() { long v = BitConverter.ToInt64(m_B, P); P += 8; return v; }
		public byte[] Take(int n) { byte[] r = new byte[n]; Array.Copy(m_B, P, r, 0, n); P += n; return r; }
		public string Unicode(int chars) { string s = Encoding.Unicode.GetString(m_B, P, chars * 2); P += chars * 2; return s; }

		public RpcParam Param()
		{
			RpcParam p = new RpcParam();
			p.Name = Unicode(B());
			p.Output = (B() & 0x01) != 0;
			int t = B();
			int len = 0, scale = 0;
			byte[] coll = null;
			switch (t)
			{
				case 0x30: case 0x32: case 0x34: case 0x38: case 0x3A: case 0x3B: case 0x3C: case 0x3D: case 0x3E: case 0x7A: case 0x7F: case 0x1F:
					len = t == 0x1F ? 0 : (t == 0x30 || t == 0x32) ? 1 : t == 0x34 ? 2 : (t == 0x38 || t == 0x3A || t == 0x3B || t == 0x7A) ? 4 : 8;
					p.Value = len == 0 ? null : Fixed(t, Take(len), 0);
					p.Type = TypeOf(t, len, 0);
					return p;
				case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: len = B(); break;
				case 0x37: case 0x3F: case 0x6A: case 0x6C: len = B(); B(); scale = B(); break;
				case 0x28: break;
				case 0x29: case 0x2A: case 0x2B: scale = B(); break;
				case 0xA5: case 0xAD: len = U16(); break;
				case 0xA7: case 0xAF: case 0xE7: case 0xEF: len = U16(); coll = Take(5); break;
				case 0x22: case 0x23: case 0x63: len = I32(); if (t != 0x22) coll = Take(5); break;
				// Parameter types such as xml, sql_variant and table-valued parameters end here
				// with error 8009, though SQL Server accepts them.
				default: throw new SqlError(8009, "The incoming RPC request has an unsupported parameter type 0x" + t.ToString("X2") + ".");
			}
			p.Type = TypeOf(t, len, scale);
			byte[] data;
			if (len == 0xFFFF && (t == 0xA5 || t == 0xA7 || t == 0xE7)) data = Plp();
			else if (t == 0xA5 || t == 0xAD || t == 0xA7 || t == 0xAF || t == 0xE7 || t == 0xEF) { int n = U16(); data = n == 0xFFFF ? null : Take(n); }
			else if (t == 0x22 || t == 0x23 || t == 0x63) { int n = I32(); data = n < 0 ? null : Take(n); }
			else { int n = B(); data = n == 0 ? null : Take(n); }
			if (data == null) return p;
			switch (t)
			{
				case 0xE7: case 0xEF: case 0x63: p.Value = Encoding.Unicode.GetString(data); break;
				case 0xA7: case 0xAF: case 0x23: p.Value = CodePage(coll).GetString(data); break;
				case 0xA5: case 0xAD: case 0x22: p.Value = data; break;
				case 0x24: p.Value = new Guid(data); break;
				case 0x37: case 0x3F: case 0x6A: case 0x6C:
					byte[] m = new byte[16];
					Array.Copy(data, 1, m, 0, data.Length - 1);
					p.Value = new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), data[0] == 0, (byte)scale);
					break;
				case 0x28: p.Value = new DateTime(1, 1, 1).AddDays(Int(data, 0, 3)); break;
				case 0x29: case 0x2A: case 0x2B:
					int tl = data.Length - (t == 0x29 ? 0 : 3) - (t == 0x2B ? 2 : 0);
					long units = Int(data, 0, tl);
					for (int i = scale; i < 7; i++) units *= 10;
					DateTime day = t == 0x29 ? new DateTime(1900, 1, 1) : new DateTime(1, 1, 1).AddDays(Int(data, tl, 3));
					p.Value = day.AddTicks(units);
					break;
				default: p.Value = Fixed(t == 0x26 ? (data.Length == 1 ? 0x30 : data.Length == 2 ? 0x34 : data.Length == 4 ? 0x38 : 0x7F) : t == 0x68 ? 0x32 : t == 0x6D ? (data.Length == 4 ? 0x3B : 0x3E) : t == 0x6E ? (data.Length == 4 ? 0x7A : 0x3C) : (data.Length == 4 ? 0x3A : 0x3D), data, 0); break;
			}
			return p;
		}

		static long Int(byte[] d, int at, int n) { long v = 0; for (int i = n - 1; i >= 0; i--) v = (v << 8) | d[at + i]; return v; }

		static object Fixed(int t, byte[] d, int at)
		{
			switch (t)
			{
				case 0x30: return d[at];
				case 0x32: return d[at] != 0;
				case 0x34: return BitConverter.ToInt16(d, at);
				case 0x38: return BitConverter.ToInt32(d, at);
				case 0x7F: return BitConverter.ToInt64(d, at);
				case 0x3B: return BitConverter.ToSingle(d, at);
				case 0x3E: return BitConverter.ToDouble(d, at);
				case 0x7A: return BitConverter.ToInt32(d, at) / 10000m;
				case 0x3C: return (((long)BitConverter.ToInt32(d, at) << 32) | BitConverter.ToUInt32(d, at + 4)) / 10000m;
				case 0x3A: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, at)).AddMinutes(BitConverter.ToUInt16(d, at + 2));
				default: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, at + 4) / 0.3));
			}
		}

		/// The reply type for an output parameter: the same family as the type the client sent.
		static ColType TypeOf(int t, int len, int scale)
		{
			switch (t)
			{
				case 0x30: case 0x34: case 0x38: case 0x7F: return new ColType(0x26, len);
				case 0x26: return new ColType(0x26, len);
				case 0x32: case 0x68: return new ColType(0x68, 1);
				case 0x3B: case 0x3E: case 0x6D: return new ColType(0x6D, len);
				case 0x37: case 0x3F: case 0x6A: case 0x6C: return ColType.For(typeof(decimal), scale, false);
				case 0x3C: case 0x7A: case 0x6E: return ColType.For(typeof(decimal), 4, false);
				// Date, time, datetime2 and datetimeoffset parameters are all answered as
				// datetime, while SQL Server returns an output parameter in its declared type.
				case 0x3A: case 0x3D: case 0x6F: case 0x28: case 0x29: case 0x2A: case 0x2B: return new ColType(0x6F, 8);
				case 0x24: return new ColType(0x24, 16);
				case 0xA5: case 0xAD: case 0x22: return ColType.For(typeof(byte[]), 0, len == 0xFFFF || t == 0x22);
				default: return ColType.For(typeof(string), 0, len == 0xFFFF || t == 0x23 || t == 0x63);
			}
		}

		byte[] Plp()
		{
			long total = I64();
			if (total == -1) return null;
			MemoryStream ms = new MemoryStream();
			for (int n = I32(); n > 0; n = I32()) ms.Write(Take(n), 0, n);
			return ms.ToArray();
		}

		static Encoding CodePage(byte[] coll)
		{
			try { return Encoding.GetEncoding(new CultureInfo((coll[0] | (coll[1] << 8) | ((coll[2] & 0x0F) << 16))).TextInfo.ANSICodePage); }
			catch (Exception) { return Encoding.UTF8; }
		}
	}

	/// An error reported to the client as an ERROR token (SqlException on the client).
	internal class SqlError : Exception
	{
		public int Number, Class;
		public SqlError(int number, string message) : this(number, 16, message) { }
		public SqlError(int number, int cls, string message) : base(message) { Number = number; Class = cls; }
	}
}
