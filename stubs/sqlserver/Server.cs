// Stand-in for Microsoft SQL Server: the server process. Settings, instance registration as SQL Server
// setup leaves it in the registry, the TCP listener on the loopback address and one session per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace SqlStandIn
{
	static class Server
	{
		public static string Name = Environment.MachineName;
		public static int Port = 1433;
		public static string SaPassword, Root, SqlPath, DataDir, LogDir, BackupDir, MasterFile;
		public static string Version = Env ("SQLSTANDIN_VERSION", "15.0.2000.5"), Level = "RTM";
		public static string Edition = Env ("SQLSTANDIN_EDITION", "Express Edition (64-bit)");
		public const string ProductCode = "{5A7E2C1D-3B4F-4E60-9D8A-7C1B2E3F4A50}";
		public static readonly List<Session> Sessions = new List<Session> ();
		static int nextSpid = 51;

		static string Env (string n, string d) { string v = Environment.GetEnvironmentVariable (n); return string.IsNullOrEmpty (v) ? d : v; }

		static int Main (string[] args)
		{
			Port = int.Parse (Env ("SQLSTANDIN_PORT", "1433"));
			foreach (string a in args) { int p; if (int.TryParse (a, out p)) Port = p; }
			SaPassword = Env ("SQLSTANDIN_SA_PASSWORD", "Sa!Passw0rd");
			Root = Env ("SQLSTANDIN_DATA", "/tmp/stubs/mssql");
			SqlPath = Path.Combine (Root, "MSSQL");
			DataDir = Path.Combine (SqlPath, "DATA");
			LogDir = Path.Combine (SqlPath, "Log");
			BackupDir = Path.Combine (SqlPath, "Backup");
			MasterFile = Path.Combine (DataDir, "master.mdf");
			foreach (string d in new[] { DataDir, LogDir, BackupDir }) Directory.CreateDirectory (d);
			Register ();
			if (Array.IndexOf (args, "--register") >= 0) return 0;
			Catalog.Init ();
			// Only the loopback address is bound, so clients on other machines cannot connect. SQL
			// Server with TCP/IP enabled listens on all addresses by default.
			TcpListener l = new TcpListener (IPAddress.Loopback, Port);
			l.Start ();
			Console.WriteLine ("sqlserver stand-in listening on 127.0.0.1:{0}, data in {1}", Port, Root);
			for (; ; )
			{
				TcpClient c = l.AcceptTcpClient ();
				Session s;
				lock (Sessions) { s = new Session (c, nextSpid++); Sessions.Add (s); }
				new Thread (s.Run) { IsBackground = true }.Start ();
			}
		}

		// Keys that SQL Server setup writes for a default instance.
		static void Register ()
		{
			const string sRoot = @"SOFTWARE\Microsoft\Microsoft SQL Server\";
			string inst = "MSSQL" + Version.Split ('.')[0] + ".MSSQLSERVER";
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey (sRoot + @"Instance Names\SQL"))
				k.SetValue ("MSSQLSERVER", inst);
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey (sRoot + inst + @"\Setup"))
			{
				k.SetValue ("PatchLevel", Version);
				k.SetValue ("Version", Version);
				k.SetValue ("Edition", Edition);
				k.SetValue ("EditionType", Edition);
				k.SetValue ("ProductCode", ProductCode);
				k.SetValue ("SQLPath", SqlPath);
				k.SetValue ("SQLDataRoot", SqlPath);
			}
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey (@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ProductCode))
			{
				k.SetValue ("DisplayName", "SQL Server 2019 (64-bit)");
				k.SetValue ("DisplayVersion", Version);
				k.SetValue ("Publisher", "Microsoft Corporation");
			}
		}

		// Values that xp_instance_regread returns and serverproperty() knows.
		public static object Setting (string name)
		{
			switch (name.ToLowerInvariant ())
			{
			case "sqlpath": return SqlPath;
			case "sqldataroot": return SqlPath;
			case "defaultdata": return DataDir;
			case "defaultlog": return LogDir;
			case "backupdirectory": return BackupDir;
			// This is always 2, mixed authentication. SQL Server gives 1 when only Windows
			// authentication is on.
			case "loginmode": return 2L;
			case "productversion": return Version;
			case "productlevel": return Level;
			case "edition": return Edition;
			// Any edition whose name does not start with Express reports 3, the Enterprise value.
			// SQL Server gives 2 for Standard and other values for other editions.
			case "engineedition": return Edition.StartsWith ("Express") ? 4L : 3L;
			case "servername": case "machinename": return Name;
			case "instancedefaultdatapath": return DataDir + "/";
			case "instancedefaultlogpath": return LogDir + "/";
			// The collation here is fixed. SQL Server reports the one chosen at setup.
			case "collation": return "SQL_Latin1_General_CP1_CI_AS";
			}
			return null;
		}

		public static List<Session> Snapshot () { lock (Sessions) return new List<Session> (Sessions); }
		public static void Remove (Session s) { lock (Sessions) Sessions.Remove (s); }
	}

	// The server's own view of the catalog (master.mdf, a SQLite file); sessions change it through their
	// own connections so that changes inside a transaction roll back with it.
	static class Catalog
	{
		public const string Schema = @"
create table if not exists databases (name text collate nocase primary key, database_id int, create_date datetime,
	recovery_model tinyint, recovery_model_desc nvarchar(60), user_access tinyint, user_access_desc nvarchar(60), state tinyint);
create table if not exists files (db text collate nocase, file_id int, type tinyint, type_desc nvarchar(60), name nvarchar(128),
	physical_name nvarchar(260), size int, max_size int, growth int, is_percent_growth bit);
create table if not exists logins (name text collate nocase primary key, password nvarchar(128), default_database nvarchar(128),
	type char(1), type_desc nvarchar(60), create_date datetime);
create table if not exists users (db text collate nocase, name text collate nocase, login nvarchar(128), type char(1),
	roles nvarchar(400), create_date datetime, primary key (db, name));
create table if not exists __procs (name text collate nocase primary key, params text, body text, create_date datetime);";

		static SqliteConnection c;

		public static void Init ()
		{
			c = new SqliteConnection ("Data Source=" + Server.MasterFile);
			c.Open ();
			Sql.Exec (c, "pragma busy_timeout=20000;" + Schema);
			Sql.Exec (c, "insert or ignore into databases values ('master', 1, strftime('%Y-%m-%d %H:%M:%f','now','localtime'), 3, 'SIMPLE', 0, 'MULTI_USER', 0)");
			if (Query ("select count(*) from files where db='master'") [0].ToString () == "0")
			{
				Sql.Exec (c, "insert into files values ('master', 1, 0, 'ROWS', 'master', @p, 512, -1, 10, 1)", "@p", Server.MasterFile);
				Sql.Exec (c, "insert into files values ('master', 2, 1, 'LOG', 'mastlog', @p, 256, -1, 10, 1)", "@p", Path.Combine (Server.DataDir, "mastlog.ldf"));
				File.WriteAllBytes (Path.Combine (Server.DataDir, "mastlog.ldf"), new byte[0]);
			}
		}

		// First row of a query on the committed catalog, or null.
		public static object[] Query (string sql, params object[] p)
		{
			lock (c)
			using (SqliteCommand cmd = new SqliteCommand (sql, c))
			{
				for (int i = 0; i < p.Length; i += 2) cmd.Parameters.AddWithValue ((string) p[i], p[i + 1]);
				using (SqliteDataReader r = cmd.ExecuteReader ())
				{
					if (!r.Read ()) return null;
					object[] v = new object[r.FieldCount];
					r.GetValues (v);
					return v;
				}
			}
		}

		public static string DbName (string db) { object[] r = Query ("select name from databases where name=@n", "@n", db); return r == null ? null : (string) r[0]; }
		public static string DataPath (string db) { object[] r = Query ("select physical_name from files where db=@n and type=0", "@n", db); return r == null ? null : (string) r[0]; }
		public static string LogPath (string db) { object[] r = Query ("select physical_name from files where db=@n and type=1", "@n", db); return r == null ? null : (string) r[0]; }
		public static bool SingleUser (string db) { object[] r = Query ("select user_access from databases where name=@n", "@n", db); return r != null && Convert.ToInt32 (r[0]) == 1; }
	}
}
