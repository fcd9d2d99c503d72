// Stand-in for Microsoft SQL Server: statements carried out by the server itself (databases, logins, users,
// backup, shrink, procedures, exec) and the rewrite of the rest into SQLite with typed result sets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlStandIn
{
	partial class Sql
	{
		const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

		object Scalar (string sql, params object[] p)
		{
			using (SqliteCommand cmd = new SqliteCommand (sql.Replace ("{C}", Cat), Conn ()))
			{
				for (int i = 0; i < p.Length; i += 2) cmd.Parameters.AddWithValue ((string) p[i], p[i + 1]);
				object o = cmd.ExecuteScalar ();
				return o is DBNull ? null : o;
			}
		}
		void CatExec (string sql, params object[] p) { Exec (Conn (), sql.Replace ("{C}", Cat), p); }

		static int Find (List<Tk> t, int from, Func<Tk, bool> f)
		{
			for (int i = from; i < t.Count; i++) if (f (t[i])) return i;
			return -1;
		}

		// Options inside the parenthesis that starts at or after index i
		static Dictionary<string, string> Group (List<Tk> t, int i)
		{
			int a = Find (t, i, x => x.S == "("), d = 0, b = a;
			if (a < 0) return new Dictionary<string, string> ();
			for (; b < t.Count; b++) { if (t[b].S == "(") d++; else if (t[b].S == ")" && --d == 0) break; }
			return Options (t, a + 1, b);
		}

		void CreateDb (List<Tk> t, Ctx c)
		{
			NoTran ("CREATE DATABASE");
			string name = t[2].S;
			if (Catalog.DbName (name) != null) throw new SqlErr (1801, "Database '" + name + "' already exists. Choose a different database name.");
			int on = Find (t, 3, x => x.Is ("on")), log = Find (t, 3, x => x.Is ("log"));
			var dat = on >= 0 && on != log + 1 ? Group (t, on) : new Dictionary<string, string> ();
			var lgo = log >= 0 ? Group (t, log) : new Dictionary<string, string> ();
			string dp = Local (dat.ContainsKey ("filename") ? dat["filename"] : Server.DataDir + "/" + name + ".mdf");
			string lp = Local (lgo.ContainsKey ("filename") ? lgo["filename"] : Server.LogDir + "/" + name + "_log.ldf");
			foreach (string p in new[] { dp, lp })
			{
				if (!Directory.Exists (Path.GetDirectoryName (p)))
					throw new SqlErr (5133, "Directory lookup for the file \"" + p + "\" failed with the operating system error 2(The system cannot find the file specified.).");
				if (File.Exists (p))
					throw new SqlErr (5170, "Cannot create file '" + p + "' because it already exists. Change the file path or the file name, and retry the operation.");
			}
			using (SqliteConnection sc = new SqliteConnection ("Data Source=" + dp))
			{
				sc.Open ();
				Exec (sc, "create table __procs (name text collate nocase primary key, params text, body text, create_date datetime)");
			}
			int ls = SizeMB (lgo.ContainsKey ("size") ? lgo["size"] : null, 8);
			using (FileStream fs = File.Create (lp)) fs.SetLength ((long) ls << 20);
			bool express = Server.Edition.StartsWith ("Express");
			CatExec ("insert into {C}.databases values (@n, (select max(database_id) + 1 from {C}.databases), " + Now + ", @r, @rd, 0, 'MULTI_USER', 0)",
				"@n", name, "@r", express ? 3 : 1, "@rd", express ? "SIMPLE" : "FULL");
			AddFile (name, 1, dat, name, dp, 8);
			AddFile (name, 2, lgo, name + "_log", lp, 8);
		}

		void AddFile (string db, int id, Dictionary<string, string> o, string logical, string path, int dflt)
		{
			string g = o.ContainsKey ("filegrowth") ? o["filegrowth"] : "64MB";
			bool pct = g.EndsWith ("%");
			int grow = pct ? int.Parse (g.TrimEnd ('%')) : SizeMB (g, 64) * 128;
			CatExec ("insert into {C}.files values (@d, @i, @t, @td, @n, @p, @s, -1, @g, @pc)", "@d", db, "@i", id, "@t", id - 1,
				"@td", id == 1 ? "ROWS" : "LOG", "@n", o.ContainsKey ("name") ? o["name"] : logical, "@p", path,
				"@s", SizeMB (o.ContainsKey ("size") ? o["size"] : null, dflt) * 128, "@g", grow, "@pc", pct ? 1 : 0);
		}

		string DbOf (string name)
		{
			string db = Catalog.DbName (name);
			if (db == null) throw new SqlErr (911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
			return db;
		}

		List<Session> Others (string db)
		{
			return Server.Snapshot ().Where (s => s != S && s.Db.Equals (db, StringComparison.OrdinalIgnoreCase)).ToList ();
		}

		/// <summary>
		/// Only SET RECOVERY, SET SINGLE_USER, MULTI_USER or RESTRICTED_USER, and MODIFY FILE with
		/// FILEGROWTH or SIZE are carried out in this stub; every other ALTER DATABASE form gets
		/// error 102, whereas SQL Server accepts many more options.
		/// </summary>
		void AlterDb (List<Tk> t, Ctx c)
		{
			NoTran ("ALTER DATABASE");
			string db = t[2].Is ("current") ? Db : DbOf (t[2].S);
			string opt = t.Count > 4 ? t[4].S.ToLowerInvariant () : "";
			if (t[3].Is ("set") && opt == "recovery")
			{
				string m = t[5].S.ToUpperInvariant ();
				int rm = m == "FULL" ? 1 : m == "BULK_LOGGED" ? 2 : m == "SIMPLE" ? 3 : 0;
				if (rm == 0) throw new SqlErr (102, "Incorrect syntax near '" + t[5].S + "'.");
				CatExec ("update {C}.databases set recovery_model=@r, recovery_model_desc=@d where name=@n", "@r", rm, "@d", m, "@n", db);
			}
			else if (t[3].Is ("set") && (opt == "single_user" || opt == "multi_user" || opt == "restricted_user"))
			{
				if (opt == "single_user")
				{
					List<Session> o = Others (db);
					if (o.Count > 0 && Find (t, 5, x => x.Is ("rollback")) < 0)
						throw new SqlErr (5070, "Database state cannot be changed while other users are using the database '" + db + "'");
					foreach (Session s in o) s.Kill ();
					for (int n = 0; n < 100 && Others (db).Count > 0; n++) Thread.Sleep (50);
					if (o.Count > 0) c.Tk.Message (true, 5060, 0, "Nonqualified transactions are being rolled back. Estimated rollback completion: 100%.", c.Proc, 1);
				}
				CatExec ("update {C}.databases set user_access=@a, user_access_desc=@d where name=@n",
					"@a", opt == "single_user" ? 1 : opt == "restricted_user" ? 2 : 0, "@d", opt.ToUpperInvariant (), "@n", db);
			}
			else if (t[3].Is ("modify") && t[4].Is ("file"))
			{
				var o = Group (t, 5);
				string g = o.ContainsKey ("filegrowth") ? o["filegrowth"] : null;
				if (g != null)
					CatExec ("update {C}.files set growth=@g, is_percent_growth=@p where db=@d and name=@n", "@g", g.EndsWith ("%") ? int.Parse (g.TrimEnd ('%')) : SizeMB (g, 64) * 128,
						"@p", g.EndsWith ("%") ? 1 : 0, "@d", db, "@n", o["name"]);
				// A SIZE smaller than the current one silently keeps the current size here,
				// whereas SQL Server rejects a MODIFY FILE size that is not larger than the
				// current size.
				if (o.ContainsKey ("size"))
					CatExec ("update {C}.files set size=max(size, @s) where db=@d and name=@n", "@s", SizeMB (o["size"], 0) * 128, "@d", db, "@n", o["name"]);
			}
			else throw new SqlErr (102, "Incorrect syntax near '" + t[3].S + "' (not handled by this stand-in).");
		}

		void DropDb (List<Tk> t, Ctx c)
		{
			NoTran ("DROP DATABASE");
			int i = 2;
			bool ifx = t[i].Is ("if") && t[i + 1].Is ("exists");
			if (ifx) i += 2;
			string db = Catalog.DbName (t[i].S);
			if (db == null)
			{
				if (ifx) return;
				throw new SqlErr (3701, "Cannot drop the database '" + t[i].S + "', because it does not exist or you do not have permission.");
			}
			if (db == "master") throw new SqlErr (3708, "Cannot drop the database 'master' because it is a system database.");
			if (Db.Equals (db, StringComparison.OrdinalIgnoreCase) || Others (db).Count > 0)
				throw new SqlErr (3702, "Cannot drop database \"" + db + "\" because it is currently in use.");
			string dp = Catalog.DataPath (db), lp = Catalog.LogPath (db);
			SqliteConnection own;
			if (conns.TryGetValue (db, out own)) { own.Dispose (); conns.Remove (db); }
			CatExec ("delete from {C}.files where db=@n", "@n", db);
			CatExec ("delete from {C}.users where db=@n", "@n", db);
			CatExec ("delete from {C}.databases where name=@n", "@n", db);
			foreach (string p in new[] { dp, dp + "-journal", lp }) if (p != null && File.Exists (p)) File.Delete (p);
		}

		void Backup (List<Tk> t, Ctx c)
		{
			if (InTran) throw new SqlErr (3021, "Cannot perform a backup or restore operation within a transaction.");
			// Only BACKUP DATABASE ... TO DISK is taken; BACKUP LOG and other devices fail with
			// error 102 in this stub, unlike SQL Server.
			if (!t[1].Is ("database")) throw new SqlErr (102, "Incorrect syntax near '" + t[1].S + "' (only BACKUP DATABASE is handled).");
			string db = DbOf (t[2].S);
			int d = Find (t, 3, x => x.Is ("disk"));
			if (d < 0 || t[d + 2].K != 's') throw new SqlErr (102, "Incorrect syntax near 'to'.");
			string path = Local (t[d + 2].S), src = Catalog.DataPath (db);
			if (!Directory.Exists (Path.GetDirectoryName (path)))
			{
				c.Tk.Message (false, 3201, 16, "Cannot open backup device '" + path + "'. Operating system error 3(The system cannot find the path specified.).", c.Proc, 1);
				throw new SqlErr (3013, "BACKUP DATABASE is terminating abnormally.");
			}
			DateTime t0 = DateTime.Now;
			// The backup file is a plain byte copy of the SQLite data file, not a SQL Server
			// backup set.
			File.Copy (src, path, true);
			long pages = (new FileInfo (src).Length + 8191) / 8192;
			double sec = Math.Max (0.001, (DateTime.Now - t0).TotalSeconds);
			c.Tk.Message (true, 4035, 0, string.Format ("Processed {0} pages for database '{1}', file '{1}' on file 1.", pages, db), c.Proc, 1);
			c.Tk.Message (true, 3014, 0, string.Format (CultureInfo.InvariantCulture, "BACKUP DATABASE successfully processed {0} pages in {1:0.000} seconds ({2:0.000} MB/sec).",
				pages, sec, pages / 128.0 / sec), c.Proc, 1);
		}

		void Dbcc (List<Tk> t, Ctx c)
		{
			// Every DBCC command other than SHRINKDATABASE gets error 2526 in this stub, whereas
			// SQL Server has many DBCC commands.
			if (!t[1].Is ("shrinkdatabase")) throw new SqlErr (2526, "Incorrect DBCC statement. Check the documentation for the correct DBCC syntax and options.");
			NoTran ("DBCC SHRINKDATABASE");
			Tk a = t[3];
			string db = a.K == 'n' && a.S == "0" ? Db : DbOf (a.S);
			// The shrink is a SQLite vacuum; any target percent and the TRUNCATEONLY or NOTRUNCATE
			// options are ignored, whereas SQL Server honours them.
			Exec (Conn (db), "vacuum");
			if (!db.Equals (Db, StringComparison.OrdinalIgnoreCase)) { conns[db].Dispose (); conns.Remove (db); }
			long used = (new FileInfo (Catalog.DataPath (db)).Length + 8191) / 8192;
			var cols = new List<Col> { new Col ("DbId", T.SmallInt), new Col ("FileId", T.Int), new Col ("CurrentSize", T.Int),
				new Col ("MinimumSize", T.Int), new Col ("UsedPages", T.Int), new Col ("EstimatedPages", T.Int) };
			var rows = new List<object[]> ();
			using (SqliteCommand cmd = new SqliteCommand ("select (select database_id from " + Cat + ".databases where name=@d), file_id, size from " + Cat + ".files where db=@d", Conn ()))
			{
				cmd.Parameters.AddWithValue ("@d", db);
				using (SqliteDataReader r = cmd.ExecuteReader ())
					while (r.Read ())
						rows.Add (new object[] { r.GetValue (0), r.GetValue (1), r.GetValue (2), r.GetValue (2), r.GetInt32 (1) == 1 ? used : 1, r.GetInt32 (1) == 1 ? used : 1 });
			}
			if (Find (t, 4, x => x.Is ("no_infomsgs")) < 0) SendRows (c, cols, rows);
			c.Tk.Message (true, 2528, 0, "DBCC execution completed. If DBCC printed error messages, contact your system administrator.", c.Proc, 1);
		}

		void CreateLogin (List<Tk> t, Ctx c)
		{
			string name = t[2].S;
			var o = Options (t, 3, t.Count);
			// Windows logins are never created here: any CREATE LOGIN without a PASSWORD option
			// gets 15401, even where SQL Server would find the Windows account.
			if (!o.ContainsKey ("password")) throw new SqlErr (15401, "Windows NT user or group '" + name + "' not found. Check the name again.");
			if (name.Equals ("sa", StringComparison.OrdinalIgnoreCase) || Scalar ("select 1 from {C}.logins where name=@n", "@n", name) != null)
				throw new SqlErr (15025, "The server principal '" + name + "' already exists.");
			// The password is stored as given, with no hashing and no policy check, whereas SQL
			// Server hashes it and by default applies the password policy.
			CatExec ("insert into {C}.logins values (@n, @p, @d, 'S', 'SQL_LOGIN', " + Now + ")", "@n", name, "@p", o["password"],
				"@d", o.ContainsKey ("default_database") ? o["default_database"] : "master");
		}

		void CreateUser (List<Tk> t, Ctx c)
		{
			string name = t[2].S, login = name;
			int l = Find (t, 3, x => x.Is ("login"));
			// CREATE USER ... WITHOUT LOGIN is not special here: the user still needs a login with
			// its own name, or it gets 15007.
			if (l > 0 && (t[l - 1].Is ("for") || t[l - 1].Is ("from"))) login = t[l + 1].S;
			object lg = Scalar ("select name from {C}.logins where name=@n", "@n", login);
			if (lg == null) throw new SqlErr (15007, "'" + login + "' is not a valid login or you do not have permission.");
			if (Scalar ("select 1 from {C}.users where db=@d and name=@n", "@d", Db, "@n", name) != null)
				throw new SqlErr (15023, "User, group, or role '" + name + "' already exists in the current database.");
			CatExec ("insert into {C}.users values (@d, @n, @l, 'S', '', " + Now + ")", "@d", Db, "@n", name, "@l", lg);
		}

		/// <summary>
		/// The role name is not checked against any list of roles, so an unknown role is simply
		/// added, whereas SQL Server rejects a role that does not exist.
		/// </summary>
		void AlterRole (string role, bool add, string user, Ctx c)
		{
			object r = Scalar ("select roles from {C}.users where db=@d and name=@n", "@d", Db, "@n", user);
			if (r == null) throw new SqlErr (15151, "Cannot " + (add ? "add" : "drop") + " the principal '" + user + "', because it does not exist or you do not have permission.");
			var roles = ((string) r).Split (new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList ();
			roles.RemoveAll (x => x.Equals (role, StringComparison.OrdinalIgnoreCase));
			if (add) roles.Add (role);
			CatExec ("update {C}.users set roles=@r where db=@d and name=@n", "@r", string.Join (",", roles), "@d", Db, "@n", user);
		}

		void DropPrincipal (List<Tk> t, Ctx c)
		{
			string kind = t[1].S.ToLowerInvariant ();
			int i = 2;
			bool ifx = t[i].Is ("if") && t[i + 1].Is ("exists");
			if (ifx) i += 2;
			string name = LastName (t, ref i);
			string sql = kind == "login" ? "delete from {C}.logins where name=@n" : kind == "user" ? "delete from {C}.users where db=@d and name=@n"
				: "delete from main.__procs where name=@n";
			using (SqliteCommand cmd = new SqliteCommand (sql.Replace ("{C}", Cat), Conn ()))
			{
				cmd.Parameters.AddWithValue ("@n", name); cmd.Parameters.AddWithValue ("@d", Db);
				if (cmd.ExecuteNonQuery () == 0 && !ifx)
					throw new SqlErr (kind == "login" || kind == "user" ? 15151 : 3701, "Cannot drop the " + (kind == "proc" ? "procedure" : kind) + " '" + name + "', because it does not exist or you do not have permission.");
			}
		}

		void CreateProc (List<Tk> t, Ctx c, bool alter)
		{
			int i = 2;
			string name = LastName (t, ref i);
			int a = i, d = 0;
			for (; a < t.Count; a++) { if (t[a].S == "(") d++; else if (t[a].S == ")") d--; else if (d == 0 && t[a].Is ("as")) break; }
			if (a >= t.Count) throw new SqlErr (102, "Incorrect syntax near '" + name + "'.");
			int p0 = i, p1 = a;
			if (p1 > p0 && t[p0].S == "(" && t[p1 - 1].S == ")") { p0++; p1--; }
			string pars = p1 > p0 ? c.Text.Substring (t[p0].Pos, t[p1 - 1].End - t[p0].Pos) : "";
			bool exists = Scalar ("select 1 from main.__procs where name=@n", "@n", name) != null;
			if (exists && !alter) throw new SqlErr (2714, "There is already an object named '" + name + "' in the database.");
			if (!exists && alter) throw new SqlErr (208, "Invalid object name '" + name + "'.");
			// ALTER PROCEDURE also overwrites create_date here, whereas SQL Server keeps the
			// creation date; the body text is stored without being parsed, so its syntax errors
			// show up only when the procedure runs.
			Exec (Conn (), "insert or replace into main.__procs values (@n, @p, @b, " + Now + ")", "@n", name, "@p", pars, "@b", c.Text.Substring (t[a].End));
		}

		void ExecStmt (List<Tk> t, Ctx c)
		{
			int i = 1;
			Var ret = null;
			if (t[i].K == 'v' && t[i + 1].S == "=") { ret = Lookup (t[i], c); i += 2; }
			string name = LastName (t, ref i);
			var args = new List<KeyValuePair<string, Var>> ();
			var outs = new List<KeyValuePair<string, Var>> ();
			foreach (List<Tk> part in Split (t, i, t.Count))
			{
				string pn = "";
				List<Tk> e = part;
				if (e.Count > 2 && e[0].K == 'v' && e[1].S == "=") { pn = e[0].S; e = e.GetRange (2, e.Count - 2); }
				bool output = e.Count > 1 && (e[e.Count - 1].Is ("out") || e[e.Count - 1].Is ("output"));
				if (output) e = e.GetRange (0, e.Count - 1);
				Var v = new Var { Value = e.Count == 1 && e[0].K == 'w' ? e[0].S : Eval (e, c) };
				args.Add (new KeyValuePair<string, Var> (pn, v));
				if (output && e.Count == 1 && e[0].K == 'v') outs.Add (new KeyValuePair<string, Var> (pn == "" ? "#" + (args.Count - 1) : pn, Lookup (e[0], c)));
			}
			switch (name.ToLowerInvariant ())
			{
			case "xp_instance_regread":
				if (outs.Count == 1) outs[0].Value.Value = Server.Setting (Convert.ToString (args[2].Value.Value));
				return;
			case "sp_addrolemember": AlterRole ((string) args[0].Value.Value, true, (string) args[1].Value.Value, c); return;
			case "sp_droprolemember": AlterRole ((string) args[0].Value.Value, false, (string) args[1].Value.Value, c); return;
			}
			Ctx pc = CallProc (name, args, c);
			foreach (var o in outs)
			{
				string pn = o.Key.StartsWith ("#") ? pc.Vars.Keys.ElementAt (int.Parse (o.Key.Substring (1))) : o.Key;
				o.Value.Value = pc.Vars[pn].Value;
			}
			// The return variable always receives 0, whatever the procedure body returns, whereas
			// SQL Server passes back the procedure's RETURN value.
			if (ret != null) ret.Value = 0L;
		}

		Ctx CallProc (string name, List<KeyValuePair<string, Var>> args, Ctx c)
		{
			object[] p = null;
			using (SqliteCommand cmd = new SqliteCommand ("select params, body, name from main.__procs where name=@n", Conn ()))
			{
				cmd.Parameters.AddWithValue ("@n", name);
				using (SqliteDataReader r = cmd.ExecuteReader ())
					if (r.Read ()) { p = new object[3]; r.GetValues (p); }
			}
			if (p == null) throw new SqlErr (2812, "Could not find stored procedure '" + name + "'.");
			Ctx pc = new Ctx { Tk = c.Tk, DoneTok = 0xFF, Proc = (string) p[2] };
			Declare (Lex ((string) p[0]), 0, pc, true);
			List<string> order = pc.Vars.Keys.ToList ();
			for (int i = 0; i < args.Count; i++)
			{
				string k = args[i].Key == "" ? (i < order.Count ? order[i] : null) : (args[i].Key.StartsWith ("@") ? args[i].Key : "@" + args[i].Key);
				if (k == null || !pc.Vars.ContainsKey (k))
					throw new SqlErr (8145, (k ?? "#" + (i + 1)) + " is not a parameter for procedure " + name + ".");
				pc.Vars[k].Value = args[i].Value.Value;
			}
			Run ((string) p[1], pc, true);
			return pc;
		}

		void SendRows (Ctx c, List<Col> cols, List<object[]> rows)
		{
			c.Tk.ColMetadata (cols);
			foreach (object[] r in rows) c.Tk.Row (cols, r);
			c.Tk.Done (c.DoneTok, 0x11, rows.Count);
			lastCount = rows.Count;
		}

		// DbSess's query over the session DMVs: the live sessions whose current database is @sDbName.
		void SessionsQuery (Ctx c)
		{
			Var v;
			string db = c.Vars.TryGetValue ("@sDbName", out v) ? Convert.ToString (v.Value) : Db;
			var cols = new List<Col> { new Col ("SPID", T.SmallInt), new Col ("sAppName", T.NVarChar), new Col ("sStatus", T.NVarChar),
				new Col ("sHost", T.NVarChar), new Col ("sLogin", T.NVarChar), new Col ("sCommand", T.NVarChar), new Col ("dtLastOp", T.DateTime),
				new Col ("cpuUser", T.BigInt), new Col ("cpuKrnl", T.BigInt), new Col ("ioCount", T.Int), new Col ("ioBytes", T.BigInt) };
			// The cpu and io columns are always null here, whereas SQL Server's session views give
			// numbers for them.
			var rows = Server.Snapshot ().Where (s => s.Db.Equals (db, StringComparison.OrdinalIgnoreCase)).OrderBy (s => s.Spid)
				.Select (s => new object[] { s.Spid, s.App ?? "", s.Running ? "RUNNING" : "SLEEPING", string.IsNullOrEmpty (s.Host) ? "." : s.Host,
					s.Login, s.Running ? "SELECT" : "", s.LastOp, null, null, null, null }).ToList ();
			SendRows (c, cols, rows);
		}

		// RunScript's row count: sum(row_count) of sys.dm_db_partition_stats for object_id('table')
		void RowCountQuery (List<Tk> t, Ctx c)
		{
			int o = t.FindIndex (x => x.Is ("object_id") && t[t.IndexOf (x) + 1].S == "(");
			string tb = o >= 0 && t[o + 2].K == 's' ? t[o + 2].S : "";
			tb = tb.Split ('.').Last ().Trim ('[', ']', '"');
			object n = null;
			if (Scalar ("select 1 from main.sqlite_master where type='table' and name=@n collate nocase", "@n", tb) != null)
				n = Scalar ("select count(*) from " + Q (tb));
			SendRows (c, new List<Col> { new Col ("", T.Int) }, new List<object[]> { new[] { n } });
		}
	}
}
