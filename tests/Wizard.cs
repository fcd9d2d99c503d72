using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WELLERIX.AppSuite;
using WELLERIX.Main;

namespace Setup.Tests
	{
	/// <summary>
	/// Runs Program.Main as the program starts, playing a script in its message loop. Every modal
	/// dialog the script raises is answered and closed, its texts kept in Dialogs. The suite's
	/// registry key is put back as it was found.
	/// </summary>
	internal static class Wizard
		{
		public static readonly List<string> Dialogs = new List<string> ();
		public static DialogResult Answer = DialogResult.Yes;
		public static string OutDir => AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// The runner gives the test folder without the closing separator that a program's own
		/// base folder has; the wizard appends file names to it.
		/// </summary>
		static Wizard ()
			{
			AppDomainSetup ads = (AppDomainSetup) typeof (AppDomain).GetProperty ("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (AppDomain.CurrentDomain);
			if (!ads.ApplicationBase.EndsWith ("/"))
				ads.ApplicationBase += "/";
			}

		private static readonly MethodInfo miMain = typeof (Program).GetMethod ("Main", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>
		/// Setup.xml is read beside the running executable, which under the test runner is the
		/// runner itself.
		/// </summary>
		public static void UseComponents (string sXml = null)
			{
			File.WriteAllText (Path.ChangeExtension (Application.ExecutablePath, ".xml"), sXml ?? File.ReadAllText (Path.Combine (OutDir, "Setup.xml")));
			}

		/// <summary>
		/// fnBefore runs once the registry is saved, before the program starts; without a script
		/// the program is expected to end before its window shows.
		/// </summary>
		public static int Run (string[] asArg, Action<frmSetup> fnScript, System.Action fnBefore = null)
			{
			Exception oErr = null;
			bool bRan = false;
			Dialogs.Clear ();
			Program.oFrmMain = null;
			Program.lsLvi.Clear ();
			Program.lsXcpErr.Clear ();
			// As a new process starts: no warnings suppressed, no choices made, no licence read.
			Program.bNoWarns = Program.Is1stRun = Program.bRst7984 = Program.bRunWwwSvc = Program.bUseSql = false;
			Array.Clear (Comm.baLicAppID, 0, Comm.baLicAppID.Length);
			Utils.IsStopRq = false;
			if (!File.Exists (Path.ChangeExtension (Application.ExecutablePath, ".xml")))
				UseComponents ();

			System.Windows.Forms.Timer tmScript = new System.Windows.Forms.Timer { Interval = 200 };
			System.Windows.Forms.Timer tmDialog = new System.Windows.Forms.Timer { Interval = 150 };
			tmDialog.Tick += (s, e) => CloseDialogs ();
			tmScript.Tick += (s, e) =>
				{
				frmSetup f = Program.oFrmMain;
				if (f == null || !f.Visible || Application.OpenForms.Cast<Form> ().Any (d => d != f && d.Modal))
					return;
				tmScript.Stop ();
				bRan = true;
				// Init runs a second after the window shows; the form may not close before it.
				try { WaitFor (() => Field<List<IWizPage>> (f, "wpaPage").Count > 2 || f.IsDisposed); fnScript?.Invoke (f); }
				catch (Exception x) { oErr = x; }
				if (!f.IsDisposed)
					f.Close ();
				};
			tmScript.Start ();
			tmDialog.Start ();
			RegistrySnapshot oReg = new RegistrySnapshot (Utils.scSuitKey);
			try
				{
				fnBefore?.Invoke ();
				int iRet = (int) miMain.Invoke (null, new object[] { asArg });
				if (!bRan && fnScript != null)
					throw new Exception ("The wizard ended with " + iRet + " before its window showed: " + string.Join (" | ", Dialogs));
				return iRet;
				}
			finally
				{
				tmScript.Dispose ();
				tmDialog.Dispose ();
				// What the end of the process would do: the suite's key closes before it is put back.
				Utils.RegKeysClose ();
				oReg.Restore ();
				if (oErr != null)
					throw new Exception ("Script failed", oErr);
				}
			}

		/// <summary>
		/// As where no database is registered: the suite key loses the database names, the DB mode
		/// and the stored connection. A fnBefore, so Run puts them back.
		/// </summary>
		public static void NoDatabase ()
			{
			using (RegistryKey rk = Registry.LocalMachine.CreateSubKey (Utils.scSuitKey))
				foreach (string s in new[] { "db7983", "db7980", "db7970", "bSingleDB", "sSqlConn" })
					rk.DeleteValue (s, false);
			}

		private static void CloseDialogs ()
			{
			foreach (Form f in Application.OpenForms.Cast<Form> ().ToArray ())
				if (f != Program.oFrmMain && f.Modal)
					{
					Dialogs.Add (string.Join ("\n", Texts (f)));
					f.DialogResult = f.AcceptButton is System.Windows.Forms.Button && Answer == DialogResult.Yes ? ((System.Windows.Forms.Button) f.AcceptButton).DialogResult : Answer;
					f.Close ();
					}
			}

		private static IEnumerable<string> Texts (Control c)
			{
			yield return c.Text;
			// A message box draws its text itself.
			FieldInfo fi = c.GetType ().GetField ("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			if (fi != null)
				yield return (string) fi.GetValue (c);
			foreach (Control k in c.Controls)
				foreach (string s in Texts (k))
					yield return s;
			}

		/// <summary>
		/// Pumps messages until the condition holds.
		/// </summary>
		public static void WaitFor (Func<bool> fnDone, int iMs = 60000)
			{
			DateTime dtEnd = DateTime.Now.AddMilliseconds (iMs);
			while (!fnDone ())
				{
				if (DateTime.Now > dtEnd)
					throw new TimeoutException ("The wizard did not get there in time.");
				Application.DoEvents ();
				Thread.Sleep (50);
				}
			}

		public static T Field<T> (object o, string sName)
			{
			return (T) o.GetType ().GetField (sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue (o);
			}

		/// <summary>
		/// A page's list, a line a row, its cells joined by '|'.
		/// </summary>
		public static string Items (object oPage)
			{
			return string.Join ("\n", Field<ListView> (oPage, "lvwItem").Items.Cast<ListViewItem> ()
				.Select (i => string.Join ("|", i.SubItems.Cast<ListViewItem.ListViewSubItem> ().Select (s => s.Text))));
			}

		public static IWizPage Page (frmSetup f)
			{
			return Field<List<IWizPage>> (f, "wpaPage")[Field<short> (f, "iCurPage")];
			}

		/// <summary>
		/// Waits for Init, then clicks Next until the page of that type shows.
		/// </summary>
		public static T NextTo<T> (frmSetup f) where T : class
			{
			for (int i = 0; i < 20 && !(Page (f) is T); i++)
				Click (f, "btNext");
			return Page (f) as T;
			}

		public static object Call (object o, string sMethod, params object[] aoArg)
			{
			return o.GetType ().GetMethod (sMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke (o, aoArg);
			}

		/// <summary>
		/// Runs a program as a user would from a shell (msiexec.exe, sc.exe on PATH) and gives its
		/// exit code.
		/// </summary>
		public static int Exec (string sFile, string sArgs)
			{
			using (Process p = Process.Start (new ProcessStartInfo (sFile, sArgs) { UseShellExecute = false }))
				{
				p.WaitForExit ();
				return p.ExitCode;
				}
			}

		public static void Click (Control c, string sButton)
			{
			Field<System.Windows.Forms.Button> (c, sButton).PerformClick ();
			Application.DoEvents ();
			}
		}

	/// <summary>
	/// Puts an xdg-open first on PATH that only records what it is given, a line a call; Dispose
	/// puts PATH back.
	/// </summary>
	internal sealed class XdgOpenRecorder : IDisposable
		{
		private readonly string sDir = Path.Combine (Path.GetTempPath (), "xdg"), sPath = Environment.GetEnvironmentVariable ("PATH");
		private readonly string sFile = Path.Combine (Path.GetTempPath (), "xdg-open.args");

		public XdgOpenRecorder ()
			{
			Directory.CreateDirectory (sDir);
			File.WriteAllText (sDir + "/xdg-open", "#!/bin/sh\necho \"$@\" >> " + sFile + "\n");
			Wizard.Exec ("chmod", "+x " + sDir + "/xdg-open");
			File.Delete (sFile);
			Environment.SetEnvironmentVariable ("PATH", sDir + ":" + sPath);
			}

		/// <summary>
		/// Waits for that many calls (xdg-open is not waited for) and gives what they were given.
		/// </summary>
		public string[] Opened (int iCount)
			{
			Wizard.WaitFor (() => File.Exists (sFile) && File.ReadAllLines (sFile).Length >= iCount);
			return File.ReadAllLines (sFile);
			}

		public void Dispose ()
			{
			Environment.SetEnvironmentVariable ("PATH", sPath);
			}
		}

	/// <summary>
	/// A registry key with its values and subkeys, written back by Restore.
	/// </summary>
	internal class RegistrySnapshot
		{
		private readonly string sKey;
		private readonly Dictionary<string, Tuple<object, RegistryValueKind>> dcVal = new Dictionary<string, Tuple<object, RegistryValueKind>> ();
		private readonly Dictionary<string, RegistrySnapshot> dcSub = new Dictionary<string, RegistrySnapshot> ();
		private readonly bool bExists;

		public RegistrySnapshot (string sKey)
			{
			this.sKey = sKey;
			using (RegistryKey rk = Registry.LocalMachine.OpenSubKey (sKey))
				{
				if (!(bExists = rk != null))
					return;
				foreach (string s in rk.GetValueNames ())
					dcVal[s] = Tuple.Create (rk.GetValue (s), rk.GetValueKind (s));
				foreach (string s in rk.GetSubKeyNames ())
					dcSub[s] = new RegistrySnapshot (sKey + '\\' + s);
				}
			}

		public void Restore ()
			{
			Registry.LocalMachine.DeleteSubKeyTree (sKey, false);
			if (bExists)
				Write ();
			}

		private void Write ()
			{
			using (RegistryKey rk = Registry.LocalMachine.CreateSubKey (sKey))
				foreach (var kv in dcVal)
					rk.SetValue (kv.Key, kv.Value.Item1, kv.Value.Item2);
			foreach (RegistrySnapshot o in dcSub.Values)
				o.Write ();
			}
		}
	}
