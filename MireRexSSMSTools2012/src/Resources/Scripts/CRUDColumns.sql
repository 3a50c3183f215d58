-- CRUDColumns: the columns of one table or view in column order, for the CRUD window
-- (CRUDColumns.ToList). string.Format puts the schema at placeholder 0 and the table at 1.
-- PARAMETER_ID is the column id, negative for a column outside the primary key that an insert or
-- update can do without (nullable or with a default), whose parameter the window lets remove.
-- PARAMETER_NAME is the column name with @ before it and its spaces made underscores; DATA_TYPE
-- matches DATA_TYPE_NAME of the Types script and DATA_TYPE_LENGTH is what follows a system type
-- in parentheses (empty for user types and types without one). A column without default gives
-- NULL, which CRUDColumns reads as the text NULL.
SELECT
    CASE WHEN [IC].[column_id] IS NULL AND ([C].[is_nullable] = 1 OR [DC].[object_id] IS NOT NULL) THEN -[C].[column_id] ELSE [C].[column_id] END AS [PARAMETER_ID],
    [C].[column_id] AS [ORDINAL_POSITION],
    N'@' + REPLACE([C].[name], N' ', N'_') AS [PARAMETER_NAME],
    [C].[name] AS [COLUMN_NAME],
    CASE WHEN [TY].[is_user_defined] = 0 THEN UPPER([TY].[name]) ELSE [TY].[name] END AS [DATA_TYPE],
    CASE
        WHEN [TY].[is_user_defined] = 1 THEN N''
        WHEN [TY].[name] IN (N'char', N'varchar', N'binary', N'varbinary') THEN CASE WHEN [C].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [C].[max_length]) END
        WHEN [TY].[name] IN (N'nchar', N'nvarchar') THEN CASE WHEN [C].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [C].[max_length] / 2) END
        WHEN [TY].[name] IN (N'decimal', N'numeric') THEN CONVERT(NVARCHAR(10), [C].[precision]) + N', ' + CONVERT(NVARCHAR(10), [C].[scale])
        WHEN [TY].[name] IN (N'datetime2', N'time', N'datetimeoffset') THEN CONVERT(NVARCHAR(10), [C].[scale])
        ELSE N''
    END AS [DATA_TYPE_LENGTH],
    [DC].[definition] AS [COLUMN_DEFAULT],
    [C].[is_nullable] AS [IS_NULLABLE],
    CONVERT(BIT, CASE WHEN [IC].[column_id] IS NULL THEN 0 ELSE 1 END) AS [IS_KEY],
    [C].[is_identity] AS [IS_IDENTITY],
    [C].[is_computed] AS [IS_COMPUTED]
FROM sys.objects [O]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [O].[object_id]
    INNER JOIN sys.types [TY] ON [TY].[user_type_id] = [C].[user_type_id]
    LEFT JOIN sys.default_constraints [DC] ON [DC].[object_id] = [C].[default_object_id]
    LEFT JOIN sys.indexes [I] ON [I].[object_id] = [O].[object_id] AND [I].[is_primary_key] = 1
    LEFT JOIN sys.index_columns [IC] ON [IC].[object_id] = [I].[object_id] AND [IC].[index_id] = [I].[index_id] AND [IC].[column_id] = [C].[column_id]
WHERE SCHEMA_NAME([O].[schema_id]) = N'{0}' AND [O].[name] = N'{1}' AND [O].[type] IN ('U', 'V')
ORDER BY [C].[column_id];
