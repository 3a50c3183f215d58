-- TableInformationCheckConstraints: the check constraints of the table (TICheckConstraints), for
-- the table information window.
-- The schema and the table come as the parameters @Schema and @Table.
SELECT
    SCHEMA_NAME([CC].[schema_id]) AS [CheckConstraintSchema],
    [CC].[name] AS [CheckConstraintName],
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [CC].[definition] AS [CheckClause]
FROM sys.check_constraints [CC]
    INNER JOIN sys.objects [O] ON [O].[object_id] = [CC].[parent_object_id]
WHERE [CC].[parent_object_id] = OBJECT_ID(QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table))
ORDER BY [CC].[name];
