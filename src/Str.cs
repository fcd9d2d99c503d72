/*
 * Str is a static holder of compile-time string constants used by the rest of the suite:
 * environment-variable tokens, file extensions, date and backup-name format patterns, registry
 * value names, configuration keys, T-SQL query templates and registry key paths. Templates with
 * {0}, {1} and so on placeholders are composite-format strings filled by string.Format before use.
 */
using System;
namespace WELLERIX.AppSuite {
	/// <summary>
	/// Only const members, so values are inlined into referencing assemblies at compile time;
	/// changing one requires recompiling those callers.
	/// </summary>
	public static class Str {
		/// <summary>
		/// W3SVC is the Windows service name of the IIS web publishing service.
		/// </summary>
		public const string scW3SVC = "W3SVC";
		/// <summary>
		/// scFmtDtBkup yields a 13-character sortable stamp (8 digits, hyphen, 4 digits);
		/// scFmtVerBak with "a" and "b" gives "--a-b.bak"; scFmtBakNam needs six arguments, and
		/// scFmtBakUpg can be appended after it. scExtLog begins with an underscore rather than a
		/// dot, so it is appended to a base name.
		/// </summary>
		public const string
		scSysRoot = "%SystemRoot%",
		scSysDir = "%SysDir%",
		scTEMP = "%TEMP%",
		scTMP = "%TMP%",
		scExtLog = "_msi.log",
		scExtExe = ".exe",
		scExtXml = ".xml",
		scExtMsi = ".msi",
		scExtMdf = ".mdf",
		scExtLdf = ".ldf",
		scFmtDtBkup = "yyyyMMdd-HHmm",
		scFmtVerBak = "--{0}-{1}.bak",
		scFmtBakNam = "{0} {1} of v.{2}.{3}{4} by {5}",
		scFmtBakUpg = " to v.{0}.{1}",
		scFmtYYYYMMDD = "yyyyMMdd";
#region Registration
		/// <summary>
		/// These match value names Windows writes under each product subkey of the Uninstall key in
		/// scHklmUnin and under SQL Server setup keys, so they must stay spelled exactly.
		/// </summary>
		public const string
		scTokProdCode = "ProductCode",
		scTokProdName = "ProductName",
		scTokProdVer = "ProductVersion",
		scTokDispName = "DisplayName",
		scTokDispVer = "DisplayVersion",
		scTokInstlDt = "InstallDate",
		scTokInstSrc = "InstallSource",
		scTokUninstl = "UninstallString",
		scTokVersion = "Version",
		scTokPtchLvl = "PatchLevel",
		scTokEdition = "Edition",
		scTokEdtType = "EditionType";
#endregion

#region Config params
		/// <summary>
		/// The one-letter prefix is part of each key string itself, so lookups must use these
		/// values verbatim.
		/// </summary>
		public const string
		scTokEulaPath = "sEulaPath",
		scTokUrlMsdn = "sUrlMsdn",
		scTokUrlOlas = "sUrlOlas",
		scTokUrlDefs = "sUrlDefs",
		scTokSqlVerMin = "sSqlVerMin",
		scTokRunIisRst = "bRunIisRst",
		scTokSqlFullRM = "bSqlFullRM",
		scTokSqlFolder = "sSqlFolder",
		scTokSqlCreate = "sSqlCreate",
		scTokSqlSecure = "sSqlSecure",
		scTokSqlSchema = "sSqlSchema",
		scTokSqlConfig = "sSqlConfig",
		scTokSqlShrink = "sSqlShrink",
		scTokSqlBackup = "sSqlBackup",
		scTokSqlRemove = "sSqlRemove",
		scTokSqlDatD = "iSqlDatD",
		scTokSqlLogD = "iSqlLogD",
		scTokWriLogin = "sWriLogin",
		scTokWriPword = "sWriPword",
		scTokRdrLogin = "sRdrLogin",
		scTokRdrPword = "sRdrPword";
#endregion

#region SQL Server
		/// <summary>
		/// scSqlDbVers returns no row when database {0} is missing; when idVersion has user_type_id
		/// 59 (real) it scales by 100, so 5.2 becomes 520, otherwise values under 500 are scaled (5
		/// becomes 500) and larger ones pass through unchanged. scSqlDbGetSz converts 8 KB pages to
		/// MB by dividing by 128, so 1000 pages gives 7 and anything under 128 pages reports 1.
		/// scSqlTbGetRz keeps index_id &lt; 2 so only the heap or clustered index rows are summed,
		/// not each nonclustered index. scSqlSetDbMode takes scSqlSnglUsr or scSqlMultUsr as {1};
		/// rollback immediate ends other sessions' open transactions instead of waiting.
		/// </summary>
		public const string													// @ - makes formatting easier to view!
		scSqlGetVers = @"declare	@bCommit	varchar(128)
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
		@a [iAuth], @p [sPath], @r [sRoot], @d [sData], @l [sLog], @bCommit [sBkup]",
		scSqlDbExist = "select [recovery_model], [create_date] from master.sys.databases where [name]='{0}'",
		scSqlDbVers = @"if exists( select 1 from master.sys.databases where [name]='{0}' )
if exists	(select 1 from {0}.sys.columns where object_id=OBJECT_ID('{0}.dbo.tb_Version') and name='idVersion' and user_type_id=59)
	select	top 1	siBuild, dtInstall, cast(idVersion * 100 as smallint)
		from	{0}.dbo.tb_Version	order	by	idVersion desc
else
	select	top 1	siBuild, dtInstall, case when idVersion < 500 then cast(idVersion * 100 as smallint) else idVersion end
		from	{0}.dbo.tb_Version	order	by	siBuild desc",
		scSqlDbGetSz = @"select	type, physical_name, case when size < 128 then 1 else size / 128 end	--, max_size, growth, file_id, name
	from	{0}.sys.database_files",
		scSqlTbGetRz = @"select	cast(sum(row_count) as int)
	from	sys.dm_db_partition_stats
	where	object_id = object_id('{0}')	and	index_id < 2",
		// https://www.mssqltips.com/sqlservertip/1237/script-for-real-time-sql-server-activity-monitoring/

		scSqlDbConns = @"with tbDbConn as
(select	s.session_id																		as	SPID
	,	coalesce( s.program_name, '' )														as	sAppName
	,	upper( coalesce( r.status, ot.task_state, s.status, '' ) )							as	sStatus
	,	coalesce( s.host_name, '.' )														as	sHost
	,	s.login_name																		as	sLogin
--	,	coalesce( r.database_id, t.database_id )											as	DBID
	,	coalesce( db_name( coalesce( r.database_id, t.database_id ) ), '' )					as	sDbName
	,	coalesce( r.command, r.wait_type, wt.wait_type, r.last_wait_type, '' )				as	sCommand
	,	coalesce( r.start_time, s.last_request_start_time )									as	dtLastOp
	,	tt.cpuUser,	tt.cpuKrnl, tt.ioCount, tt.ioBytes
from	sys.dm_exec_sessions s
left join	sys.dm_exec_requests r		on	s.session_id = r.session_id
left join	sys.dm_exec_connections c	on	s.session_id = c.session_id
left join
	(select	request_session_id,	max(resource_database_id)	as	database_id
		from	sys.dm_tran_locks
		group	by	request_session_id)	t	on	s.session_id = t.request_session_id
left join	(select session_id, max(wait_type) as wait_type from sys.dm_os_waiting_tasks group by session_id) wt	on	s.session_id = wt.session_id
left join	(select session_id, max(task_state) as task_state from sys.dm_os_tasks group by session_id) ot	on	s.session_id = ot.session_id
left join
	(select	ot.session_id
		,	max(oth.usermode_time)			as	cpuUser
		,	max(oth.kernel_time)			as	cpuKrnl
		,	max(ot.pending_io_count)		as	ioCount
		,	max(ot.pending_io_byte_count)	as	ioBytes
		from	sys.dm_os_tasks ot
		join	sys.dm_os_workers ow	on	ot.worker_address = ow.worker_address
		join	sys.dm_os_threads oth	on	ow.thread_address = oth.thread_address
		group	by	ot.session_id	)	tt	on	s.session_id = tt.session_id
where	coalesce( r.command, r.wait_type, wt.wait_type, r.last_wait_type, 'a' ) >= coalesce( '', 'a' )
)
select	SPID, sAppName, sStatus, sHost, sLogin, sCommand, dtLastOp,	cpuUser, cpuKrnl, ioCount, ioBytes
	from	tbDbConn
	where	sDbName = '{0}'
	order	by	1",
		scSqlSetDbMode = @"--alter database	[{0}]	set auto_update_statistics_async off;
alter database	[{0}]	set {1} with rollback immediate",
		scSqlSnglUsr = "single_user", scSqlMultUsr = "multi_user";
#endregion
#region Registry keys
		/// <summary>
		/// scFldrData is a regular string, so its doubled backslash is one trailing separator for
		/// joining paths; the others are verbatim strings. scHklmSqlStup fills {0} with a subkey
		/// name under scHklmSqlSrvr.
		/// </summary>
		public const string scFldrData = "DATA\\",
		scHkcuDtop = @"Control Panel\Desktop",
		scHklmUnin = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
		scHklmSqlSrvr = @"SOFTWARE\Microsoft\Microsoft SQL Server",
		scHklmSqlInst = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL",
		scHklmSqlStup = @"SOFTWARE\Microsoft\Microsoft SQL Server\{0}\Setup";
#endregion
	}
}
