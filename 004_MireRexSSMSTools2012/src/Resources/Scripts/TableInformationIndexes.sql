-- TableInformationIndexes: the indexes of the table with the highest fragmentation of their
-- levels in percent (TIIndexes), for the table information window.
-- string.Format puts the schema (empty when none was typed) at placeholder 0 and the table at 1,
-- each with its quotes doubled.
DECLARE @objectID AS INT;

SET @objectID = OBJECT_ID(CASE WHEN N'{0}' = N'' THEN QUOTENAME(N'{1}') ELSE QUOTENAME(N'{0}') + N'.' + QUOTENAME(N'{1}') END);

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
WHERE [I].[object_id] = @objectID AND [I].[type] > 0
ORDER BY [I].[index_id];
