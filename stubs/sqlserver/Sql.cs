// Stand-in for Microsoft SQL Server: the T-SQL a session runs. Only the statement forms that the setup
// program and its shipped scripts use: statements acting on the server (databases, logins, users, backup,
// shrink, use, print, declare/set, if/else, exec) are carried out here; tables, procedures, insert, update,
// delete and select run in the database's SQLite file after a small rewrite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlStandIn
{
	class SqlErr : Exception
	{
		public int Number, Line;
		public string Proc;
		public SqlErr (int n, string m) : base (m) { Number = n; }
	}

	class Tk
	{
		public char K;		// w word, q quoted name, s string, n number, v variable, p punctuation
		public string S;
		public int Pos, End, Line;
		public bool Is (string w) { return K == 'w' && string.Equals (S, w, StringComparison.OrdinalIgnoreCase); }
		public bool IsName { get { return K == 'w' || K == 'q'; } }
		public override string ToString () { return S; }
	}

	class St
	{
		public List<Tk> T = new List<Tk> ();
		public string Kind;
		public St Then, Else;
		public List<St> Block;
		public int Line { get { return T.Count > 0 ? T[0].Line : 1; } }
	}

	class Var { public string Type; public object Value; }

	class Ctx
	{
		public Dictionary<string, Var> Vars = new Dictionary<string, Var> (StringComparer.OrdinalIgnoreCase);
		public Tokens Tk;
		public byte DoneTok = 0xFD;
		public string Proc = "";
		public string Text;
	}

	class ReturnSignal : Exception { }

	partial class Sql
	{
		readonly Session S;
		public string Db = "master";
		public bool InTran;
		readonly Dictionary<string, SqliteConnection> conns = new Dictionary<string, SqliteConnection> (StringComparer.OrdinalIgnoreCase);
		readonly HashSet<SqliteConnection> tranConns = new HashSet<SqliteConnection> ();
		long lastCount;

		public Sql (Session s) { S = s; }

		#region connections and transactions

		public static void Exec (SqliteConnection c, string sql, params object[] p)
		{
			using (SqliteCommand cmd = new SqliteCommand (sql, c))
			{
				for (int i = 0; i < p.Length; i += 2) cmd.Parameters.AddWithValue ((string) p[i], p[i + 1]);
				cmd.ExecuteNonQuery ();
			}
		}

		SqliteConnection Conn (string db)
		{
			SqliteConnection c;
			if (!conns.TryGetValue (db, out c))
			{
				bool master = db.Equals ("master", StringComparison.OrdinalIgnoreCase);
				string path = master ? Server.MasterFile : Catalog.DataPath (db);
				if (path == null || !File.Exists (path)) throw new SqlErr (911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
				c = new SqliteConnection ("Data Source=" + path);
				c.Open ();
				Exec (c, "pragma busy_timeout=20000");
				if (!master) Exec (c, "attach database @p as mst", "@p", Server.MasterFile);
				conns[db] = c;
			}
			if (InTran && tranConns.Add (c)) Exec (c, "begin");
			return c;
		}
		SqliteConnection Conn () { return Conn (Db); }
		string Cat { get { return Db.Equals ("master", StringComparison.OrdinalIgnoreCase) ? "main" : "mst"; } }

		// Changes the current database; at login also checks that the login may use it.
		public void Use (string name, Ctx c, bool login = false)
		{
			string db = Catalog.DbName (name);
			if (db == null) throw new SqlErr (911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
			if (Catalog.SingleUser (db) && Server.Snapshot ().Any (s => s != S && s.Db.Equals (db, StringComparison.OrdinalIgnoreCase)))
				throw new SqlErr (924, "Database '" + db + "' is already open and can only have one user at a time.");
			if (S.Login != "sa" && db != "master" && Catalog.Query ("select 1 from users where db=@d and login=@l", "@d", db, "@l", S.Login) == null)
				throw new SqlErr (916, "The server principal \"" + S.Login + "\" is not able to access the database \"" + db + "\" under the current security context.");
			string old = Db;
			Db = db;
			try { Conn (); } catch { Db = old; throw; }
			if (!InTran) CloseOthers ();
			if (c != null)
			{
				c.Tk.EnvChange (1, db, old);
				c.Tk.Message (true, 5701, 0, "Changed database context to '" + db + "'.", c.Proc, 1);
			}
		}

		void CloseOthers ()
		{
			foreach (string k in conns.Keys.ToList ())
				if (!k.Equals (Db, StringComparison.OrdinalIgnoreCase)) { conns[k].Dispose (); conns.Remove (k); }
		}

		public void Begin ()
		{
			if (InTran) return;
			InTran = true;
			Conn ();
		}

		public void Commit ()
		{
			try { foreach (SqliteConnection c in tranConns) Exec (c, "commit"); }
			finally { tranConns.Clear (); InTran = false; CloseOthers (); }
		}

		public void Rollback ()
		{
			foreach (SqliteConnection c in tranConns) try { Exec (c, "rollback"); } catch { }
			tranConns.Clear (); InTran = false; CloseOthers ();
		}

		public void Reset (bool tran)
		{
			if (tran && InTran) Rollback ();
			try { Db = S.LoginDb; Conn (); } catch (SqlErr) { Db = "master"; }
			if (!InTran) CloseOthers ();
		}

		public void Close ()
		{
			if (InTran) Rollback ();
			foreach (SqliteConnection c in conns.Values) c.Dispose ();
			conns.Clear ();
		}

		#endregion

		#region requests

		public void Batch (string text, Tokens tk)
		{
			Ctx c = new Ctx { Tk = tk };
			bool ok = Run (text, c);
			tk.Done (0xFD, (ushort) (ok ? 0 : 2), 0);
		}

		// Runs a batch or procedure body; false after an error, which is sent as an ERROR token.
		bool Run (string text, Ctx c, bool nested = false)
		{
			c.Text = text;
			try
			{
				List<Tk> t = Lex (text);
				int i = 0;
				while (i < t.Count)
				{
					St st = Parse (t, ref i, text);
					try { Exec (st, c); }
					catch (SqlErr x) { if (x.Line == 0) x.Line = st.Line; throw; }
					catch (SqliteException x) { SqlErr e = Map (x); e.Line = st.Line; throw e; }
				}
				return true;
			}
			catch (ReturnSignal) { return true; }
			catch (SqlErr x)
			{
				if (x.Proc == null) x.Proc = c.Proc;
				if (nested) throw;
				// Every error goes out with severity 16, whereas SQL Server sends each error's own
				// severity.
				c.Tk.Message (false, x.Number, 16, x.Message, x.Proc, x.Line == 0 ? 1 : x.Line);
				return false;
			}
		}

		static SqlErr Map (SqliteException x)
		{
			string m = x.Message, tail = m.Contains (":") ? m.Substring (m.LastIndexOf (':') + 1).Trim () : "";
			if (m.Contains ("no such table")) return new SqlErr (208, "Invalid object name '" + tail + "'.");
			if (m.Contains ("no such column")) return new SqlErr (207, "Invalid column name '" + tail + "'.");
			// Every SQLite UNIQUE failure becomes 2627, a primary-key violation; SQL Server names
			// the actual constraint and reports duplicates in a unique index as 2601.
			if (m.Contains ("UNIQUE constraint")) return new SqlErr (2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key (" + tail + ").");
			if (m.Contains ("NOT NULL constraint")) return new SqlErr (515, "Cannot insert the value NULL into column '" + tail + "'; column does not allow nulls.");
			if (m.Contains ("already exists")) return new SqlErr (2714, "There is already an object named '" + tail.Replace ("table ", "").Replace ("index ", "") + "' in the database.");
			if (m.Contains ("syntax error")) return new SqlErr (102, "Incorrect syntax: " + m.Replace ("\r\n", " "));
			return new SqlErr (50000, m.Replace ("\r\n", " "));
		}

		public void Rpc (Req r, Tokens tk)
		{
			int n = r.U16 ();
			// Only procedure number 10 is recognised; other numbers, which SQL Server maps to
			// system procedures such as sp_prepare and sp_execute, become a call to '?'.
			string proc = n == 0xFFFF ? (r.U16 () == 10 ? "sp_executesql" : "?") : r.Uni (n);
			r.U16 ();
			var args = new List<KeyValuePair<string, Var>> ();
			while (r.P < r.B.Length && r.B[r.P] != 0x80 && r.B[r.P] != 0xFF)
			{
				string name, type; bool output;
				// The output flag is read and then dropped: no RETURNVALUE tokens are ever sent,
				// unlike SQL Server, which returns output parameter values to the client.
				object v = r.Param (out name, out output, out type);
				args.Add (new KeyValuePair<string, Var> (name, new Var { Type = type, Value = v }));
			}
			Ctx c = new Ctx { Tk = tk, DoneTok = 0xFF };
			bool ok;
			if (proc.Equals ("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				if (args.Count > 1 && args[1].Value.Value != null) Declare (Lex ((string) args[1].Value.Value), 0, c, true);
				for (int i = 2; i < args.Count; i++)
				{
					Var v;
					if (!c.Vars.TryGetValue (args[i].Key, out v)) c.Vars[args[i].Key] = v = new Var { Type = args[i].Value.Type };
					v.Value = args[i].Value.Value;
				}
				ok = Run ((string) args[0].Value.Value, c);
			}
			else
			{
				try { CallProc (proc, args, c); ok = true; }
				catch (SqlErr x) { tk.Message (false, x.Number, 16, x.Message, x.Proc ?? proc, x.Line == 0 ? 1 : x.Line); ok = false; }
			}
			// The return status is always 0 on success and -6 on error, not the value the
			// procedure itself returns as in SQL Server.
			tk.ReturnStatus (ok ? 0 : -6);
			tk.Done (0xFE, (ushort) (ok ? 0 : 2), 0);
		}

		#endregion

		#region lexer and parser

		public static List<Tk> Lex (string s)
		{
			List<Tk> l = new List<Tk> ();
			int i = 0, line = 1, n = s.Length;
			while (i < n)
			{
				char ch = s[i];
				if (ch == '\n') { line++; i++; continue; }
				if (char.IsWhiteSpace (ch)) { i++; continue; }
				if (ch == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
				if (ch == '/' && i + 1 < n && s[i + 1] == '*')
				{
					int e = s.IndexOf ("*/", i + 2);
					e = e < 0 ? n : e + 2;
					line += s.Substring (i, e - i).Count (x => x == '\n');
					i = e; continue;
				}
				Tk t = new Tk { Pos = i, Line = line };
				if (ch == '\'' || ((ch == 'N' || ch == 'n') && i + 1 < n && s[i + 1] == '\''))
				{
					int j = s.IndexOf ('\'', i) + 1;
					StringBuilder sb = new StringBuilder ();
					for (; j < n; j++)
					{
						if (s[j] == '\'') { if (j + 1 < n && s[j + 1] == '\'') { sb.Append ('\''); j++; } else break; }
						else sb.Append (s[j]);
					}
					if (j >= n) throw new SqlErr (105, "Unclosed quotation mark after the character string '" + sb + "'.") { Line = line };
					t.K = 's'; t.S = sb.ToString (); i = j + 1;
				}
				else if (ch == '[' || ch == '"')
				{
					char close = ch == '[' ? ']' : '"';
					StringBuilder sb = new StringBuilder ();
					int j = i + 1;
					for (; j < n; j++)
					{
						if (s[j] == close) { if (j + 1 < n && s[j + 1] == close) { sb.Append (close); j++; } else break; }
						else sb.Append (s[j]);
					}
					// An unclosed [ or " quoted name runs to the end of the text with no error;
					// SQL Server reports an unclosed quotation mark.
					t.K = 'q'; t.S = sb.ToString (); i = j + 1;
				}
				else if (char.IsDigit (ch) || (ch == '.' && i + 1 < n && char.IsDigit (s[i + 1])))
				{
					int j = i;
					while (j < n && (char.IsDigit (s[j]) || s[j] == '.')) j++;
					// Only digits and dots form a number, so exponents and 0x binary literals,
					// which T-SQL accepts, are split into a number and a word token.
					t.K = 'n'; t.S = s.Substring (i, j - i); i = j;
				}
				else if (ch == '@' || char.IsLetter (ch) || ch == '_' || ch == '#')
				{
					int j = i + 1;
					while (j < n && (char.IsLetterOrDigit (s[j]) || s[j] == '_' || s[j] == '@' || s[j] == '#' || s[j] == '$')) j++;
					t.K = ch == '@' ? 'v' : 'w'; t.S = s.Substring (i, j - i); i = j;
				}
				else
				{
					string two = i + 1 < n ? s.Substring (i, 2) : "";
					t.K = 'p';
					t.S = two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" ? two : ch.ToString ();
					i += t.S.Length;
				}
				line += s.Substring (t.Pos, i - t.Pos).Count (x => x == '\n');
				t.End = i;
				l.Add (t);
			}
			return l;
		}

		static readonly HashSet<string> Starts = new HashSet<string> (StringComparer.OrdinalIgnoreCase) {
			"select", "insert", "update", "delete", "create", "alter", "drop", "use", "exec", "execute", "print", "declare",
			"set", "if", "else", "begin", "end", "backup", "dbcc", "grant", "return", "truncate", "with", "commit", "rollback" };

		static St Parse (List<Tk> t, ref int i, string text)
		{
			St st = new St ();
			Tk f = t[i];
			if (f.K == 'p' && f.S == ";") { i++; st.Kind = "nop"; return st; }
			if (f.Is ("if"))
			{
				st.Kind = "if";
				int j = i + 1, depth = 0;
				for (; j < t.Count; j++)
				{
					if (t[j].S == "(") depth++; else if (t[j].S == ")") depth--;
					else if (depth == 0 && t[j].K == 'w' && Starts.Contains (t[j].S)) break;
				}
				st.T = t.GetRange (i, j - i);
				i = j;
				if (i >= t.Count) throw new SqlErr (102, "Incorrect syntax near the end of the batch.") { Line = f.Line };
				st.Then = Parse (t, ref i, text);
				if (i < t.Count && t[i].Is ("else")) { i++; st.Else = Parse (t, ref i, text); }
				return st;
			}
			if (f.Is ("begin") && !(i + 1 < t.Count && (t[i + 1].Is ("tran") || t[i + 1].Is ("transaction"))))
			{
				st.Kind = "block"; st.Block = new List<St> (); st.T.Add (f);
				for (i++; i < t.Count && !t[i].Is ("end"); ) st.Block.Add (Parse (t, ref i, text));
				if (i >= t.Count) throw new SqlErr (102, "Incorrect syntax near the end of the batch: begin without end.") { Line = f.Line };
				i++;
				return st;
			}
			string first = f.S.ToLowerInvariant (), second = i + 1 < t.Count ? t[i + 1].S.ToLowerInvariant () : "";
			st.Kind = first;
			bool toEnd = first == "with" || ((first == "create" || first == "alter") && (second == "procedure" || second == "proc" || second == "view"));
			int k = i + 1, d = 0, cases = 0;
			for (; k < t.Count && !toEnd; k++)
			{
				Tk x = t[k];
				if (x.S == "(") d++;
				else if (x.S == ")") d--;
				else if (x.S == ";" && d == 0) break;
				else if (x.K == 'w' && d == 0)
				{
					if (x.Is ("case")) { cases++; continue; }
					if (x.Is ("end") && cases > 0) { cases--; continue; }
					if (!Starts.Contains (x.S) || (cases > 0 && x.Is ("else"))) continue;
					if (x.Is ("set") && (first == "update" || first == "alter")) continue;
					if (x.Is ("drop") && first == "alter") continue;
					if (x.Is ("select") && first == "insert") continue;
					if (x.Is ("with") || x.Is ("exec") && first == "grant" || x.Is ("rollback") && t[k - 1].Is ("with")) continue;
					break;
				}
			}
			if (toEnd) k = t.Count;
			st.T = t.GetRange (i, k - i);
			i = k < t.Count && t[k].S == ";" ? k + 1 : k;
			return st;
		}

		#endregion

		#region statements

		void Exec (St st, Ctx c)
		{
			if (st.Kind == "nop") return;
			if (st.Kind == "if")
			{
				if (Truth (st.T.GetRange (1, st.T.Count - 1), c)) Exec (st.Then, c);
				else if (st.Else != null) Exec (st.Else, c);
				return;
			}
			if (st.Kind == "block") { foreach (St s in st.Block) Exec (s, c); return; }
			List<Tk> t = st.T;
			string w1 = t.Count > 1 ? t[1].S.ToLowerInvariant () : "";
			switch (st.Kind)
			{
			case "use": Use (t[1].S, c); return;
			case "print": c.Tk.Message (true, 0, 0, Convert.ToString (Eval (t.GetRange (1, t.Count - 1), c), CultureInfo.InvariantCulture) ?? "", c.Proc, st.Line); return;
			case "declare": Declare (t, 1, c, false); return;
			case "set":
				if (t.Count > 3 && t[1].K == 'v' && t[2].S == "=") Lookup (t[1], c).Value = Eval (t.GetRange (3, t.Count - 3), c);
				return;	// set nocount / xact_abort / ansi options: no effect here
			case "return": throw new ReturnSignal ();
			case "exec": case "execute": ExecStmt (t, c); return;
			case "backup": Backup (t, c); return;
			case "dbcc": Dbcc (t, c); return;
			case "create":
				if (w1 == "database") { CreateDb (t, c); return; }
				if (w1 == "login") { CreateLogin (t, c); return; }
				if (w1 == "user") { CreateUser (t, c); return; }
				if (w1 == "procedure" || w1 == "proc") { CreateProc (t, c, false); return; }
				break;
			case "alter":
				if (w1 == "database") { AlterDb (t, c); return; }
				if (w1 == "role") { AlterRole (t[2].S, t[3].Is ("add"), t[5].S, c); return; }
				if (w1 == "procedure" || w1 == "proc") { CreateProc (t, c, true); return; }
				break;
			case "drop":
				if (w1 == "database") { DropDb (t, c); return; }
				if (w1 == "login" || w1 == "user" || w1 == "procedure" || w1 == "proc") { DropPrincipal (t, c); return; }
				break;
			// These statements raise error 102 here, while SQL Server carries them out;
			// transactions work only through transaction manager requests.
			case "grant": case "commit": case "rollback": case "begin": case "else": case "end":
				throw new SqlErr (102, "Incorrect syntax near '" + t[0].S + "' (not handled by this stand-in).");
			}
			// select, insert, update, delete, with, create/alter/drop table and index: SQLite
			string text = string.Join (" ", t.Select (x => x.S));
			// SessionsQuery gets no tokens, so any statement that merely mentions dm_exec_sessions
			// is answered without its other clauses being applied, unlike SQL Server, which runs
			// the query as written.
			if (text.IndexOf ("dm_exec_sessions", StringComparison.OrdinalIgnoreCase) >= 0) { SessionsQuery (c); return; }
			if (text.IndexOf ("dm_db_partition_stats", StringComparison.OrdinalIgnoreCase) >= 0) { RowCountQuery (t, c); return; }
			RunSqlite (t, c, st.Kind == "select");
		}

		Var Lookup (Tk v, Ctx c)
		{
			Var r;
			if (!c.Vars.TryGetValue (v.S, out r)) throw new SqlErr (137, "Must declare the scalar variable \"" + v.S + "\".");
			return r;
		}

		// declare @a int [= expr], @b varchar(128) ...; also a parameter list (proc header, sp_executesql)
		void Declare (List<Tk> t, int i, Ctx c, bool paramList)
		{
			foreach (List<Tk> part in Split (t, i, t.Count))
			{
				if (part.Count < 2 || part[0].K != 'v') continue;
				int eq = part.FindIndex (x => x.S == "=");
				int tyEnd = eq < 0 ? part.Count : eq;
				if (part[tyEnd - 1].Is ("out") || part[tyEnd - 1].Is ("output")) tyEnd--;
				Var v = new Var { Type = string.Join ("", part.Skip (1).Take (tyEnd - 1).Where (x => !x.Is ("as")).Select (x => x.S)).ToLowerInvariant () };
				if (eq >= 0)
				{
					List<Tk> e = part.GetRange (eq + 1, part.Count - eq - 1);
					if (e.Count > 0 && (e[e.Count - 1].Is ("out") || e[e.Count - 1].Is ("output"))) e.RemoveAt (e.Count - 1);
					v.Value = Eval (e, c);
				}
				c.Vars[part[0].S] = v;
			}
		}

		// Splits tokens [from, to) at depth-0 commas.
		static List<List<Tk>> Split (List<Tk> t, int from, int to)
		{
			var r = new List<List<Tk>> ();
			var cur = new List<Tk> ();
			int d = 0;
			for (int i = from; i < to; i++)
			{
				if (t[i].S == "(") d++; else if (t[i].S == ")") d--;
				if (d == 0 && t[i].K == 'p' && t[i].S == ",") { r.Add (cur); cur = new List<Tk> (); }
				else cur.Add (t[i]);
			}
			if (cur.Count > 0) r.Add (cur);
			return r;
		}

		object Eval (List<Tk> e, Ctx c)
		{
			if (e.Count == 1 && e[0].K == 's') return e[0].S;
			if (e.Count == 1 && e[0].K == 'v' && !e[0].S.StartsWith ("@@")) return Lookup (e[0], c).Value;
			List<Tk> q = new List<Tk> { new Tk { K = 'w', S = "select" } };
			q.AddRange (e);
			object[] row = null;
			Query (q, c, r => { if (row == null) { row = new object[1]; row[0] = r.GetValue (0); } });
			return row == null || row[0] is DBNull ? null : row[0];
		}

		bool Truth (List<Tk> cond, Ctx c)
		{
			List<Tk> e = new List<Tk> ();
			e.AddRange (Lex ("case when"));
			e.AddRange (cond);
			e.AddRange (Lex ("then 1 else 0 end"));
			return Convert.ToInt64 (Eval (e, c)) == 1;
		}

		// Name after "create/drop login|user|database": last part of a dotted name
		static string LastName (List<Tk> t, ref int i)
		{
			string n = t[i].S;
			while (i + 2 < t.Count && t[i + 1].S == "." && t[i + 2].IsName) { i += 2; n = t[i].S; }
			i++;
			return n;
		}

		// Options "key = value" in tokens [from, to); a number keeps its unit (MB, KB, GB, %)
		static Dictionary<string, string> Options (List<Tk> t, int from, int to)
		{
			var o = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);
			for (int i = from; i + 2 < to; i++)
			{
				if (t[i].K != 'w' || t[i + 1].S != "=") continue;
				string v = t[i + 2].S;
				if (t[i + 2].K == 'n' && i + 3 < to && (t[i + 3].S == "%" || t[i + 3].K == 'w' && t[i + 3].S.Length == 2)) v += t[i + 3].S;
				o[t[i].S] = v;
			}
			return o;
		}

		static int SizeMB (string v, int dflt)
		{
			if (string.IsNullOrEmpty (v)) return dflt;
			string u = new string (v.Where (char.IsLetter).ToArray ()).ToUpperInvariant ();
			double n = double.Parse (new string (v.TakeWhile (x => char.IsDigit (x) || x == '.').ToArray ()), CultureInfo.InvariantCulture);
			return (int) Math.Ceiling (u == "KB" ? n / 1024 : u == "GB" ? n * 1024 : u == "TB" ? n * 1048576 : n);
		}

		static string Local (string p) { return p.Replace ('\\', '/').Replace ("//", "/"); }

		void NoTran (string what)
		{
			if (InTran) throw new SqlErr (226, what + " statement not allowed within multi-statement transaction.");
		}

		#endregion
	}
}
