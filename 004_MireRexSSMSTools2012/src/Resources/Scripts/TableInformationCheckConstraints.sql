-- TableInformationCheckConstraints: the check constraints of the table (TICheckConstraints), for
-- the table information window.
-- string.Format puts the schema (empty when none was typed) at placeholder 0 and the table at 1,
-- each with its quotes doubled.
DECLARE @objectID AS INT;

SET @objectID = OBJECT_ID(CASE WHEN N'{0}' = N'' THEN QUOTENAME(N'{1}') ELSE QUOTENAME(N'{0}') + N'.' + QUOTENAME(N'{1}') END);

SELECT
    SCHEMA_NAME([CC].[schema_id]) AS [CheckConstraintSchema],
    [CC].[name] AS [CheckConstraintName],
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [CC].[definition] AS [CheckClause]
FROM sys.check_constraints [CC]
    INNER JOIN sys.objects [O] ON [O].[object_id] = [CC].[parent_object_id]
WHERE [CC].[parent_object_id] = @objectID
ORDER BY [CC].[name];
