/*
 * Entry point and shared state for a Windows Forms setup tool that runs only under an
 * administrator account. Main reads IIS and SQL Server installs from the registry and starts
 * logging. It then builds a machine summary of hardware, Windows, .NET, IIS, SQL instances, user,
 * adapters and drives as ListViewItems, which it writes to the trace and keeps in lsLvi. It reads
 * settings through GetSettings and then runs frmSetup. The public static fields carry that state
 * to the rest of the program: settings, the shared SQL connection, command and transaction, the
 * TCP listener and its client list fed by AcceptTcpConn and AsyncTcpComm, and the collected
 * errors. Helpers route messages to the Audit log and to dialogs, and SQL helpers read server
 * properties and per-database file and version details that LoadComponents attaches to each
 * database component.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

using TerraNova.Utils;
using WELLERIX.Main;

namespace WELLERIX.AppSuite
{
	/// <summary>
	/// Everything is static, so each field is one process-wide value; only lsTcpMsi and sbBuffer
	/// are locked, in the TCP code.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Main reads ProductString, SetupString, MajorVersion, MinorVersion, PathWWWRoot and the
		/// Components subkey from under this HKLM path.
		/// </summary>
		private const string scHklmInetStp = @"SOFTWARE\Microsoft\InetStp\";

		/// <summary>
		/// GetSettings copies this subkey's values into the CommDbms key under Utils.rkSuit and
		/// then deletes it.
		/// </summary>
		private const string scJ7980ps = "J7980ps";
		/// <summary>
		/// GetSettings deletes this subkey of Utils.rkSuit on every run and ignores it when it is
		/// absent.
		/// </summary>
		private const string scJ7980ai = "J7980ai";
		private const string scJ7983dsGUID = @"\{F22B416F-FDCB-4D5E-AECA-7F23153BF19D}";

		/// <summary>
		/// Each detail line in the adapter trace starts with CRLF plus six tabs, so it sits under
		/// the summary columns that LogViewItem writes.
		/// </summary>
		private const string scTokTabOffs = "\r\n\t\t\t\t\t\t";
		/// <summary>
		/// Fills the first column of the folder rows with both variable names, each followed by
		/// '='; the two values go into the other columns.
		/// </summary>
		private const string scFmt0eq1eq = " {0}=,  {1}=";
		private const string scFmt0SpPpSp1 = "{0} | {1}";

		// Commonly referenced templates
		public const string scFmtV0t1 = "\tv.{0,-10}\t'{1}'";
		public const string scFmt0Sp1L = "&{0} {1:L}";

		// Reporting Storage Partitions and SQL Server
		private const string scTokDDA = "Remv";
		private const string scTokDDH = "Fixed";
		private const string scTokDDC = "CDVD";
		private const string scTokDDN = "Ntwrk";
		private const string scTokDDR = "!RAM";

		public const string scFmtSqlCmd = "cmd\t#{0} of {1}:{2}";
		public const string scFmtSqlAgent = "  SQL Server Agent is {0}";
		public const string scNoSchBackup = "  NO SCHEDULED BACKUPS";
		public const string scCanDoBackup = "  can schedule backups";

		/// <summary>
		/// A major IIS version below this, or no MetaBase, paints the IIS row in the warning
		/// colour.
		/// </summary>
		public const int icIisMin = 7;	// IIS minimum major version
		public const int icDashLen = 112;
		public const int icWpWidth = 496;
		public const int icWpScale = 300;
		public const int icWpScrll = 22;

		// Tcp Msi
		private const string scFmtTcp1 = "-- tcp:\t{0}  ({1}|{2})";
		/// <summary>
		/// First placeholder is "++" for an accepted client and "--" for one that was not
		/// connected.
		/// </summary>
		private const string scFmtTcp2 = "{0} TCP:\t{1}";

		/// <summary>
		/// Set at the start of Main; GetSettings scans it for /multi or /single.
		/// </summary>
		public static string[] asArg = null;

		// Settings
		public static bool Is1stRun = false;

		public static Action iAction;
		public static string sAction;

		public static string sUserAcct;

		public static string sBuffer;

		public static string sAppPath;
		public static string sEulaPath;

		/// <summary>
		/// When true, LogWrn answers Yes without asking and LogMsg shows no box for warnings.
		/// </summary>
		public static bool bNoWarns = false;
		/// <summary>
		/// Starts from config or registry, is forced true on a first run and can be overridden by
		/// /multi or /single; LoadComponents then keeps only the component whose source ends in
		/// db7983\.
		/// </summary>
		public static bool bSingleDB = false;
		public static bool bEncrypt;	// Encrypt passwords, etc.

		/// <summary>
		/// ResetIis multiplies this by 1000 to get its wait for iisreset in milliseconds; 0 means
		/// no wait.
		/// </summary>
		public static int iSvcWait;		// Secs to wait for service okay

		public static bool bRunIisRst = false;
		public static bool bRunWwwSvc = false;

		/// <summary>
		/// Filled from the MajorVersion and MinorVersion DWORDs; they stay 0 when IIS is absent,
		/// which puts the IIS row in the warning colour.
		/// </summary>
		public static int iIisMaj = 0;
		public static int iIisMin = 0;
		public static bool IsIisMeta = false;
		public static bool IsIisWinA = false;

		public static string sSvc7984;
		public static bool bRst7984 = false;

		public static bool bUseSql = false;

		public static int iSqlWait;			// SQL Dly 
		public static int iSqlTout;			// SQL Cmd Tout
		public static bool bSqlFullRM = false;

		public static string sUrlMsdn = null;
		public static string sSqlVerMin = null;	// SQL Ver Min

		public static string sSqlVer;
		public static string sSqlProd;
		public static string sSqlLvl;
		public static string sSqlEdt;
		/// <summary>
		/// Copied from the server's LoginMode registry value by TestSqlConn.
		/// </summary>
		public static int	iSqlAuth;			// 2 = Windows and SQL
		public static string sSqlFldPath;
		public static string sSqlFldRoot;
		public static string sSqlFldData;
		public static string sSqlFldLogs;
		public static string sSqlFldBkup;
		/// <summary>
		/// TestSqlConn sets it to local time minus server time; a server two hours behind gives
		/// +2:00.
		/// </summary>
		public static TimeSpan tsTzOffset;	// local (MSI) versus SQL Svr

		public static string sSqlFolder;
		/// <summary>
		/// Set by ReadScript to the application folder plus the file name, even when reading then
		/// fails.
		/// </summary>
		public static string sSqlScript;	// path to *.sql
		public static string sSqlCreate;	// script to create database
		public static string sSqlSecure;	// script to create Users/Roles/Logins
		public static string sSqlSchema;
		public static string sSqlConfig;	// script to alter DB properties
		public static string sSqlShrink;	// script to make DB a bit smaller
		public static string sSqlBackup;	// script to make a backup now
		public static string sSqlRemove;	// script to drop DB external users

		public static string sWriLogin;
		public static string sWriPword;
		public static string sRdrLogin;
		public static string sRdrPword;

		// List of installable components  (MSI files)
		public static List<CompMsi> lsModule;

		/// <summary>
		/// Additions and removals from AcceptTcpConn and AsyncTcpComm go through Monitor on the
		/// list itself, since those run on different threads.
		/// </summary>
		public static List<TcpComm> lsTcpMsi;	// list of TCP clients
		/// <summary>
		/// AcceptTcpConn blocks on this listener, so it must already be listening before that loop
		/// starts.
		/// </summary>
		public static TcpListener oMsiSrvr;		// server socket

		public static frmSetup oFrmMain;

		// SQL ADO Vars
		public static ConnStr oConnStr;			// current database key
		/// <summary>
		/// The running transaction; FinishTran commits or rolls it back and clears it, and
		/// OnAppExit disposes any that remain.
		/// </summary>
		public static SqlTransaction oSqlTran;
		public static SqlConnection oSqlConn;	// running connection
		public static SqlCommand oSqlCmd;		// SQL execution object

		/// <summary>
		/// Main returns a RetCode value as the exit code. Any failure before the form runs ends the
		/// process with a distinct code: AdmnAccess, RegistryOp, MachineCfg or ConfigFile.
		/// </summary>
		[STAThread]
		static int Main( string[] saArg )
		{
			StringBuilder sbExtra = new StringBuilder();
			List<ListViewItem> lsSql = new List<ListViewItem>();
			ListViewItem lvi;
			// Defaults shown in the IIS row when the IIS key or its values are missing.
			string sIisName = "Internet Information Services (IIS)";
			string sIisSetup = "Not installed";
			string sIisRoot = null;
			// Names the step in progress so each catch block can report where the failure
			// happened.
			string sOp = "Init";
			bool bAdmin;

			// Hooked first so the SQL objects and registry keys are released whenever the
			// application exits.
			Application.ApplicationExit += OnAppExit;
			asArg = saArg;

			try
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault( false );

				Utils.SetModuleAsm( Assembly.GetExecutingAssembly(), WELLERIX.Main.Module.AppSuite );

				sAppPath = AppDomain.CurrentDomain.BaseDirectory;
				Utils.sTcpHost = Utils.sMachine;
				sUserAcct = Environment.UserDomainName + '\\' + Environment.UserName;

				bAdmin = ( new WindowsPrincipal( WindowsIdentity.GetCurrent() ) ).IsInRole( WindowsBuiltInRole.Administrator );

				// Leaves before touching the registry or building any UI.
				if ( !bAdmin )
				{
					LogMsg( Audit.EnLvl.Fatal, string.Format( Properties.Resources.ProgramErr_AdmAccess
					, Application.ProductName
					, Application.ProductVersion ) );

					return (int) RetCode.AdmnAccess;
				}

				try
				{
					sOp = Properties.Resources.Program_Registry;
					RegistryKey rkHklm = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 );

					#region { Internet Information Services }

					// IIS Major / Minor / MetaBase version number
					RegistryKey rkIIS = rkHklm.OpenSubKey( scHklmInetStp );

					try {

					if ( rkIIS != null )
					{
						object oIis = rkIIS.GetValue( "ProductString" );
						if ( oIis != null )
							 sIisName = (string)oIis;

						oIis = rkIIS.GetValue( "SetupString" );
						if ( oIis != null )
							 sIisSetup = (string)oIis;

						// The casts expect DWORD values; any other type throws, and Main returns
						// RegistryOp. MajorVersion 10 and MinorVersion 0 append " 10" and then
						// ".0" to the product name.
						oIis = rkIIS.GetValue( "MajorVersion" );
						if ( oIis != null )
							 sIisName += string.Format( " {0}", iIisMaj = (int) oIis );

						oIis = rkIIS.GetValue( "MinorVersion" );
						if ( oIis != null )
							 sIisName += string.Format( ".{0}", iIisMin = (int) oIis );

						oIis = rkIIS.GetValue( "PathWWWRoot" );
						if ( oIis != null )
							 sIisRoot = (string) oIis;

						// A missing Components subkey leaves both flags false, so the setup text
						// gains " no MetaBase".
						RegistryKey rkCom = rkIIS.OpenSubKey( "Components" );

						try {

						oIis = rkCom?.GetValue( "Metabase" );
						if ( oIis != null && (int) oIis == 1 )
							 IsIisMeta = true;
						else
							 sIisSetup += " no MetaBase";

						oIis = rkCom?.GetValue( "WindowsAuthentication" );
						if ( oIis != null && (int) oIis == 1 )
							 IsIisWinA = true;

						}
						finally { if (rkCom != null) rkCom.Dispose(); }
					}

					}
					finally { if (rkIIS != null) rkIIS.Dispose(); }

					#endregion

					#region { SQL Server }

					// Unlike the 32-bit view used for IIS, SQL Server is read from the process's
					// native view, so 64-bit instances are found from a 64-bit process.
					RegistryKey rkSql = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32 );

					try {

					// SQL Server instances:  \Microsoft SQL Server\Instance Names\SQL :: [<instance>] = <setup key>
					RegistryKey rkInst = rkSql.OpenSubKey( @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL" );

					try {

					if ( rkInst != null )
					{
						string[] asInst = rkInst.GetValueNames();

						for ( int i = 0; i < asInst.Length; i++ )
						{
							string sToken = asInst[i];
							object val = rkInst.GetValue( sToken );

							// \Microsoft SQL Server\<VER>\Setup :: PatchLevel
							string sSetupKey = string.Format( @"SOFTWARE\Microsoft\Microsoft SQL Server\{0}\Setup", val );

							RegistryKey rkProd = rkSql.OpenSubKey( sSetupKey );

							try {

							if ( rkProd != null )
							{
								val = rkProd.GetValue( "ProductCode" );

								// ProductCode leads to the Uninstall entry, which supplies the
								// display name.
								string sUninstKey = string.Format( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", val );

								RegistryKey rkUninst = rkSql.OpenSubKey( sUninstKey );

								try {

								if ( rkUninst != null )
								{
									// 0 Product
									// 1 ver
									// 2 instance
									// 3 edition type
									string[] asVal = {
										" Microsoft " + rkUninst.GetValue("DisplayName")
									,	rkProd.GetValue("PatchLevel").ToString()
									,	sToken
									,	rkProd.GetValue("EditionType").ToString()
									};

									// Instance rows are only collected here and are logged later,
									// once Audit has been initialised.
									lvi = new ListViewItem( asVal );

									lsSql.Add( lvi );
								}

								}
								finally { if (rkUninst != null) rkUninst.Dispose(); }
							}

							}
							finally { if (rkProd != null) rkProd.Dispose(); }
						}
					}

					}
					finally { if (rkInst != null) rkInst.Dispose(); }

					}
					finally { if (rkSql != null) rkSql.Dispose(); }

					#endregion

					// This call is inside the same try, so a failure here also ends Main with
					// RegistryOp.
					Utils.RegKeysOpen( WELLERIX.Main.Module.NullId, true, RegistryHive.LocalMachine );

				}
				catch( Exception x )
				{
					LogEx( x, Audit.EnLvl.Fatal, Properties.Resources.ProgramErr_InitCfg, sOp );
					return (int) RetCode.RegistryOp;
				}

				// Log settings..
				int iLogMin = Convert.ToInt32( GetConfigValue( "iLogDays" ) );
				int iLogRun = Convert.ToInt32( GetConfigValue( "iLogDays", bReg:true ) );

				if ( iLogMin < iLogRun )
					 iLogMin = iLogRun;

				Audit.Init( saArg, GetConfigValue("sLogPath",bReg:true), iLogMin, Audit.EnLvl.Verbose5, 60 );
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Fatal, Properties.Resources.ProgramErr_InitCfg, sOp );
				return (int) RetCode.MachineCfg;
			}

			#region { HW, Tcp / Ip, .Net, IIS, Sql, Finalize }

			// Load Icons
			EnIcon.icoSysMobo = AddIcon( Properties.Resources.icoSysMobo );
			EnIcon.icoSystem  = AddIcon( Properties.Resources.icoSystem );
			EnIcon.icoThisPC  = AddIcon( Properties.Resources.icoThisPC );

			// Windows versions later than W7 get the newer CPU icon.
			EnIcon.icoSysCPU  = AddIcon( WinInfo.eKind > WinInfo.Kind.W7 ? Properties.Resources.icoSysCPUA : Properties.Resources.icoSysCPU7 ); //win8 or up
			EnIcon.icoSysRAM1 = AddIcon( Properties.Resources.icoSysRAM1 );
			EnIcon.icoSysRAM2 = AddIcon( Properties.Resources.icoSysRAM2 );

			EnIcon.icoNetAdpt = AddIcon( Properties.Resources.icoNetAdpt );
			EnIcon.icoNetRJ45 = AddIcon( Properties.Resources.icoNetRJ45 );
			EnIcon.icoNetWiFi = AddIcon( Properties.Resources.icoNetWiFi );
			EnIcon.icoNetRssi = AddIcon( Properties.Resources.icoNetRssi );
			EnIcon.icoNetBlth = AddIcon( Properties.Resources.icoBluTuth );

			EnIcon.icoNicCnt  = AddIcon( Properties.Resources.icoNicCnt );
			EnIcon.icoNicNct  = AddIcon( Properties.Resources.icoNicNct );

			EnIcon.icoSysDDA  = AddIcon( Properties.Resources.icoSysDDA );
			EnIcon.icoSysDDU  = AddIcon( Properties.Resources.icoSysDDU );
			EnIcon.icoSysDDF  = AddIcon( Properties.Resources.icoSysDDF );
			EnIcon.icoSysDDH  = AddIcon( Properties.Resources.icoSysDDH );
			EnIcon.icoSysDDC  = AddIcon( Properties.Resources.icoSysDDC );
			EnIcon.icoSysDDN  = AddIcon( Properties.Resources.icoSysDDN );
			EnIcon.icoSysDDR  = AddIcon( Properties.Resources.icoSysDDR );

			// Picks the logo by comparing WinInfo.eKind against W10, W8 and W7 in turn, and uses
			// the W7 logo when none is exceeded.
			EnIcon.icoWinLogo = AddIcon( WinInfo.eKind > WinInfo.Kind.W10 ? Properties.Resources.icoWinLgB :
			                           ( WinInfo.eKind > WinInfo.Kind.W8 ? Properties.Resources.icoWinLgA :
			                           ( WinInfo.eKind > WinInfo.Kind.W7  ? Properties.Resources.icoWinLg8 : Properties.Resources.icoWinLg7 ) ) );

			EnIcon.icoUsrAdm  = AddIcon( Properties.Resources.icoUsrAdm );
			EnIcon.icoUsrReg  = AddIcon( Properties.Resources.icoUsrReg );

			EnIcon.icoFldrOp  = AddIcon( Properties.Resources.icoFldrOp );
			EnIcon.icoFldrCl  = AddIcon( Properties.Resources.icoFldrCl );

			EnIcon.icoSql_NA  = AddIcon( Properties.Resources.icoSql_NA );
			EnIcon.icoSql_DB  = AddIcon( Properties.Resources.icoSql_DB );
			EnIcon.icoSqlRun  = AddIcon( Properties.Resources.icoSqlRun );
			EnIcon.icoSqlChk  = AddIcon( Properties.Resources.icoSqlChk );
			EnIcon.icoSqlWrn  = AddIcon( Properties.Resources.icoSqlWrn );

			EnIcon.icoSysIIS  = AddIcon( Properties.Resources.icoSysIIS );
			EnIcon.icoMsNET   = AddIcon( Properties.Resources.icoMsNET );
			EnIcon.icoWinSvc  = AddIcon( Properties.Resources.icoWinSvc );
			EnIcon.icoAppWpf  = AddIcon( Properties.Resources.icoAppWpf );
			EnIcon.icoApp_CO  = AddIcon( Properties.Resources.icoApp_CO );
			EnIcon.icoAppWeb  = AddIcon( Properties.Resources.icoAppWeb );
			EnIcon.icoAppWww  = AddIcon( Properties.Resources.icoAppWww );
			EnIcon.icoAppDrd  = AddIcon( Properties.Resources.icoAppDrd );

			EnIcon.icoSttNone = AddIcon( Properties.Resources.icoSttNone );
			EnIcon.icoSttMiss = AddIcon( Properties.Resources.icoSttMiss );
			EnIcon.icoSttQue  = AddIcon( Properties.Resources.icoSttQue );
			EnIcon.icoSttInf  = AddIcon( Properties.Resources.icoSttInf );
			EnIcon.icoSttWrn  = AddIcon( Properties.Resources.icoSttWarn );
			EnIcon.icoSttErr  = AddIcon( Properties.Resources.icoSttErr );
			EnIcon.icoSttSucc = AddIcon( Properties.Resources.icoSttSucc );
			EnIcon.icoSttUnch = AddIcon( Properties.Resources.icoSttUnch );
			EnIcon.icoSttRun  = AddIcon( Properties.Resources.icoSttRun );
			EnIcon.icoSttStop = AddIcon( Properties.Resources.icoSttStop );

			Audit.WriteLine();

			// All arguments go into one trace line, separated by spaces.
			sbExtra.Append( "ARGS:\t" );

			for ( int i = 0; i < asArg.Length; i++ )
				 sbExtra.AppendFormat( "{0} ", asArg[i] );

			Audit.Trc( Audit.En.Trace, sbExtra.ToString() );
			sbExtra.Clear();

			Audit.WriteLine( Audit.EnPfx.Info, Properties.Resources.ProgramAction_Summary );

			try
			{
			#region { Hardware (CPU / RAM) }

			sOp = " Hardware (CPU / RAM)";

			// Section headers have IndentCount 0, so LogViewItem makes them bold; their second and
			// third strings act as column captions.
			string[] asHw = { sOp, "Cores / Total", "Threads / Free" };

			lvi = new ListViewItem( asHw, EnIcon.icoSystem );
			LogViewItem( lvi );

			// CPU section
			string[] asSys = { ' ' + CpuInfo.sInfo, CpuInfo.uiCores.ToString(), CpuInfo.uiThreads.ToString() };

			lvi = new ListViewItem( asSys, EnIcon.icoSysCPU );
			lvi.ForeColor = kfHiLight;
			lvi.IndentCount = 1;
			LogViewItem( lvi );

			// RAM section
			string[] asRam = { ' ' + RamInfo.sInfo, FmtSizeInMB( RamInfo.ulTotal ), FmtSizeInMB( RamInfo.GetFree(), tiBits:10 ) }; // KiB

			// The two-chip icon is used when RamInfo reports more than one chip.
			lvi = new ListViewItem( asRam, RamInfo.aChip.Length > 1 ? EnIcon.icoSysRAM2 : EnIcon.icoSysRAM1 );
			lvi.ForeColor = kfHiLight;
			lvi.IndentCount = 1;
			// bExp true makes LogViewItem double the spaces in the size columns after tracing
			// them.
			LogViewItem( lvi, null, true );

			#endregion

			#region { Software and User }

			sOp = " Software and User";

			string[] asSw = { sOp, "Version", "Edition" };

			lvi = new ListViewItem( asSw, EnIcon.icoThisPC );
			LogViewItem( lvi );

			string[] asWk = { ' ' + WinInfo.sName, WinInfo.vVersion.ToString(), WinInfo.sEdition };

			lvi = new ListViewItem( asWk, EnIcon.icoWinLogo );
			lvi.ForeColor = kfHiLight;
			lvi.IndentCount = 1;
			LogViewItem( lvi );

			string sWinRoot = Environment.ExpandEnvironmentVariables( "%SystemRoot%" );
			string sWinTemp = Environment.ExpandEnvironmentVariables( "%TEMP%" );
			string[] asWr = { string.Format( scFmt0eq1eq, "%SystemRoot%", "%TEMP%" ), sWinRoot, sWinTemp };

			lvi = new ListViewItem( asWr, EnIcon.icoFldrOp );
			lvi.IndentCount = 2;
			LogViewItem( lvi );

			string sSysRoot	= Environment.SystemDirectory;
			string sSysTemp	= Environment.ExpandEnvironmentVariables( "%TMP%" );
			string[] asTp = { string.Format( scFmt0eq1eq, "%SysDir%", "         %TMP%" ), sSysRoot, sSysTemp };

			lvi = new ListViewItem( asTp, EnIcon.icoFldrOp );
			lvi.IndentCount = 2;
			LogViewItem( lvi );

			string[] asPV = { " Microsoft .NET Framework " + NetFwrk.sNetFwrk, NetFwrk.sFwrkVer, "CLR: " + Environment.Version.ToString() };

			lvi = new ListViewItem( asPV, EnIcon.icoMsNET );
			lvi.ForeColor = kfHiLight;
			lvi.IndentCount = 1;
			LogViewItem( lvi );

			// IIS
			string[] asIIS = { ' ' + sIisName, sIisSetup, sIisRoot };

			lvi = new ListViewItem( asIIS, EnIcon.icoSysIIS );
			// Both conditions are checked, so a missing IIS key (major 0) or a missing MetaBase
			// each show the row in orange.
			lvi.ForeColor = iIisMaj < icIisMin || !IsIisMeta ? kfItemWrn : kfHiLight;
			lvi.IndentCount = 1;
			LogViewItem( lvi );

			// SQL Server instances
			for ( int i = 0; i < lsSql.Count; i++ )
			{
				lvi = lsSql[i];
				lvi.ForeColor = kfHiLight;
				lvi.ImageIndex = EnIcon.icoSqlRun;
				lvi.IndentCount = 1;
				LogViewItem( lvi );

				// Column 3 holds the edition from the registry array built above; the leading
				// space matches the other first-column texts.
				string sEdition = ' ' + lvi.SubItems[3].Text;

				// Express editions are reported with SQL Server Agent disabled and no scheduled
				// backups, in the warning colour.
				if ( ConnStr.IsExpress( sEdition ) )
				{
					string[] asWrn = { sEdition, scNoSchBackup, string.Format( scFmtSqlAgent, "DISABLED" ) };

					lvi = new ListViewItem( asWrn, EnIcon.icoSqlWrn );
					lvi.ForeColor = kfItemWrn;
				}
				else
				{
					string[] asAye = { sEdition, scCanDoBackup, string.Format( scFmtSqlAgent, "enabled" ) };

					lvi = new ListViewItem( asAye, EnIcon.icoSqlChk );
					lvi.ForeColor = kfItemAye;
				}

				lvi.IndentCount = 2;
				LogViewItem( lvi );
			}

			// User
			string[] asUsr = { " User:  " + sUserAcct, WindowsBuiltInRole.Administrator.ToString(), Environment.UserInteractive ? "Interactive" : "Batch" };

			lvi = new ListViewItem( asUsr );

			lvi.ForeColor = bAdmin ? kfItemAye : kfItemNay;
			lvi.ImageIndex = bAdmin ? EnIcon.icoUsrAdm : EnIcon.icoUsrReg;
			lvi.IndentCount = 1;

			if ( !bAdmin )
				lvi.SubItems[1].Text = WindowsBuiltInRole.User.ToString();

			LogViewItem( lvi );

			#endregion

			#region { Tcp/Ip }

			sOp = " Network Interfaces";

			string[] asTcpIp = { sOp, "Link / IPv4", "MAC / IPv6" };

			lvi = new ListViewItem( asTcpIp, EnIcon.icoNetAdpt );
			LogViewItem( lvi );

			// Only Ethernet-family and Wi-Fi adapters are listed; loopback, tunnel and other types
			// are skipped.
			foreach ( NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces() )
			{
				// Ignore tunnels
				if ( ni.NetworkInterfaceType != NetworkInterfaceType.Ethernet
				  && ni.NetworkInterfaceType != NetworkInterfaceType.Wireless80211
				  && ni.NetworkInterfaceType != NetworkInterfaceType.FastEthernetT
				  && ni.NetworkInterfaceType != NetworkInterfaceType.FastEthernetFx
				  && ni.NetworkInterfaceType != NetworkInterfaceType.GigabitEthernet
				  && ni.NetworkInterfaceType != NetworkInterfaceType.Ethernet3Megabit )
					continue;

				string sIPv6 = null;
				string sIPv4 = null;
				AddressFamily eAfm = AddressFamily.Unknown;

				IPInterfaceProperties p = ni.GetIPProperties();

				// sbExtra gathers this adapter's detail lines; at the end of the loop they go to
				// the trace after the adapter's row and are then cleared.
				sbExtra.AppendFormat( "\t\t\tDNS-en|{0}  dyn-en|{1}  sfx|'{2}'",
				                     Utils.BoolToStr(p.IsDnsEnabled), Utils.BoolToStr(p.IsDynamicDnsEnabled), p.DnsSuffix );

				// The counter makes each label (DNS, WINS, M-cast, A-cast, Gway) print only before
				// the first address of its list; it is reset before each list.
				int i = 0;

				foreach ( IPAddress ip in p.DnsAddresses )
				{
					if ( i == 0 )
						 sbExtra.AppendFormat( "{0}DNS \t", scTokTabOffs );

					sbExtra.AppendFormat( "{0}  ", ip );
					i++;
				}

				// IPv4
				foreach ( UnicastIPAddressInformation a in p.UnicastAddresses )
				{
					IPAddress ip = a.Address;

					if ( ip.AddressFamily == AddressFamily.InterNetwork )
					{
						// Broadcast send-to address
						long ipAdd = BitConverter.ToInt32( ip.GetAddressBytes(), 0 );
						long ipMsk = BitConverter.ToInt32( a.IPv4Mask.GetAddressBytes(), 0 );
						long ipBcst = ( ipAdd | ~ipMsk ) & 0xFFFFFFFFL;

						sbExtra.AppendFormat( "{0}IPv4\t{1,-15}\t\tSubnet|{2,-15}\t\tB-cast|{3}", scTokTabOffs, ip, a.IPv4Mask, new IPAddress( ipBcst ) );

						// 1st link only
						if ( string.IsNullOrEmpty( sIPv4 ) )
							 sIPv4 = "  " + ip.ToString();

						IPv4InterfaceProperties p4 = p.GetIPv4Properties();

						if ( p4 != null )
						{
							sbExtra.AppendFormat( "{0}    \tidx|{1}  MTU|{2}  DHCP-en|{3}  Fwd-en|{4}  UseWINS|{5}  APIPA: en|{6}, on|{7}",
							                     scTokTabOffs, p4.Index, p4.Mtu, Utils.BoolToStr(p4.IsDhcpEnabled), Utils.BoolToStr(p4.IsForwardingEnabled),
							                     Utils.BoolToStr(p4.UsesWins), Utils.BoolToStr(p4.IsAutomaticPrivateAddressingEnabled), Utils.BoolToStr(p4.IsAutomaticPrivateAddressingActive) );

							if ( p4.UsesWins )
							{
								i = 0;

								foreach ( IPAddress ips in p.WinsServersAddresses )
								{
									if ( i == 0 )
										 sbExtra.AppendFormat( "{0}WINS\t", scTokTabOffs );

									sbExtra.AppendFormat( "{0}  ", ips );
									i++;
								}
							}
						}
					}
				}

				// IPv6
				foreach ( UnicastIPAddressInformation a in p.UnicastAddresses )
				{
					IPAddress ip = a.Address;

					if ( ip.AddressFamily == AddressFamily.InterNetworkV6 )
					{
						sbExtra.AppendFormat( "{0}IPv6\t{1}", scTokTabOffs, ip );
						// Each IPv6 address overwrites this, so the list shows the last one.
						sIPv6 = "  " + ip.ToString();

						IPv6InterfaceProperties p6 = null;

						// Mono does not implement the IPv6 interface properties; the address
						// itself is still listed.
						try { p6 = p.GetIPv6Properties(); }
						catch ( NotImplementedException ) { }

						if ( p6 != null )
						{
							sbExtra.AppendFormat( "{0}    \tidx|{1}  MTU|{2}", scTokTabOffs, p6.Index, p6.Mtu );
						}

						sbExtra.AppendFormat( "  LinkLcl|{0}  M-cast|{1}  SiteLcl|{2}  Teredo|{3}  ScopeId|{4}",
						                     Utils.BoolToStr(ip.IsIPv6LinkLocal), Utils.BoolToStr(ip.IsIPv6Multicast), Utils.BoolToStr(ip.IsIPv6SiteLocal), Utils.BoolToStr(ip.IsIPv6Teredo), ip.ScopeId );
					}
				}

				i = 0;

				// eAfm starts as Unknown, so the first address always opens a line; a change of
				// family starts another line, and only the first line carries the M-cast label.
				foreach ( MulticastIPAddressInformation m in p.MulticastAddresses )
				{
					// Check IP address grouping
					if ( m.Address.AddressFamily != eAfm )
					{
						eAfm = m.Address.AddressFamily;
						sbExtra.Append( scTokTabOffs );

						if ( i == 0 )
							 sbExtra.Append( "M-cast\t" );
						else
							 sbExtra.Append( "    \t" );
					}

					sbExtra.AppendFormat( "{0}  ", m.Address );
					i++;
				}

				i = 0;

				foreach ( IPAddressInformation a in p.AnycastAddresses )
				{
					if ( i == 0 )
						 sbExtra.AppendFormat( "{0}A-cast\t", scTokTabOffs );

					sbExtra.AppendFormat( "{0}  ", a.Address );
					i++;
				}

				i = 0;

				foreach ( GatewayIPAddressInformation g in p.GatewayAddresses )
				{
					if ( i == 0 )
						 sbExtra.AppendFormat( "{0}Gway\t", scTokTabOffs );

					sbExtra.AppendFormat( "{0}  ", g.Address );
					i++;
				}

				// The MAC column is BitConverter output: hex byte pairs joined by hyphens.
				string[] asNet = { string.Format( " {0}", ni.Description ), string.Format( scFmt0SpPpSp1, ni.NetworkInterfaceType, ni.OperationalStatus ), BitConverter.ToString( ni.GetPhysicalAddress().GetAddressBytes() ) };

				lvi = new ListViewItem( asNet );
				lvi.IndentCount = 1;

				// Wi-Fi comes from the interface type; Bluetooth is recognised only by its
				// description text.
				lvi.ImageIndex = ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? EnIcon.icoNetWiFi :
				                 ni.Description.Contains("Bluetooth") ? EnIcon.icoNetBlth : EnIcon.icoNetRJ45;

				if ( ni.OperationalStatus != OperationalStatus.Up )
					 lvi.ForeColor = kfItemDis;

				LogViewItem( lvi );


				string sLink = string.Format( " {0}{1}", Utils.NtwkSpeedToStr(ni.Speed), ni.Name );

				string[] asIp = { sLink, sIPv4, sIPv6 };

				lvi = new ListViewItem( asIp );
				lvi.IndentCount = 2;

				// A link that is up gets the connected icon in green; any other state gets the
				// other icon in orange.
				lvi.ImageIndex = ni.OperationalStatus == OperationalStatus.Up ? EnIcon.icoNicCnt : EnIcon.icoNicNct;
				lvi.ForeColor = ni.OperationalStatus == OperationalStatus.Up ? kfItemAye : kfItemWrn;

				LogViewItem( lvi, sbExtra.ToString() );
				sbExtra.Clear();
			}

			#endregion

			#region { Storage Partitions }

			sOp = " Storage Partitions";

			string[] asSDD = { sOp, "Total Size", "Available" };

			lvi = new ListViewItem( asSDD, EnIcon.icoSysDDA );
			LogViewItem( lvi );

			// Each drive has its own try, so one failing drive logs a warning and the loop goes
			// on; sbExtra is cleared on both paths.
			foreach( DriveInfo oDrive in DriveInfo.GetDrives() )
			{
				try
				{
					string sFree = null;
					string sTotal = null;

					// Unknown drive types show "??" as their tag.
					sbExtra.AppendFormat( " {0} |  {1}  ",
						oDrive.DriveType == DriveType.Removable ? scTokDDA :
							oDrive.DriveType == DriveType.Fixed	? scTokDDH :
								oDrive.DriveType == DriveType.Network ? scTokDDN :
									oDrive.DriveType == DriveType.Ram ? scTokDDR :
										oDrive.DriveType == DriveType.CDRom ? scTokDDC : "??", oDrive.Name );

					// A drive that is not ready, such as an empty optical drive, is neither sized
					// nor labelled, so both size columns stay null.
					if ( oDrive.IsReady )
					{
						sbExtra.AppendFormat( "[{0}]  '{1}'", oDrive.DriveFormat, oDrive.VolumeLabel );

						sTotal = FmtSizeInMB( (ulong) oDrive.TotalSize );
						sFree = FmtSizeInMB( (ulong) oDrive.TotalFreeSpace );
					}
					else
						sbExtra.AppendFormat( "[not ready]" );

					string[] asDD = { sbExtra.ToString(), sTotal, sFree };

					lvi = new ListViewItem( asDD );
					lvi.IndentCount = 1;

					lvi.ImageIndex =
						oDrive.DriveType == DriveType.Removable ? EnIcon.icoSysDDF :
							oDrive.DriveType == DriveType.Fixed	? EnIcon.icoSysDDH :
								oDrive.DriveType == DriveType.Network ? EnIcon.icoSysDDN :
									oDrive.DriveType == DriveType.Ram ? EnIcon.icoSysDDR :
										oDrive.DriveType == DriveType.CDRom ? EnIcon.icoSysDDC : EnIcon.icoSysDDU;

					// IsReady is tested first, so the size properties are read only on a ready
					// drive; a drive that is not ready, or that reports zero total or free space,
					// is greyed.
					if ( !oDrive.IsReady || oDrive.TotalSize == 0 || oDrive.TotalFreeSpace == 0 )
						 lvi.ForeColor = kfItemDis;

					LogViewItem( lvi, bExp:true );
				}
				catch( Exception x )
				{
					LogEx( x, Audit.EnLvl.Warning, Properties.Resources.ProgramErr_Hdds, oDrive.Name, oDrive.DriveType );
				}

				sbExtra.Clear();
			}

			#endregion
			}
			catch( Exception x )
			{
				// A failure anywhere in the summary outside the per-drive try ends the run with
				// MachineCfg.
				LogEx( x, Audit.EnLvl.Fatal, Properties.Resources.ProgramErr_InitCfg, sOp );
				return (int) RetCode.MachineCfg;
			}

			Trace.Flush();

			#endregion

			// GetSettings returns false only when it finds the 7983 installer entry; Main then
			// exits with ConfigFile.
			bool bSettings = GetSettings();
			Trace.Flush();

			if ( !bSettings )
				return (int) RetCode.ConfigFile;

			// Created without a connection string and shared through the static fields; OnAppExit
			// disposes both.
			oSqlConn = new SqlConnection();
			oSqlCmd = new SqlCommand( null, oSqlConn );

			oFrmMain = new frmSetup();

			// Blocks until the form closes; its DialogResult then picks the exit code.
			Application.Run( oFrmMain );

			// Exit codes: No means the components failed to load (-6), Abort gives -10, anything
			// else gives 0.
			if ( oFrmMain.DialogResult != DialogResult.No ) // components loaded?
			{
				if ( oFrmMain.DialogResult != DialogResult.Abort ) // exitcode
					return (int) RetCode.RetSuccess;

				return (int) RetCode.InstallErr;
			}

			return (int) RetCode.Component;
		}

		static void OnAppExit( object sender, EventArgs e )
		{
			// Disposes the transaction, the command and then the connection, so nothing still
			// refers to a disposed connection. Each field is nulled, and the handler unhooks
			// itself so it runs only once.
			if ( oSqlTran != null )
			{
				oSqlTran.Dispose();
				oSqlTran = null;
			}

			if ( oSqlCmd != null )
			{
				oSqlCmd.Dispose();
				oSqlCmd = null;
			}

			ConnStr.Close( oSqlConn, false );

			if ( oSqlConn != null )
			{
				oSqlConn.Dispose();
				oSqlConn = null;
			}

			Utils.RegKeysClose();

			Application.ApplicationExit -= OnAppExit;
		}

		// Debug to Trace & List
		static void LogViewItem( ListViewItem lvi, string s = null, bool bExp=false )
		{
			// One tab per indent level opens the trace line, followed by the first column padded
			// to 48 characters and the second to 32.
			string sInd = new string( '\t', lvi.IndentCount );

			string sOp = lvi.Text.Trim();
			// Remv, CDVD and !RAM have four characters and Fixed and Ntwrk five; the added space
			// keeps the drive names aligned in the trace.
			sOp = sOp.Replace( scTokDDA, scTokDDA + ' ' );
			sOp = sOp.Replace( scTokDDC, scTokDDC + ' ' );
			sOp = sOp.Replace( scTokDDR, scTokDDR + ' ' );

			Audit.Trc( Audit.En.Trace, "{0}{1,-48}\t\t{2,-32}\t\t{3}", sInd, sOp, lvi.SubItems[1].Text, lvi.SubItems[2].Text );

			if ( !string.IsNullOrEmpty( s ) )
				 Audit.Trc( Audit.En.Trace, s );

			if ( bExp )
			{
				// This runs after the trace line is written, so only the text shown in the list is
				// widened.
				lvi.SubItems[1].Text = lvi.SubItems[1].Text.Replace( " ", "  " );
				lvi.SubItems[2].Text = lvi.SubItems[2].Text.Replace( " ", "  " );
			}

			// Rows with no indent are section headers and are shown bold.
			if ( lvi.IndentCount == 0 )
				 lvi.Font = Utils.fntTahBld;

			lsLvi.Add( lvi );
		}

		public static int GetIconIdx( ModType mt )
		{
			// Module types not listed here get the web icon.
			switch( mt )
			{
				case ModType.Database:	return EnIcon.icoSql_DB;
				case ModType.WinSvc:	return EnIcon.icoWinSvc;
				case ModType.WinForm:	return EnIcon.icoAppWpf;

				case ModType.Console:	return EnIcon.icoApp_CO;

				case ModType.WebApp:	return EnIcon.icoAppWeb;
				case ModType.Directory:	return EnIcon.icoAppDrd;

				default: return EnIcon.icoAppWww;
			}
		}

		public static int AddIcon( Bitmap bmp )
		{
			// The index is the count before the add, so the first icon is 0, the next 1, and so
			// on.
			int iRet = oImgList.Images.Count;
			oImgList.Images.Add( bmp );

			return iRet;
		}

		public static void OpenUrl( string sUrlKey )
		{
			// The address comes from app settings only, not the registry. A missing key gives
			// null, Process.Start then throws, and the failure is logged as a warning with a
			// dialog.
			try
			{
				// Outside Windows an address opens through the desktop's xdg-open.
				if( Environment.OSVersion.Platform == PlatformID.Unix )
					Process.Start( "xdg-open", '"' + GetConfigValue( sUrlKey ) + '"' );
				else
					Process.Start( GetConfigValue( sUrlKey ) );
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Warning );
			}
		}

		public static void AddErr( string s, Audit.EnLvl lvl=Audit.EnLvl.Error )
		{
			// lsXcpErr collects every message reported through LogMsg and LogEx below the Info
			// level, in the order they were raised.
			lsXcpErr.Add( new XcpErr( s, lvl ) );
		}

		public static void AddErr( XcpErr xe )
		{
			lsXcpErr.Add( xe );
		}

		static string LogStr( string sMsg )
		{
			// Trims, collapses runs of blank lines into single breaks, then indents continuation
			// lines by two tabs. "A\r\n\r\n\r\nB" becomes "A\r\n\r\nB" after one pass, "A\r\nB"
			// after the next, and then "A\r\n\t\tB". After Trim the text cannot start with a
			// break, so IndexOf > 0 means found.
			string sVal = sMsg.Trim();

			while ( sVal.Length > 0 && sVal.IndexOf( "\r\n\r\n" ) > 0 )
				sVal = sVal.Replace( "\r\n\r\n", "\r\n" );

			sVal = sVal.Replace( "\r\n", "\r\n\t\t" );

			return sVal;
		}

		// Trace & MsgBox
		public static DialogResult LogWrn( string sFmt, params object[] aoArg )
		{
			// Always logged as a warning. The Yes/No box defaults to No, and Yes is returned
			// without asking when bNoWarns is set; the answer is traced either way.
			string s = string.Format( FmtCase.Prvd, sFmt, aoArg );
			Audit.Wrn( Audit.En.Warn, LogStr(s) );
			Audit.WriteLine();

			DialogResult dr = DialogResult.Yes;
			if ( !bNoWarns )
				 dr = MessageBox.Show( oFrmMain, s, Utils.sMsgTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2 );

			Audit.Trc( Audit.En.Trace, WELLERIX.Main.Properties.Resources.sMsg_Response, dr );
			return dr;
		}

		// Trace & MsgBox
		public static bool LogMsg( Audit.EnLvl lvl, string sFmt, params object[] aoArg )
		{
			// Always returns false, so callers can return its result as a failure, as GetSettings
			// does. The log is written only when Audit.sLogPath is set.
			string s = string.Format( FmtCase.Prvd, sFmt, aoArg );

			if ( !string.IsNullOrEmpty( Audit.sLogPath ) )
			{
				string sVal = LogStr( s );

				if ( lvl == Audit.EnLvl.Fatal )
					 Audit.Err( Audit.En.Fatal, sVal );
				else
				if ( lvl == Audit.EnLvl.Error )
					 Audit.Err( Audit.En.Error, sVal );
				else
				if ( lvl == Audit.EnLvl.Warning )
					 Audit.Wrn( Audit.En.Warn, sVal );
				else
				if ( lvl == Audit.EnLvl.Info )
					 Audit.Inf( Audit.En.Info, sVal );
				else
				if ( lvl == Audit.EnLvl.Trace )
					 Audit.Trc( Audit.En.Trace, sVal );
				else
					 Audit.Trc( Audit.En.Debug, sVal );

				Trace.Flush();
			}

			// Levels that compare at or above Info show a box; all of those except Info are also
			// recorded through AddErr. Warnings get no box when bNoWarns is set.
			if ( lvl >= Audit.EnLvl.Info )
			{
				if ( lvl != Audit.EnLvl.Info )
					 AddErr( s );

				if ( lvl != Audit.EnLvl.Warning || !bNoWarns )
				{
					// Plain messages use a standard box; messages built from format arguments use
					// dlgError.
					if ( aoArg == null || aoArg.Length == 0 )
					{
						MessageBoxIcon mbi = 
							lvl == Audit.EnLvl.Fatal || lvl == Audit.EnLvl.Error ? MessageBoxIcon.Error :
								lvl == Audit.EnLvl.Warning ? MessageBoxIcon.Warning :
									lvl == Audit.EnLvl.Info ? MessageBoxIcon.Information : MessageBoxIcon.None;

						MessageBox.Show( oFrmMain, s, Utils.sMsgTitle, MessageBoxButtons.OK, mbi );
					}
					else
					{
						using ( dlgError dlg = new dlgError( s, s, lvl ) )
							dlg.ShowDialog( oFrmMain );
					}
				}
			}

			return false;
		}

		// Trace & error dialog
		public static void LogEx( Exception x, Audit.EnLvl lvl= Audit.EnLvl.Error, string sFmt=null, params object[] aoArg )
		{
			// Fatal and Error are logged as errors and every other level as a warning; the
			// exception goes to Audit.HandleEx and is recorded in lsXcpErr.
			Audit.En en;

			if ( lvl == Audit.EnLvl.Fatal )
				 Audit.Err( en = Audit.En.Fatal, sFmt, aoArg );
			else
			if ( lvl == Audit.EnLvl.Error )
				 Audit.Err( en = Audit.En.Error, sFmt, aoArg );
			else
				 Audit.Wrn( en = Audit.En.Warn, sFmt, aoArg );

			Audit.HandleEx( x, lvl, en, 2 );

			XcpErr xe = sFmt == null ? new XcpErr( x, lvl ) : new XcpErr( x, string.Format( FmtCase.Prvd, sFmt, aoArg ), lvl );
			AddErr( xe );

			// A modal dialog is always shown, even when the form does not exist yet; oFrmMain is
			// then null and the dialog has no owner.
			using ( dlgError dlg = new dlgError( xe ) )
				dlg.ShowDialog( oFrmMain );
		}

		// Listen ^
		public static void AsyncTcpComm( IAsyncResult ar )
		{
			// Receive callback for each client. Every packet holds a byte count in byte 0 followed
			// by that many ASCII bytes: [5,'H','e','l','l','o'] yields "Hello".
			TcpComm oComm = (TcpComm) ar.AsyncState;
			Socket socket = oComm.oSockt;

			// Line breaks inside received text are indented five tabs in the log.
			string sCrLfTable = "\r\n\t\t\t\t" + '\t';

			int nBytesRec = 0;

			try
			{
				// Get num of bytes received.
				nBytesRec = socket.EndReceive( ar );
			}
			catch( Exception x )
			{
				bool bErr = true;
				SocketException se = x as SocketException;

				if ( se != null )
				{
					if ( se.SocketErrorCode == SocketError.ConnectionAborted
					  || se.SocketErrorCode == SocketError.ConnectionReset )
					{
						bErr = false;

						// remote host closed the session
						Audit.Dbg( Audit.En.Debug, scFmtTcp1, socket.RemoteEndPoint, (int)se.SocketErrorCode, se.SocketErrorCode );
					}
				}

				if ( bErr )
				{
					Audit.HandleEx( x, Audit.EnLvl.Error, Audit.En.Error, 1 );
				}
			}

			if ( nBytesRec > 0 )
			{
				try
				{
					// The whole receive buffer is dumped, not just the bytes received.
					Audit.Data( oComm.baData );

					// Bytes[0] = byteCount
					string s = Encoding.ASCII.GetString( oComm.baData, 1, oComm.baData[0] );
					s = s.Replace( "\r\n", sCrLfTable );
					// Receive callbacks of several clients may run at once; they share sbBuffer.
					lock ( sbBuffer )
					{
						sbBuffer.Append( s );

						// Text is kept in sbBuffer until a chunk ends with "##"; the whole message
						// is then logged without those two characters, and the buffer is emptied.
						if ( s.EndsWith( "##" ) )
						{
							Audit.Inf( Audit.En.Info, "\t\t{0}", sbBuffer.Remove(sbBuffer.Length - 2, 2) );
							sbBuffer.Clear();
						}
					}
				}
				catch( Exception x )
				{
					Audit.HandleEx( x, Audit.EnLvl.Error, Audit.En.Error, 1 );
				}

				try
				{
					// Receiving is started again only after data has arrived, so each client
					// always has at most one receive pending.
					socket.BeginReceive( oComm.baData, 0, oComm.baData.Length, SocketFlags.None, new AsyncCallback(AsyncTcpComm), oComm );
				}
				catch( Exception x )
				{
					Audit.HandleEx( x, Audit.EnLvl.Error, Audit.En.Error, 1 );
				}
			}
			else
			{
				try
				{
					// Zero bytes means the peer closed, so the client is dropped from lsTcpMsi and
					// no new receive is started.
					Audit.Dbg( Audit.En.Debug, scFmtTcp1, socket.RemoteEndPoint, 0, "closed" );

					Monitor.Enter( lsTcpMsi );
					lsTcpMsi.Remove( oComm );
					Monitor.Exit( lsTcpMsi );
				}
				catch( Exception x )
				{
					Audit.HandleEx( x, Audit.EnLvl.Error, Audit.En.Error, 1 );
				}
			}
		}

		// Loop until stop is requested
		public static void AcceptTcpConn()
		{
			// Loops until Utils.IsStopRq is set. Because AcceptSocket blocks, the flag is checked
			// only after the next connection arrives or the accept fails.
			TcpComm oComm;
			Socket cSocket = null;

			while( !Utils.IsStopRq )
			{
				try
				{
					// Accept new connection is blocking
					cSocket = oMsiSrvr.AcceptSocket();
					// Each client gets its own TcpComm with 256 passed in, and that object is the
					// state handed to every AsyncTcpComm callback.
					oComm = new TcpComm( cSocket, 256 );

					if ( cSocket.Connected )
					{
						Audit.Dbg( Audit.En.Debug, scFmtTcp2, "++", cSocket.RemoteEndPoint );

						Monitor.Enter( lsTcpMsi );
						lsTcpMsi.Add( oComm );
						Monitor.Exit( lsTcpMsi );

						cSocket.SetSocketOption( SocketOptionLevel.IP, SocketOptionName.DontFragment, true );
						cSocket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.DontLinger, true );
						cSocket.SetSocketOption( SocketOptionLevel.Tcp, SocketOptionName.Debug, true );

						// The first receive is started here; AsyncTcpComm starts each later one.
						cSocket.BeginReceive( oComm.baData, 0, oComm.baData.Length, SocketFlags.None, new AsyncCallback(AsyncTcpComm), oComm );
					}
					else
					{
						Audit.Dbg( Audit.En.Debug, scFmtTcp2, "--", cSocket.RemoteEndPoint );

						Monitor.Enter( lsTcpMsi );
						lsTcpMsi.Remove( oComm );
						Monitor.Exit( lsTcpMsi );
					}
				}
				catch( Exception x )
				{
					bool bErr = true;
					SocketException se = x as SocketException;

					if ( se != null )
					{
						// oMsiSrvr.AcceptSocket() interrupted
						if ( se.SocketErrorCode == SocketError.Interrupted )
						{
							bErr = false;

							if ( cSocket != null )
							{
								Audit.Dbg( Audit.En.Debug, "xx TCP:\t{0}  ({1}|{2})", cSocket.RemoteEndPoint, (int)se.SocketErrorCode, se.SocketErrorCode );
							}
						}
					}

					if ( bErr )
					{
						Audit.HandleEx( x, Audit.EnLvl.Error, Audit.En.Error, 1 );
					}
				}
			}
		}

		#region { Formatting Gear }

		public static string FmtSizeInMB( ulong lSize, byte tiBits=20 )
		{
			// Utils.FmtSizeFixed does the scaling by tiBits, and " MiB" is appended to the result.
			return Utils.FmtSizeFixed( lSize, tiBits ) + " MiB";
		}

		#endregion

		#region { Settings / Build configs }

		// App config, overridden by registry when bReg
		public static string GetConfigValue( string sValueName, bool bReg=false )
		{
			// The app settings value is read first, with environment variables expanded. When bReg
			// is set, a value under Utils.rkSuit replaces it as ToString text, so a DWORD becomes
			// its decimal string. A key found in neither place returns null, which Convert.ToInt32
			// turns into 0 and Convert.ToBoolean into false.
			string sRet = null;

			try
			{
				string sVal = ConfigurationManager.AppSettings[sValueName];

				if ( !string.IsNullOrEmpty(sVal) )
					 sRet = Environment.ExpandEnvironmentVariables( sVal );

				if ( bReg )
				{
					object oVal = Utils.rkSuit.GetValue( sValueName );
					if ( oVal != null )
						 sRet = oVal.ToString();
				}

				sVal = "\t{0,-12}=\t{1}";

				// Names starting with "s" are quoted in the debug line, and values of names
				// starting with "b" are lowercased, which is also what callers receive.
				if ( sValueName.StartsWith("s") )
					 sVal = "\t{0,-12}=\t'{1}'";
				else
				if ( sValueName.StartsWith("b") && sRet != null )
					 sRet = sRet.ToLower();

				// Values of names ending in Pass or Pword are shown as "****" in the log.
				bool bHide = sValueName.EndsWith( "Pass" ) || sValueName.EndsWith( "Pword" );
				Audit.Dbg( Audit.En.Debug, sVal, sValueName, bHide && sRet != null ? "****" : sRet );
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_ReadCfg, sValueName );
			}

			return sRet;
		}

		// Returns True when done, False only on exception
		public static bool SetConfigValue( string sValueName, object oValue = null, RegistryValueKind kind=RegistryValueKind.String )
		{
			// A null value deletes the registry entry and is not an error when the entry is
			// absent; any other value is written with the given kind.
			bool bRet = false;

			try
			{
				if ( oValue == null )
					 Utils.rkSuit.DeleteValue( sValueName, false ); // no x throw
				else
					 Utils.rkSuit.SetValue( sValueName, oValue, kind );

				bRet = true;
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_SaveCfg, sValueName );
			}

			return bRet;
		}

		// Read stngs
		public static bool GetSettings()
		{
			// Reads settings in a fixed order. It then refuses to continue when the 7983 installer
			// is found, moves legacy registry values, and decides between first run and single-DB
			// mode, letting the command line override that. Last it sets the TCP endpoint and the
			// SQL connection. Errors in the registry steps are logged and skipped, so the only
			// false result is the installer check.
			RegistryKey rkOs = null, rkApp = null, rkSse = null;

			Audit.WriteLine( Audit.EnPfx.Info, "Reading config values" );

			// The configured value is relative to the application folder.
			sEulaPath	= sAppPath + GetConfigValue( "sEulaPath" );

			bEncrypt	= Convert.ToBoolean( GetConfigValue("bEncrypt") );
			iSvcWait	= Convert.ToInt32( GetConfigValue("iSvcWait") );
			sSvc7984	= GetConfigValue( "sSvc7984" );
			bRunIisRst	= Convert.ToBoolean( GetConfigValue("bRunIisRst") );

			sSqlVerMin	= GetConfigValue( "sSqlVerMin" );
			sUrlMsdn	= GetConfigValue( "sUrlMsdn" );
		
			bSingleDB	= Convert.ToBoolean( GetConfigValue("bSingleDB",true) );

			bSqlFullRM	= Convert.ToBoolean( GetConfigValue("bSqlFullRM") );
			iSqlWait	= Convert.ToInt32( GetConfigValue( "iSqlWait" ) );
			iSqlTout	= Convert.ToInt32( GetConfigValue( "iSqlTout" ) );

			sSqlFolder	= GetConfigValue( "sSqlFolder" );
			sSqlCreate	= GetConfigValue( "sSqlCreate" );
			sSqlSecure	= GetConfigValue( "sSqlSecure" );
			sSqlSchema	= GetConfigValue( "sSqlSchema" );
			sSqlConfig	= GetConfigValue( "sSqlConfig" );
			sSqlShrink	= GetConfigValue( "sSqlShrink" );
			sSqlBackup	= GetConfigValue( "sSqlBackup" );
			sSqlRemove	= GetConfigValue( "sSqlRemove" );

			sWriLogin	= GetConfigValue( "sWriLogin" );
			sWriPword	= GetConfigValue( "sWriPword" );
			sRdrLogin	= GetConfigValue( "sRdrLogin" );
			sRdrPword	= GetConfigValue( "sRdrPword" );

			try
			{
				// Look for the 7983 installer's Uninstall entry
				string sGuid = WELLERIX.Main.Module.SvcHlpr.ToString();
				string sDispVer = null;
				DateTime dtInstall = Utils.dcSqlZero;

				// The Uninstall entry is looked up only when the suite key has a subkey named
				// after Module.SvcHlpr.
				rkOs = Utils.rkSuit.OpenSubKey( sGuid );

				if ( rkOs != null )
				{
					// The 32-bit view is tried first, then the 64-bit view when the process is
					// 64-bit.
					rkApp = Microsoft.Win32.RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry32 );
					
					if ( rkApp != null )
						 rkSse = rkApp.OpenSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F22B416F-FDCB-4D5E-AECA-7F23153BF19D}" );

					if ( rkSse == null && Environment.Is64BitProcess )
					{
						rkApp = Microsoft.Win32.RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 );
						rkSse = rkApp.OpenSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F22B416F-FDCB-4D5E-AECA-7F23153BF19D}" );
					}
				
					if ( rkSse != null )
					{
						sDispVer = (string) rkSse.GetValue( "DisplayVersion" );

						object val = rkSse.GetValue( "InstallDate" );
						// InstallDate must be eight digits, year then month then day. Any other
						// form throws, is logged, and GetSettings carries on as if no entry had
						// been found.
						if ( val != null )
							 dtInstall = DateTime.ParseExact( val.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture );

						// LogMsg returns false, so this reports the installed version and date as
						// fatal and makes GetSettings fail; the finally still closes the keys.
						return LogMsg( Audit.EnLvl.Fatal, Properties.Resources.ProgramErr_J7983ds, sDispVer, dtInstall );
					}
				}
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_InitCfg, Properties.Resources.Program_Registry );
			}
			finally
			{
				Utils.RegKeyClose( rkApp );
				Utils.RegKeyClose( rkOs );
				Utils.RegKeyClose( rkSse );
			}

			try
			{
				// Move legacy values into the common DB key
				rkOs = Utils.rkSuit.OpenSubKey( scJ7980ps );

				if ( rkOs != null )
				{
					// CreateSubKey opens the CommDbms key or creates it when it is missing.
					rkApp = Utils.rkSuit.CreateSubKey( WELLERIX.Main.Module.CommDbms.ToString() );

					if ( rkApp != null )
					{
						// Only non-empty strings and an existing iLogDays are copied. iLogDays
						// must be a DWORD for the int cast.
						string sVal = (string) rkOs.GetValue( "sSqlConn" );

						if ( !string.IsNullOrEmpty( sVal ) )
							 rkApp.SetValue( "sSqlConn", sVal, RegistryValueKind.String );

						if ( !string.IsNullOrEmpty( sVal = (string) rkOs.GetValue("sSql7980") ) )
							 rkApp.SetValue( "sSql7980", sVal, RegistryValueKind.String );

						if ( !string.IsNullOrEmpty( sVal = (string) rkOs.GetValue("sLogPath") ) )
							 rkApp.SetValue( "sLogPath", sVal, RegistryValueKind.String );

						object oLogDays = rkOs.GetValue( "iLogDays" );

						if ( oLogDays != null )
							 rkApp.SetValue( "iLogDays", (int) oLogDays, RegistryValueKind.DWord );
					}

					// The legacy key is removed even when no value was copied.
					Utils.rkSuit.DeleteSubKey( scJ7980ps, false );
				}
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_InitCfg, Properties.Resources.Program_Registry );
			}
			finally
			{
				Utils.RegKeyClose( rkOs );
				Utils.RegKeyClose( rkApp );
			}

			// Remove previous key
			try
			{
				Utils.rkSuit.DeleteSubKey( scJ7980ai, false );
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_InitCfg, Properties.Resources.Program_Registry );
			}

			#region { Update user 7970ms Registries }

			try
			{
				// Opened writable so the old web values can be renamed in place. Once sWebHost and
				// iWebPort are gone, later runs change nothing.
				rkOs = Utils.rkSuit.OpenSubKey( WELLERIX.Main.Module.CommDbms.ToString(), true );

				if ( rkOs != null )
				{
					string sVal;

					if ( !string.IsNullOrEmpty( sVal = (string) rkOs.GetValue("sWebHost") ) )
						 rkOs.SetValue( "sWfcHost", sVal, RegistryValueKind.String );

					object oWebPort = rkOs.GetValue( "iWebPort" );
					if ( oWebPort != null )
						 rkOs.SetValue( "iWfcPort", (int) oWebPort, RegistryValueKind.DWord );

					rkOs.DeleteValue( "sWebHost", false );	// no x throw
					rkOs.DeleteValue( "iWebPort", false );	// no x throw
				}
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_InitCfg, Properties.Resources.Program_Registry );
			}
			finally { Utils.RegKeyClose( rkOs ); Utils.RegKeyClose( rkApp ); }

			#endregion

			// No database registered yet: first run, single DB
			try
			{
				string sDb;

				// The first non-empty name among db7983, db7980 and db7970 counts as an existing
				// install; when none exists this is a first run, which forces single-DB mode.
				sDb = (string) Utils.rkSuit.GetValue( "db7983" );

				if ( string.IsNullOrEmpty( sDb ) )
					 sDb = (string) Utils.rkSuit.GetValue( "db7980" );

				if ( string.IsNullOrEmpty( sDb ) )
					 sDb = (string) Utils.rkSuit.GetValue( "db7970" );

				if ( string.IsNullOrEmpty( sDb ) )
				{
					bSingleDB = Is1stRun = true;
				}
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_InitCfg, Properties.Resources.Program_Registry );
			}

			// Command line override
			for ( int i = 0; i < asArg.Length; i++ )
			{
				string sArg = asArg[i].ToLower();
				if ( sArg.CompareTo( "/multi" ) == 0 )
				{
					bSingleDB = false;
					break;
				}
				else
				if ( sArg.CompareTo( "/single" ) == 0 )
				{
					bSingleDB = true;
					break;
				}
			}

			// Comm 
			Utils.sTcpHost	= GetConfigValue( "sTcpHost", bReg:true );
			Utils.iTcpPort	= Convert.ToInt32( GetConfigValue( "iTcpPort", bReg:true ) );

			// SQL
			string sConn = GetConfigValue( "sSqlConn", bReg:true );

			// With no stored connection string, one is built from the separate host, auth and user
			// settings; the second argument is the negation of bSqlAuth. A stored string is
			// decrypted first, and only its password-free form is logged.
			if ( string.IsNullOrEmpty( sConn ) )
			{
				oConnStr = new ConnStr(
					GetConfigValue( "sSqlHost" ),
					!Convert.ToBoolean( GetConfigValue( "bSqlAuth" ) ),
					GetConfigValue( "sSqlUser" ),
					GetConfigValue( "sSqlPass" )
				);
			}
			else
			{
				sConn = Crypto.Decrypt( sConn );
				oConnStr = new ConnStr( sConn );

				Audit.Dbg( Audit.En.Debug, "\t{0,-12}=\t'{1}'", "sSqlConn", oConnStr.NoPass() );
			}

			Audit.WriteLine( Audit.EnPfx.Info, "{0} RUN\r\n\r\n\t7984 Bridge:\t{1}:{2}\r\n\tKeep Logs:\t\t{3} days in '{4}'\r\n\tSQL server:\t\t'{5}'", 
				Is1stRun ? "FIRST" : "PREV.", Utils.sTcpHost, Utils.iTcpPort, Audit.iLogKeep, Audit.sLogPath, oConnStr.NoPass() );

			return true;
		}		

		public static int CompareVersions( string sSource, string sTarget )
		{
			// Compares dot-separated parts as numbers from the left and returns at the first
			// difference: "10.0.2" against "9.5" gives 1. Only the common length is compared, so
			// "1.2" equals "1.2.5". A non-numeric part throws, is logged as a warning and gives 0.
			int i = 0;
			string[] asSrc, asTgt;

			try
			{
				asSrc = sSource.Split( new char[] { '.' } );
				asTgt = sTarget.Split( new char[] { '.' } );

				for ( ; i < asSrc.Length && i < asTgt.Length; i++ )
				{
					int iSrc = Convert.ToInt32( asSrc[i], CultureInfo.InvariantCulture );
					int iTgt = Convert.ToInt32( asTgt[i], CultureInfo.InvariantCulture );

					if ( iSrc < iTgt )		return -1;
					if ( iSrc > iTgt )		return 1;
				}
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Warning );
			}

			return 0;
		}

		// Read the component list from the xml beside the executable
		public static bool LoadComponents()
		{
			// Database components whose source ends in this folder name are the ones kept in
			// single-DB mode.
			StringBuilder sb = new StringBuilder();
			string sDef = "db7983" + '\\';
			string sDbName;
			string sPath = Application.ExecutablePath;
			bool bRet = false;

			sb.AppendFormat( "MODE:\t{0} DB\r\n", bSingleDB ? "Single" : "Multi" );

			try
			{
				// Both letter cases of ".exe" are replaced, so Setup.EXE looks for Setup.xml
				// beside it.
				sPath = sPath.Replace( ".exe", ".xml" );
				sPath = sPath.Replace( ".exe".ToUpper(), ".xml" );

				XmlDocument xd = new XmlDocument();
				xd.Load( sPath );

				XmlNodeList xnl = xd.SelectNodes( "//components/component" );

				lsModule = new List<CompMsi>( xnl.Count );

				foreach ( XmlNode xl in xnl )
				{
					// A missing or non-numeric type attribute throws, and the whole load returns
					// false with lsModule only partly filled.
					ModType mt = (ModType) byte.Parse( xl.Attributes["type"].Value );
					CompSql oSql;

					if ( mt == ModType.Database )
					{
						oSql = new CompSql( xl );
						// A name saved in config or registry under the component's original name
						// wins; otherwise single-DB mode names the db7983 component db7900.
						sDbName = GetConfigValue( oSql.sDbOrig, bReg:true );

						if ( !string.IsNullOrEmpty( sDbName ) )
							 oSql.sDbName = sDbName;
						else
						if ( bSingleDB && oSql.sSource.EndsWith( sDef ) )
							 oSql.sDbName = "db7900";

						// Single-DB mode skips every other database component and notes each skip
						// in the mode summary.
						if ( bSingleDB )
						{
							if ( !oSql.sSource.EndsWith( sDef ) )
							{
								sb.AppendFormat( Properties.Resources.Program_Skipping, oSql.sSource );
								continue;
							}
							else
								oSql.ProdName = Properties.Resources.CompSql_db7900_Desc;
						}

						// Existing file sizes and versions are read only when a database was
						// registered before.
						if ( !Is1stRun )
							 GetDbProps( oSql );

						lsModule.Add( oSql );
					}
					else
					{
						lsModule.Add( new CompMsi( xl, mt ) );
					}
				}

				bRet = true;
			}
			catch( Exception x )
			{
				LogEx( x, Audit.EnLvl.Error, Properties.Resources.ProgramErr_InitCfg, sPath );
			}

			// The mode line and any skip notes are logged whether or not loading succeeded.
			Audit.WriteLine( Audit.EnPfx.Info, sb.ToString() );

			return bRet;
		}

		// Runs iisreset once per host
		public static void ResetIis( string sHost )
		{
			// lsIis remembers reset hosts with exact, case-sensitive matching, so each name runs
			// iisreset only once per process.
			if ( lsIis.Contains( sHost ) )
				 return;

			lsIis.Add( sHost );

			Process pr = new Process();
			pr.StartInfo.FileName = "iisreset";
			pr.StartInfo.Arguments = "/noforce";

			// Remote host
			if ( string.Compare( sHost, Utils.sMachine, true ) != 0 )
				 pr.StartInfo.Arguments += ' ' + ( sHost == null ? sHost : '"' + sHost.Replace( "\"", string.Empty ) + '"' );

			Audit.Trc( Audit.En.Trace, "Resetting IIS on {0}.", sHost );

			pr.Start();
			// Waits at most iSvcWait seconds; the process is not stopped when the wait runs out.
			pr.WaitForExit( iSvcWait * 1000 );
			pr.Dispose();
		}

#endregion
		#region { MSI / WMI }

		public static string GetMsiProp( string sPath, string sProp, out uint iResult )
		{
			// Opens the MSI read-only, selects the named row from its Property table and reads the
			// first field into a 64-character buffer. Any failing step leaves the buffer empty.
			// When a handle was opened, iResult ends as the result of the last close call.
			uint cchBuf = 64u;
			StringBuilder sBuf = new StringBuilder( (int) cchBuf );
			uint hDb=0, hView=0, hRecd=0;

			iResult = MSI.MsiOpenDatabase( sPath, MSI.MsiPersistMode.MSIDBOPEN_READONLY, out hDb );

			if ( iResult == 0 )
			{
				iResult = MSI.MsiDatabaseOpenView( hDb, string.Format( "select Value from Property where Property='{0}'" , sProp ), out hView );

				if ( iResult == 0 )
				{
					iResult = MSI.MsiViewExecute( hView, 0 );

					if ( iResult == 0 )
					{
						iResult = MSI.MsiViewFetch( hView, out hRecd );

						if ( iResult == 0 )
						{
							iResult = MSI.MsiRecordGetString( hRecd, 1, sBuf, out cchBuf );
							if ( iResult != 0 )
								sBuf.Clear();
						}
					}
				}
			}

			if ( hRecd != 0 )
				 iResult = MSI.MsiCloseHandle( hRecd );
			if ( hView != 0 )
			{
				 MSI.MsiViewClose( hView );
				 iResult = MSI.MsiCloseHandle( hView );
			}
			if ( hDb != 0 )
				 iResult = MSI.MsiCloseHandle( hDb );

			return sBuf.ToString();
		}

		#endregion
		#region { SQL Server }

		public static string GetSqlFull()
		{
			// Host, product and level in one string; product and level come from the static
			// fields.
			return string.Format(" '{0}' - {1} {2}", oConnStr.sHost, sSqlProd, sSqlLvl );
		}

		// Reads server version, edition, auth mode and default folders
		public static bool TestSqlConn( string sConn )
		{
			// Clears the cached server fields, then runs one batch that reads the instance's setup
			// registry through xp_instance_regread and the serverproperty values. It returns true
			// once the query has run, even when no row comes back; an exception is reported as
			// fatal and gives false.
			int iCol = 0;
			bool bRet = false;

			sSqlFldBkup = sSqlFldLogs = sSqlFldData = sSqlFldRoot = sSqlFldPath = sSqlEdt = sSqlLvl = sSqlVer = null;

			using ( SqlConnection oCn = new SqlConnection( sConn ) )
			{
			using ( SqlCommand oCmd = new SqlCommand(
@"declare	@bCommit	varchar(128)
,	@r	varchar(128)
,	@p	varchar(128)
,	@d	varchar(128)
,	@l	varchar(128)
,	@a	int

exec	[master].dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\MSSQLServer\Setup', 'SQLPath', @p out
exec	[master].dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\MSSQLServer\Setup', 'SQLDataRoot', @r out
exec	[master].dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\MSSQLServer\MSSQLServer', 'DefaultData', @d out
exec	[master].dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\MSSQLServer\MSSQLServer', 'DefaultLog', @l out
exec	[master].dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\MSSQLServer\MSSQLServer', 'BackupDirectory', @bCommit out
exec	[master].dbo.xp_instance_regread 'HKEY_LOCAL_MACHINE', 'SOFTWARE\Microsoft\MSSQLServer\MSSQLServer', 'LoginMode', @a out

select	getdate(), serverproperty('ProductVersion') [sVer], serverproperty('ProductLevel') [sLvl], serverproperty('Edition') [sEdt],
		@a [iAuth], @p [sPath], @r [sRoot], @d [sData], @l [sLog], @bCommit [sBkup]", oCn ) )
			{
				try
				{
					oCn.Open();

					using ( SqlDataReader oLstRd = Utils.SqlCmdExecReader( oCmd, CommandBehavior.SingleRow | CommandBehavior.CloseConnection ) )
					{
						if ( oLstRd.Read() )
						{
							// SQL
							// Offset is local time minus server time, which also absorbs the
							// query's round trip.
							tsTzOffset = DateTime.Now.Subtract( oLstRd.GetDateTime( iCol++ ) );

							// Columns come in a fixed order: time, version, level, edition, auth,
							// path, root, data, log, backup. Every read advances iCol.
							sSqlVer = oLstRd.GetString( iCol++ );
							sSqlLvl = oLstRd.GetString( iCol++ );
							sSqlEdt = oLstRd.GetString( iCol++ );
							iSqlAuth = oLstRd.GetInt32( iCol++ );

							// Paths
							sSqlFldPath = Utils.EnsureProperPath( oLstRd.GetString( iCol++ ) );
							// Root is read without advancing iCol, because the ++iCol on the next
							// lines moves to data (7), log (8) and backup (9).
							sSqlFldRoot = Utils.EnsureProperPath( oLstRd.GetString(iCol) );				// default root
							// A server without DefaultData or DefaultLog uses the DATA folder
							// under the root for both.
							sSqlFldData = Utils.EnsureProperPath( oLstRd.IsDBNull(++iCol) ? sSqlFldRoot + "DATA\\" : oLstRd.GetString(iCol) );	// default data
							sSqlFldLogs = Utils.EnsureProperPath( oLstRd.IsDBNull(++iCol) ? sSqlFldRoot + "DATA\\" : oLstRd.GetString(iCol) );	// default log
							sSqlFldBkup = Utils.EnsureProperPath( oLstRd.GetString(++iCol) );			// backup
						}
					}

					bRet = true;
				}
				catch( Exception x )
				{
					LogEx( x, Audit.EnLvl.Fatal );
				}
				finally
				{
					ConnStr.Close( oCn, true );
				}
			}
			}

			return bRet;
		}

		// NO x-state changes
		public static bool DoesDbExist( CompSql oSql )
		{
			bool bRet = false;

			// The name goes in as a parameter, so no quoting is needed. A row sets the recovery
			// model and the create date; no row or an error returns false.
			using ( SqlConnection oCn = new SqlConnection( oConnStr.sConn ) )
			{
			using ( SqlCommand oCmd = new SqlCommand(
				"select [recovery_model], [create_date] from master.sys.databases where [name]=@name", oCn ) )
			{
				oCmd.Parameters.AddWithValue( "@name", (object) oSql.sDbName ?? DBNull.Value );

				try
				{
					oCn.Open();

					using ( SqlDataReader oRc = Utils.SqlCmdExecReader( oCmd, CommandBehavior.SingleRow | CommandBehavior.CloseConnection ) )
					{
						if ( oRc.Read() )
						{
							oSql.tiRcvr = (ConnStr.EnRM) oRc.GetByte( 0 );
							oSql.InstalOn = oRc.GetDateTime( 1 );

							bRet = true;
						}
					}
				}
				catch( Exception x )
				{
					LogEx( x, Audit.EnLvl.Error );
				}
				finally
				{
					ConnStr.Close( oCn, true );
				}
			}
			}

			return bRet;
		}

		// Read file sizes and installed version of an existing database
		public static bool GetDbProps( CompSql oSql )
		{
			// Works only on a database that DoesDbExist has found, whose lookup also sets its
			// recovery model and create date. The first query sets data and log file paths and
			// sizes; the second reads the newest version row.
			SqlDataReader oRStd = null;

			bool bRet = false;

			// Must exist avail for update
			if ( !DoesDbExist( oSql ) )
				 return bRet;

			// One escape for names used as bracketed identifiers and one for names used as string
			// literals.
			string sDbId = oSql.sDbName.Replace( "]", "]]" );
			string sDbLit = oSql.sDbName.Replace( "'", "''" );

			using ( SqlConnection oCn = new SqlConnection( oConnStr.sConn ) )
			{
			using ( SqlCommand oCmd = new SqlCommand(
				string.Format( @"select	type, physical_name, case when size < 128 then 1 else size / 128 end	--, max_size, growth, file_id, name
	from	[{0}].sys.database_files", sDbId ), oCn ) )
			{
				try
				{
					byte bTyp;
					int iCol, iSize;
					string sPth;

					oCn.Open();

					oRStd = Utils.SqlCmdExecReader( oCmd, CommandBehavior.SingleResult );

					while ( oRStd.Read() )
					{
						bTyp = oRStd.GetByte( iCol=0 );
						sPth = oRStd.GetString(  iCol = iCol + 1 );
						iSize = oRStd.GetInt32(  iCol = iCol + 1 );

						// Type 0 is the rows data file and type 1 the log; with several data
						// files, the last one read wins.
						if ( bTyp == 0 )
						{
							oSql.sPathDat = sPth;
							oSql.iSizeDat = iSize;
						}
						else
						if (bTyp == 1 )
						{
							oSql.sPathLog = sPth;
							oSql.iSizeLog = iSize;
						}
					}
					oRStd.Close();

					iCol = 0;
					// Literal placeholder {1} is quoted with doubled single quotes, identifier
					// {0} with doubled closing brackets and {2}, an identifier inside a literal,
					// with both, so a database name with quotes or brackets cannot break the script.
					oCmd.CommandText = string.Format(
	@"if exists( select 1 from master.sys.databases where [name]='{1}' )
if exists	(select 1 from [{0}].sys.columns where object_id=OBJECT_ID('[{2}].dbo.tb_Version') and name='idVersion' and user_type_id=59)
	select	top 1	siBuild, dtInstall, cast(idVersion * 100 as smallint)
		from	[{0}].dbo.tb_Version	order	by	idVersion desc
else
	select	top 1	siBuild, dtInstall, case when idVersion < 500 then cast(idVersion * 100 as smallint) else idVersion end
		from	[{0}].dbo.tb_Version	order	by	siBuild desc", sDbId, sDbLit, sDbId.Replace( "'", "''" ) );

					// A database without tb_Version makes this query fail, which is logged as a
					// warning and returns false with the file details already filled in.
					oRStd = Utils.SqlCmdExecReader( oCmd, CommandBehavior.CloseConnection | CommandBehavior.SingleRow );

					if ( oRStd.Read() )
					{
						oSql.siBldDet = oRStd.GetInt16( iCol++ );
						oSql.InstalOn = oRStd.GetDateTime( iCol++ );

						// The version is read as a float when the reader reports System.Single,
						// otherwise as Int16. Version 750 with build 123 gives "7.50.123".
						oSql.siVerDet = oRStd[ iCol ].GetType() == typeof(float) ? (short)oRStd.GetFloat( iCol ) : oRStd.GetInt16( iCol );
						oSql.sVerDet = NormDbVer( oSql.siVerDet ) + '.' + oSql.siBldDet.ToString();
					}
					oRStd.Close();

					bRet = true;
				}
				catch( Exception x )
				{
					LogEx( x, Audit.EnLvl.Warning );
				}
				finally
				{
					ConnStr.Close( oRStd );
					ConnStr.Close( oCn, true );
				}
			}
			}

			return bRet;
		}

		#endregion

		// Version number as major.minor
		public static string NormDbVer( short siVer )
		{
			// Hundreds are the major version and the two-digit remainder the minor: 750 gives
			// "7.50", 705 gives "7.05".
			return string.Format( "{0}.{1:D2}", siVer / 100, siVer % 100 );
		}

		// Read a script file into sBuffer
		public static bool ReadScript( string sFile )
		{
			// sBuffer is cleared first, so it stays null when the file cannot be read; the path is
			// relative to the application folder.
			bool bRet = false;

			try
			{
				sBuffer = null;

				sSqlScript = sAppPath + sFile;
				Audit.Dbg( Audit.En.Debug, "Reading script '{0}'..", sSqlScript );

				using ( StreamReader srIn = new StreamReader( sSqlScript ) )
					sBuffer = srIn.ReadToEnd();

				bRet = true;
			}
			catch( Exception x )
			{
				LogEx( x );
			}

			return bRet;
		}

		// Commit or roll back the running transaction
		public static void FinishTran( bool bCommit )
		{
			// Commit or rollback, then always dispose and clear both the field and the command's
			// Transaction. With no live transaction, the shared connection is closed instead.
			if ( oSqlTran != null && oSqlTran.Connection != null )
			{
				try
				{
					if ( bCommit )
						 oSqlTran.Commit();
					else
					{
						oSqlTran.Rollback();
						Audit.Trc( Audit.En.Trace, Properties.Resources.ProgramErr_DbRollback );
					}
				}
				catch ( Exception x )
				{
					LogEx( x, Audit.EnLvl.Error );
				}
				finally
				{
					oSqlTran.Dispose();
					oSqlTran = oSqlCmd.Transaction = null;
				}
			}
			else
				ConnStr.Close( oSqlConn, true );
		}

		#region { Members }

		// List item colours
		public static readonly Color
			kfItemAux = SystemColors.ControlDarkDark
		,	kfItemDis = SystemColors.GrayText
		,	kfHiLight = Color.Blue
		,	kfItemAye = Color.Green
		,	kfItemNay = Color.Red
		,	kfItemWrn = Color.DarkOrange
		,	kfDarkAye = Color.DarkGreen
		,	kfDarkNay = Color.DarkRed;

		/// <summary>
		/// Every summary row added by LogViewItem, in display order.
		/// </summary>
		public static List<ListViewItem> lsLvi = new List<ListViewItem>();
		/// <summary>
		/// Hosts already reset by ResetIis.
		/// </summary>
		public static List<string> lsIis = new List<string>();

		public static List<XcpErr> lsXcpErr = new List<XcpErr>();
		/// <summary>
		/// Filled by AddIcon; the EnIcon fields hold indexes into this list.
		/// </summary>
		public static ImageList oImgList = new ImageList();
		/// <summary>
		/// Shared by all client receive callbacks, and locked while AsyncTcpComm appends to or
		/// flushes it.
		/// </summary>
		private static StringBuilder sbBuffer = new StringBuilder();

		#endregion
	}
}
