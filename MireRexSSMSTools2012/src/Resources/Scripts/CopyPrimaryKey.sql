-- CopyPrimaryKey: the primary key columns of one table in key order, for the copy wizard
-- (CopyPrimaryKey.ToList). string.Format puts the schema at placeholder 0 and the table at 1.
SELECT
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    [I].[name] AS [PK_NAME],
    [C].[name] AS [COLUMN_NAME],
    CONVERT(INT, [IC].[key_ordinal]) AS [ORDINAL_POSITION]
FROM sys.tables [T]
    INNER JOIN sys.indexes [I] ON [I].[object_id] = [T].[object_id] AND [I].[is_primary_key] = 1
    INNER JOIN sys.index_columns [IC] ON [IC].[object_id] = [I].[object_id] AND [IC].[index_id] = [I].[index_id]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [IC].[object_id] AND [C].[column_id] = [IC].[column_id]
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}'
ORDER BY [IC].[key_ordinal];
