using System;
using System.Text.RegularExpressions;

namespace WELLERIX.Main
	{
	/// <summary>
	/// The suite's modules; the numbers are tb_Module.idModule.
	/// </summary>
	public enum Module : byte
		{
		NullId		= 0,
		AppSuite	= 1,
		CommDbms	= 2,
		SvcHlpr		= 3,
		SELBEBEX	= 4,
		InfRetro_Web= 5,
		ESeminary	= 6,
		Srv_Sql		= 7,
		Cus_Sql		= 8,
		Sav_Sql		= 9,
		WiF_Sql		= 10,
		Srv_Pgsq	= 11,
		Cus_Pgsq	= 12,
		Sav_Pgsq	= 13,
		WiF_Pgsq	= 14,
		}

	/// <summary>
	/// Kinds of component, as Setup.xml's type and tb_Module.tiModType hold them; Jg7 marks the
	/// ones that need IIS 7 or later.
	/// </summary>
	public enum ModType : byte
		{
		Inval		= 0,
		Database	= 1,
		WinSvc		= 2,
		WinForm		= 3,
		Console		= 4,
		Directory	= 5,
		Cctv		= 6,
		Jg7			= 0x10,
		WebApp		= 0x18,
		}

	public static class AppID
		{
		private static readonly Regex rxAppID = new Regex (@"J79([0-9A-Fa-f]{2})");

		/// <summary>
		/// "J79nn" in the text gives the licence id 0xnn; 0 when there is none.
		/// </summary>
		public static byte GetAppID (string s)
			{
			Match m = rxAppID.Match (s ?? string.Empty);
			return m.Success ? Convert.ToByte (m.Groups[1].Value, 16) : (byte) 0;
			}

		/// <summary>
		/// The module of that name (any case); NullId when there is none.
		/// </summary>
		public static Module GetModID (string sName)
			{
			Module id;
			return Enum.TryParse (sName, true, out id) && Enum.IsDefined (typeof (Module), id) ? id : Module.NullId;
			}
		}
	}
