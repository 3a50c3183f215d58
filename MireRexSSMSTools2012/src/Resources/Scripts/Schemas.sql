-- Schemas: every schema of the database, for the copy wizard (Schema) and the CRUD window.
-- The schemas that SQL Server makes itself (guest, INFORMATION_SCHEMA, sys and the role schemas)
-- are flagged as Microsoft schemas.
SELECT
    [S].[schema_id] AS [SCHEMA_ID],
    [S].[name] AS [SCHEMA_NAME],
    [P].[name] AS [SCHEMA_OWNER],
    CONVERT(BIT, CASE WHEN [S].[schema_id] IN (2, 3, 4) OR [S].[schema_id] >= 16384 THEN 1 ELSE 0 END) AS [IS_MICROSOFT_SCHEMA]
FROM sys.schemas [S]
    LEFT JOIN sys.database_principals [P] ON [P].[principal_id] = [S].[principal_id]
ORDER BY [S].[name];
