/*
 * Runs the wizard against real MSI packages, which msiexec installs and removes. The tests check
 * detection, licensed installs, removal and failure reports against the registry, services, IIS
 * pools and the log. License stands in for the bridge's grant within this process. Perform checks
 * the packages and waits for the Finish page. Each test undoes in finally what it installed or
 * changed, even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Web.Administration;
using WELLERIX.AppSuite;
using WELLERIX.AppSuite.Properties;
using WELLERIX.Main;
using Xunit;

namespace Setup.Tests
	{
	/// <summary>
	/// Packages: detection, install behind the licence check, removal, failures, the log.
	/// </summary>
	[Collection ("Wizard")]
	public class PackageTests
		{
		/// <summary>
		/// The service package and the web package used throughout; these names must match each
		/// module's sSource.
		/// </summary>
		const string scSvcPak = "SELBEBEX.J7985.msi", scWebPak = "InfRetro_Web.J7986.msi";

		/// <summary>
		/// Reads the ProductCode property from the built package in Wizard.OutDir. msiexec /x takes
		/// this code to remove the product, and Uninstall builds its registry key from it.
		/// </summary>
		internal static string ProductCode (string sPak)
			{
			uint iRet;
			return Program.GetMsiProp (Wizard.OutDir + sPak, "ProductCode", out iRet);
			}

		/// <summary>
		/// Read where Mono keeps the registry, past this process's cache of the keys the wizard
		/// left open, as msiexec changes them in its own process.
		/// </summary>
		static bool IsRegistered (string sKey)
			{
			return Directory.Exists ("/etc/mono/registry/LocalMachine/" + sKey.Replace ('\\', '/').ToLower ());
			}

		/// <summary>
		/// The Windows uninstall key under which an installed product is listed by its ProductCode.
		/// </summary>
		static string Uninstall (string sPak) => @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ProductCode (sPak);

		/// <summary>
		/// From the Components page, checks the packages given, then performs and waits for Finish.
		/// </summary>
		static wpZFinish Perform (frmSetup f, wpCompon wp, params string[] asPak)
			{
			// Checks exactly the rows whose module source is in asPak and unchecks all the others.
			foreach (ListViewItem i in Wizard.Field<ListView> (wp, "lvwItem").Items)
				i.Checked = asPak.Contains (Program.lsModule[(int) i.Tag].sSource);
			Wizard.NextTo<wpSummary> (f);
			Wizard.Click (f, "btPerf");
			// The Finish page appears only once the work has ended, so the test polls for it.
			Wizard.WaitFor (() => Wizard.Page (f) is wpZFinish);
			return (wpZFinish) Wizard.Page (f);
			}

		/// <summary>
		/// The licence the 7984 bridge would grant for these packages, set in this process only.
		/// </summary>
		static void License (params string[] asPak)
			{
			for (int i = 0; i < asPak.Length; i++)
				{
				// Slots are filled from index 2 on, one application id per package in the order
				// given, and the matching module is marked licensed. Single throws if a name
				// matches no module.
				Comm.baLicAppID[2 + i] = AppID.GetAppID (asPak[i]);
				Program.lsModule.Single (m => m.sSource == asPak[i]).IsLicensed = true;
				}
			}

		[Fact]
		public void DetectPage_ShowsInstalledPackageAndMissingSource ()
			{
			Assert.Equal (0, Wizard.Exec ("msiexec.exe", "/i \"" + Wizard.OutDir + scSvcPak + "\" /qb"));
			try
				{
				// Adds a component whose source file does not exist, so the Detect page must
				// report it as a source failure.
				Wizard.UseComponents (File.ReadAllText (Wizard.OutDir + "Setup.xml").Replace ("</components>", "<component type=\"3\" src=\"Gone.J7988.msi\" /></components>"));
				Wizard.Run (new string[0], f =>
					{
					string sList = Wizard.Items (Wizard.NextTo<wpDetect> (f));
					CompMsi oSvc = Program.lsModule.Single (m => m.sSource == scSvcPak);
					Assert.True (oSvc.IsInstalled);
					Assert.Equal (oSvc.sVerMsi, oSvc.sVerDet);
					Assert.Equal (DateTime.Today, oSvc.InstalOn);
					Assert.Contains (DateTime.Today.ToString ("yyyy-MMM-dd"), sList);
					Assert.Contains (string.Format (Resources.wpDetect_SrcFailure, "Gone.J7988.msi").Trim (), sList);
					});
				}
			finally
				{
				Wizard.UseComponents ();
				// Restores the default component list and removes the package even when an
				// assertion failed.
				Wizard.Exec ("msiexec.exe", "/x " + ProductCode (scSvcPak) + " /qb");
				}
			}

		[Fact]
		public void Install_BehindLicence_InstallsPackagesWithPoolAndVerboseLog_ThenRemoveDeletesPool ()
			{
			try
				{
				Wizard.Run (new string[0], f =>
					{
					wpCompon wp = ActionTests.ToComponents (f, "radInstal");
					License (scSvcPak, scWebPak);
					Wizard.Field<CheckBox> (f, "chVerbose").Checked = true;
					// Set one second back, so a log written in the same second as the start still
					// counts as new.
					DateTime dtStart = DateTime.Now.AddSeconds (-1);
					string sFinish = Wizard.Items (Perform (f, wp, scSvcPak, scWebPak));
					Assert.True (IsRegistered (Uninstall (scSvcPak)));
					Assert.True (IsRegistered (@"SYSTEM\CurrentControlSet\Services\SELBEBEX"));
					Assert.Contains ("WELLERIX SELBEBEX", sFinish);
					Assert.Contains ("Installed", sFinish);
					foreach (string sPak in new[] { scSvcPak, scWebPak })
						Assert.Contains (Directory.GetFiles (Audit.sLogPath, "*_" + sPak.Replace (".msi", "_msi.log")), s => File.GetLastWriteTime (s) >= dtStart);
					using (ServerManager sm = new ServerManager ())
						Assert.Equal (ObjectState.Started, sm.ApplicationPools.Single (p => p.Name == "InfRetro_Web_AppPool").State);
					});

				// A second run of the wizard finds the packages that the first run installed and
				// removes only the web package.
				Wizard.Run (new string[0], f =>
					{
					Perform (f, ActionTests.ToComponents (f, "radRemove"), scWebPak);
					Assert.False (IsRegistered (Uninstall (scWebPak)));
					using (ServerManager sm = new ServerManager ())
						{
						Assert.DoesNotContain (sm.ApplicationPools, p => p.Name == "InfRetro_Web_AppPool");
						Assert.DoesNotContain (sm.Sites[0].Applications, a => a.Path == "/InfRetro_Web");
						}
					});
				}
			finally
				{
				Wizard.Exec ("msiexec.exe", "/x " + ProductCode (scSvcPak) + " /qb");
				Wizard.Exec ("msiexec.exe", "/x " + ProductCode (scWebPak) + " /qb");
				}
			}

		[Fact]
		public void Remove_StopsServiceAndBridgeAroundRemoval_AndFinishOpensLog ()
			{
			Assert.Equal (0, Wizard.Exec ("msiexec.exe", "/i \"" + Wizard.OutDir + scSvcPak + "\" /qb"));
			Assert.Equal (0, Wizard.Exec ("sc.exe", "start SELBEBEX"));
			// View log opens the file through xdg-open.
			using (XdgOpenRecorder oXdg = new XdgOpenRecorder ())
			try
				{
				Wizard.Run (new string[0], f =>
					{
					// The day's log holds earlier runs too: only what this run writes is read.
					string sLog = (string) typeof (Audit).GetField ("sLogFile", BindingFlags.NonPublic | BindingFlags.Static).GetValue (null);
					long lRunStart = new FileInfo (sLog).Length;
					wpAction wpA = Wizard.NextTo<wpAction> (f);
					Wizard.Field<RadioButton> (wpA, "radRemove").Checked = true;
					Wizard.Field<CheckBox> (wpA, "chRst7984").Checked = true;
					wpZFinish wp = Perform (f, Wizard.NextTo<wpCompon> (f), scSvcPak);
					Assert.False (IsRegistered (Uninstall (scSvcPak)));
					Assert.False (IsRegistered (@"SYSTEM\CurrentControlSet\Services\SELBEBEX"));
					Assert.Contains ("WELLERIX SELBEBEX", Wizard.Items (wp));
					Assert.Contains ("Removed", Wizard.Items (wp));
					// With chRst7984 checked, the bridge is stopped around the removal and started
					// again, so it ends up running and the log holds both messages.
					Assert.Equal (ServiceControllerStatus.Running, new ServiceController ("J7984svc").Status);

					Wizard.Call (wp, "lnkView_LinkClicked", null, null);
					Wizard.Call (f, "lblVersion_DoubleClick", null, null);
					// The View log link and a double click on the version label both open the same
					// log file.
					Assert.Equal (new[] { sLog, sLog }, oXdg.Opened (2));
					string sText;
					using (StreamReader sr = new StreamReader (sLog))
						{
						sr.BaseStream.Seek (lRunStart, SeekOrigin.Begin);
						sText = sr.ReadToEnd ();
						}
					Assert.Contains ("Removing product " + ProductCode (scSvcPak), sText);
					Assert.Contains (string.Format (Resources.frmSetup_WinSvcCtrl, WELLERIX.Main.Properties.Resources.sMsg_Stopping, "7984 Bridge", Utils.sTcpHost), sText);
					Assert.Contains (string.Format (Resources.frmSetup_WinSvcCtrl, WELLERIX.Main.Properties.Resources.sMsg_Starting, "7984 Bridge", Utils.sTcpHost), sText);
					});
				}
			finally
				{
				Wizard.Exec ("msiexec.exe", "/x " + ProductCode (scSvcPak) + " /qb");
				}
			}

		[Fact]
		public void Install_RefusesExistingServiceAndReportsFailingPackage ()
			{
			string sPak = Wizard.OutDir + scSvcPak;
			// A service with the same name, created beforehand, must make the install fail.
			Assert.Equal (0, Wizard.Exec ("sc.exe", "create SELBEBEX \"Someone else's\" /bin/true"));
			try
				{
				Wizard.Run (new string[0], f =>
					{
					wpCompon wp = ActionTests.ToComponents (f, "radInstal");
					License (scSvcPak);
					Assert.Contains ("FAIL", Wizard.Items (Perform (f, wp, scSvcPak)).ToUpper ());
					Assert.Contains ("SELBEBEX", Wizard.Dialogs.Last ());
					Assert.False (IsRegistered (Uninstall (scSvcPak)));
					});
				}
			finally { Wizard.Exec ("sc.exe", "delete SELBEBEX"); }

			try
				{
				Wizard.Run (new string[0], f =>
					{
					wpCompon wp = ActionTests.ToComponents (f, "radInstal");
					License (scSvcPak);
					// The package is moved away after the Components page, so msiexec fails on the
					// missing file; the finally moves it back.
					File.Move (sPak, sPak + ".bak");
					wpZFinish wpF = Perform (f, wp, scSvcPak);
					ListView lvw = Wizard.Field<ListView> (wpF, "lvwItem");
					// The test expects exactly one row with a Tag, the failed package; a double
					// click on that row repeats its message in a dialog.
					ListViewItem lvi = lvw.Items.Cast<ListViewItem> ().Single (i => i.Tag != null);
					Assert.Contains ("exited with return code", lvi.Text);
					int iDialogs = Wizard.Dialogs.Count;
					lvi.Selected = true;
					Wizard.Call (wpF, "lvwItem_DoubleClick", lvw, EventArgs.Empty);
					Assert.Contains ("exited with return code", Wizard.Dialogs[iDialogs]);
					});
				}
			finally { File.Move (sPak + ".bak", sPak); }
			}
		}
	}
