-- CopyTables: the user tables of the database, for the copy wizard (CopyTables.ToList).
-- string.Format puts at placeholder 0 the INSERT of the table selected in the editor into
-- #tblSelectedTables, or nothing; that table is marked by IS_SELECTED.
SET NOCOUNT ON;

CREATE TABLE #tblSelectedTables (TABLE_SCHEMA NVARCHAR(128) COLLATE DATABASE_DEFAULT, TABLE_NAME NVARCHAR(128) COLLATE DATABASE_DEFAULT);

{0}

SELECT
    [T].[object_id] AS [TABLE_ID],
    CONVERT(BIT, CASE WHEN EXISTS (SELECT 1 FROM #tblSelectedTables [ST] WHERE [ST].[TABLE_SCHEMA] = SCHEMA_NAME([T].[schema_id]) AND [ST].[TABLE_NAME] = [T].[name]) THEN 1 ELSE 0 END) AS [IS_SELECTED],
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    CONVERT(BIT, CASE WHEN EXISTS (SELECT 1 FROM sys.indexes [I] WHERE [I].[object_id] = [T].[object_id] AND [I].[type] IN (1, 2) AND [I].[is_primary_key] = 0 AND [I].[is_hypothetical] = 0) THEN 1 ELSE 0 END) AS [IS_INDEX_EXISTING],
    CONVERT(BIT, CASE WHEN EXISTS (SELECT 1 FROM sys.foreign_keys [FK] WHERE [FK].[parent_object_id] = [T].[object_id]) THEN 1 ELSE 0 END) AS [IS_FOREINGKEY_EXISTING],
    CONVERT(BIT, CASE WHEN EXISTS (SELECT 1 FROM sys.check_constraints [CC] WHERE [CC].[parent_object_id] = [T].[object_id]) THEN 1 ELSE 0 END) AS [IS_CHECK_CONSTRAINTS_EXISTING]
FROM sys.tables [T]
WHERE [T].[is_ms_shipped] = 0
ORDER BY [TABLE_SCHEMA], [TABLE_NAME];

DROP TABLE #tblSelectedTables;
