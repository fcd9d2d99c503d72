/*
 * Lists the SQL Server sessions working in one database and matches them to known application
 * instances. GetAll runs scSqlSessions with the database name as a parameter and builds one DbSess
 * per row. Each session is tried against the DbApp list with IsApp, which flags both sides on a
 * match, and one report line is written per session. The report is traced only when its Murmur2
 * hash differs from the one held in the static uiHash.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using WELLERIX.Main;

using TerraNova.Hash;

using WELLERIX.AppSuite.Properties;

using Audit = WELLERIX.Main.Audit;


namespace WELLERIX.AppSuite
	{

	public class DbSess
		{
		/// <summary>
		/// dcNetZero marks a start time that was never read, and LastOp returns null for it.
		/// </summary>
		private DateTime dtLastOp = WELLERIX.Main.Utils.dcNetZero;

		public short siSPID; public string sApp, sStatus, sHost, sUser, sCmd;
		/// <summary>
		/// A value of -1 means the column was NULL; the output helpers test for positive values, so
		/// both -1 and 0 are left out.
		/// </summary>
		public long lCpuU = -1, lCpuK = -1; public int iIoCt = -1; public long lIoBs = -1;
		public bool IsOurs;

		public string LastOp => dtLastOp == WELLERIX.Main.Utils.dcNetZero ? null : dtLastOp.ToString ("yyyy-MMM-dd HH:mm:ss");
		public string Ours => IsOurs ? "† " : null;

		private const string scFmtCPU = "\tCPU:  K|{0} U|{1}";
		private const string scFmt_IO = "\tI/O:  {0}/{1}";
		private const string scFmtCmd = "\tcmd: '{0}'";

		/// <summary>
		/// Appends the CPU group only if either CPU time is positive, and the I/O group only if
		/// either I/O figure is positive; a group shows both numbers even when one is -1.
		/// </summary>
		public void AddCpuIoCmd (StringBuilder sb)
			{
			if (0 < lCpuK || 0 < lCpuU)
				sb.AppendFormat (scFmtCPU, lCpuK, lCpuU);
			if (0 < iIoCt || 0 < lIoBs)
				sb.AppendFormat (scFmt_IO, iIoCt, lIoBs);
			if (!string.IsNullOrWhiteSpace (sCmd))
				sb.AppendFormat (scFmtCmd, sCmd);
			}

		/// <summary>
		/// Unlike AddCpuIoCmd, this puts CPU on its own line and writes both the CPU and I/O groups
		/// whenever any single counter is positive.
		/// </summary>
		public override string ToString ()
			{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat ("\r\n\r\n#{0}\t{1}'{2}'\r\n@\t\\\\{3,-20}\tas [{4}]\r\n\tlast op:\t{5,-20}\r\n\tstate:\t{6}",
					siSPID, Ours, sApp, sHost, sUser, LastOp, sStatus);
			if (!string.IsNullOrWhiteSpace (sCmd))
				sb.AppendFormat (scFmtCmd, sCmd);

			if (0 < lCpuK || 0 < lCpuU || 0 < iIoCt || 0 < lIoBs)
				{
				sb.AppendFormat ("\r\n\tCPU:  K|{0} U|{1}", lCpuK, lCpuU);
				sb.AppendFormat (scFmt_IO, iIoCt, lIoBs);
				}

			return sb.ToString();
			}

		/// <summary>
		/// Starts from every session and left-joins requests, connections, locks and tasks, so idle
		/// sessions still appear. The database comes from the running request or, failing that, the
		/// highest database the session holds locks in, and per-task CPU and I/O figures collapse
		/// to one row per session through max. The database filter sits in the outer select because
		/// sDbName exists only inside the CTE.
		/// </summary>
		const string	scSqlSessions =
			"with tbDbConn as\r\n" +
			"(select\ts.session_id\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tas\tSPID\r\n" +
			"\t,\tcoalesce( s.program_name, '' )\t\t\t\t\t\t\t\t\t\t\tas\tsAppName\r\n" +
			"\t,\tupper( coalesce( r.status, ot.task_state, s.status, '' ) )\t\t\t\tas\tsStatus\r\n" +
			"\t,\tcoalesce( s.host_name, '.' )\t\t\t\t\t\t\t\t\t\t\tas\tsHost\r\n" +
			"\t,\ts.login_name\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tas\tsLogin\r\n" +
			"\t,\tcoalesce( db_name( coalesce( r.database_id, t.database_id ) ), '' )\t\tas\tsDbName\r\n" +
			"\t,\tcoalesce( r.command, r.wait_type, wt.wait_type, r.last_wait_type, '' )\tas\tsCommand\r\n" +
			"\t,\tcoalesce( r.start_time, s.last_request_start_time )\t\t\t\t\t\tas\tdtLastOp\r\n" +
			"\t,\ttt.cpuUser,\ttt.cpuKrnl, tt.ioCount, tt.ioBytes\r\n" +
			"from\tsys.dm_exec_sessions s\r\n" +
			"left join\tsys.dm_exec_requests r\t\ton\ts.session_id = r.session_id\r\n" +
			"left join\tsys.dm_exec_connections c\ton\ts.session_id = c.session_id\r\n" +
			"left join\r\n" +
			"\t(select\trequest_session_id,\tmax(resource_database_id)\tas\tdatabase_id\r\n" +
			"\t\tfrom\tsys.dm_tran_locks\r\n" +
			"\t\tgroup\tby\trequest_session_id)\tt\ton\ts.session_id = t.request_session_id\r\n" +
			"left join\t(select session_id, max(wait_type) as wait_type from sys.dm_os_waiting_tasks group by session_id) wt\ton\ts.session_id = wt.session_id\r\n" +
			"left join\t(select session_id, max(task_state) as task_state from sys.dm_os_tasks group by session_id) ot\ton\ts.session_id = ot.session_id\r\n" +
			"left join\r\n" +
			"\t(select\tot.session_id\r\n" +
			"\t\t,\tmax(oth.usermode_time)\t\t\tas\tcpuUser\r\n" +
			"\t\t,\tmax(oth.kernel_time)\t\t\tas\tcpuKrnl\r\n" +
			"\t\t,\tmax(ot.pending_io_count)\t\tas\tioCount\r\n" +
			"\t\t,\tmax(ot.pending_io_byte_count)\tas\tioBytes\r\n" +
			"\t\tfrom\tsys.dm_os_tasks ot\r\n" +
			"\t\tjoin\tsys.dm_os_workers ow\ton\tot.worker_address = ow.worker_address\r\n" +
			"\t\tjoin\tsys.dm_os_threads oth\ton\tow.thread_address = oth.thread_address\r\n" +
			"\t\tgroup\tby\tot.session_id\t)\ttt\ton\ts.session_id = tt.session_id\r\n" +
			"where\tcoalesce( r.command, r.wait_type, wt.wait_type, r.last_wait_type, 'a' ) >= coalesce( '', 'a' )\r\n" +
			")\r\n" +
			"select\tSPID, sAppName, sStatus, sHost, sLogin, sCommand, dtLastOp,\tcpuUser, cpuKrnl, ioCount, ioBytes\r\n" +
			"\tfrom\ttbDbConn\r\n" +
			"\twhere\tsDbName = @sDbName\r\n" +
			"\torder\tby\t1"
			;

		/// <summary>
		/// Hash of the last traced report, shared by every call in the process.
		/// </summary>
		static uint uiHash = 0;

		/// <summary>
		/// Reads columns by position 0 to 10 in the order of the final select of scSqlSessions; adding or
		/// moving a column there shifts every read below. NULL columns keep their defaults.
		/// </summary>
		public DbSess (SqlDataReader dr)
			{
			// Each typed getter must match the column's SQL type or it throws
			// InvalidCastException; session_id is smallint, hence GetInt16.
			int	n = 0;
			if (!dr.IsDBNull (n))
				siSPID = dr.GetInt16 (n);
			if (!dr.IsDBNull (++ n))
				sApp = dr.GetString (n);
			if (!dr.IsDBNull (++ n))
				sStatus = dr.GetString (n);
			if (!dr.IsDBNull (++ n))
				sHost = dr.GetString (n);
			if (!dr.IsDBNull (++ n))
				sUser = dr.GetString (n);
			if (!dr.IsDBNull (++ n))
				sCmd = dr.GetString (n);
			if (!dr.IsDBNull (++ n))
				dtLastOp = dr.GetDateTime (n);
			if (!dr.IsDBNull (++ n))
				lCpuU = dr.GetInt64 (n);
			if (!dr.IsDBNull (++ n))
				lCpuK = dr.GetInt64 (n);
			if (!dr.IsDBNull (++ n))
				iIoCt = dr.GetInt32 (n);
			if (!dr.IsDBNull (++ n))
				lIoBs = dr.GetInt64 (n);

							// the local workstation has to be '(local)' not '.'
			if (0 == string.Compare (sHost, "."))
				sHost = "(local)";
			
							// MS does not supply an AppName for SQL server itself
			if (string.IsNullOrEmpty (sApp) && siSPID < 32)
				sApp = Resources.wpSqlApps_SqlInternal;
			}

		public bool IsApp (DbApp oApp)
			{
			// Host names compare case-insensitively, and the app name must start with the module
			// plus a dot, so module "Abc" matches "Abc.Web" but not "AbcX".
			bool	bRet = string.Compare (sHost, oApp.sHost, true) == 0		// ignor case
					&&	sApp != null
					&&	sApp.StartsWith (oApp.sModule + '.');
			if (bRet)
				IsOurs = oApp.HasDb = true;

			return bRet;
			}

		public static List<DbSess>			GetAll (string sDbName, List<DbApp> lsApps)
			{
			List<DbSess>	lsRet = new List<DbSess>();
			StringBuilder	sbRet = new StringBuilder();

			sbRet.AppendFormat ("OPEN SESSIONS in [{0}]\r\n\tSPID\tLast Operation______\tStatus__\tHost____________\tUser____\tAppName_________\r\n", sDbName);

			DbSess oSess;

			try	{
				using (SqlConnection oConn = new SqlConnection (Program.oConnStr.sConn))
				using (SqlCommand oCmd = new SqlCommand (scSqlSessions, oConn))
					{
					// A null name becomes an empty string, which the query then compares with the
					// computed database name.
					oCmd.Parameters.AddWithValue ("@sDbName", sDbName ?? string.Empty);
					oConn.Open();
					using (SqlDataReader oRdr = oCmd.ExecuteReader (CommandBehavior.SingleResult | CommandBehavior.CloseConnection))
						{
						while (oRdr.Read())
							{
							oSess = new DbSess (oRdr);
							// Stops at the first matching app, so a session marks at most one
							// DbApp.
							for (int n = 0; n < lsApps.Count; n ++)
								{
								if (oSess.IsApp (lsApps[n]))
									break;
								}

							sbRet.AppendFormat ("\t#{0,-3}\t{1,-20}\t{2}\t{3,-16}\t{4,-8}\t{5}'{6}'",
									oSess.siSPID, oSess.LastOp, oSess.sStatus, oSess.sHost, oSess.sUser, oSess.Ours, oSess.sApp);
							oSess.AddCpuIoCmd (sbRet);

							sbRet.AppendLine();

							lsRet.Add (oSess);
							}
						}
					}
				}
			catch (Exception x) {
				Program.LogEx (x, Audit.EnLvl.Error);
				}

			string	sNew = sbRet.ToString();
			// Hashes the report's UTF-16 bytes with seed 0; the report is traced and its hash
			// stored only when the hash has changed.
			uint	ui = Murmur2.GetHash (Encoding.Unicode.GetBytes (sNew), 0);
			if (ui != uiHash)
				{
				Audit.Trc (Audit.En.Wizard, sNew);
				uiHash = ui;
				}

			return	lsRet;
			}

		}
}
