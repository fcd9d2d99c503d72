using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WELLERIX.Main
	{
	/// <summary>
	/// Trace logger: lines go through System.Diagnostics.Trace into one dated file a day in
	/// sLogPath; files older than iLogKeep days are deleted at Init. Calls before Init only reach
	/// the trace listeners already attached.
	/// </summary>
	public static class Audit
		{
		/// <summary>
		/// Severities as bits rising with severity; Level is a mask of the ones written.
		/// </summary>
		public enum EnLvl : int
			{
			None	= 0,
			Verbose5= 0x0001,
			Verbose	= 0x0002,
			Trace	= 0x0004,
			Info	= 0x0008,
			Warning	= 0x0010,
			Asrt	= 0x0020,
			Error	= 0x0040,
			Fault	= 0x0080,
			Fatal	= 0x0100,
			}

		/// <summary>
		/// Facility bits combined with a level; IU marks a message aimed at the user interface.
		/// </summary>
		public static class EnFac
			{
			public const EnLvl IU = (EnLvl) 0x1000;
			}

		/// <summary>
		/// Source of a line, written as its tag.
		/// </summary>
		public enum En
			{
			Trace, Debug, Info, Warn, Error, Fatal, App, OpGen, OpLoc, OpSql, DbgGen, Cmplt, Wizard, PROTOCOL, WB_APPPOOL,
			}

		/// <summary>
		/// Heading written before a block of lines.
		/// </summary>
		public enum EnPfx
			{
			Info, OpGen, OpSql, Section, Sep, Audit,
			}

		public static EnLvl Level = (EnLvl) 0x01FF;
		public static string sLogPath;
		public static int iLogKeep;
		private static string sLogFile;
		private static TraceListener oListener;
		private static readonly object oLock = new object ();

		public static void Init (string[] asArg, string sPath, int iKeepDays, EnLvl lvl, int iFlushSecs)
			{
			Level = (EnLvl) (0x01FF & ~((int) lvl - 1));
			iLogKeep = iKeepDays;
			sLogPath = Utils.EnsureProperPath (string.IsNullOrEmpty (sPath) ? Path.GetTempPath () : sPath);
			Directory.CreateDirectory (sLogPath);

			foreach (string sOld in Directory.GetFiles (sLogPath, "*.log"))
				if (File.GetLastWriteTime (sOld) < DateTime.Now.AddDays (-iLogKeep))
					try { File.Delete (sOld); } catch (IOException) { }

			sLogFile = string.Format ("{0}{1}_{2:yyyyMMdd}.log", sLogPath, Utils.sModule, DateTime.Now);
			if (oListener != null)
				{
				Trace.Listeners.Remove (oListener);
				oListener.Close ();
				}
			Trace.Listeners.Add (oListener = new TextWriterTraceListener (sLogFile));
			Trace.AutoFlush = true;
			WriteLine (EnPfx.Section, "{0} v.{1}  {2}", Utils.sModule, Utils.sVersion, string.Join (" ", asArg));
			}

		private static void Write (EnLvl lvl, En en, string sFmt, object[] aoArg)
			{
			if ((Level & lvl) == 0 || sFmt == null)
				return;
			string s = aoArg == null || aoArg.Length == 0 ? sFmt : string.Format (sFmt, aoArg);
			lock (oLock)
				Trace.WriteLine (string.Format ("{0:HH:mm:ss.fff} {1,-5} {2}", DateTime.Now, en, s));
			}

		public static void Trc (En en, string sFmt, params object[] aoArg) { Write (EnLvl.Trace, en, sFmt, aoArg); }
		public static void Dbg (En en, string sFmt, params object[] aoArg) { Write (EnLvl.Verbose, en, sFmt, aoArg); }
		public static void Inf (En en, string sFmt, params object[] aoArg) { Write (EnLvl.Info, en, sFmt, aoArg); }
		public static void Wrn (En en, string sFmt, params object[] aoArg) { Write (EnLvl.Warning, en, sFmt, aoArg); }
		public static void Err (En en, string sFmt, params object[] aoArg) { Write (EnLvl.Error, en, sFmt, aoArg); }
		public static void Ftl (En en, string sFmt, params object[] aoArg) { Write (EnLvl.Fatal, en, sFmt, aoArg); }

		public static void WriteLine ()
			{
			lock (oLock)
				Trace.WriteLine (string.Empty);
			}

		public static void WriteLine (EnPfx pfx, string sFmt, params object[] aoArg)
			{
			string s = sFmt == null ? string.Empty : aoArg == null || aoArg.Length == 0 ? sFmt : string.Format (sFmt, aoArg);
			lock (oLock)
				Trace.WriteLine (string.Format ("{0} {1}\r\n{2}", new string ('=', 8), pfx, s));
			}

		/// <summary>
		/// Hex dump, sixteen bytes a line.
		/// </summary>
		public static void Data (byte[] ba, EnLvl lvl = EnLvl.Verbose, string sCaption = null)
			{
			if ((Level & lvl) == 0 || ba == null)
				return;
			StringBuilder sb = new StringBuilder (sCaption);
			for (int i = 0; i < ba.Length; i++)
				sb.AppendFormat (i % 16 == 0 ? "\r\n\t{0:X2}" : " {0:X2}", ba[i]);
			Write (lvl, En.Debug, sb.ToString (), null);
			}

		public static void HandleEx (Exception x, EnLvl lvl, En en, int iSkipFrames)
			{
			StackTrace st = new StackTrace (iSkipFrames, false);
			Write (lvl, en, "{0}: {1}\r\n{2}\r\n  at caller:\r\n{3}", new object[] { x.GetType ().Name, x.Message, x.StackTrace, st });
			}

		public static void ViewLog ()
			{
			Trace.Flush ();
			// Outside Windows a file opens through the desktop's xdg-open.
			if (sLogFile != null)
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					Process.Start ("xdg-open", '"' + sLogFile + '"');
				else
					Process.Start (sLogFile);
			}
		}
	}
