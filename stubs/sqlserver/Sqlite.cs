// Stand-in for Microsoft SQL Server: the rewrite of T-SQL statements into SQLite (names, sys views,
// built-in functions, top, variables as bound parameters) and the SQL Server types of result columns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlStandIn
{
	partial class Sql
	{
		static string Q (string n) { return "\"" + n.Replace ("\"", "\"\"") + "\""; }
		static string Lit (object v) { return v == null ? "null" : "'" + Convert.ToString (v, CultureInfo.InvariantCulture).Replace ("'", "''") + "'"; }

		public static DateTime ToDate (object v)
		{
			if (v is DateTime) return (DateTime) v;
			return DateTime.Parse (Convert.ToString (v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		static object Bindable (object v)
		{
			if (v == null) return DBNull.Value;
			if (v is bool) return (bool) v ? 1L : 0L;
			if (v is DateTime) return ((DateTime) v).ToString ("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			return v;
		}

		// The schema name under which a database is reachable from the current connection.
		string Schema (string db, List<string> attached)
		{
			string dbn = DbOf (db);
			if (dbn.Equals (Db, StringComparison.OrdinalIgnoreCase)) return "main";
			if (dbn == "master") return "mst";
			if (!attached.Contains (dbn))
			{
				// A reference to another database inside an open transaction fails here, whereas
				// SQL Server allows it.
				if (InTran) throw new SqlErr (50000, "This stand-in runs a transaction per database: use [" + dbn + "] before referring to its objects.");
				Exec (Conn (), "attach database @p as " + Q (dbn), "@p", Catalog.DataPath (dbn));
				attached.Add (dbn);
			}
			return Q (dbn);
		}

		string SysView (string db, string obj, List<string> attached)
		{
			string dbn = DbOf (db), M = Schema (dbn, attached), C = Cat;
			string tid = "case lower(p.type) when 'tinyint' then 48 when 'smallint' then 52 when 'int' then 56 when 'real' then 59 when 'datetime' then 61 "
				+ "when 'float' then 62 when 'bit' then 104 when 'bigint' then 127 else 231 end";
			switch (obj.ToLowerInvariant ())
			{
			case "databases": return C + ".databases";
			case "master_files": return C + ".files";
			case "database_files":
				long pages = (new System.IO.FileInfo (Catalog.DataPath (dbn)).Length + 8191) / 8192;
				CatExec ("update {C}.files set size = max(size, @s) where db=@d and type=0", "@s", pages, "@d", dbn);
				return "(select * from " + C + ".files where db=" + Lit (dbn) + ")";
			case "server_principals": case "sql_logins": return C + ".logins";
			case "database_principals": return "(select * from " + C + ".users where db=" + Lit (dbn) + ")";
			// Only tables, with type 'U', and stored procedures, with type 'P', are listed; views,
			// constraints and other object kinds never appear, unlike SQL Server.
			case "objects": case "tables": case "procedures": case "all_objects":
				return "(select rowid as object_id, name, 'U' as type from " + M + ".sqlite_master where type='table' and name not like 'sqlite%' and name <> '__procs' "
					+ "union all select 1000000 + rowid, name, 'P' from " + M + ".__procs)";
			case "columns":
				return "(select m.rowid as object_id, p.name as name, " + tid + " as user_type_id, " + tid + " as system_type_id, p.cid + 1 as column_id from "
					+ M + ".sqlite_master m join pragma_table_info(m.name, " + Lit (M.Trim ('"')) + ") p where m.type='table')";
			}
			throw new SqlErr (208, "Invalid object name 'sys." + obj + "'.");
		}

		// T-SQL tokens to SQLite text; variables become bound parameters.
		string Translate (List<Tk> t, Ctx c, List<string> attached, Dictionary<string, object> binds)
		{
			StringBuilder sb = new StringBuilder ();
			string top = null;
			for (int i = 0; i < t.Count; i++)
			{
				Tk k = t[i];
				if (k.IsName)
				{
					var parts = new List<string> { k.S };
					int j = i;
					while (j + 2 < t.Count && t[j + 1].S == ".")
					{
						if (t[j + 2].IsName) { parts.Add (t[j + 2].S); j += 2; }
						else if (t[j + 2].S == "." && j + 3 < t.Count && t[j + 3].IsName) { parts.Add ("dbo"); parts.Add (t[j + 3].S); j += 3; }
						else break;
					}
					if (parts.Count >= 2)
					{
						i = j;
						string obj = parts[parts.Count - 1], sch = parts[parts.Count - 2], db = parts.Count > 2 ? parts[parts.Count - 3] : null;
						if (sch.Equals ("sys", StringComparison.OrdinalIgnoreCase)) sb.Append (SysView (db ?? Db, obj, attached));
						else if (db != null) sb.Append (Schema (db, attached) + "." + Q (obj));
						else if (sch.Equals ("dbo", StringComparison.OrdinalIgnoreCase)) sb.Append (Q (obj));
						else sb.Append (Q (sch) + "." + Q (obj));
						sb.Append (' ');
						continue;
					}
				}
				if (k.K == 'w')
				{
					string w = k.S.ToLowerInvariant ();
					bool call = i + 1 < t.Count && t[i + 1].S == "(";
					if (w == "top")
					{
						if (t[i + 1].S == "(") { top = t[i + 2].S; i += 3; } else top = t[++i].S;
						continue;
					}
					if (w == "clustered" || w == "nonclustered") continue;
					if (w == "current_timestamp") { sb.Append (Now + " "); continue; }
					if (call && i + 2 < t.Count && t[i + 2].S == ")")
					{
						string v = w == "getdate" || w == "sysdatetime" ? Now : w == "getutcdate" ? "strftime('%Y-%m-%d %H:%M:%f','now')"
							: w == "db_name" ? Lit (Db) : w == "host_name" ? Lit (S.Host) : w == "suser_sname" || w == "suser_name" || w == "user_name" ? Lit (S.Login)
							: w == "newid" ? Lit (Guid.NewGuid ().ToString ().ToUpperInvariant ()) : null;
						if (v != null) { sb.Append (v + " "); i += 2; continue; }
					}
					if (call && (w == "serverproperty" || w == "object_id") && t[i + 2].K == 's')
					{
						string a = t[i + 2].S;
						int e = Find (t, i + 3, x => x.S == ")");
						if (w == "serverproperty") sb.Append (Lit (Server.Setting (a)));
						else
						{
							string[] n = a.Split ('.').Select (x => x.Trim ('[', ']')).ToArray ();
							sb.Append ("(select object_id from " + SysView (n.Length > 2 ? n[0] : Db, "objects", attached) + " where name = " + Lit (n.Last ()) + " collate nocase)");
						}
						sb.Append (' ');
						i = e;
						continue;
					}
					sb.Append (w == "isnull" && call ? "ifnull" : w == "len" && call ? "length" : k.S);
				}
				else if (k.K == 'q') sb.Append (Q (k.S));
				else if (k.K == 's') sb.Append (Lit (k.S));
				else if (k.K == 'v')
				{
					string v = k.S.ToLowerInvariant ();
					// @@error is always 0 and @@trancount is only ever 0 or 1 here, whereas SQL
					// Server reports the last error and the nesting depth.
					if (v.StartsWith ("@@"))
						sb.Append (v == "@@version" ? Lit ("Microsoft SQL Server " + Server.Version + " (stand-in) " + Server.Edition)
							: v == "@@servername" ? Lit (Server.Name) : v == "@@spid" ? S.Spid.ToString () : v == "@@trancount" ? (InTran ? "1" : "0")
							: v == "@@rowcount" ? lastCount.ToString () : v == "@@error" ? "0" : "null");
					else { binds[k.S] = Bindable (Lookup (k, c).Value); sb.Append (k.S); }
				}
				else sb.Append (k.S);
				sb.Append (' ');
			}
			// TOP becomes a single limit at the end of the whole statement, so a TOP inside a
			// subquery limits the outer result instead, and TOP ... PERCENT is not treated as a
			// percentage.
			if (top != null) sb.Append ("limit " + top);
			return sb.ToString ();
		}

		// Runs the statement in SQLite; rows go to the callback (or to the client when null).
		void Query (List<Tk> t, Ctx c, Action<SqliteDataReader> each, bool results = false)
		{
			var attached = new List<string> ();
			var binds = new Dictionary<string, object> ();
			try
			{
				string sql = Translate (t, c, attached, binds);
				using (SqliteCommand cmd = new SqliteCommand (sql, Conn ()))
				{
					foreach (var b in binds) cmd.Parameters.AddWithValue (b.Key, b.Value);
					if (each != null)
					{
						using (SqliteDataReader r = cmd.ExecuteReader ()) while (r.Read ()) each (r);
					}
					else if (results) SendResult (t, c, cmd, attached);
					else
					{
						int n = cmd.ExecuteNonQuery ();
						bool dml = t[0].Is ("insert") || t[0].Is ("update") || t[0].Is ("delete");
						lastCount = dml ? n : 0;
						c.Tk.Done (c.DoneTok, (ushort) (dml ? 0x11 : 0x01), dml ? n : 0);
					}
				}
			}
			finally
			{
				foreach (string a in attached) try { Exec (Conn (), "detach database " + Q (a)); } catch { }
			}
		}

		void RunSqlite (List<Tk> t, Ctx c, bool select)
		{
			// TRUNCATE TABLE is run as DELETE FROM, so an autoincrement counter is not reset and a
			// row count is reported, unlike SQL Server's TRUNCATE.
			if (t[0].Is ("truncate")) { t = new List<Tk> (t); t[0] = new Tk { K = 'w', S = "delete" }; t[1] = new Tk { K = 'w', S = "from" }; }
			Query (t, c, null, select || t[0].Is ("with"));
		}

		void SendResult (List<Tk> t, Ctx c, SqliteCommand cmd, List<string> attached)
		{
			var rows = new List<object[]> ();
			var cols = new List<Col> ();
			using (SqliteDataReader r = cmd.ExecuteReader ())
			{
				var items = SelectItems (t);
				Dictionary<string, string> types = null;
				for (int i = 0; i < r.FieldCount; i++)
				{
					T? ty = null;
					if (items != null && items.Count == r.FieldCount)
					{
						if (types == null) types = ColumnTypes (attached);
						ty = Infer (items[i], c, types);
					}
					cols.Add (new Col (r.GetName (i), ty ?? (T) 100));
				}
				while (r.Read ())
				{
					object[] v = new object[r.FieldCount];
					for (int i = 0; i < v.Length; i++) v[i] = r.IsDBNull (i) ? null : r.GetValue (i);
					rows.Add (v);
				}
			}
			foreach (Col col in cols.Where (x => (int) x.Type == 100))
			{
				int i = cols.IndexOf (col);
				object v = rows.Select (x => x[i]).FirstOrDefault (x => x != null);
				col.Type = v is DateTime ? T.DateTime : v is double || v is float ? T.Float : v is bool ? T.Bit
					: v is long || v is int || v is short || v is byte ? (Convert.ToInt64 (v) > int.MaxValue || Convert.ToInt64 (v) < int.MinValue ? T.BigInt : T.Int)
					: v == null ? T.Int : T.NVarChar;
			}
			SendRows (c, cols, rows);
		}

		// Declared types of the columns of every table the connection can see (name -> type).
		Dictionary<string, string> ColumnTypes (List<string> attached)
		{
			var d = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);
			var schemas = new List<string> { "main" };
			if (Cat == "mst") schemas.Add ("mst");
			schemas.AddRange (attached);
			foreach (string s in schemas)
				using (SqliteCommand cmd = new SqliteCommand ("select p.name, p.type from " + Q (s) + ".sqlite_master m join pragma_table_info(m.name, " + Lit (s) + ") p where m.type='table'", Conn ()))
				using (SqliteDataReader r = cmd.ExecuteReader ())
					while (r.Read ()) if (!d.ContainsKey (r.GetString (0))) d[r.GetString (0)] = r.GetString (1);
			return d;
		}

		// The select list of the statement's outer select, split into items.
		static List<List<Tk>> SelectItems (List<Tk> t)
		{
			int s = Find (t, 0, x => x.Is ("select")), d = 0;
			if (s < 0 || t.Take (s).Count (x => x.S == "(") != t.Take (s).Count (x => x.S == ")")) return null;
			int i = s + 1;
			if (i < t.Count && t[i].Is ("distinct")) i++;
			if (i < t.Count && t[i].Is ("top")) i += t[i + 1].S == "(" ? 4 : 2;
			int e = i;
			for (; e < t.Count; e++)
			{
				if (t[e].S == "(") d++; else if (t[e].S == ")") d--;
				else if (d == 0 && (t[e].Is ("from") || t[e].Is ("where") || t[e].Is ("order") || t[e].Is ("group") || t[e].Is ("into") || t[e].Is ("union"))) break;
			}
			return Split (t, i, e);
		}

		static readonly T[] Rank = { T.NVarChar, T.Bit, T.TinyInt, T.SmallInt, T.Int, T.BigInt, T.Real, T.Float, T.DateTime };
		static T? Max (T? a, T? b) { if (a == null) return b; if (b == null) return a; return Array.IndexOf (Rank, a.Value) >= Array.IndexOf (Rank, b.Value) ? a : b; }

		static T? TypeOf (string decl)
		{
			string s = (decl ?? "").ToLowerInvariant ();
			if (s.Contains ("bigint")) return T.BigInt;
			if (s.Contains ("smallint")) return T.SmallInt;
			if (s.Contains ("tinyint")) return T.TinyInt;
			if (s.Contains ("int")) return T.Int;
			if (s.Contains ("bit")) return T.Bit;
			if (s.Contains ("real")) return T.Real;
			if (s.Contains ("float") || s.Contains ("double") || s.Contains ("decimal") || s.Contains ("numeric") || s.Contains ("money")) return T.Float;
			if (s.Contains ("date") || s.Contains ("time")) return T.DateTime;
			if (s.Contains ("char") || s.Contains ("text") || s.Contains ("sysname")) return T.NVarChar;
			return null;
		}

		// SQL Server type of a select item: casts, case branches, functions, variables, columns, literals.
		T? Infer (List<Tk> e, Ctx c, Dictionary<string, string> types)
		{
			int n = e.Count;
			if (n >= 3 && e[n - 2].Is ("as")) { e = e.GetRange (0, n - 2); n -= 2; }
			else if (n >= 2 && (e[n - 1].K == 'q' || e[n - 1].K == 'w' && !e[n - 1].Is ("end")) && e[n - 2].S != "." && (e[n - 2].K != 'p' || e[n - 2].S == ")"))
			{ e = e.GetRange (0, n - 1); n--; }
			if (n == 0) return null;
			Tk f = e[0];
			if (n == 1)
				return f.K == 'v' ? (f.S.StartsWith ("@@") ? T.Int : TypeOf (Lookup (f, c).Type)) : f.K == 's' ? T.NVarChar
					: f.K == 'n' ? (f.S.Contains (".") ? T.Float : T.Int) : f.IsName && types.ContainsKey (f.S) ? TypeOf (types[f.S]) : null;
			if (n == 3 && e[1].S == "." && e[2].IsName) return types.ContainsKey (e[2].S) ? TypeOf (types[e[2].S]) : null;
			string w = f.K == 'w' ? f.S.ToLowerInvariant () : "";
			bool call = e[1].S == "(" && e[n - 1].S == ")";
			if (call && Find (e, 2, x => x.S == ")") >= 0)
			{
				var args = Split (e, 2, n - 1);
				switch (w)
				{
				case "cast":
					int a = args[0].FindLastIndex (x => x.Is ("as"));
					return TypeOf (string.Join ("", args[0].Skip (a + 1).Select (x => x.S)));
				case "convert": return TypeOf (string.Join ("", args[0].Select (x => x.S)));
				case "getdate": case "getutcdate": case "sysdatetime": case "dateadd": return T.DateTime;
				case "count": case "len": case "datalength": case "charindex": case "object_id": case "datediff": return T.Int;
				case "count_big": return T.BigInt;
				case "coalesce": case "isnull": case "max": case "min": case "sum": case "abs": case "round":
					T? r = null;
					foreach (var x in args) r = Max (r, Infer (x, c, types));
					return r;
				default: return T.NVarChar;
				}
			}
			if (w == "case")
			{
				T? r = null;
				int d = 0, cs = 0, from = -1;
				for (int i = 1; i < n; i++)
				{
					Tk x = e[i];
					if (x.S == "(") d++; else if (x.S == ")") d--;
					if (d != 0) continue;
					if (x.Is ("case")) { cs++; continue; }
					if (x.Is ("end") && cs > 0) { cs--; continue; }
					if (cs > 0) continue;
					if (x.Is ("when") || x.Is ("else") || x.Is ("end"))
					{
						if (from >= 0) r = Max (r, Infer (e.GetRange (from, i - from), c, types));
						from = x.Is ("else") ? i + 1 : -1;
					}
					else if (x.Is ("then")) from = i + 1;
				}
				return r;
			}
			T? m = null;
			foreach (Tk x in e)
				if (x.K == 'n' || x.K == 'v' || x.IsName && types.ContainsKey (x.S)) m = Max (m, Infer (new List<Tk> { x }, c, types));
			return m;
		}
	}
}
