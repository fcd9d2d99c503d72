/*
 * Describes one installable component taken from an XML node whose src attribute names a package
 * file. The public constructor reads the product code, name and version through Program.GetMsiProp
 * and checks IIS prerequisites, while the protected one only sets defaults and is the one CompSql
 * builds on. Install and upgrade eligibility compare the detected state (InstalOn, sVerDet) with
 * the package state (dMsiMade, sVerMsi), and each AddErr overload replaces oXcpErr, so only the
 * latest error is kept.
 */
using System;
using System.Xml;
using System.IO;


using WELLERIX.Main;

using Audit = WELLERIX.Main.Audit;

namespace WELLERIX.AppSuite
	{
	public class CompMsi
		{
		/// <summary>
		/// Example: Format(scFmtVersions, "1.2", "1.3", "Pkg") gives a tab, "v.1.2" padded to 12
		/// characters, a tab, "v.1.3" padded the same way, a tab, and 'Pkg'.
		/// </summary>
		public const string scFmtVersions = "\tv.{0,-10}\tv.{1,-10}\t'{2}'";

		public uint				iResult;
		public ModType			ModType;

		public byte				tiAppID;
		public Module			idModule;

		public string			sSource;
		public string			ProdCode;
		public string			ProdName;
		public bool				ArePrReqOk;
		public bool				IsSuitable;
		public bool				IsLicensed;
		public bool				RemoveOnly;
		public bool				UseFullUI;

		public string			sVerMsi;
		public string			sVerDet;

		public short			siBldSrc;
		public short			siBldDet;

		public virtual
				 bool			IsMsiPak	=> true;
		public virtual
				 bool			IsSqlDb		=> false;

		public DateTime			InstalOn;
		public DateTime			dMsiMade;

		/// <summary>
		/// The constructor sets InstalOn to dcSqlZero, so a component counts as installed only
		/// after something assigns a real date.
		/// </summary>
		public bool				IsInstalled => InstalOn != WELLERIX.Main.Utils.dcSqlZero;

		public string			Installed	=>
									IsInstalled
										?	InstalOn.ToString ("yyyy-MMM-dd")
										:	null;

		public bool				CanInstall	=> ! IsInstalled && 0 < sVerMsi.Length;

		/// <summary>
		/// Upgradable when CompareVersions(sVerDet, sVerMsi) is negative or the install date
		/// precedes the package file's date; dMsiMade is date-only, so a same-day install is not
		/// older.
		/// </summary>
		public virtual
				 bool			CanUpgrade  =>
									IsInstalled
										?	Program.CompareVersions (sVerDet, sVerMsi) < 0
												||	InstalOn < dMsiMade
										:	false;

		public bool				IsChosen;

		public EnState			State;
		public WELLERIX.Main.XcpErr
								oXcpErr;

		protected CompMsi (XmlNode xn)
			{
			InstalOn	= WELLERIX.Main.Utils.dcSqlZero;
			State		= EnState.Skipped;
			ModType		= ModType.Inval;

			siBldSrc	= -1;

			sSource		= xn.Attributes["src"].Value;
			IsLicensed  = false;
			IsSuitable	= ArePrReqOk = true;
			}

		public CompMsi (XmlNode xn, ModType mt) : this (xn)
			{
			string	sFull = Program.sAppPath + sSource;

			ModType		= mt;
			tiAppID		= AppID.GetAppID (sSource);
			// sSource must contain a '.', and the text before the first one is the module name, so
			// "Abc.msi" gives "Abc".
			idModule	= AppID.GetModID (sSource.Substring (0, sSource.IndexOf ('.')));
			dMsiMade	= File.GetLastWriteTime (sFull).Date;

			// iResult is overwritten by each call, so it keeps only the ProductVersion lookup's
			// result.
			ProdCode	= Program.GetMsiProp (sFull, "ProductCode", out iResult);
			ProdName	= Program.GetMsiProp (sFull, "ProductName", out iResult);
			sVerMsi		= Program.GetMsiProp (sFull, "ProductVersion", out iResult);

			if (0 < (mt & ModType.Jg7))		// is IIS 7 specific
				if (!Program.IsIisMeta
				||	Program.iIisMaj < Program.icIisMin)
					ArePrReqOk = false;

			if (xn.Attributes ["rmv"] != null)
				RemoveOnly = true;
			if (xn.Attributes ["fui"] != null)
				UseFullUI = true;
			}

		public XcpErr	AddErr (Exception x, string s, Audit.EnLvl lvl = Audit.EnLvl.Fault)
			{
			oXcpErr = new XcpErr (x, s, lvl);
			return oXcpErr;
			}

		public XcpErr	AddErr (Exception x, Audit.EnLvl lvl = Audit.EnLvl.Fault)
			{
			oXcpErr = new XcpErr (x, lvl);
			return oXcpErr;
			}

		public XcpErr	AddErr (string s, Audit.EnLvl lvl = Audit.EnLvl.Error)
			{
			oXcpErr = new XcpErr (s, lvl);
			return oXcpErr;
			}

		}
}
