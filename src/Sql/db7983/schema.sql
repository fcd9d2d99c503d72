-- Tables, procedures and first rows of the database (arguments: database)
use [{0}]
go
create table dbo.tb_Version
(	idVersion	real		not null	constraint pk_Version primary key
,	siBuild		smallint	not null
,	dtInstall	datetime	not null	default (getdate())
)
go
create table dbo.tb_Module
(	idModule	tinyint		not null	constraint pk_Module primary key
,	sModule		nvarchar(64)	not null
,	sDesc		nvarchar(256)	null
,	bLicense	bit		not null	default (0)
,	tiModType	tinyint		not null
,	tiLvl		tinyint		not null	default (0)
,	sIpAddr		nvarchar(64)	null
,	sHost		nvarchar(128)	null
,	sPath		nvarchar(260)	null
,	sVersion	nvarchar(32)	null
,	iPID		int		null
,	dtStarted	datetime	null
,	sArgs		nvarchar(256)	null
,	dtLastAct	datetime	null
,	bInstall	bit		not null	default (1)
,	sNote		nvarchar(256)	null
)
go
create procedure dbo.pr_Module_GetAll
	@bInstall	bit = 1
,	@bActive	bit = 0
as
	set nocount on
	select	idModule, sModule, sDesc, bLicense, tiModType, tiLvl, sIpAddr, sHost, sPath, sVersion, iPID, dtStarted, sArgs, dtLastAct
		from	dbo.tb_Module
		where	(@bInstall = 0 or bInstall = 1)
		and	(@bActive = 0 or dtLastAct is not null)
		order	by	idModule
go
insert into dbo.tb_Module (idModule, sModule, sDesc, tiModType, sHost, sVersion) values (4, N'SELBEBEX', N'Scheduler service', 2, host_name(), N'5.20.9011')
insert into dbo.tb_Module (idModule, sModule, sDesc, tiModType, sHost, sVersion) values (5, N'InfRetro_Web', N'Web portal', 24, host_name(), N'5.20.9011')
insert into dbo.tb_Module (idModule, sModule, sDesc, tiModType, sHost, sVersion) values (6, N'ESeminary', N'Seminar desktop', 3, host_name(), N'5.20.9011')
insert into dbo.tb_Module (idModule, sModule, sDesc, tiModType, sHost, sVersion) values (7, N'Srv_Sql', N'Server console', 4, host_name(), N'5.20.9011')
insert into dbo.tb_Module (idModule, sModule, sDesc, tiModType, sHost, sVersion) values (8, N'Cus_Sql', N'Customer directory', 5, host_name(), N'5.20.9011')
insert into dbo.tb_Module (idModule, sModule, sDesc, tiModType, sHost, sVersion) values (9, N'Sav_Sql', N'Camera viewer', 6, host_name(), N'5.20.9011')
go
insert into dbo.tb_Version (idVersion, siBuild) values (5.20, 9011)
go
print N'Schema of [{0}] is v.5.20 build 9011.'
go
