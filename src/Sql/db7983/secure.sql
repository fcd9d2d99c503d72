-- Logins and database users of the suite's applications (arguments: database, writer login, password,
-- reader login, password). The logins are server-wide and stay when a database is removed.
use [{0}]
go
if not exists (select 1 from master.sys.server_principals where name = N'{1}')
	create login [{1}] with password = N'{2}', check_policy = off
go
if not exists (select 1 from master.sys.server_principals where name = N'{3}')
	create login [{3}] with password = N'{4}', check_policy = off
go
if not exists (select 1 from sys.database_principals where name = N'{1}')
	create user [{1}] for login [{1}] with default_schema = dbo
go
if not exists (select 1 from sys.database_principals where name = N'{3}')
	create user [{3}] for login [{3}] with default_schema = dbo
go
alter role db_datareader add member [{1}]
alter role db_datawriter add member [{1}]
alter role db_datareader add member [{3}]
go
