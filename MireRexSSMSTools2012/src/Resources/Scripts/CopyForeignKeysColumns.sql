-- CopyForeignKeysColumns: the column pairs of one foreign key in key order, for the copy wizard
-- (CopyForeignKeysColumns.ToList). string.Format puts the schema at placeholder 0, the table at
-- 1 and the key name at 2, each with its quotes doubled.
SELECT
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    [C].[name] AS [COLUMN_NAME],
    SCHEMA_NAME([RT].[schema_id]) AS [REFERENTIED_TABLE_SCHEMA],
    [RT].[name] AS [REFERENTIED_TABLE_NAME],
    [RC].[name] AS [REFERENTIED_COLUMN_NAME],
    [FK].[name] AS [FOREIGN_KEY_NAME]
FROM sys.foreign_keys [FK]
    INNER JOIN sys.foreign_key_columns [FKC] ON [FKC].[constraint_object_id] = [FK].[object_id]
    INNER JOIN sys.tables [T] ON [T].[object_id] = [FK].[parent_object_id]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [FKC].[parent_object_id] AND [C].[column_id] = [FKC].[parent_column_id]
    INNER JOIN sys.tables [RT] ON [RT].[object_id] = [FK].[referenced_object_id]
    INNER JOIN sys.columns [RC] ON [RC].[object_id] = [FKC].[referenced_object_id] AND [RC].[column_id] = [FKC].[referenced_column_id]
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}' AND [FK].[name] = N'{2}'
ORDER BY [FKC].[constraint_column_id];
