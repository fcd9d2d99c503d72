using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using WELLERIX.AppSuite;
using WELLERIX.Main;
using Xunit;

namespace Setup.Tests
	{
	/// <summary>
	/// The SQL work against the SQL Server stand-in, first run in single-DB mode: host, size and data
	/// pages, summary, install, apps page, upgrade, a failing upgrade, remove. Each test works on a
	/// database of its own name, typed on the SQL data page, drops it with its backups, and puts
	/// the suite's registry key back as it found it: the databases that the wizard installed stay.
	/// </summary>
	[Collection ("Wizard")]
	public class SqlTests : IDisposable
		{
		const string scDb = "dbSetupTests";
		/// <summary>
		/// Pooling is off, so closing a helper connection ends its session on the server at once.
		/// </summary>
		const string scSa = "Data Source=localhost;User ID=sa;Password=Sa!Passw0rd;Pooling=false";
		/// <summary>
		/// The suite values that an install writes and the next start reads; Install copies them
		/// back after its run.
		/// </summary>
		static readonly string[] asReg = { "db7983", "bSingleDB", "sSqlConn" };
		static readonly string sBkup = Path.Combine (Environment.GetEnvironmentVariable ("SQLSTANDIN_DATA") ?? "/tmp/stubs/mssql", "MSSQL", "Backup");
		/// <summary>
		/// Set by Install, so they are valid only in a test that has called it first.
		/// </summary>
		static string sPathDat, sPathLog;
		/// <summary>
		/// Snapshot taken at construction and restored in Dispose; xUnit creates a new instance for
		/// each test, so each test restores its own.
		/// </summary>
		private readonly RegistrySnapshot oReg = new RegistrySnapshot (Utils.scSuitKey);

		public SqlTests ()
			{
			Clean ();
			}

		public void Dispose ()
			{
			Clean ();
			oReg.Restore ();
			}

		static object Sql (string sSql, string sDb = "master")
			{
			using (SqlConnection c = new SqlConnection (scSa + ";Initial Catalog=" + sDb))
			using (SqlCommand cmd = new SqlCommand (sSql, c))
				{
				c.Open ();
				// Returns the first column of the first row, or null when there are no rows.
				return cmd.ExecuteScalar ();
				}
			}

		static bool DbExists () => Sql ("select count(*) from sys.databases where name = N'" + scDb + "'").ToString () == "1";

		/// <summary>
		/// Drops the test's database with its backups; no database is registered.
		/// </summary>
		static void Clean ()
			{
			// Restores the default component list first, since a test may have replaced it.
			Wizard.UseComponents ();
			if (DbExists ())
				Sql ("drop database [" + scDb + "]");
			foreach (string s in Backups ())
				File.Delete (s);
			Wizard.NoDatabase ();
			}

		/// <summary>
		/// Backups of this database are matched by name as scDb-*.bak; a missing folder gives an
		/// empty list.
		/// </summary>
		static string[] Backups () => Directory.Exists (sBkup) ? Directory.GetFiles (sBkup, scDb + "-*.bak") : new string[0];

		/// <summary>
		/// From the start to page T with the action chosen and the database checked.
		/// </summary>
		static T To<T> (frmSetup f, string sAction) where T : class
			{
			Wizard.Field<RadioButton> (Wizard.NextTo<wpAction> (f), sAction).Checked = true;
			// Checks every CompSql row on the Components page, whatever else is listed, then walks
			// on to page T.
			foreach (ListViewItem i in Wizard.Field<ListView> (Wizard.NextTo<wpCompon> (f), "lvwItem").Items)
				if (Program.lsModule[(int) i.Tag] is CompSql)
					i.Checked = true;
			return Wizard.NextTo<T> (f);
			}

		static void Perform (frmSetup f)
			{
			Wizard.NextTo<wpSummary> (f);
			Wizard.Click (f, "btPerf");
			// Waits up to 180000 ms, three minutes, for the Finish page.
			Wizard.WaitFor (() => Wizard.Page (f) is wpZFinish, 180000);
			}

		/// <summary>
		/// Installs the test's database through the wizard (Demo size) and keeps the registry
		/// values it wrote, as the next start finds them.
		/// </summary>
		static void Install ()
			{
			object[] aoReg = new object[asReg.Length];
			Wizard.Run (new string[0], f =>
				{
				Wizard.Field<TextBox> (To<wpSqlData> (f, "radInstal"), "txDbName").Text = scDb;
				Perform (f);
				Assert.Contains ("|Installed", Wizard.Items (Wizard.Page (f)));
				CompSql o = Program.lsModule.OfType<CompSql> ().Single ();
				sPathDat = o.sPathDat;
				sPathLog = o.sPathLog;
				using (RegistryKey rk = Registry.LocalMachine.OpenSubKey (Utils.scSuitKey))
					for (int i = 0; i < asReg.Length; i++)
						aoReg[i] = rk.GetValue (asReg[i]);
				});
			// Writes the saved values back after the run, so the next Run starts with the database
			// registered.
			using (RegistryKey rk = Registry.LocalMachine.CreateSubKey (Utils.scSuitKey))
				for (int i = 0; i < asReg.Length; i++)
					rk.SetValue (asReg[i], aoReg[i]);
			}

		[Fact]
		public void SqlHost_ListsTestsAndStoresConnection_RefusesBadInput ()
			{
			string sStored = null;
			Wizard.Run (new[] { "/single" }, f =>
				{
				wpSqlHost p = To<wpSqlHost> (f, "radInstal");
				ComboBox cb = Wizard.Field<ComboBox> (p, "cbSqlSrvr");
				// The refreshed list drops open on the UI thread.
				int iThread = 0;
				cb.DropDown += (s, e) => iThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
				Wizard.Click (p, "btSqlSrvr");
				Wizard.WaitFor (() => cb.DroppedDown, 5000);
				// The DropDown handler records the thread it ran on, which must be the test's own
				// UI thread.
				Assert.Equal (System.Threading.Thread.CurrentThread.ManagedThreadId, iThread);
				cb.DroppedDown = false;
				Assert.Contains (Environment.MachineName, cb.Items.Cast<string> (), StringComparer.OrdinalIgnoreCase);

				cb.Text = "";
				Wizard.Click (f, "btNext");
				Assert.Contains (Wizard.Dialogs, s => s.Contains ("SQL Server name"));
				TextBox txPass = Wizard.Field<TextBox> (p, "txSqlPass");
				string sPass = txPass.Text;
				cb.Text = "localhost,1433";
				txPass.Text = "wrong";
				Wizard.Click (f, "btNext");
				Assert.Contains (Wizard.Dialogs, s => s.Contains ("Login failed"));

				txPass.Text = sPass;
				Program.sSqlVerMin = "16.0";
				Wizard.Click (f, "btNext");
				Assert.Contains (Wizard.Dialogs, s => s.Contains ("or later is required"));
				Assert.Same (p, Wizard.Page (f));

				Program.sSqlVerMin = "10.0";
				Wizard.Click (f, "btNext");
				Assert.IsType<wpSqlSize> (Wizard.Page (f));
				Assert.Contains ("Express Edition (64-bit)", Wizard.Field<TextBox> (p, "txSqlVers").Text);
				Assert.NotEmpty (Wizard.Field<TextBox> (p, "txSqlPath").Text);
				Assert.StartsWith ("Time offset: ", Wizard.Field<Label> (p, "lblSqlTzOff").Text);
				using (RegistryKey rk = Registry.LocalMachine.OpenSubKey (Utils.scSuitKey))
					sStored = (string) rk.GetValue ("sSqlConn");
				});
			Assert.Contains ("localhost,1433", Crypto.Decrypt (sStored));
			// The stored string is encrypted exactly when Program.bEncrypt is set, since Decrypt
			// passes plain text through.
			Assert.Equal (Program.bEncrypt, sStored != Crypto.Decrypt (sStored));

			// The next start signs in with what was stored.
			using (RegistryKey rk = Registry.LocalMachine.CreateSubKey (Utils.scSuitKey))
				rk.SetValue ("sSqlConn", sStored);
			Wizard.Run (new[] { "/single" }, f =>
				Assert.Equal ("localhost,1433", Wizard.Field<ComboBox> (To<wpSqlHost> (f, "radInstal"), "cbSqlSrvr").Text));
			}

		[Fact]
		public void SqlSizeDataSummary_SizesNameRulesRecoveryModelAndExistingDb ()
			{
			try
				{
				Sql ("create database [" + scDb + "]");
				// The documentation pages open through xdg-open.
				using (XdgOpenRecorder oXdg = new XdgOpenRecorder ())
				Wizard.Run (new string[0], f =>
					{
					wpSqlSize z = To<wpSqlSize> (f, "radInstal");
					CompSql o = Program.lsModule.OfType<CompSql> ().Single ();
					Assert.True (Wizard.Field<RadioButton> (z, "rbDemo").Checked);
					Assert.Equal (new[] { 32, 8, 8, 8 }, new[] { o.iSizeDat, o.iGrowDat, o.iSizeLog, o.iGrowLog });
					Assert.Equal (ConnStr.EnRM.SIMPLE, o.tiRcvr);
					Wizard.Field<RadioButton> (z, "rbProd").Checked = true;
					Assert.Equal (ConnStr.EnRM.FULL, o.tiRcvr);
					// Production sizes follow ulSize. For 3 GiB, 3221225472 >> 20 = 3072 MiB,
					// which rounds up to 4096; the log is 4096 / 8 = 512, data growth is min(256,
					// 512) = 256 and log growth is min(128, 64) = 64.
					Assert.Equal (Utils.BinaryRoundUp (Wizard.Field<ulong> (z, "ulSize") >> 20), (ulong) o.iSizeDat);
					Assert.Equal (o.iSizeDat / 8, o.iSizeLog);
					Assert.Equal (Math.Min (256, o.iSizeDat / 8), o.iGrowDat);
					Assert.Equal (Math.Min (128, o.iSizeLog / 8), o.iGrowLog);
					Assert.Contains ("FULL\tData: " + o.iSizeDat.ToString ("N0"), Wizard.Field<TextBox> (z, "txParams").Text);

					wpSqlData d = Wizard.NextTo<wpSqlData> (f);
					TextBox tx = Wizard.Field<TextBox> (d, "txDbName");
					ComboBox cbRm = Wizard.Field<ComboBox> (d, "cbDbRcvr");
					// Leaving the name box checks it.
					tx.Text = "1db";
					// Moving the focus to Next and pumping messages fires the name box's check on
					// leave.
					Wizard.Field<System.Windows.Forms.Button> (f, "btNext").Select ();
					Application.DoEvents ();
					Assert.Contains (Wizard.Dialogs, s => s.Contains ("starts with a letter"));

					tx.Text = scDb;
					cbRm.SelectedItem = ConnStr.EnRM.BULK;
					Wizard.Click (f, "btNext");
					Assert.Contains (Wizard.Dialogs, s => s.Contains ("BULK_LOGGED"));
					Assert.Same (d, Wizard.Page (f));

					// FULL asks three times (Express edition); the existing database asks last.
					cbRm.SelectedItem = ConnStr.EnRM.FULL;
					Wizard.Dialogs.Clear ();
					Wizard.Answer = DialogResult.No;
					Wizard.Click (f, "btNext");
					Assert.Contains ("Keep the FULL recovery model?", Assert.Single (Wizard.Dialogs));
					Assert.Same (d, Wizard.Page (f));
					Wizard.Answer = DialogResult.Yes;
					Wizard.Click (f, "btNext");
					// The No answer above plus three questions on the Yes try make four, and the
					// existing-database question is the fifth dialog.
					Assert.Equal (4, Wizard.Dialogs.Count (s => s.Contains ("Keep the FULL recovery model?")));
					Assert.Contains ("already exists on localhost", Wizard.Dialogs.Last ());
					Assert.Equal (5, Wizard.Dialogs.Count);
					// Each confirmation opens its page first; the link opens the first again.
					Wizard.Call (d, "lnkMsdn_LinkClicked", null, null);
					Assert.Equal (new[] { "sUrlMsdn", "sUrlMsdn", "sUrlOlas", "sUrlDefs", "sUrlMsdn" }.Select (k => Program.GetConfigValue (k)), oXdg.Opened (5));
					// The link opens a page without adding a dialog.
					Assert.Equal (5, Wizard.Dialogs.Count);

					string sSum = Wizard.Items (Wizard.NextTo<wpSummary> (f));
					Assert.Contains ("Express Edition (64-bit)", sSum);
					Assert.Contains (Program.sSqlFldPath, sSum);
					Assert.Contains ("[" + scDb + "]", sSum);
					Assert.Contains ("5.20.9011|Install", sSum);
					Assert.Contains (o.sPathDat + "|" + o.SizeDat (), sSum);
					Assert.Contains (o.sPathLog + "|" + o.SizeLog (), sSum);
					});
				}
			finally { Wizard.Answer = DialogResult.Yes; }
			}

		[Fact]
		public void Install_CreatesFilesBackupAndRegistry_NextStartDetectsIt ()
			{
			Install ();
			Assert.True (File.Exists (sPathDat));
			Assert.True (File.Exists (sPathLog));
			// The new database holds three tb_Config rows and a user for each of the two wizard
			// logins.
			Assert.Equal ("3", Sql ("select count(*) from dbo.tb_Config", scDb).ToString ());
			Assert.Equal ("2", Sql ("select count(*) from sys.database_principals where name in (N'" + Program.sWriLogin + "', N'" + Program.sRdrLogin + "')", scDb).ToString ());
			// The install backs the database up to a file named after its version, 5.20 build
			// 9011.
			Assert.Contains (Backups (), s => s.EndsWith ("--520-9011.bak"));
			using (RegistryKey rk = Registry.LocalMachine.OpenSubKey (Utils.scSuitKey))
				{
				Assert.Equal (scDb, rk.GetValue ("db7983"));
				Assert.Equal ("True", rk.GetValue ("bSingleDB"));
				}
			Wizard.Run (new string[0], f =>
				{
				string sDet = Wizard.Items (Wizard.NextTo<wpDetect> (f));
				Assert.Contains ("5.20.9011|5.20.9011", sDet);
				Assert.Contains ("[" + scDb + "]", sDet);
				// Detect shows the same version in both columns and the 32 MB Demo size.
				Assert.Contains ("32", sDet);
				});
			}

		[Fact]
		public void Upgrade_AppsPageWaitsForSessions_ThenUpgradesOlderVersion ()
			{
			try
				{
				Install ();
				// Marks the installed database one build older so the wizard offers an upgrade;
				// old backups are deleted so that the backups checked later come from this run.
				Sql ("update dbo.tb_Version set siBuild = 9010", scDb);
				foreach (string s in Backups ())
					File.Delete (s);
				// An open session under this application name must hold the apps page until it
				// closes.
				SqlConnection cSess = new SqlConnection (scSa + ";Initial Catalog=" + scDb + ";Application Name=SELBEBEX.Svc");
				cSess.Open ();
				Wizard.Run (new string[0], f =>
					{
					Assert.Contains ("5.20.9010|", Wizard.Items (Wizard.NextTo<wpDetect> (f)));
					wpSqlApps a = To<wpSqlApps> (f, "radUpgrad");
					string sApps = Wizard.Items (a);
					Assert.Contains ("Scheduler service", sApps);
					Assert.Contains ("Camera viewer", sApps);
					Assert.Equal (Wizard.Field<Label> (a, "lbl5").ForeColor, Wizard.Field<ListView> (a, "lvwItem").Items.Cast<ListViewItem> ().First (i => i.Text.Contains ("Scheduler")).ForeColor);
					Wizard.Click (f, "btNext");
					Assert.Contains (Wizard.Dialogs, s => s.Contains ("still has open sessions") && s.Contains ("SELBEBEX.Svc"));
					Assert.Same (a, Wizard.Page (f));
					cSess.Close ();
					Wizard.Click (f, "btNext");
					Assert.IsType<wpSummary> (Wizard.Page (f));
					Perform (f);
					Assert.Contains ("5.20.9011", Wizard.Items (Wizard.Page (f)));
					});
				Assert.Equal ("9011", Sql ("select siBuild from dbo.tb_Version", scDb).ToString ());
				// The database is left in MULTI_USER mode after the upgrade.
				Assert.Equal ("MULTI_USER", Sql ("select user_access_desc from sys.databases where name = N'" + scDb + "'"));
				Assert.Contains (Backups (), s => s.EndsWith ("--520-9010.bak"));
				// A backup of the old build 9010 and one of the new build 9011 must both exist.
				Assert.Contains (Backups (), s => s.EndsWith ("--520-9011.bak"));
				Wizard.Run (new string[0], f => Assert.Contains ("5.20.9011|5.20.9011", Wizard.Items (Wizard.NextTo<wpDetect> (f))));
				}
			finally { SqlConnection.ClearAllPools (); }
			}

		[Fact]
		public void Upgrade_FailingBatchRollsBackAndFinishShowsScriptBatchError ()
			{
			// Upgrade script for build 9010, written for this test and deleted in finally.
			string sBad = Path.Combine (Wizard.OutDir, "Sql", "db7983", "05209010.sql");
			try
				{
				Install ();
				Sql ("update dbo.tb_Version set siBuild = 9009", scDb);
				// Three batches split by go: the second sets build 9010, and the third fails on a
				// missing table.
				File.WriteAllText (sBad, "use [{0}]\r\ngo\r\nupdate dbo.tb_Version set siBuild = 9010\r\ngo\r\nselect * from dbo.tb_Missing\r\ngo\r\n");
				Wizard.Run (new string[0], f =>
					{
					To<wpSqlData> (f, "radUpgrad");
					Perform (f);
					string sFin = Wizard.Items (Wizard.Page (f));
					Assert.Contains ("05209010.sql: batch 3 of", sFin);
					Assert.Contains ("tb_Missing", sFin);
					});
				// The build stays 9009, so the second batch's update was rolled back together with
				// the failed batch.
				Assert.Equal ("9009", Sql ("select siBuild from dbo.tb_Version", scDb).ToString ());
				}
			finally { File.Delete (sBad); }
			}

		[Fact]
		public void Remove_AppsPageStopsServiceAndW3svc_BacksUpDropsDeletesFilesAndRegistryName ()
			{
			try
				{
				Install ();
				foreach (string s in Backups ())
					File.Delete (s);
				// The web portal runs on this machine: with bRunIisRst the apps page stops W3SVC.
				Sql ("update dbo.tb_Module set dtStarted = getdate() where idModule = 5", scDb);
				// The scheduler service registered in the database runs here: the apps page shows
				// its start time and stops it.
				Assert.Equal (0, Wizard.Exec ("msiexec.exe", "/i \"" + Wizard.OutDir + "SELBEBEX.J7985.msi\" /qb"));
				Assert.Equal (0, Wizard.Exec ("sc.exe", "start SELBEBEX"));
				// Start time of the running service process, which the apps page must show in its
				// fourth column.
				DateTime dtSvc = Process.GetProcessesByName ("SELBEBEX").Single ().StartTime;
				Wizard.Run (new string[0], f =>
					{
					Program.bRunIisRst = true;
					// The apps page lists, stops the service and, going on by itself, lists again: the
					// list is read each time it is drawn.
					wpSqlApps a = Wizard.Field<List<IWizPage>> (f, "wpaPage").OfType<wpSqlApps> ().Single ();
					ListView lvw = Wizard.Field<ListView> (a, "lvwItem");
					ListViewItem lviSvc = null;
					// The handler is attached before the wizard reaches the apps page, so it sees
					// the first drawing; it keeps the first Scheduler service row that shows a
					// start time.
					lvw.Invalidated += (s, e) => lviSvc = lviSvc ?? lvw.Items.Cast<ListViewItem> ().FirstOrDefault (i => i.Text == "Scheduler service" && i.SubItems[3].Text != "");
					To<wpSqlData> (f, "radRemove");
					Wizard.NextTo<wpSummary> (f);
					Assert.Equal (dtSvc.ToString ("yyyy-MMM-dd HH:mm"), lviSvc.SubItems[3].Text);
					Assert.Equal (Wizard.Field<Label> (a, "lbl6").ForeColor, lviSvc.ForeColor);
					// Reaching Summary without a dialog means the page stopped the service itself;
					// with bRunIisRst set, it also stopped W3SVC and set bRunWwwSvc.
					Assert.Equal (ServiceControllerStatus.Stopped, new ServiceController ("SELBEBEX").Status);
					Assert.Empty (Wizard.Dialogs);
					Assert.True (Program.bRunWwwSvc);
					Assert.Equal (ServiceControllerStatus.Stopped, new ServiceController ("W3SVC").Status);
					Perform (f);
					// Performing starts W3SVC again.
					Assert.Equal (ServiceControllerStatus.Running, new ServiceController ("W3SVC").Status);
					Assert.Contains ("[" + scDb + "]", Wizard.Items (Wizard.Page (f)));
					// The backup must exist although the database is dropped, so it was taken
					// before the drop.
					Assert.Contains (Backups (), s => s.EndsWith ("--520-9011.bak"));
					using (RegistryKey rk = Registry.LocalMachine.OpenSubKey (Utils.scSuitKey))
						Assert.Null (rk.GetValue ("db7983"));
					});
				Assert.False (DbExists ());
				Assert.False (File.Exists (sPathDat));
				Assert.False (File.Exists (sPathLog));
				}
			finally
				{
				Wizard.Exec ("msiexec.exe", "/x " + PackageTests.ProductCode ("SELBEBEX.J7985.msi") + " /qb");
				}
			}
		}
	}
