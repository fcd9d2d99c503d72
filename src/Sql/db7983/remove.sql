-- Drops the database and its files (arguments: database). Its users go with it; the server logins
-- stay, since the suite's other database may use them.
use [master]
go
if exists (select 1 from sys.databases where name = N'{0}')
	alter database [{0}] set single_user with rollback immediate
go
if exists (select 1 from sys.databases where name = N'{0}')
	drop database [{0}]
go
print N'Database [{0}] removed.'
go
