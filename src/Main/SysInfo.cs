using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace WELLERIX.Main
	{
	/// <summary>
	/// Processor figures, read from /proc/cpuinfo (no WMI here).
	/// </summary>
	public static class CpuInfo
		{
		public static readonly string sInfo;
		public static readonly uint uiCores;
		public static readonly uint uiThreads = (uint) Environment.ProcessorCount;

		static CpuInfo ()
			{
			string[] asLine = ProcInfo.Lines ("/proc/cpuinfo");
			sInfo = ProcInfo.Value (asLine, "model name") ?? Environment.GetEnvironmentVariable ("PROCESSOR_IDENTIFIER") ?? "CPU";
			HashSet<string> hsCore = new HashSet<string> ();
			string sPhys = null;
			foreach (string s in asLine)
				if (s.StartsWith ("physical id"))
					sPhys = s;
				else if (s.StartsWith ("core id"))
					hsCore.Add (sPhys + s);
			uiCores = hsCore.Count > 0 ? (uint) hsCore.Count : uiThreads;
			}
		}

	/// <summary>
	/// Memory figures, read from /proc/meminfo; memory banks are not visible without DMI, so
	/// aChip holds the whole memory as one.
	/// </summary>
	public static class RamInfo
		{
		public static readonly string sInfo = "Physical memory";
		public static readonly ulong ulTotal = ProcInfo.KiB ("MemTotal") << 10;
		public static readonly string[] aChip = { sInfo };

		/// <summary>
		/// Available memory in KiB.
		/// </summary>
		public static ulong GetFree ()
			{
			return ProcInfo.KiB ("MemAvailable");
			}
		}

	/// <summary>
	/// The operating system: name, version and edition (kernel release here).
	/// </summary>
	public static class WinInfo
		{
		public enum Kind { W7, W8, W10 }

		public static readonly Version vVersion = Environment.OSVersion.Version;
		public static readonly string sName = OsRelease ();
		public static readonly string sEdition = ProcInfo.Lines ("/proc/sys/kernel/osrelease").FirstOrDefault () ?? Environment.OSVersion.Platform.ToString ();
		public static readonly Kind eKind = Environment.OSVersion.Platform != PlatformID.Win32NT || vVersion >= new Version (6, 4) ? Kind.W10
										: vVersion >= new Version (6, 2) ? Kind.W8 : Kind.W7;

		private static string OsRelease ()
			{
			string s = ProcInfo.Value (ProcInfo.Lines ("/etc/os-release"), "PRETTY_NAME", '=');
			return s != null ? s.Trim ('"') : Environment.OSVersion.VersionString;
			}
		}

	/// <summary>
	/// The .NET Framework the program targets and the runtime's own version.
	/// </summary>
	public static class NetFwrk
		{
		public static readonly string sNetFwrk = (AppDomain.CurrentDomain.SetupInformation.TargetFrameworkName ?? "v4.8").Split ('v').Last ();
		public static readonly string sFwrkVer = FileVersionInfo.GetVersionInfo (typeof (object).Assembly.Location).FileVersion;
		}

	internal static class ProcInfo
		{
		public static string[] Lines (string sPath)
			{
			return File.Exists (sPath) ? File.ReadAllLines (sPath) : new string[0];
			}

		public static string Value (string[] asLine, string sKey, char cSep = ':')
			{
			string s = asLine.FirstOrDefault (l => l.StartsWith (sKey) && l.IndexOf (cSep) > 0);
			return s == null ? null : s.Substring (s.IndexOf (cSep) + 1).Trim ();
			}

		public static ulong KiB (string sKey)
			{
			string s = Value (Lines ("/proc/meminfo"), sKey);
			return s == null ? 0 : ulong.Parse (s.Split (' ')[0]);
			}
		}
	}
