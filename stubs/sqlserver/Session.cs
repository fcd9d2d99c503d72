// Stand-in for Microsoft SQL Server: one client connection (PRELOGIN, LOGIN7, then SQL batches, RPC calls,
// transaction manager requests and attentions until the client goes away or is ended by rollback immediate).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlStandIn
{
	class Session
	{
		public readonly int Spid;
		public string App, Host, Login, LoginDb = "master";
		public DateTime LastOp = DateTime.Now;
		public bool Running;
		public readonly Sql Sql;
		readonly TcpClient tc;
		Wire w;
		long tranId;

		public Session (TcpClient c, int spid) { tc = c; Spid = spid; Sql = new Sql (this); }
		public string Db { get { return Sql.Db; } }
		public void Kill () { try { tc.Close (); } catch { } }

		public void Run ()
		{
			try
			{
				w = new Wire (tc.GetStream ());
				byte type, status;
				w.Read (out type, out status);
				if (type != 0x12) return;
				w.Send (4, PreloginReply ());
				Req r = new Req (w.Read (out type, out status));
				if (type != 0x10 || !DoLogin (r)) return;
				for (; ; )
				{
					byte[] b = w.Read (out type, out status);
					Tokens tk = new Tokens ();
					if (type == 6) { tk.Done (0xFD, 0x20, 0); w.Send (4, tk.Ms.ToArray ()); continue; }
					if ((status & 0x18) != 0) { Sql.Reset ((status & 0x10) == 0); tk.EnvChangeBin (18, new byte[0], new byte[0]); }
					Running = true; LastOp = DateTime.Now;
					try
					{
						r = new Req (b);
						r.SkipHeaders ();
						// Other request types, bulk load among them, get error 50000 here instead
						// of being carried out as SQL Server would.
						if (type == 1) Sql.Batch (r.Uni ((b.Length - r.P) / 2), tk);
						else if (type == 3) Sql.Rpc (r, tk);
						else if (type == 0x0E) Transaction (r, tk);
						else { tk.Message (false, 50000, 16, "request type " + type + " is not handled", "", 1); tk.Done (0xFD, 2, 0); }
					}
					finally { Running = false; }
					w.Send (4, tk.Ms.ToArray ());
				}
			}
			catch (Exception x) when (x is IOException || x is ObjectDisposedException || x is SocketException || x is InvalidOperationException) { }
			catch (Exception x) { Console.Error.WriteLine ("session {0}: {1}", Spid, x); }
			finally { Sql.Close (); Server.Remove (this); tc.Close (); }
		}

		static byte[] PreloginReply ()
		{
			// VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
			byte[] opt = { 0, 1, 2, 3, 4 }, len = { 6, 1, 1, 0, 1 };
			MemoryStream m = new MemoryStream ();
			int off = opt.Length * 5 + 1;
			for (int i = 0; i < opt.Length; i++)
			{
				m.WriteByte (opt[i]); m.WriteByte ((byte) (off >> 8)); m.WriteByte ((byte) off);
				m.WriteByte (0); m.WriteByte (len[i]); off += len[i];
			}
			m.WriteByte (0xFF);
			Version v = new Version (Server.Version);
			m.Write (new byte[] { (byte) v.Major, (byte) v.Minor, (byte) (v.Build >> 8), (byte) v.Build, 0, 0 }, 0, 6);
			// ENCRYPTION is always sent as 2 (not supported), so no TLS handshake follows, whereas
			// SQL Server can negotiate TLS.
			m.WriteByte (2); m.WriteByte (0); m.WriteByte (0);
			return m.ToArray ();
		}

		bool DoLogin (Req r)
		{
			Tokens tk = new Tokens ();
			int pkt = BitConverter.ToInt32 (r.B, 8);
			Host = r.LoginStr (36); Login = r.LoginStr (40); App = r.LoginStr (48);
			string db = r.LoginStr (68), pass = r.LoginPassword ();
			bool sspi = BitConverter.ToUInt16 (r.B, 80) > 0;
			string err = null;
			int num = 18456;
			object[] lg = Login.Equals ("sa", StringComparison.OrdinalIgnoreCase) ? null
				: Catalog.Query ("select name, password, default_database from logins where name=@n", "@n", Login);
			if (sspi) { num = 18452; err = "Login failed. The login is from an untrusted domain and cannot be used with Integrated authentication."; }
			else if (lg == null && !(Login.Equals ("sa", StringComparison.OrdinalIgnoreCase) && pass == Server.SaPassword))
				err = "Login failed for user '" + Login + "'.";
			else if (lg != null && (string) lg[1] != pass)
				err = "Login failed for user '" + Login + "'.";
			else
			{
				if (lg != null) { Login = (string) lg[0]; LoginDb = lg[2] as string ?? "master"; }
				else Login = "sa";
				if (db != "") LoginDb = db;
				try { Sql.Use (LoginDb, null, true); LoginDb = Sql.Db; }
				catch (SqlErr x) { num = 4060; err = "Cannot open database \"" + db + "\" requested by the login. The login failed. (" + x.Message + ")"; }
			}
			if (err != null)
			{
				tk.Message (false, num, 14, err, "", 1);
				tk.Done (0xFD, 2, 0);
				w.Send (4, tk.Ms.ToArray ());
				return false;
			}
			tk.EnvChange (1, Sql.Db, "master");
			tk.Message (true, 5701, 0, "Changed database context to '" + Sql.Db + "'.", "", 1);
			tk.EnvChangeBin (7, Tokens.Collation, new byte[0]);
			tk.EnvChange (2, "us_english", "");
			tk.Message (true, 5703, 0, "Changed language setting to us_english.", "", 1);
			tk.LoginAck (new Version (Server.Version));
			w.PacketSize = pkt >= 512 && pkt <= 32767 ? pkt : 4096;
			tk.EnvChange (4, w.PacketSize.ToString (), "4096");
			tk.Done (0xFD, 0, 0);
			w.Send (4, tk.Ms.ToArray ());
			return true;
		}

		// Transaction manager request: begin, commit, rollback.
		void Transaction (Req r, Tokens tk)
		{
			int kind = r.U16 ();
			byte[] none = new byte[0];
			try
			{
				if (kind == 5)
				{
					Sql.Begin ();
					tk.EnvChangeBin (8, BitConverter.GetBytes (++tranId), none);
				}
				else if (kind == 7 || kind == 8)
				{
					// A rollback with no open transaction also gets 3902 and the COMMIT text here;
					// SQL Server answers that case with 3903 and a ROLLBACK message.
					if (!Sql.InTran) throw new SqlErr (3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
					if (kind == 7) Sql.Commit (); else Sql.Rollback ();
					tk.EnvChangeBin ((byte) (kind == 7 ? 9 : 10), none, BitConverter.GetBytes (tranId));
				}
				tk.Done (0xFD, 0, 0);
			}
			catch (SqlErr x) { tk.Message (false, x.Number, 16, x.Message, "", 1); tk.Done (0xFD, 2, 0); }
		}
	}
}
