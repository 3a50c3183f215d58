-- CopyCheckConstraints: the check constraints of one table, for the copy wizard
-- (CopyCheckConstraints). The wizard formats the script twice, so it holds no brace but its
-- placeholders: 0 = schema, 1 = table.
SELECT
    [CC].[object_id] AS [CHECK_CONSTRAINT_ID],
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    [CC].[name] AS [CHECK_CONSTRAINT_NAME],
    [CC].[definition] AS [CHECK_CONSTRAINT_DEFINITION]
FROM sys.check_constraints [CC]
    INNER JOIN sys.tables [T] ON [T].[object_id] = [CC].[parent_object_id]
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}'
ORDER BY [CC].[name];
