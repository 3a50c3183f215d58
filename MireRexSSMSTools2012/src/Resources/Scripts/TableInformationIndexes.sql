-- TableInformationIndexes: the indexes of the table with the highest fragmentation of their
-- levels in percent (TIIndexes), for the table information window.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
SELECT
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [I].[name] AS [IndexName],
    [I].[type_desc] AS [IndexType],
    CONVERT(DECIMAL(18, 2), ISNULL([PS].[FragmentationPercent], 0)) AS [FragmentationPercent]
FROM sys.indexes [I]
    INNER JOIN sys.objects [O] ON [O].[object_id] = [I].[object_id]
    OUTER APPLY (SELECT MAX([S].[avg_fragmentation_in_percent]) AS [FragmentationPercent]
                 FROM sys.dm_db_index_physical_stats(DB_ID(), [I].[object_id], [I].[index_id], NULL, N'LIMITED') [S]) [PS]
WHERE [I].[object_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END) AND [I].[type] > 0
ORDER BY [I].[index_id];
