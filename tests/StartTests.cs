/*
 * Drives the setup wizard's opening pages under xunit: each test starts it through Wizard.Run with
 * command-line arguments and a callback that inspects the current page of the open form. Tests
 * that change the machine first (registry key, Eula file, user identity) put it back in finally
 * blocks, so later runs see the original state. The shared "Wizard" collection keeps these tests
 * from running in parallel with each other.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WELLERIX.AppSuite;
using WELLERIX.Main;
using Xunit;

namespace Setup.Tests
	{
	/// <summary>
	/// Start: admin check, system summary, licence page, detect page.
	/// </summary>
	[Collection ("Wizard")]
	public class StartTests
		{
		[Fact]
		public void Start_ShowsMachineSummaryOnMachinePage ()
			{
			int iRet = Wizard.Run (new string[0], f =>
				{
				Wizard.Click (f, "btNext");
				ListView lvw = Wizard.Field<ListView> (Wizard.Page (f), "lvwItem");
				string[] asText = lvw.Items.Cast<ListViewItem> ().Select (i => i.Text).ToArray ();
				Assert.Contains (asText, s => s.Contains (CpuInfo.sInfo));
				Assert.Contains (asText, s => s.Contains ("Internet Information Services 10"));
				Assert.Contains (asText, s => s.Contains ("User:"));
				Assert.Contains (asText, s => s.Contains (" / "));
				});
			Assert.Equal (0, iRet);

			// IIS without its Components key starts too, its MetaBase reported missing.
			RegistrySnapshot oIis = new RegistrySnapshot (@"SOFTWARE\Microsoft\InetStp");
			// The third argument deletes the Components subtree, and the snapshot taken above is
			// restored even if the run or an assertion throws.
			try
				{
				iRet = Wizard.Run (new string[0], f =>
					{
					Wizard.Click (f, "btNext");
					Assert.Contains ("IIS 10.0 no MetaBase", Wizard.Items (Wizard.Page (f)));
					}, () => Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree (@"SOFTWARE\Microsoft\InetStp\Components"));
				Assert.Equal (0, iRet);
				}
			finally { oIis.Restore (); }
			}

		[Fact]
		public void Start_AsNonAdministratorExitsBeforeAnyWindow ()
			{
			// Runs Setup.exe under mono as uid and gid 65534 with no supplementary groups, so it
			// has no administrator rights.
			Process p = Process.Start (new ProcessStartInfo ("setpriv", "--reuid=65534 --regid=65534 --clear-groups mono " + Path.Combine (Wizard.OutDir, "Setup.exe")) { UseShellExecute = false });
			// The fatal message is a message box: answer it.
			for (int i = 0; i < 60 && !p.WaitForExit (1000); i++)
				Process.Start ("xdotool", "key Return").WaitForExit ();
			Assert.True (p.HasExited);
			Assert.Equal (255, p.ExitCode);
			}

		[Fact]
		public void LicencePage_ShowsEulaOrReportsItMissing ()
			{
			Wizard.Run (new string[0], f =>
				Assert.Contains ("LICENCE AGREEMENT", Wizard.Field<TextBox> (Wizard.Page (f), "txLicense").Text));

			string sEula = Path.Combine (Wizard.OutDir, "Eula.txt");
			// Renaming the file makes it missing for the second run, and the finally block renames
			// it back.
			File.Move (sEula, sEula + ".bak");
			try
				{
				Wizard.Run (new string[0], f =>
					Assert.Equal (string.Empty, Wizard.Field<TextBox> (Wizard.Page (f), "txLicense").Text));
				Assert.Contains (Wizard.Dialogs, s => s.Contains ("Eula.txt"));
				}
			finally { File.Move (sEula + ".bak", sEula); }
			}

		[Fact]
		public void DetectPage_ListsEveryComponent ()
			{
			Wizard.Run (new[] { "/multi" }, f =>
				{
				ListView lvw = Wizard.Field<ListView> (Wizard.NextTo<wpDetect> (f), "lvwItem");
				string sAll = string.Join ("\n", lvw.Items.Cast<ListViewItem> ().Select (i => i.Text));
				// In /multi mode nine modules are expected, and removal-only modules must be left
				// out of the list.
				Assert.Equal (9, Program.lsModule.Count);
				foreach (CompMsi m in Program.lsModule)
					if (m.RemoveOnly)
						Assert.DoesNotContain (m.ProdName, sAll);
					else
						Assert.Contains (m.ProdName, sAll);
				Assert.Contains ("WELLERIX SELBEBEX", sAll);
				});
			}
		}
	}
