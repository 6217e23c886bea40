// Stand-in for SQL Server: listens on 127.0.0.1 and speaks TDS 7.4 to System.Data.SqlClient (PRELOGIN without
// encryption, LOGIN7 as sa, SQL batches, RPC requests, transaction requests and attention).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
	public sealed class SqlServerHost : IDisposable
	{
		internal const string ServerName = "SQLSTANDIN";
		internal const string Version = "SQL Server stand-in 11.0.2100 on SQLite";
		internal readonly object Lock = new object();
		internal readonly Storage Storage;
		internal readonly string Password;
		readonly int m_Port;
		TcpListener m_Listener;
		readonly List<Session> m_Sessions = new List<Session>();

		public SqlServerHost(string dataDirectory, int port, string saPassword)
		{
			Storage = new Storage(dataDirectory);
			m_Port = port;
			Password = saPassword == null ? "" : saPassword;
		}

		public void Start()
		{
			// Only loopback connections are accepted, unlike SQL Server, which can listen on any
			// address it is configured for.
			m_Listener = new TcpListener(IPAddress.Loopback, m_Port);
			m_Listener.Start();
			Thread t = new Thread(Accept);
			t.IsBackground = true;
			t.Start();
		}

		void Accept()
		{
			while (true)
			{
				TcpClient client;
				try { client = m_Listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				Session s = new Session(this, client);
				lock (m_Sessions) m_Sessions.Add(s);
				Thread t = new Thread(s.Run);
				t.IsBackground = true;
				t.Start();
			}
		}

		internal void Ended(Session s) { lock (m_Sessions) m_Sessions.Remove(s); }

		public void Stop()
		{
			if (m_Listener != null) m_Listener.Stop();
			m_Listener = null;
			List<Session> all;
			lock (m_Sessions) all = new List<Session>(m_Sessions);
			foreach (Session s in all) s.Close();
			lock (Lock) Storage.CloseAll();
		}

		public void Dispose() { Stop(); }
	}

	/// One client connection: TDS packets in, TDS packets out; the SQL work is in Session's other part.
	internal partial class Session
	{
		readonly SqlServerHost m_Host;
		readonly TcpClient m_Client;
		readonly NetworkStream m_Stream;
		int m_PacketSize = 4096, m_NextPacketSize;
		long m_TranId;

		public Session(SqlServerHost host, TcpClient client)
		{
			m_Host = host;
			m_Client = client;
			m_Stream = client.GetStream();
		}

		public void Close() { try { m_Client.Close(); } catch (Exception) { } }

		public void Run()
		{
			try
			{
				int type, status;
				byte[] msg;
				while (Read(out type, out status, out msg))
				{
					TdsWriter w = new TdsWriter();
					if (type == 0x12) { PreLogin(); continue; }
					if (type == 0x10)
					{
						bool ok;
						lock (m_Host.Lock) ok = Login(w, msg);
						Send(w);
						if (!ok) break;
						m_PacketSize = m_NextPacketSize;
						continue;
					}
					if ((status & 0x18) != 0) m_Db = m_LoginDb;
					if (type == 0x06) { w.Done(0xFD, TdsWriter.Attn, 0, 0); Send(w); continue; }
					// All SQL work of all sessions runs one at a time under the host's single
					// lock, while SQL Server runs sessions concurrently.
					lock (m_Host.Lock)
					{
						try
						{
							TdsReader r = new TdsReader(msg, 0);
							r.P = r.I32();
							if (type == 0x01) RunBatch(w, Encoding.Unicode.GetString(msg, r.P, msg.Length - r.P), NewVars(), false);
							else if (type == 0x03) Rpc(w, r);
							else if (type == 0x0E) Transaction(w, r.U16());
							else throw new SqlError(4002, "The incoming tabular data stream (TDS) protocol stream is incorrect.");
						}
						catch (Exception e)
						{
							Fail(w, e);
						}
					}
					Send(w);
				}
			}
			catch (Exception) { }
			finally
			{
				Close();
				lock (m_Host.Lock) CloseConnections();
				m_Host.Ended(this);
			}
		}

		void Fail(TdsWriter w, Exception e)
		{
			SqlError se = e as SqlError;
			if (se == null) se = Translate(e);
			w.Message(0xAA, se.Number, 1, se.Class, se.Message);
			w.Done(0xFD, TdsWriter.Error, 0, 0);
		}

		bool Read(out int type, out int status, out byte[] msg)
		{
			MemoryStream ms = new MemoryStream();
			byte[] head = new byte[8];
			type = status = 0;
			msg = null;
			do
			{
				if (!Fill(head, 8)) return false;
				type = head[0]; status = head[1];
				int len = (head[2] << 8) | head[3];
				byte[] body = new byte[len - 8];
				if (!Fill(body, body.Length)) return false;
				ms.Write(body, 0, body.Length);
			} while ((status & 0x01) == 0);
			msg = ms.ToArray();
			return true;
		}

		bool Fill(byte[] buf, int n)
		{
			for (int got = 0; got < n; )
			{
				int k = m_Stream.Read(buf, got, n - got);
				if (k <= 0) return false;
				got += k;
			}
			return true;
		}

		void Send(TdsWriter w) { w.Finish(); Send(0x04, w.Ms.ToArray()); }

		void Send(int type, byte[] data)
		{
			int max = m_PacketSize - 8, at = 0, id = 1;
			do
			{
				int n = Math.Min(max, data.Length - at);
				byte[] p = new byte[n + 8];
				p[0] = (byte)type; p[1] = (byte)(at + n >= data.Length ? 1 : 0);
				p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = (byte)id++;
				Array.Copy(data, at, p, 8, n);
				m_Stream.Write(p, 0, p.Length);
				at += n;
			} while (at < data.Length);
		}

		void PreLogin()
		{
			// VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID (empty), MARS, then the terminator.
			byte[] r = new byte[26 + 9];
			int[] tokens = { 0, 1, 2, 3, 4 }, lens = { 6, 1, 1, 0, 1 };
			int off = 26, at = 0;
			for (int i = 0; i < 5; i++)
			{
				r[at++] = (byte)tokens[i]; r[at++] = (byte)(off >> 8); r[at++] = (byte)off; r[at++] = 0; r[at++] = (byte)lens[i];
				off += lens[i];
			}
			r[at++] = 0xFF;
			byte[] data = { 11, 0, 0x08, 0x34, 0, 0, 2, 0, 0 };
			Array.Copy(data, 0, r, 26, data.Length);
			Send(0x04, r);
		}

		bool Login(TdsWriter w, byte[] m)
		{
			TdsReader r = new TdsReader(m, 0);
			int size = BitConverter.ToInt32(m, 8);
			string user = Field(m, 40), db = Field(m, 68);
			r.P = BitConverter.ToUInt16(m, 44);
			byte[] pw = r.Take(BitConverter.ToUInt16(m, 46) * 2);
			for (int i = 0; i < pw.Length; i++) { int b = pw[i] ^ 0xA5; pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4)); }
			// Only the sa login with the configured password can connect; SQL Server also accepts
			// other SQL logins and Windows authentication.
			bool ok = string.Compare(user, "sa", true) == 0 && Encoding.Unicode.GetString(pw) == m_Host.Password;
			if (db == "") db = "master";
			if (ok && !m_Host.Storage.Exists(db))
			{
				w.Message(0xAA, 4060, 1, 11, "Cannot open database \"" + db + "\" requested by the login. The login failed.");
				ok = false;
			}
			if (!ok)
			{
				w.Message(0xAA, 18456, 1, 14, "Login failed for user '" + user + "'.");
				w.Done(0xFD, TdsWriter.Error, 0, 0);
				return false;
			}
			try { Conn(db); }
			catch (Exception e) { Fail(w, e); return false; }
			m_Db = m_LoginDb = db;
			w.EnvChange(1, db, "master");
			w.EnvChangeBytes(7, ColType.Collation, new byte[0]);
			w.Token(0xAD, delegate(TdsWriter t)
			{
				t.B(1); t.B(0x74); t.B(0); t.B(0); t.B(4);
				t.BVarChar("Microsoft SQL Server"); t.B(11); t.B(0); t.B(0x08); t.B(0x34);
			});
			if (size < 512 || size > 32767) size = 4096;
			w.EnvChange(4, size.ToString(), m_PacketSize.ToString());
			w.Done(0xFD, 0, 0, 0);
			m_NextPacketSize = size;
			return true;
		}

		static string Field(byte[] m, int at)
		{
			return Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
		}

		void Transaction(TdsWriter w, int request)
		{
			byte[] id = BitConverter.GetBytes(m_TranId);
			// Only begin (5), commit (7) and rollback (8) are handled, so a save-transaction
			// request gets error 4002 here, which SQL Server would carry out.
			switch (request)
			{
				case 5:
					Sqlite("BEGIN");
					id = BitConverter.GetBytes(++m_TranId);
					w.EnvChangeBytes(8, id, new byte[0]);
					break;
				case 7: Sqlite("COMMIT"); w.EnvChangeBytes(9, new byte[0], id); break;
				case 8: Sqlite("ROLLBACK"); w.EnvChangeBytes(10, new byte[0], id); break;
				default: throw new SqlError(4002, "Transaction request " + request + " is not supported.");
			}
			w.Done(0xFD, 0, 0, 0);
		}

		void Rpc(TdsWriter w, TdsReader r)
		{
			int len = r.U16();
			// Of the procedure IDs a client may send instead of a name, only 10 gets a name here;
			// any other ID gives an empty name, while SQL Server runs each of its built-in
			// procedures.
			string name = len == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.Unicode(len);
			r.U16();
			List<RpcParam> ps = new List<RpcParam>();
			while (!r.Eof && r.B() != 0xFF) { r.P--; ps.Add(r.Param()); }
			Dictionary<string, object> outs = NewVars();
			int status = 0;
			if (string.Compare(name, "sp_executesql", true) == 0)
			{
				Dictionary<string, object> vars = NewVars();
				for (int i = 2; i < ps.Count; i++) vars[ps[i].Name] = ps[i].Value;
				RunBatch(w, Convert.ToString(ps[0].Value), vars, true);
				outs = vars;
			}
			else
			{
				List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
				foreach (RpcParam p in ps) args.Add(new KeyValuePair<string, object>(p.Name, p.Value));
				status = RunProc(w, name, args, outs);
			}
			w.B(0x79); w.I32(status);
			for (int i = 0; i < ps.Count; i++)
			{
				if (!ps[i].Output) continue;
				object v;
				if (!outs.TryGetValue(ps[i].Name, out v)) v = ps[i].Value;
				ColType ct = ps[i].Type;
				w.B(0xAC); w.U16(i); w.BVarChar(ps[i].Name); w.B(1); w.I32(0); w.U16(1);
				ct.WriteInfo(w);
				ct.WriteValue(w, Coerce(v, ct.NetType));
			}
			w.Done(0xFE, 0, 0, 0);
		}
	}
}
