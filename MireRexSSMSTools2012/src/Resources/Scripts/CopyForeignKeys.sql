-- CopyForeignKeys: the foreign keys of one table, for the copy wizard (CopyForeignKeys.ToList).
-- string.Format puts the schema at placeholder 0 and the table at 1. A key created WITH NOCHECK
-- is not trusted.
SELECT
    [FK].[object_id] AS [FOREIGN_KEY_ID],
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    SCHEMA_NAME([RT].[schema_id]) AS [REFERENTIED_TABLE_SCHEMA],
    [RT].[name] AS [REFERENTIED_TABLE_NAME],
    [FK].[name] AS [FOREIGN_KEY_NAME],
    [FK].[is_not_trusted] AS [IS_NO_CHECK],
    CONVERT(BIT, CASE WHEN [FK].[delete_referential_action] = 1 THEN 1 ELSE 0 END) AS [IS_DELETE_CASCADE],
    CONVERT(BIT, CASE WHEN [FK].[update_referential_action] = 1 THEN 1 ELSE 0 END) AS [IS_UPDATE_CASCADE]
FROM sys.foreign_keys [FK]
    INNER JOIN sys.tables [T] ON [T].[object_id] = [FK].[parent_object_id]
    INNER JOIN sys.tables [RT] ON [RT].[object_id] = [FK].[referenced_object_id]
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}'
ORDER BY [FK].[name];
