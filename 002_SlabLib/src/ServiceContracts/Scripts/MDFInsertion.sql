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

-- The slabtributes of the slab view: sizes, the standard angles and their drawings, station,
-- joint, colour and material.
IF NOT EXISTS (SELECT DefinitionID FROM dbo.SlabtributeDefinitions WHERE Applies = N'dbo.SlabView')
INSERT INTO dbo.SlabtributeDefinitions (DefinitionID, Name, Type, Internal, ReadOnly, Custom, Ordinal, Applies) VALUES
	(NEWID(), N'PRODUCT_WIDTH', N'4', 0, 0, 0, 0, N'dbo.SlabView'),
	(NEWID(), N'PRODUCT_LENGTH', N'4', 0, 0, 0, 1, N'dbo.SlabView'),
	(NEWID(), N'FP_TO_FP', N'4', 0, 0, 0, 2, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_H', N'4', 0, 0, 0, 3, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_J', N'4', 0, 0, 0, 4, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_A', N'4', 0, 0, 0, 5, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_B', N'4', 0, 0, 0, 6, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_C', N'4', 0, 0, 0, 7, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_D', N'4', 0, 0, 0, 8, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_Q', N'4', 0, 0, 0, 9, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_W', N'4', 0, 0, 0, 10, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_V', N'4', 0, 0, 0, 11, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_V_LEFT', N'4', 0, 0, 0, 12, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_V_RIGHT', N'4', 0, 0, 0, 13, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_W_LEFT', N'4', 0, 0, 0, 14, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_W_RIGHT', N'4', 0, 0, 0, 15, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_N', N'4', 0, 0, 0, 16, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_S', N'4', 0, 0, 0, 17, N'dbo.SlabView'),
	(NEWID(), N'STATION', N'2', 0, 0, 0, 18, N'dbo.SlabView'),
	(NEWID(), N'JOINT', N'2', 0, 0, 0, 19, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_DRAWING_A', N'2', 0, 0, 0, 20, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_DRAWING_B', N'2', 0, 0, 0, 21, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_DRAWING_C', N'2', 0, 0, 0, 22, N'dbo.SlabView'),
	(NEWID(), N'STD_ANGLE_DRAWING_D', N'2', 0, 0, 0, 23, N'dbo.SlabView'),
	(NEWID(), N'COLOR', N'6', 0, 0, 0, 24, N'dbo.SlabView'),
	(NEWID(), N'MATERIAL_TYPE', N'6', 0, 0, 0, 25, N'dbo.SlabView')

-- The five standard slab browser views, each showing colour and length.
IF NOT EXISTS (SELECT Name FROM dbo.SlabBrowserViews)
INSERT INTO dbo.SlabBrowserViews (Name, ViewTarget, Description) VALUES
	(N'job', N'dbo.SlabView', N'The job slab browser'),
	(N'match', N'dbo.SlabView', N'The match slab browser'),
	(N'sink', N'dbo.SlabView', N'The sink slab browser'),
	(N'slab', N'dbo.SlabView', N'The slab slab browser'),
	(N'sofsextrusion', N'dbo.SlabView', N'The sofsextrusion slab browser')
IF NOT EXISTS (SELECT BrowserView FROM dbo.SlabBrowserViewEnabledSlabtributes)
INSERT INTO dbo.SlabBrowserViewEnabledSlabtributes (BrowserView, idx, Definition) VALUES
	(N'job', 0, N'COLOR'),
	(N'job', 1, N'PRODUCT_LENGTH'),
	(N'match', 0, N'COLOR'),
	(N'match', 1, N'PRODUCT_LENGTH'),
	(N'sink', 0, N'COLOR'),
	(N'sink', 1, N'PRODUCT_LENGTH'),
	(N'slab', 0, N'COLOR'),
	(N'slab', 1, N'PRODUCT_LENGTH'),
	(N'sofsextrusion', 0, N'COLOR'),
	(N'sofsextrusion', 1, N'PRODUCT_LENGTH')
