-- Creates the database (arguments: database, data folder, data size MB, growth, MB or %,
-- log folder, log size MB, growth, MB or %, recovery model)
use [master]
go
create database [{0}]
	on primary ( name = N'{0}', filename = N'{1}{0}.mdf', size = {2}MB, filegrowth = {3}{4} )
	log on ( name = N'{0}_log', filename = N'{5}{0}.ldf', size = {6}MB, filegrowth = {7}{8} )
go
alter database [{0}] set recovery {9}
go
print N'Database [{0}] created.'
go
