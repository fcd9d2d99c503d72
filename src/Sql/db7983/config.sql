-- Settings of the database for the suite's applications (arguments: database)
use [{0}]
go
create table dbo.tb_Config
(	sKey		nvarchar(64)	not null	constraint pk_Config primary key
,	sValue		nvarchar(256)	null
,	dtChanged	datetime	not null	default (getdate())
)
go
insert into dbo.tb_Config (sKey, sValue) values (N'sDatabase', db_name())
insert into dbo.tb_Config (sKey, sValue) values (N'sInstHost', host_name())
insert into dbo.tb_Config (sKey, sValue) values (N'iLogDays', N'30')
go
