-- ProcedureAndFunctionInfo: the routine named in the editor and its parameters, for the call
-- script (MenuController.onClickPrepareFunctionsAndProcedures). string.Format puts the quoted
-- schema (dbo when none was typed, empty when the typed schema part is empty: Sales..name as well
-- as .name) at placeholder 0 and the quoted name at 1. The first result set gives the routine
-- with its type as fn (scalar function), tf (table function) or p (procedure); the second its
-- parameters in order, where a function's return value has an empty PARAMETER_NAME.
SET NOCOUNT ON;

DECLARE @objectID AS INT;

SET @objectID = OBJECT_ID(CASE WHEN {0} = N'' THEN QUOTENAME({1}) ELSE QUOTENAME({0}) + N'.' + QUOTENAME({1}) END);

SELECT
    CASE WHEN [O].[type] IN ('FN', 'FS') THEN N'fn' WHEN [O].[type] IN ('P', 'PC') THEN N'p' ELSE N'tf' END AS [OBJECT_TYPE],
    [O].[name] AS [OBJECT_NAME],
    SCHEMA_NAME([O].[schema_id]) AS [OBJECT_SCHEMA]
FROM sys.objects [O]
WHERE [O].[object_id] = @objectID AND [O].[type] IN ('FN', 'FS', 'IF', 'TF', 'FT', 'P', 'PC');

SELECT
    CASE WHEN [O].[type] IN ('FN', 'FS') THEN N'fn' WHEN [O].[type] IN ('P', 'PC') THEN N'p' ELSE N'tf' END AS [OBJECT_TYPE],
    [O].[name] AS [OBJECT_NAME],
    SCHEMA_NAME([O].[schema_id]) AS [OBJECT_SCHEMA],
    ISNULL([P].[name], N'') AS [PARAMETER_NAME],
    ISNULL([P].[name], N'') AS [VARIABLE_NAME],
    CASE
        WHEN [TY].[is_user_defined] = 1 THEN QUOTENAME(SCHEMA_NAME([TY].[schema_id])) + N'.' + QUOTENAME([TY].[name])
        WHEN [TY].[name] IN (N'char', N'varchar', N'binary', N'varbinary') THEN [TY].[name] + N'(' + CASE WHEN [P].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [P].[max_length]) END + N')'
        WHEN [TY].[name] IN (N'nchar', N'nvarchar') THEN [TY].[name] + N'(' + CASE WHEN [P].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [P].[max_length] / 2) END + N')'
        WHEN [TY].[name] IN (N'decimal', N'numeric') THEN [TY].[name] + N'(' + CONVERT(NVARCHAR(10), [P].[precision]) + N', ' + CONVERT(NVARCHAR(10), [P].[scale]) + N')'
        WHEN [TY].[name] IN (N'datetime2', N'time', N'datetimeoffset') THEN [TY].[name] + N'(' + CONVERT(NVARCHAR(10), [P].[scale]) + N')'
        ELSE [TY].[name]
    END AS [DATA_TYPE],
    CASE WHEN [P].[parameter_id] = 0 THEN N'OUT' WHEN [P].[is_output] = 1 THEN N'INOUT' ELSE N'IN' END AS [PARAMETER_MODE],
    [P].[parameter_id] AS [ORDINAL_POSITION]
FROM sys.objects [O]
    INNER JOIN sys.parameters [P] ON [P].[object_id] = [O].[object_id]
    INNER JOIN sys.types [TY] ON [TY].[user_type_id] = [P].[user_type_id]
WHERE [O].[object_id] = @objectID AND [O].[type] IN ('FN', 'FS', 'IF', 'TF', 'FT', 'P', 'PC')
ORDER BY [P].[parameter_id];
