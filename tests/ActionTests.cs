/*
 * Drives the setup wizard through its Action and Components pages with the shared Wizard helper.
 * ToComponents picks an action and moves on to Components, and each test checks what a page
 * accepts, refuses or shows. The Wizard collection keeps these tests from running in parallel with
 * the other wizard tests.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WELLERIX.AppSuite;
using WELLERIX.AppSuite.Properties;
using Xunit;

namespace Setup.Tests
	{
	/// <summary>
	/// Action page (bridge, licence, checks, arguments) and Components page.
	/// </summary>
	[Collection ("Wizard")]
	public class ActionTests
		{
		/// <summary>
		/// Goes from the start to the Action page, checks the radio button with the given field
		/// name and clicks Next; the test fails unless the Components page comes up. PackageTests
		/// starts from here too.
		/// </summary>
		internal static wpCompon ToComponents (frmSetup f, string sAction)
			{
			wpAction wp = Wizard.NextTo<wpAction> (f);
			Wizard.Field<RadioButton> (wp, sAction).Checked = true;
			Wizard.Click (f, "btNext");
			return Assert.IsType<wpCompon> (Wizard.Page (f));
			}

		[Fact]
		public void ActionPage_ReadsLicenceFromBridgeAndHonoursArguments ()
			{
			Wizard.Run (new[] { "/nowarn", "-85" }, f =>
				{
				ListView lvw = Wizard.Field<ListView> (ToComponents (f, "radInstal"), "lvwItem");
				Assert.True (Program.bNoWarns);
				// With these arguments no MSI package is licensed but the SQL database module is,
				// and the Components list shows the no-licence text for the unlicensed rows.
				Assert.All (Program.lsModule.Where (m => m.IsMsiPak), m => Assert.False (m.IsLicensed));
				Assert.True (Program.lsModule.Single (m => m.IsSqlDb).IsLicensed);
				Assert.Contains (lvw.Items.Cast<ListViewItem> (), i => i.SubItems[3].Text == Resources.wpDetect_NoLicense);
				}, Wizard.NoDatabase);
			}

		[Fact]
		public void ActionPage_RefusesBadHostLogFolderAndUnreachableBridge ()
			{
			Wizard.Run (new string[0], f =>
				{
				wpAction wp = Wizard.NextTo<wpAction> (f);
				// Upgrade without an upgradable Cctv module keeps its service and express options.
				Wizard.Field<RadioButton> (wp, "radUpgrad").Checked = true;
				Assert.True (Wizard.Field<CheckBox> (wp, "chSvcAuto").Enabled && Wizard.Field<CheckBox> (wp, "chUxpress").Enabled);
				Assert.False (Wizard.Field<CheckBox> (wp, "chRst7984").Checked);
				Wizard.Field<RadioButton> (wp, "radInstal").Checked = true;
				TextBox txHost = Wizard.Field<TextBox> (wp, "txTcpHost"), txLog = Wizard.Field<TextBox> (wp, "txLogPath");
				// Each step builds on the one before, so the last step leaves only the unreachable
				// port to refuse. Every step must keep the Action page and add exactly one dialog.
				foreach (System.Action fnBad in new System.Action[] {
					() => txHost.Text = " ",
					() => txHost.Text = Environment.MachineName,
					() => { txHost.Text = "localhost"; txLog.Text = "/no/such/folder"; },
					() => { txLog.Text = "/tmp/WELLERIX/Logs/"; Wizard.Field<NumericUpDown> (wp, "udTcpPort").Value = 7899; } })
					{
					int iDialogs = Wizard.Dialogs.Count;
					fnBad ();
					Wizard.Click (f, "btNext");
					Assert.Same (wp, Wizard.Page (f));
					Assert.Equal (iDialogs + 1, Wizard.Dialogs.Count);
					}
				Assert.Contains ("Unable to connect to the 7984 Bridge at localhost:7899", Wizard.Dialogs.Last ());
				});
			}

		[Fact]
		public void ComponentsPage_ChecksOnlyChoosableRowsAndNeedsOne ()
			{
			Wizard.Run (new string[0], f =>
				{
				wpCompon wp = ToComponents (f, "radInstal");
				ListView lvw = Wizard.Field<ListView> (wp, "lvwItem");
				Assert.Equal (Program.lsModule.Count (m => m.CanInstall && !m.RemoveOnly), lvw.Items.Count);
				foreach (ListViewItem i in lvw.Items)
					i.Checked = true;
				// Checking every row leaves only the database row checked.
				Assert.Equal (new[] { true }, lvw.CheckedItems.Cast<ListViewItem> ().Select (i => Program.lsModule[(int) i.Tag].IsSqlDb));

				// Two header clicks in a row end with no row checked.
				Wizard.Call (wp, "lvwItem_ColumnClick", lvw, new ColumnClickEventArgs (0));
				Wizard.Call (wp, "lvwItem_ColumnClick", lvw, new ColumnClickEventArgs (0));
				Assert.Empty (lvw.CheckedItems);
				Wizard.Call (wp, "lvwItem_KeyDown", lvw, new KeyEventArgs (Keys.Multiply));
				Assert.Single (lvw.CheckedItems);
				// The test expects the A key to leave no row checked, since Next is then refused
				// with the requirement message.
				Wizard.Call (wp, "lvwItem_KeyDown", lvw, new KeyEventArgs (Keys.A));

				Wizard.Click (f, "btNext");
				Assert.Same (wp, Wizard.Page (f));
				Assert.Contains (Resources.wpComponent_Req, Wizard.Dialogs.Last ());
				}, Wizard.NoDatabase);
			}
		}
	}
