-- Upgrade from v.5.20 build 9010 to build 9011 (arguments: database): notes on modules.
-- Runs with the other upgrade scripts in one transaction; each step may run again safely.
use [{0}]
go
if not exists (select 1 from sys.columns where object_id = object_id(N'dbo.tb_Module') and name = N'sNote')
	alter table dbo.tb_Module add sNote nvarchar(256) null
go
--	<5,dbo.tb_Module>
update dbo.tb_Module set sNote = N'registered by setup' where sNote is null
go
update dbo.tb_Version set siBuild = 9011, dtInstall = getdate() where idVersion = (select max(idVersion) from dbo.tb_Version)
go
print N'[{0}] upgraded to v.5.20 build 9011.'
go
