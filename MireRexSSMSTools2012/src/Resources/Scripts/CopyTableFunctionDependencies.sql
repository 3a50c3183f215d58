-- CopyTableFunctionDependencies: the scalar functions that one table uses in its computed
-- columns, defaults and check constraints, for the copy wizard
-- (CopyTableFunctionDependencies.ToList). string.Format puts the schema at placeholder 0 and the
-- table at 1. The id is the function's, so every table that uses a function shares its code.
SELECT DISTINCT
    [F].[object_id] AS [TABLE_FUNCTION_DEPENDENCY_ID],
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    SCHEMA_NAME([F].[schema_id]) AS [FUNCTION_SCHEMA],
    [F].[name] AS [FUNCTION_NAME]
FROM sys.tables [T]
    INNER JOIN sys.sql_expression_dependencies [D] ON [D].[referencing_id] = [T].[object_id]
        OR [D].[referencing_id] IN (SELECT [O].[object_id] FROM sys.objects [O] WHERE [O].[parent_object_id] = [T].[object_id])
    INNER JOIN sys.objects [F] ON [F].[object_id] = [D].[referenced_id] AND [F].[type] = 'FN'
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}'
ORDER BY [FUNCTION_SCHEMA], [FUNCTION_NAME];
