-- Full backup of [{0}] to one file (arguments: database, backup file, description)
--	<300>
backup database [{0}] to disk = N'{1}' with init, name = N'{0} full backup', description = N'{2}'
go
