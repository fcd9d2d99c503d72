-- Gives unused space of [{0}] back to the file system (arguments: database)
--	<300>
dbcc shrinkdatabase (N'{0}') with no_infomsgs
go
