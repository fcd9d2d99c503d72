/*
 * Runs the wizard on prepared registry states and checks three things: how it migrates legacy
 * settings, that it stops when the 7983 tool is installed, and how it picks single or multi
 * database mode. The lambda after the test body prepares the registry before the wizard starts.
 */
using System;
using Microsoft.Win32;
using WELLERIX.AppSuite;
using WELLERIX.Main;
using Xunit;

namespace Setup.Tests
	{
	/// <summary>
	/// Settings in the suite's registry key: legacy migration, the 7983 tool's guard, DB mode.
	/// </summary>
	[Collection ("Wizard")]
	public class SettingsTests
		{
		const string scJ7983ds = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F22B416F-FDCB-4D5E-AECA-7F23153BF19D}";

		/// <summary>
		/// Opens or creates a subkey of the suite key, or the suite key itself when sSub is null.
		/// </summary>
		static RegistryKey Suite (string sSub = null) => Registry.LocalMachine.CreateSubKey (Utils.scSuitKey + (sSub == null ? null : '\\' + sSub));

		[Fact]
		public void Settings_MigrateLegacyKeys ()
			{
			Wizard.Run (new string[0], f =>
				{
				Assert.Null (Utils.rkSuit.OpenSubKey ("J7980ps"));
				Assert.Null (Utils.rkSuit.OpenSubKey ("J7980ai"));
				using (RegistryKey rk = Utils.rkSuit.OpenSubKey (Module.CommDbms.ToString ()))
					{
					Assert.Equal ("Data Source=old", rk.GetValue ("sSqlConn"));
					Assert.Equal (9, rk.GetValue ("iLogDays"));
					Assert.Equal ("bridge", rk.GetValue ("sWfcHost"));
					Assert.Equal (8080, rk.GetValue ("iWfcPort"));
					// sWebHost and iWebPort are renamed to sWfcHost and iWfcPort, and the J7980ps
					// values move into the CommDbms key; after that, both legacy keys are gone.
					Assert.Null (rk.GetValue ("sWebHost"));
					Assert.Null (rk.GetValue ("iWebPort"));
					}
				}, () =>
				{
				using (RegistryKey rk = Suite ("J7980ps"))
					{
					rk.SetValue ("sSqlConn", "Data Source=old");
					rk.SetValue ("iLogDays", 9, RegistryValueKind.DWord);
					}
				Suite ("J7980ai").Dispose ();
				using (RegistryKey rk = Suite (Module.CommDbms.ToString ()))
					{
					rk.SetValue ("sWebHost", "bridge");
					rk.SetValue ("iWebPort", 8080, RegistryValueKind.DWord);
					}
				});
			}

		[Fact]
		public void Settings_StopWhenThe7983ToolIsInstalled ()
			{
			try
				{
				int iRet = Wizard.Run (new string[0], null, () =>
					{
					Suite (Module.SvcHlpr.ToString ()).Dispose ();
					using (RegistryKey rk = Registry.LocalMachine.CreateSubKey (scJ7983ds))
						{
						rk.SetValue ("DisplayVersion", "7.83.1");
						rk.SetValue ("InstallDate", "20200131");
						}
					});
				// With both keys present, the run ends at once with -4 and a dialog naming the
				// installed version; the body is null because no page is reached.
				Assert.Equal (-4, iRet);
				Assert.Contains ("7.83.1", string.Join ("\n", Wizard.Dialogs));
				}
			finally { Registry.LocalMachine.DeleteSubKeyTree (scJ7983ds, false); }
			}

		[Fact]
		public void Settings_FirstRunIsSingleDb_ArgumentsOverride ()
			{
			Wizard.Run (new[] { "/multi" }, f => Assert.True (Program.Is1stRun && !Program.bSingleDB), Wizard.NoDatabase);
			// Registers a database name, so the wizard no longer counts this as a first run.
			System.Action fnRegistered = () => { Wizard.NoDatabase (); using (RegistryKey rk = Suite ()) rk.SetValue ("db7983", "db7900"); };
			Wizard.Run (new string[0], f => Assert.True (!Program.Is1stRun && !Program.bSingleDB), fnRegistered);
			Wizard.Run (new[] { "/single" }, f => Assert.True (!Program.Is1stRun && Program.bSingleDB), fnRegistered);
			}
		}
	}
