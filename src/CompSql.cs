/*
 * Describes one SQL database component from an XML node, reusing CompMsi's fields but filling them
 * from attributes instead of a package: ver gives version and build, mdf/ldf/mdd/ldd give sizes
 * and growth, and the database name comes from src. The helper methods format size, growth and
 * backup settings as text, and upgrade eligibility compares numeric version and build pairs
 * instead of dates.
 */
using System;
using System.Xml;

using WELLERIX.Main;

using WELLERIX.AppSuite.Properties;

using Audit = WELLERIX.Main.Audit;

namespace WELLERIX.AppSuite
	{
	public class CompSql : CompMsi
		{
		public const int
				 icSizeDat = 32, icSizeLog = 8, icGrowDat = 8, icGrowLog = 8;

		public string			sDbOrig;
		public string			sDbName;
		public int				iSizeDat;
		public int				iSizeLog;
		public int				iGrowDat;
		public int				iGrowLog;
		public bool				bGrowDat;
		public bool				bGrowLog;

		public string			sPathDat;
		public string			sPathLog;

		public short			siVerSrc;
		public short			siVerDet;

		public WELLERIX.Main.ConnStr.EnRM
								tiRcvr;

		public bool				DoBkBfor;
		public bool				DoBkAftr;

		public static string	scEdition	=>	Resources.CompSql_Edition;
		public static string	scInPath	=>	Resources.CompSql_InPath;
		public static string	scData		=>	Resources.CompSql_Data;
		public static string	scTlog		=>	Resources.CompSql_Tlog;
		public static string	scOn		=>	Resources.CompSql_On;

		public override
				 bool			IsMsiPak	=> false;
		public override
				 bool			IsSqlDb		=> true;

		/// <summary>
		/// A null second argument formats as empty, so growth 8 shows as "+8" when bGrow is true
		/// and "+8%" when false; SizeStr(32, 8, true) gives "32 +8".
		/// </summary>
		private static		   string	DeltStr (int iGrow, bool bGrow)				=>
									string.Format ("+{0}{1}", iGrow, bGrow ? null : "%");
		private static		   string	SizeStr (int iSize, int iGrow, bool bGrow)	=>
									string.Format ("{0} {1}", iSize, DeltStr (iGrow, bGrow));

				public string			SizeDat()									=>
									SizeStr (iSizeDat, iGrowDat, bGrowDat);
				public string			SizeLog()									=>
									SizeStr (iSizeLog, iGrowLog, bGrowLog);

				public string			DeltDat()									=>
									DeltStr (iGrowDat, bGrowDat);
				public string			DeltLog()									=>
									DeltStr (iGrowLog, bGrowLog);

				public string			NameSize()									=>
									string.Format ("\t\t[{0}]  {1},  dat={2}, log={3}",
													 sDbName, tiRcvr, SizeDat(), SizeLog());
				public string			NameSize (string sHost)						=>
									string.Format (":  [{0}] on '{1}' - {2}, {3}/{4} MiB",
													 sDbName, sHost, tiRcvr, iSizeDat, iSizeLog);

				/// <summary>
				/// The backup text depends on Program.iAction: Upgr with both flags gives the prior
				/// text, ", " and the after text; Upgr with neither gives "none"; Remv shows only
				/// the prior text and Inst only the after text.
				/// </summary>
				public string			NameDesc()									=>
									string.Format (":  [{0}]  {1}  DBO={2}  bkup={3}{4}{5}",
													sDbName, tiRcvr, Program.oConnStr.sUser,
													Program.iAction != Action.Inst && DoBkBfor ? Resources.CompSql_Prior : null,
													Program.iAction == Action.Upgr && DoBkBfor &&   DoBkAftr ? ", "
												  : Program.iAction == Action.Upgr && ! DoBkBfor && ! DoBkAftr ? "none"
																														: null,
													Program.iAction != Action.Remv         &&   DoBkAftr ? Resources.CompSql_After : null
									);

		/// <summary>
		/// Compares (version, build) in that order: detected 3.5 against source 3.7 is upgradable,
		/// but detected 4.0 against source 3.9 is not, since 4 is neither below nor equal to 3.
		/// </summary>
		public override
				 bool			CanUpgrade	=> IsInstalled
										?	(	siVerDet <  siVerSrc
								||	(	siVerDet == siVerSrc && siBldDet < siBldSrc )
											)
										:	false;

		/// <summary>
		/// When removing, every installed database can be backed up; otherwise only those that
		/// CanUpgrade accepts.
		/// </summary>
		public bool		CanBackup =>	Program.iAction == Action.Remv
										?	IsInstalled
										:	CanUpgrade;

		public CompSql (XmlNode xn) : base (xn)
			{
			string
				sVer = xn.Attributes["ver"].Value;
			int
				n = sVer.IndexOf ('.');
			if (0 < n)
				{
				siVerSrc = short.Parse (sVer.Substring (0, n));
				// For ver "12.3", n is 2 and ++n moves past the dot, giving version 12 and build
				// 3; without a dot the build keeps the -1 set by the base constructor.
				siBldSrc = short.Parse (sVer.Substring (++ n));
				}
			else
				siVerSrc = short.Parse (sVer);
			sVerMsi = Program.NormDbVer (siVerSrc) + '.' + siBldSrc.ToString();
			siVerDet = 0;

			dMsiMade = WELLERIX.Main.Utils.dcSqlZero;

			ProdName = xn.Attributes["desc"].Value;
			iSizeDat = int.Parse (xn.Attributes["mdf"].Value);
			iSizeLog = int.Parse (xn.Attributes["ldf"].Value);
			iGrowDat = int.Parse (xn.Attributes["mdd"].Value);
			iGrowLog = int.Parse (xn.Attributes["ldd"].Value);

			bGrowDat = bGrowLog = DoBkBfor = DoBkAftr = true;

			tiRcvr = Program.bSqlFullRM ? WELLERIX.Main.ConnStr.EnRM.FULL : WELLERIX.Main.ConnStr.EnRM.SIMPLE;

			// Strips Program.sSqlFolder and every backslash from src; both names start out equal.
			sDbOrig = sDbName = sSource.Replace (Program.sSqlFolder, null).Replace ("\\", null);
							// dbN		db + nnn
			tiAppID  = AppID.GetAppID (sDbOrig.Replace ("db", "J"));
			idModule = Module.ESeminary;
			}

		}
}
