-- CopyIndexesColumns: the columns of one index, key columns first in key order, then the
-- included ones, for the copy wizard (CopyIndexesColumns.ToList). string.Format puts the schema
-- at placeholder 0, the table at 1 and the index name at 2.
SELECT
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    [I].[name] AS [INDEX_NAME],
    [C].[name] AS [COLUMN_NAME],
    [IC].[is_descending_key] AS [IS_DESCENDING],
    [IC].[is_included_column] AS [IS_INCLUDED_COLUMN]
FROM sys.tables [T]
    INNER JOIN sys.indexes [I] ON [I].[object_id] = [T].[object_id]
    INNER JOIN sys.index_columns [IC] ON [IC].[object_id] = [I].[object_id] AND [IC].[index_id] = [I].[index_id]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [IC].[object_id] AND [C].[column_id] = [IC].[column_id]
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}' AND [I].[name] = N'{2}'
ORDER BY [IC].[is_included_column], [IC].[key_ordinal], [IC].[index_column_id];
