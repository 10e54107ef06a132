-- Standard rows of a new SlabSmith database, run in it after MDFConstruction.sql; the program
-- puts the data folder in place of the DataDirectory mark. A row is inserted only when it is missing,
-- so the script can run again.

IF NOT EXISTS (SELECT db_version FROM ssAdmin.globalLicense)
INSERT INTO ssAdmin.globalLicense (db_version, sas_version) VALUES (50, 5)

IF NOT EXISTS (SELECT validation FROM ssAdmin.globalCache)
INSERT INTO ssAdmin.globalCache (validation) VALUES (0)

IF NOT EXISTS (SELECT name FROM fn_listextendedproperty(N'EngineProperty', default, default, default, default, default, default))
EXEC sp_addextendedproperty N'EngineProperty', N'SlabSmith'

-- The tables that carry properties, and the data folder of the System table.
IF NOT EXISTS (SELECT TableID FROM ssAdmin.globalTable WHERE TableID = 1)
INSERT INTO ssAdmin.globalTable (TableID, TableName) VALUES (1, N'System')
IF NOT EXISTS (SELECT TableID FROM ssAdmin.globalTable WHERE TableID = 2)
INSERT INTO ssAdmin.globalTable (TableID, TableName) VALUES (2, N'presentation')
IF NOT EXISTS (SELECT TableID FROM ssAdmin.globalTable WHERE TableID = 3)
INSERT INTO ssAdmin.globalTable (TableID, TableName) VALUES (3, N'Backup')
IF NOT EXISTS (SELECT TableID FROM ssAdmin.globalTable WHERE TableID = 4)
INSERT INTO ssAdmin.globalTable (TableID, TableName) VALUES (4, N'License')
IF NOT EXISTS (SELECT Value FROM ssAdmin.globalColumnProperty WHERE TableID = 1 AND Property = N'DataDirectory')
INSERT INTO ssAdmin.globalColumnProperty (TableID, Property, Value) VALUES (1, N'DataDirectory', N'{DataDirectory}')

-- The states of a slab in a job layout, in order; a locked state keeps the layout from edits.
IF NOT EXISTS (SELECT StateID FROM dbo.States WHERE Target = N'job_slab')
INSERT INTO dbo.States (StateID, Target, Ordinal, State, Lock) VALUES
	(NEWID(), N'job_slab', 0, N'Layout', 0),
	(NEWID(), N'job_slab', 1, N'Approved', 0),
	(NEWID(), N'job_slab', 2, N'Cut', 1),
	(NEWID(), N'job_slab', 3, N'Complete', 1)
