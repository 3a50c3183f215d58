-- CopyIndexes: the indexes of one table other than its primary key, for the copy wizard
-- (CopyIndexes). The wizard formats the script twice, so it holds no brace but its placeholders:
-- 0 = schema, 1 = table. INDEX_ID is unique in the whole database, since the paste wizard finds
-- an index by it alone.
SELECT
    CONVERT(BIGINT, [I].[object_id]) * 100000 + [I].[index_id] AS [INDEX_ID],
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    [I].[name] AS [INDEX_NAME],
    [I].[is_unique] AS [IS_UNIQUE],
    [I].[has_filter] AS [HAS_FILTER],
    [I].[filter_definition] AS [FILTER_DEFINITION]
FROM sys.tables [T]
    INNER JOIN sys.indexes [I] ON [I].[object_id] = [T].[object_id]
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}'
    AND [I].[type] IN (1, 2) AND [I].[is_primary_key] = 0 AND [I].[is_hypothetical] = 0
ORDER BY [I].[index_id];
