using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WELLERIX.Main
	{
	/// <summary>
	/// Helpers shared by the suite's programs: module identity, the suite's registry key, fonts,
	/// formatting, threads, bit tricks and SQL command shortcuts.
	/// </summary>
	public static class Utils
		{
		public const string scSuitKey = @"SOFTWARE\WELLERIX";

		/// <summary>
		/// "Not set" dates: SQL Server's zero date and .NET's.
		/// </summary>
		public static readonly DateTime dcSqlZero = new DateTime (1900, 1, 1);
		public static readonly DateTime dcNetZero = DateTime.MinValue;

		public static DateTime dtBuilt;
		public static string sModule;
		public static string sVersion;
		public static string sMsgTitle;
		public static readonly string sMachine = Environment.MachineName;

		// The 7984 bridge
		public static string sTcpHost;
		public static int iTcpPort;
		public static string sTcp7984 => sTcpHost + ':' + iTcpPort;

		public static volatile bool IsStopRq;
		public static Thread thTcpComm;

		public static readonly Font fntTahoma = new Font ("Tahoma", 8.25f);
		public static readonly Font fntTahBld = new Font ("Tahoma", 8.25f, FontStyle.Bold);

		public static RegistryKey rkSuit;

		public static void SetModuleAsm (Assembly asm, Module idModule)
			{
			sModule = idModule.ToString ();
			sVersion = asm.GetName ().Version.ToString ();
			dtBuilt = File.GetLastWriteTime (asm.Location);
			AssemblyTitleAttribute at = (AssemblyTitleAttribute) Attribute.GetCustomAttribute (asm, typeof (AssemblyTitleAttribute));
			sMsgTitle = at != null && !string.IsNullOrEmpty (at.Title) ? at.Title : "WELLERIX " + sModule;
			}

		/// <summary>
		/// Opens the suite's key, or a module's key under it, as rkSuit.
		/// </summary>
		public static void RegKeysOpen (Module idModule, bool bWrite, RegistryHive hive)
			{
			string sKey = idModule == Module.NullId ? scSuitKey : scSuitKey + '\\' + idModule;
			using (RegistryKey rkBase = RegistryKey.OpenBaseKey (hive, RegistryView.Default))
				rkSuit = bWrite ? rkBase.CreateSubKey (sKey) : rkBase.OpenSubKey (sKey);
			}

		public static void RegKeysClose ()
			{
			RegKeyClose (rkSuit);
			rkSuit = null;
			}

		public static void RegKeyClose (RegistryKey rk)
			{
			if (rk != null)
				rk.Dispose ();
			}

		/// <summary>
		/// A form's position and size are kept under the suite's key as "left,top,width,height".
		/// </summary>
		public static void LoadWndPos (Form frm)
			{
			string[] asPos = (rkSuit?.GetValue (frm.Name + "Pos") as string)?.Split (',');
			if (asPos == null || asPos.Length != 4)
				return;
			Rectangle rc = new Rectangle (int.Parse (asPos[0]), int.Parse (asPos[1]), int.Parse (asPos[2]), int.Parse (asPos[3]));
			if (Screen.FromRectangle (rc).WorkingArea.IntersectsWith (rc))
				frm.Bounds = rc;
			}

		public static void SaveWndPos (Form frm)
			{
			if (rkSuit != null && frm.WindowState == FormWindowState.Normal)
				rkSuit.SetValue (frm.Name + "Pos", string.Format ("{0},{1},{2},{3}", frm.Left, frm.Top, frm.Width, frm.Height));
			}

		public static void TrimText (Control ctl)
			{
			ctl.Text = ctl.Text.Trim ();
			}

		public static string BoolToStr (bool b)
			{
			return b ? "yes" : "no";
			}

		/// <summary>
		/// Link speed in bits per second as text with a trailing gap; nothing when unknown.
		/// </summary>
		public static string NtwkSpeedToStr (long lSpeed)
			{
			if (lSpeed <= 0)
				return string.Empty;
			string[] asUnit = { "bps", "Kbps", "Mbps", "Gbps", "Tbps" };
			int i = 0;
			double d = lSpeed;
			for (; d >= 1000 && i < asUnit.Length - 1; i++)
				d /= 1000;
			return string.Format ("{0:0.#} {1}  ", d, asUnit[i]);
			}

		/// <summary>
		/// Size divided by 2^tiBits, grouped in thousands and right aligned.
		/// </summary>
		public static string FmtSizeFixed (ulong lSize, byte tiBits)
			{
			return (lSize >> tiBits).ToString ("N0").PadLeft (9);
			}

		public static string EnsureProperPath (string sPath)
			{
			if (string.IsNullOrEmpty (sPath) || sPath.EndsWith ("\\") || sPath.EndsWith ("/"))
				return sPath;
			return sPath + (sPath.Contains ("\\") ? '\\' : Path.DirectorySeparatorChar);
			}

		/// <summary>
		/// Keeps the original stack trace when an exception is thrown again.
		/// </summary>
		public static void PreserveStackTrace (Exception x)
			{
			MethodInfo mi = typeof (Exception).GetMethod ("InternalPreserveStackTrace", BindingFlags.Instance | BindingFlags.NonPublic);
			if (mi != null)
				mi.Invoke (x, null);
			}

		public static Thread NewThread (ThreadStart fn, bool bBackground)
			{
			Thread th = new Thread (fn) { IsBackground = bBackground };
			th.Start ();
			return th;
			}

		public static uint BinaryReverse (uint ui)
			{
			uint uiRet = 0;
			for (int i = 0; i < 32; i++, ui >>= 1)
				uiRet = (uiRet << 1) | (ui & 1);
			return uiRet;
			}

		/// <summary>
		/// The smallest power of two not below the value (1 for 0).
		/// </summary>
		public static uint BinaryRoundUp (uint ui)
			{
			return (uint) BinaryRoundUp ((ulong) ui);
			}

		public static ulong BinaryRoundUp (ulong ul)
			{
			ulong ulRet = 1;
			while (ulRet < ul)
				ulRet <<= 1;
			return ulRet;
			}

		public static SqlCommand NewSqlCmdProc (SqlConnection conn, string sProc, int iTimeout)
			{
			return new SqlCommand (sProc, conn) { CommandType = CommandType.StoredProcedure, CommandTimeout = iTimeout };
			}

		public static SqlParameter SqlAddParam (SqlCommand cmd, string sName, SqlDbType type)
			{
			return cmd.Parameters.Add (sName.StartsWith ("@") ? sName : '@' + sName, type);
			}

		public static SqlDataReader SqlCmdExecReader (SqlCommand cmd, CommandBehavior cb)
			{
			Audit.Dbg (Audit.En.OpSql, "{0}", cmd.CommandText);
			return cmd.ExecuteReader (cb);
			}

		public static int SqlCmdExecNonQry (SqlCommand cmd)
			{
			Audit.Dbg (Audit.En.OpSql, "{0}", cmd.CommandText);
			return cmd.ExecuteNonQuery ();
			}
		}
	}
