// Stand-in for the Windows Installer's msiexec.exe: /i installs a package (files extracted with
// msitools' msiextract, tables read through the MSI.DLL stand-in), /x removes an installed product.
// It writes what Windows Installer leaves behind for the setup program: the product's Uninstall key,
// a service key per ServiceInstall row (for the service-manager stand-in), the IIS application for
// a web package (TARGETAPPPOOL), a /l log, and progress lines relayed to the setup's iLogPort.
// Exit codes as msiexec: 0, 1603, 1605, 1619, 1638, 1639 (Linux passes only the low byte to the
// parent: 67, 69, 83, 102, 103; the log and relay carry the full code).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Web.Administration;

static class MsiExec
{
	[DllImport ("MSI.DLL")] static extern uint MsiOpenDatabase (string path, int persist, out uint hDb);
	[DllImport ("MSI.DLL")] static extern uint MsiDatabaseOpenView (uint hDb, string query, out uint hView);
	[DllImport ("MSI.DLL")] static extern uint MsiViewExecute (uint hView, uint hRec);
	[DllImport ("MSI.DLL")] static extern uint MsiViewFetch (uint hView, out uint hRec);
	[DllImport ("MSI.DLL")] static extern uint MsiRecordGetString (uint hRec, uint field, StringBuilder buf, ref uint len);
	[DllImport ("MSI.DLL")] static extern uint MsiViewClose (uint hView);
	[DllImport ("MSI.DLL")] static extern uint MsiCloseHandle (uint h);

	const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
	const string ServicesKey = @"SYSTEM\CurrentControlSet\Services\";
	static readonly string State = Environment.GetEnvironmentVariable ("MSI_STATE") ?? "/tmp/stubs";
	static readonly string ProgramFiles = Path.Combine (State, "ProgramFiles");
	static readonly string Cache = Path.Combine (State, "Installer");

	static string logPath;
	static Socket relay;

	static int Main (string[] args)
	{
		string package = null, product = null;
		var props = new Dictionary<string, string> ();
		for (int i = 0; i < args.Length; i++) {
			string a = args[i], lo = a.ToLowerInvariant ();
			// Only /i, /x, /l and /q are recognised, so other switches that msiexec accepts, such
			// as /norestart, /a or /f, end with 1639. /x here takes only a product code, while
			// msiexec also accepts a package path.
			if (lo == "/i" || lo == "/x" || lo.StartsWith ("/l")) {
				string v = i + 1 < args.Length ? args[++i] : null;
				if (v == null) return 1639;
				if (lo == "/i") package = v; else if (lo == "/x") product = v; else logPath = Unix (v);
			} else if (lo.StartsWith ("/x{")) product = a.Substring (2);
			else if (lo.StartsWith ("/q")) { }
			else if (a.Contains ("=") && !a.StartsWith ("/")) props[a.Substring (0, a.IndexOf ('='))] = a.Substring (a.IndexOf ('=') + 1);
			else return 1639;
		}
		if ((package == null) == (product == null)) return 1639;
		OpenRelay ();
		int rc;
		try {
			rc = package != null ? Install (Path.GetFullPath (Unix (package)), props) : Remove (product);
		} catch (Exception x) {
			Log ("Error: " + x.Message);
			rc = 1603;
		}
		Log (string.Format ("MSI (s): Product: {0} -- {1} completed with exit code {2}.", package ?? product,
			package != null ? "Installation" : "Removal", rc));
		if (relay != null) relay.Close ();
		return rc;
	}

	static string Unix (string p) { return p.Replace ('\\', '/'); }

	static int Install (string package, Dictionary<string, string> props)
	{
		Log ("Installing package " + package);
		var prop = new Dictionary<string, string> ();
		var dirs = new Dictionary<string, string[]> ();
		List<string[]> comps, files, services;
		uint hDb;
		if (!File.Exists (package) || MsiOpenDatabase (package, 0, out hDb) != 0) { Log ("Cannot open package " + package); return 1619; }
		try {
			// Only the Property, Directory, Component, File and ServiceInstall tables are read.
			// Features, conditions, registry rows, shortcuts and custom actions in the package are
			// not applied the way Windows Installer applies them.
			foreach (var r in Query (hDb, "SELECT `Property`, `Value` FROM `Property`")) prop[r[0]] = r[1];
			foreach (var r in Query (hDb, "SELECT `Directory`, `Directory_Parent`, `DefaultDir` FROM `Directory`")) dirs[r[0]] = r;
			comps = Query (hDb, "SELECT `Component`, `Directory_` FROM `Component`");
			files = Query (hDb, "SELECT `File`, `Component_`, `FileName` FROM `File`");
			services = Tables (hDb).Contains ("ServiceInstall")
				? Query (hDb, "SELECT `Name`, `DisplayName`, `StartType`, `Component_` FROM `ServiceInstall`") : new List<string[]> ();
		} finally { MsiCloseHandle (hDb); }

		string code = prop["ProductCode"], name = prop["ProductName"], version = prop["ProductVersion"];
		Log (string.Format ("Product: {0} {1} {2} ({3})", name, version, code, Get (prop, "Manufacturer")));
		using (RegistryKey k = Registry.LocalMachine.OpenSubKey (UninstallKey + code)) {
			string had = k == null ? null : k.GetValue ("DisplayVersion") as string;
			if (had != null && had != version) { Log ("Another version of this product is already installed: " + had); return 1638; }
		}

		// Component directories resolved from the Directory table; the standard root folders all map
		// to the stand-in Program Files folder, as msiextract's first path level does.
		var compDir = comps.ToDictionary (c => c[0], c => Resolve (dirs, c[1]));
		// Properties given on the command line do not change where files go, unlike public
		// directory properties in Windows Installer. The install location is simply the shortest
		// component folder.
		string location = compDir.Values.OrderBy (d => d.Length).First ();
		string tmp = Path.Combine (State, "extract-" + Process.GetCurrentProcess ().Id);
		Run ("msiextract", "-C \"" + tmp + "\" \"" + package + "\"");
		var fileDest = new Dictionary<string, string> ();
		foreach (var f in files) {
			string rel = Path.Combine (compDir[f[1]], LongName (f[2]));
			string src = new[] { tmp }.Concat (Directory.GetDirectories (tmp)).Select (d => Path.Combine (d, rel)).FirstOrDefault (File.Exists);
			if (src == null) throw new FileNotFoundException ("not in the package's cabinet: " + rel);
			string dst = Path.Combine (ProgramFiles, rel);
			Directory.CreateDirectory (Path.GetDirectoryName (dst));
			File.Copy (src, dst, true);
			fileDest[f[0]] = dst;
			Log ("Installed file " + dst);
		}
		Directory.Delete (tmp, true);
		location = Path.Combine (ProgramFiles, location);
		Directory.CreateDirectory (Cache);
		string cached = Path.Combine (Cache, code + ".msi");
		File.Copy (package, cached, true);

		foreach (var s in services) {
			// ImagePath = the key file of the row's component (its first file when no key path).
			string image = files.Where (f => f[1] == s[3]).Select (f => fileDest[f[0]]).First ();
			Run ("chmod", "+x \"" + image + "\"");
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey (ServicesKey + s[0])) {
				k.SetValue ("DisplayName", s[1] == "" ? s[0] : s[1]);
				k.SetValue ("ImagePath", image.Contains (" ") ? "\"" + image + "\"" : image, RegistryValueKind.ExpandString);
				k.SetValue ("Start", int.Parse (s[2]), RegistryValueKind.DWord);
				// The ServiceInstall ServiceType column is not read. Every service gets type 16, a
				// service in its own process, whatever the package says.
				k.SetValue ("Type", 16, RegistryValueKind.DWord);
				k.Flush ();
			}
			Log ("Registered service " + s[0] + " (" + image + ")");
		}

		string pool;
		if (props.TryGetValue ("TARGETAPPPOOL", out pool)) {
			string app = "/" + (pool.Contains ("_AppPool") ? pool.Substring (0, pool.IndexOf ("_AppPool")) : pool);
			using (var sm = new ServerManager ()) {
				var apps = sm.Sites[0].Applications;
				apps.RemoveAll (a => a.Path == app);
				apps.Add (app, location).ApplicationPoolName = pool;
				sm.CommitChanges ();
			}
			Log ("Created IIS application " + app + " in pool " + pool + " at " + location);
		}

		using (RegistryKey k = Registry.LocalMachine.CreateSubKey (UninstallKey + code)) {
			k.SetValue ("DisplayName", name);
			k.SetValue ("DisplayVersion", version);
			k.SetValue ("Publisher", Get (prop, "Manufacturer"));
			k.SetValue ("InstallDate", DateTime.Now.ToString ("yyyyMMdd"));
			k.SetValue ("InstallSource", Path.GetDirectoryName (package) + "/");
			// InstallLocation is written for every package here. Windows Installer leaves it empty
			// unless the package sets ARPINSTALLLOCATION.
			k.SetValue ("InstallLocation", location);
			k.SetValue ("LocalPackage", cached);
			k.SetValue ("UninstallString", "MsiExec.exe /X" + code, RegistryValueKind.ExpandString);
			k.Flush ();
		}
		Log ("Registered product " + code + " in " + location);
		return 0;
	}

	static int Remove (string code)
	{
		Log ("Removing product " + code);
		string location, cached;
		using (RegistryKey k = Registry.LocalMachine.OpenSubKey (UninstallKey + code)) {
			if (k == null) { Log ("This action is only valid for products that are currently installed."); return 1605; }
			location = k.GetValue ("InstallLocation") as string;
			cached = k.GetValue ("LocalPackage") as string;
		}
		uint hDb;
		if (cached != null && File.Exists (cached) && MsiOpenDatabase (cached, 0, out hDb) == 0) {
			try {
				// On removal, every ServiceInstall service is stopped and its key deleted. Windows
				// Installer stops and deletes a service only as the ServiceControl rows direct.
				if (Tables (hDb).Contains ("ServiceInstall"))
					foreach (var s in Query (hDb, "SELECT `Name` FROM `ServiceInstall`")) {
						using (RegistryKey k = Registry.LocalMachine.OpenSubKey (ServicesKey + s[0])) {
							object pid = k == null ? null : k.GetValue ("Pid");
							if (pid != null && Directory.Exists ("/proc/" + pid))
								try { Run ("kill", "-TERM -- -" + pid + " " + pid); } catch (Exception) { } // already gone
						}
						Registry.LocalMachine.DeleteSubKeyTree (ServicesKey + s[0], false);
						Log ("Removed service " + s[0]);
					}
			} finally { MsiCloseHandle (hDb); }
			File.Delete (cached);
		}
		if (location != null && File.Exists (ServerManager.ConfigPath)) {
			using (var sm = new ServerManager ()) {
				foreach (var site in sm.Sites)
					foreach (var a in site.Applications.Where (a => a.Path != "/" && a.VirtualDirectories[0].PhysicalPath == location).ToList ()) {
						site.Applications.Remove (a);
						Log ("Removed IIS application " + a.Path);
					}
				sm.CommitChanges ();
			}
		}
		// Only a folder this stand-in created is deleted.
		if (location != null && location.StartsWith (ProgramFiles + "/") && Directory.Exists (location)) {
			Directory.Delete (location, true);
			Log ("Removed folder " + location);
		}
		Registry.LocalMachine.DeleteSubKeyTree (UninstallKey + code, false);
		Log ("Unregistered product " + code);
		return 0;
	}

	// Path below the Program Files root of a Directory row: DefaultDir "short|long" or "target:source".
	static string Resolve (Dictionary<string, string[]> dirs, string id)
	{
		string[] r = dirs[id];
		if (r[1] == "" || r[1] == id || r[0] == "ProgramFilesFolder" || r[0] == "ProgramFiles64Folder") return "";
		string name = LongName (r[2].Split (':')[0]);
		string parent = Resolve (dirs, r[1]);
		return name == "." ? parent : Path.Combine (parent, name);
	}

	static string LongName (string n) { return n.Contains ("|") ? n.Substring (n.IndexOf ('|') + 1) : n; }

	static string Get (Dictionary<string, string> d, string k) { string v; return d.TryGetValue (k, out v) ? v : ""; }

	static HashSet<string> Tables (uint hDb)
	{
		return new HashSet<string> (Query (hDb, "SELECT `Name` FROM `_Tables`").Select (r => r[0]));
	}

	static List<string[]> Query (uint hDb, string sql)
	{
		uint hView, hRec;
		var rows = new List<string[]> ();
		if (MsiDatabaseOpenView (hDb, sql, out hView) != 0) throw new Exception ("bad query: " + sql);
		int n = sql.Substring (0, sql.IndexOf (" FROM")).Split (',').Length;
		try {
			if (MsiViewExecute (hView, 0) != 0) throw new Exception ("cannot run: " + sql);
			while (MsiViewFetch (hView, out hRec) == 0) {
				var row = new string[n];
				for (uint f = 1; f <= n; f++) {
					var sb = new StringBuilder (256);
					uint len = 256;
					if (MsiRecordGetString (hRec, f, sb, ref len) == 234) {
						sb = new StringBuilder ((int) ++len);
						MsiRecordGetString (hRec, f, sb, ref len);
					}
					row[f - 1] = sb.ToString ();
				}
				MsiCloseHandle (hRec);
				rows.Add (row);
			}
		} finally { MsiViewClose (hView); MsiCloseHandle (hView); }
		return rows;
	}

	static void Run (string file, string args)
	{
		var psi = new ProcessStartInfo (file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
		using (Process p = Process.Start (psi)) {
			p.StandardOutput.ReadToEnd ();
			string err = p.StandardError.ReadToEnd ();
			p.WaitForExit ();
			if (p.ExitCode != 0) throw new Exception (file + " failed: " + err.Trim ());
		}
	}

	// Each line goes to the /l log (appended) and to the setup's log port.
	static void Log (string line)
	{
		if (logPath != null) {
			Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (logPath)));
			File.AppendAllText (logPath, DateTime.Now.ToString ("HH:mm:ss.fff ") + line + Environment.NewLine);
		}
		if (relay != null) try { Send (line); } catch (SocketException) { relay = null; }
	}

	static void OpenRelay ()
	{
		using (RegistryKey k = Registry.LocalMachine.OpenSubKey (@"SOFTWARE\WELLERIX")) {
			object port = k == null ? null : k.GetValue ("iLogPort");
			if (port == null) return;
			try {
				relay = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
				relay.Connect ("127.0.0.1", Convert.ToInt32 (port));
			} catch (SocketException) { relay = null; }
		}
	}

	// The setup reads one frame per 256-byte receive: byte 0 = count of ASCII bytes that follow.
	// A message ends with a frame whose text ends in "##", so the last frame carries both marks.
	static void Send (string line)
	{
		byte[] text = Encoding.ASCII.GetBytes (line.Replace ("##", "#") + "##");
		for (int at = 0; at < text.Length; ) {
			int n = Math.Min (255, text.Length - at);
			if (text.Length - at - n == 1) n--;
			byte[] frame = new byte[n + 1];
			frame[0] = (byte) n;
			Array.Copy (text, at, frame, 1, n);
			relay.Send (frame);
			at += n;
			Thread.Sleep (50);
		}
	}
}
