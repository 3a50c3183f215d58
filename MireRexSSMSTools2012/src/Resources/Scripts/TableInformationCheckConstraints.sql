-- TableInformationCheckConstraints: the check constraints of the table (TICheckConstraints), for
-- the table information window.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
SELECT
    SCHEMA_NAME([CC].[schema_id]) AS [CheckConstraintSchema],
    [CC].[name] AS [CheckConstraintName],
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [CC].[definition] AS [CheckClause]
FROM sys.check_constraints [CC]
    INNER JOIN sys.objects [O] ON [O].[object_id] = [CC].[parent_object_id]
WHERE [CC].[parent_object_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END)
ORDER BY [CC].[name];
