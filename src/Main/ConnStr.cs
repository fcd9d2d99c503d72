using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WELLERIX.Main
	{
	/// <summary>
	/// A SQL Server connection string and its parts, with helpers around SQL Server connections.
	/// </summary>
	public class ConnStr
		{
		/// <summary>
		/// Recovery models as sys.databases numbers them.
		/// </summary>
		public enum EnRM : byte
			{
			FULL	= 1,
			BULK	= 2,
			SIMPLE	= 3,
			}

		public static List<string> lsSqlSrv = new List<string> ();

		public readonly string sConn;
		public readonly string sHost;
		public readonly string sUser;
		public readonly string sPass;
		public readonly bool bSspi;

		public ConnStr (string sConnStr)
			{
			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder (sConnStr);
			sConn = csb.ConnectionString;
			sHost = csb.DataSource;
			bSspi = csb.IntegratedSecurity;
			sUser = csb.UserID;
			sPass = csb.Password;
			}

		public ConnStr (string sHost, bool bSspi, string sUser, string sPass, bool bPooling = true, string sDatabase = null)
			{
			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder ();
			csb.DataSource = this.sHost = sHost ?? string.Empty;
			csb.IntegratedSecurity = this.bSspi = bSspi;
			if (!bSspi)
				{
				csb.UserID = this.sUser = sUser ?? string.Empty;
				csb.Password = this.sPass = sPass ?? string.Empty;
				}
			if (!string.IsNullOrEmpty (sDatabase))
				csb.InitialCatalog = sDatabase;
			csb.Pooling = bPooling;
			csb.ApplicationName = Utils.sModule + ".Setup";
			sConn = csb.ConnectionString;
			}

		/// <summary>
		/// The connection string with its password masked, for logs.
		/// </summary>
		public string NoPass ()
			{
			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder (sConn);
			if (!string.IsNullOrEmpty (csb.Password))
				csb.Password = "****";
			return csb.ConnectionString;
			}

		public static void Close (SqlConnection conn, bool bTrace)
			{
			if (conn == null || conn.State == ConnectionState.Closed)
				return;
			if (bTrace)
				Audit.Dbg (Audit.En.OpSql, "Closing connection to '{0}'", conn.DataSource);
			conn.Close ();
			}

		public static void Close (SqlDataReader rd)
			{
			if (rd != null && !rd.IsClosed)
				rd.Close ();
			}

		public static bool IsExpress (string sEdition)
			{
			return sEdition != null && sEdition.IndexOf ("Express", StringComparison.OrdinalIgnoreCase) >= 0;
			}

		/// <summary>
		/// Product name from the major (and for 2008 R2 the minor) version.
		/// </summary>
		public static string GetSqlProduct (string sVersion)
			{
			string[] asVer = (sVersion ?? string.Empty).Split ('.');
			int iMaj, iMin = 0;
			if (!int.TryParse (asVer[0], out iMaj))
				return "SQL Server";
			if (asVer.Length > 1)
				int.TryParse (asVer[1], out iMin);
			switch (iMaj)
				{
				case 8:  return "SQL Server 2000";
				case 9:  return "SQL Server 2005";
				case 10: return iMin < 50 ? "SQL Server 2008" : "SQL Server 2008 R2";
				case 11: return "SQL Server 2012";
				case 12: return "SQL Server 2014";
				case 13: return "SQL Server 2016";
				case 14: return "SQL Server 2017";
				case 15: return "SQL Server 2019";
				case 16: return "SQL Server 2022";
				case 17: return "SQL Server 2025";
				default: return "SQL Server v." + iMaj;
				}
			}

		/// <summary>
		/// The machine part of a server name: no instance, no port, local aliases as this machine.
		/// </summary>
		public static string NetName (string sHost)
			{
			string s = (sHost ?? string.Empty).Split ('\\', ',')[0].Trim ();
			if (s.StartsWith ("tcp:", StringComparison.OrdinalIgnoreCase))
				s = s.Substring (4);
			if (s == "." || s == string.Empty || string.Compare (s, "localhost", true) == 0 || string.Compare (s, "(local)", true) == 0)
				s = Utils.sMachine;
			return s;
			}

		/// <summary>
		/// Lists the SQL Server instances registered on this machine (no network broadcast).
		/// </summary>
		public static void QrySqlSrvs (Control ctl)
			{
			lsSqlSrv.Clear ();
			using (RegistryKey rkInst = Registry.LocalMachine.OpenSubKey (@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
				{
				if (rkInst == null)
					return;
				foreach (string sInst in rkInst.GetValueNames ())
					lsSqlSrv.Add (sInst == "MSSQLSERVER" ? Utils.sMachine : Utils.sMachine + '\\' + sInst);
				}
			}

		public static void ShowEx (Control ctl, Exception x, string sCaption)
			{
			Audit.HandleEx (x, Audit.EnLvl.Error, Audit.En.OpSql, 1);
			MessageBox.Show (ctl, x.Message + SqlExToStr (x), sCaption ?? Utils.sMsgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		/// <summary>
		/// Number, level, line and message of each SQL error; nothing for other exceptions.
		/// </summary>
		public static string SqlExToStr (Exception x)
			{
			SqlException sx = x as SqlException;
			if (sx == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder ();
			foreach (SqlError se in sx.Errors)
				sb.AppendFormat ("\r\nMsg {0}, Level {1}, State {2}, Line {3}\r\n{4}", se.Number, se.Class, se.State, se.LineNumber, se.Message);
			return sb.ToString ();
			}
		}
	}
