-- Construction of the SlabSmith database (schema version {SchemaVersion}): the schemas, the
-- tables of the entity mappings, the administration tables and the procedures the program
-- calls. Every element is created only when it is missing, so the script can run again.

IF NOT EXISTS (SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = 'Audit')
EXEC sp_executesql N'CREATE SCHEMA Audit'
IF NOT EXISTS (SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = 'Attachments')
EXEC sp_executesql N'CREATE SCHEMA Attachments'
IF NOT EXISTS (SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = 'NWD')
EXEC sp_executesql N'CREATE SCHEMA NWD'

IF OBJECT_ID(N'Attachments.JobItems', N'U') IS NULL
CREATE TABLE [Attachments].[JobItems] (
	[AttachmentID] uniqueidentifier NOT NULL,
	[JobItemUID] uniqueidentifier NOT NULL,
	[Name] nvarchar(32) NULL,
	[Value] nvarchar(256) NOT NULL,
	[Link] bit NOT NULL,
	[CreationDate] date NOT NULL DEFAULT (GETDATE()),
	PRIMARY KEY ([AttachmentID]))

IF OBJECT_ID(N'Attachments.Jobs', N'U') IS NULL
CREATE TABLE [Attachments].[Jobs] (
	[AttachmentID] uniqueidentifier NOT NULL,
	[JobUID] uniqueidentifier NOT NULL,
	[Name] nvarchar(32) NULL,
	[Value] nvarchar(256) NOT NULL,
	[Link] bit NOT NULL,
	[CreationDate] date NOT NULL DEFAULT (GETDATE()),
	PRIMARY KEY ([AttachmentID]))

IF OBJECT_ID(N'Audit.AttachmentJob', N'U') IS NULL
CREATE TABLE [Audit].[AttachmentJob] (
	[AttachmentJobTransactionID] uniqueidentifier NOT NULL,
	[AttachmentUID] uniqueidentifier NOT NULL,
	[Action] nvarchar(64) NOT NULL,
	PRIMARY KEY ([AttachmentJobTransactionID]))

IF OBJECT_ID(N'Audit.AttachmentJobItem', N'U') IS NULL
CREATE TABLE [Audit].[AttachmentJobItem] (
	[AttachmentJobItemTransactionID] uniqueidentifier NOT NULL DEFAULT (NEWID()),
	[AttachmentUID] uniqueidentifier NOT NULL,
	[Activity] nvarchar(256) NOT NULL,
	[Username] nvarchar(64) NOT NULL,
	PRIMARY KEY ([AttachmentJobItemTransactionID]))

IF OBJECT_ID(N'Audit.Job', N'U') IS NULL
CREATE TABLE [Audit].[Job] (
	[JobTransactionID] uniqueidentifier NOT NULL DEFAULT (NEWID()),
	[JobUID] uniqueidentifier NOT NULL,
	[Activity] nvarchar(256) NOT NULL,
	[Username] nvarchar(64) NOT NULL,
	PRIMARY KEY ([JobTransactionID]))

IF OBJECT_ID(N'Audit.JobItem', N'U') IS NULL
CREATE TABLE [Audit].[JobItem] (
	[JobItemTransactionID] uniqueidentifier NOT NULL,
	[JobItemUID] uniqueidentifier NOT NULL,
	[User] nvarchar(256) NOT NULL,
	[Action] nvarchar(64) NOT NULL,
	PRIMARY KEY ([JobItemTransactionID]))

IF OBJECT_ID(N'Audit.Slab', N'U') IS NULL
CREATE TABLE [Audit].[Slab] (
	[SlabTransactionID] uniqueidentifier NOT NULL DEFAULT (NEWID()),
	[SlabUID] uniqueidentifier NOT NULL,
	[Timestamp] datetime NOT NULL DEFAULT (GETDATE()),
	[Activity] nvarchar(256) NOT NULL,
	[Username] nvarchar(64) NOT NULL,
	[Before] nvarchar(max) NULL,
	[After] nvarchar(max) NULL,
	PRIMARY KEY ([SlabTransactionID]))

IF OBJECT_ID(N'NWD.Licenses', N'U') IS NULL
CREATE TABLE [NWD].[Licenses] (
	[LicenseID] uniqueidentifier NOT NULL DEFAULT (NEWID()),
	[HardwareID] nvarchar(16) NOT NULL,
	[Product] nvarchar(32) NOT NULL,
	[Version] nvarchar(10) NOT NULL,
	[Maintenance] int NULL,
	[StartDate] date NULL,
	[EndDate] date NULL,
	[Code] nvarchar(2048) NOT NULL,
	PRIMARY KEY ([LicenseID]))

IF OBJECT_ID(N'dbo.Calibrations', N'U') IS NULL
CREATE TABLE [dbo].[Calibrations] (
	[CalibrationID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	[Inactive] bit NOT NULL,
	PRIMARY KEY ([CalibrationID]))

IF OBJECT_ID(N'dbo.CompanyAddresses', N'U') IS NULL
CREATE TABLE [dbo].[CompanyAddresses] (
	[CompanyAddressID] uniqueidentifier NOT NULL,
	[Address] nvarchar(256) NULL,
	PRIMARY KEY ([CompanyAddressID]))

IF OBJECT_ID(N'dbo.ContactInfos', N'U') IS NULL
CREATE TABLE [dbo].[ContactInfos] (
	[ContactInfoID] uniqueidentifier NOT NULL,
	[Company] nvarchar(64) NULL,
	PRIMARY KEY ([ContactInfoID]))

IF OBJECT_ID(N'dbo.Customers', N'U') IS NULL
CREATE TABLE [dbo].[Customers] (
	[CustomerID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	PRIMARY KEY ([CustomerID]))

IF OBJECT_ID(N'dbo.JobItems', N'U') IS NULL
CREATE TABLE [dbo].[JobItems] (
	[JobItemID] uniqueidentifier NOT NULL,
	[JobUID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	PRIMARY KEY ([JobItemID]))

IF OBJECT_ID(N'dbo.JobSlabs', N'U') IS NULL
CREATE TABLE [dbo].[JobSlabs] (
	[JobSlabID] uniqueidentifier NOT NULL,
	[JobUID] uniqueidentifier NOT NULL,
	[SlabUID] uniqueidentifier NOT NULL,
	[State] nvarchar(32) NULL,
	PRIMARY KEY ([JobSlabID]))

IF OBJECT_ID(N'dbo.Jobs', N'U') IS NULL
CREATE TABLE [dbo].[Jobs] (
	[JobID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	[ResellerUID] uniqueidentifier NULL,
	PRIMARY KEY ([JobID]))

-- The audit of job item changes, switched on by AuditManagment.UpdateJobItemAudting.
IF OBJECT_ID(N'dbo.Audit_JobItems', N'TR') IS NULL
BEGIN
EXEC sp_executesql N'CREATE TRIGGER dbo.Audit_JobItems ON dbo.JobItems AFTER INSERT, UPDATE AS
INSERT INTO Audit.JobItem (JobItemTransactionID, JobItemUID, [User], Action) SELECT NEWID(), JobItemID, SUSER_NAME(), N''Changed'' FROM inserted'
DISABLE TRIGGER dbo.Audit_JobItems ON dbo.JobItems
END

IF OBJECT_ID(N'dbo.LayoutStatusChange', N'U') IS NULL
CREATE TABLE [dbo].[LayoutStatusChange] (
	[LayoutStatusChangeID] uniqueidentifier NOT NULL,
	[StateFrom] nvarchar(32) NOT NULL,
	[StateTo] nvarchar(32) NOT NULL,
	[SlabStateResult] nvarchar(32) NOT NULL,
	PRIMARY KEY ([LayoutStatusChangeID]))

IF OBJECT_ID(N'dbo.PurchaseOrderLineItems', N'U') IS NULL
CREATE TABLE [dbo].[PurchaseOrderLineItems] (
	[PurchaseOrderLineItemID] uniqueidentifier NOT NULL,
	[PurchaseOrderUID] uniqueidentifier NOT NULL,
	[Description] nvarchar(256) NULL,
	PRIMARY KEY ([PurchaseOrderLineItemID]))

IF OBJECT_ID(N'dbo.PurchaseOrders', N'U') IS NULL
CREATE TABLE [dbo].[PurchaseOrders] (
	[PurchaseOrderID] uniqueidentifier NOT NULL,
	[Number] nvarchar(32) NULL,
	PRIMARY KEY ([PurchaseOrderID]))

IF OBJECT_ID(N'dbo.QuickSlabs', N'U') IS NULL
CREATE TABLE [dbo].[QuickSlabs] (
	[SlabID] uniqueidentifier NULL,
	[Name] nvarchar(64) NULL,
	[InventoryID] nvarchar(32) NULL,
	[Length] float NULL,
	[Width] float NULL,
	[Template] int NULL,
	[ParentSlabUID] uniqueidentifier NULL)

IF OBJECT_ID(N'dbo.Resellers', N'U') IS NULL
CREATE TABLE [dbo].[Resellers] (
	[ResellerID] uniqueidentifier NOT NULL,
	[ContactInfoUID] uniqueidentifier NOT NULL,
	[ID] nvarchar(32) NULL,
	[Type] nvarchar(32) NULL,
	PRIMARY KEY ([ResellerID]))

IF OBJECT_ID(N'dbo.SlabTemplates', N'U') IS NULL
CREATE TABLE [dbo].[SlabTemplates] (
	[SlabTemplateID] uniqueidentifier NOT NULL,
	[SourceSlab] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	PRIMARY KEY ([SlabTemplateID]))

IF OBJECT_ID(N'dbo.SlabUsableAreas', N'U') IS NULL
CREATE TABLE [dbo].[SlabUsableAreas] (
	[SlabUsableAreaID] uniqueidentifier NOT NULL,
	[SlabUID] uniqueidentifier NOT NULL,
	[X] float NOT NULL,
	[Y] float NOT NULL,
	[A] float NOT NULL,
	[B] float NOT NULL,
	[C] float NOT NULL,
	[D] float NOT NULL,
	[Rotation] float NOT NULL,
	PRIMARY KEY ([SlabUsableAreaID]))

IF OBJECT_ID(N'dbo.Slabs', N'U') IS NULL
CREATE TABLE [dbo].[Slabs] (
	[SlabID] uniqueidentifier NOT NULL,
	[ParentSlabUID] uniqueidentifier NULL,
	[Template] int NOT NULL,
	[UpdatePresentation] bit NOT NULL,
	PRIMARY KEY ([SlabID]))

IF OBJECT_ID(N'dbo.SlabtributeChoices', N'U') IS NULL
CREATE TABLE [dbo].[SlabtributeChoices] (
	[SlabtributeChoiceID] uniqueidentifier NOT NULL,
	[SlabtributeDefinitionUID] uniqueidentifier NOT NULL,
	[Ordinal] int NULL,
	[Choice] nvarchar(64) NULL,
	[ToolTip] nvarchar(256) NULL,
	[SelectorDisplay] nvarchar(64) NULL,
	PRIMARY KEY ([SlabtributeChoiceID]))

IF OBJECT_ID(N'dbo.SlabtributeDefinitions', N'U') IS NULL
CREATE TABLE [dbo].[SlabtributeDefinitions] (
	[DefinitionID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	[Type] nvarchar(20) NOT NULL,
	[Internal] bit NOT NULL,
	[ReadOnly] bit NOT NULL,
	[Custom] bit NOT NULL,
	[Ordinal] smallint NOT NULL,
	[NumericUnits] nvarchar(16) NULL,
	[NumericType] nvarchar(16) NULL,
	[Applies] nvarchar(64) NULL,
	PRIMARY KEY ([DefinitionID]))

IF OBJECT_ID(N'dbo.SlabtributeViewVisibility', N'U') IS NULL
CREATE TABLE [dbo].[SlabtributeViewVisibility] (
	[SlabtributeDefinitionUID] uniqueidentifier NOT NULL,
	[ViewVisible] nvarchar(64) NOT NULL,
	[Ordinal] int NOT NULL,
	[Query] nvarchar(max) NULL,
	PRIMARY KEY ([SlabtributeDefinitionUID], [ViewVisible]))

IF OBJECT_ID(N'dbo.Slabtributes', N'U') IS NULL
CREATE TABLE [dbo].[Slabtributes] (
	[SlabUID] uniqueidentifier NOT NULL,
	[CalibrationUID] uniqueidentifier NULL,
	PRIMARY KEY ([SlabUID]))

IF OBJECT_ID(N'dbo.States', N'U') IS NULL
CREATE TABLE [dbo].[States] (
	[StateID] uniqueidentifier NOT NULL,
	[Target] nvarchar(64) NULL,
	[Ordinal] int NOT NULL,
	[State] nvarchar(32) NULL,
	[Lock] bit NOT NULL,
	PRIMARY KEY ([StateID]))

IF OBJECT_ID(N'dbo.TriggeredProcedures', N'U') IS NULL
CREATE TABLE [dbo].[TriggeredProcedures] (
	[TriggeredProcedureID] uniqueidentifier NOT NULL,
	[Name] nvarchar(128) NULL,
	PRIMARY KEY ([TriggeredProcedureID]))

IF OBJECT_ID(N'dbo.UserData', N'U') IS NULL
CREATE TABLE [dbo].[UserData] (
	[UserDataID] uniqueidentifier NOT NULL,
	[UserName] nvarchar(128) NOT NULL,
	[Name] nvarchar(128) NOT NULL,
	[Data] nvarchar(max) NULL,
	PRIMARY KEY ([UserDataID]))

IF OBJECT_ID(N'dbo.Users', N'U') IS NULL
CREATE TABLE [dbo].[Users] (
	[UserID] uniqueidentifier NOT NULL,
	[Login] nvarchar(128) NULL,
	PRIMARY KEY ([UserID]))

IF OBJECT_ID(N'dbo.VendorProducts', N'U') IS NULL
CREATE TABLE [dbo].[VendorProducts] (
	[VendorProductID] uniqueidentifier NOT NULL,
	[VendorUID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	PRIMARY KEY ([VendorProductID]))

IF OBJECT_ID(N'dbo.Vendors', N'U') IS NULL
CREATE TABLE [dbo].[Vendors] (
	[VendorID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	PRIMARY KEY ([VendorID]))

IF OBJECT_ID(N'ssAdmin.globalColumnProperty', N'U') IS NULL
CREATE TABLE [ssAdmin].[globalColumnProperty] (
	[TableID] int NOT NULL,
	[Property] nvarchar(128) NOT NULL,
	[Value] nvarchar(max) NULL,
	PRIMARY KEY ([TableID], [Property]))

IF OBJECT_ID(N'ssAdmin.globalTable', N'U') IS NULL
CREATE TABLE [ssAdmin].[globalTable] (
	[TableID] int NOT NULL,
	[TableName] nvarchar(128) NOT NULL,
	PRIMARY KEY ([TableID]))

IF OBJECT_ID(N'dbo.SlabBrowserViews', N'U') IS NULL
CREATE TABLE [dbo].[SlabBrowserViews] (
	[Name] nvarchar(64) NOT NULL,
	[ViewTarget] nvarchar(64) NULL,
	[Description] nvarchar(256) NULL,
	PRIMARY KEY ([Name]))

IF OBJECT_ID(N'dbo.SlabBrowserViewEnabledSlabtributes', N'U') IS NULL
CREATE TABLE [dbo].[SlabBrowserViewEnabledSlabtributes] (
	[BrowserView] nvarchar(64) NOT NULL,
	[idx] int NOT NULL,
	[Definition] nvarchar(64) NOT NULL,
	PRIMARY KEY ([BrowserView], [idx]))

IF OBJECT_ID(N'dbo.SlabBrowserViewQueries', N'U') IS NULL
CREATE TABLE [dbo].[SlabBrowserViewQueries] (
	[id] int NOT NULL,
	[BrowserView] nvarchar(64) NOT NULL,
	[QueryName] nvarchar(64) NULL,
	[DisplayName] bit NOT NULL,
	[SlabQuery] nvarchar(max) NULL,
	PRIMARY KEY ([BrowserView], [id]))

-- Administration: the licence record with the versions, the schema versions applied, the
-- administration lock and the cache state that clients compare.
IF OBJECT_ID(N'ssAdmin.globalLicense', N'U') IS NULL
CREATE TABLE [ssAdmin].[globalLicense] (
	[db_version] int NOT NULL,
	[sas_version] int NOT NULL)

IF OBJECT_ID(N'ssAdmin.globalDBVersion', N'U') IS NULL
CREATE TABLE [ssAdmin].[globalDBVersion] (
	[version] int NOT NULL,
	PRIMARY KEY ([version]))

IF OBJECT_ID(N'ssAdmin.globalMutex', N'U') IS NULL
CREATE TABLE [ssAdmin].[globalMutex] (
	[holder] nvarchar(128) NOT NULL,
	[acquired] datetime NOT NULL DEFAULT (GETDATE()),
	PRIMARY KEY ([holder]))

IF OBJECT_ID(N'ssAdmin.globalCache', N'U') IS NULL
CREATE TABLE [ssAdmin].[globalCache] (
	[validation] int NOT NULL,
	[flushed] datetime NULL)

IF NOT EXISTS (SELECT version FROM ssAdmin.globalDBVersion WHERE version = {SchemaVersion})
INSERT INTO ssAdmin.globalDBVersion (version) VALUES ({SchemaVersion})

IF OBJECT_ID(N'dbo.GetDBVersion', N'P') IS NULL
EXEC sp_executesql N'CREATE PROCEDURE dbo.GetDBVersion AS
SELECT db_version AS Version, db_version AS DBVersion, sas_version AS SASVersion FROM ssAdmin.globalLicense'

-- The administration lock: one holder at a time, named by its login.
IF OBJECT_ID(N'ssAdmin.globalMutex_Insert', N'P') IS NULL
EXEC sp_executesql N'CREATE PROCEDURE ssAdmin.globalMutex_Insert AS
IF EXISTS (SELECT holder FROM ssAdmin.globalMutex WHERE holder <> SUSER_NAME())
RAISERROR (N''The database is being administered by another user'', 16, 1)
ELSE IF NOT EXISTS (SELECT holder FROM ssAdmin.globalMutex)
INSERT INTO ssAdmin.globalMutex (holder) VALUES (SUSER_NAME())'

IF OBJECT_ID(N'ssAdmin.globalMutex_Valid', N'P') IS NULL
EXEC sp_executesql N'CREATE PROCEDURE ssAdmin.globalMutex_Valid AS
IF NOT EXISTS (SELECT holder FROM ssAdmin.globalMutex WHERE holder = SUSER_NAME())
RAISERROR (N''The administration lock is not held'', 16, 1)'

IF OBJECT_ID(N'ssAdmin.globalMutex_Delete', N'P') IS NULL
EXEC sp_executesql N'CREATE PROCEDURE ssAdmin.globalMutex_Delete AS
DELETE FROM ssAdmin.globalMutex WHERE holder = SUSER_NAME()'

-- Clients keep the validation count they read; a changed count makes them reload.
IF OBJECT_ID(N'ssAdmin.globalMutex_ForceValidation', N'P') IS NULL
EXEC sp_executesql N'CREATE PROCEDURE ssAdmin.globalMutex_ForceValidation AS
UPDATE ssAdmin.globalCache SET validation = validation + 1'

IF OBJECT_ID(N'ssAdmin.FlushCache', N'P') IS NULL
EXEC sp_executesql N'CREATE PROCEDURE ssAdmin.FlushCache AS
UPDATE ssAdmin.globalCache SET flushed = GETDATE()'
