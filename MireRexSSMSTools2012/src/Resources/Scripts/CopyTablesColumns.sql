-- CopyTablesColumns: the columns of one table in column order, for the copy wizard
-- (CopyTablesColumns.ToList). string.Format puts the schema at placeholder 0 and the table at 1.
-- DATA_TYPE matches DATA_TYPE_NAME of the Types script; DATA_TYPE_LENGTH is what follows a system
-- type in parentheses (empty for user types and types without one).
SELECT
    SCHEMA_NAME([T].[schema_id]) AS [TABLE_SCHEMA],
    [T].[name] AS [TABLE_NAME],
    [C].[column_id] AS [COLUMN_ID],
    [C].[name] AS [COLUMN_NAME],
    SCHEMA_NAME([TY].[schema_id]) AS [DATA_TYPE_SCHEMA],
    CASE WHEN [TY].[is_user_defined] = 0 THEN UPPER([TY].[name]) ELSE [TY].[name] END AS [DATA_TYPE],
    CASE
        WHEN [TY].[is_user_defined] = 1 THEN N''
        WHEN [TY].[name] IN (N'char', N'varchar', N'binary', N'varbinary') THEN CASE WHEN [C].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [C].[max_length]) END
        WHEN [TY].[name] IN (N'nchar', N'nvarchar') THEN CASE WHEN [C].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [C].[max_length] / 2) END
        WHEN [TY].[name] IN (N'decimal', N'numeric') THEN CONVERT(NVARCHAR(10), [C].[precision]) + N', ' + CONVERT(NVARCHAR(10), [C].[scale])
        WHEN [TY].[name] IN (N'datetime2', N'time', N'datetimeoffset') THEN CONVERT(NVARCHAR(10), [C].[scale])
        ELSE N''
    END AS [DATA_TYPE_LENGTH],
    [C].[is_nullable] AS [IS_NULLABLE],
    CONVERT(BIT, CASE WHEN [IC].[column_id] IS NULL THEN 0 ELSE 1 END) AS [IS_KEY],
    [C].[is_identity] AS [IS_IDENTITY],
    [C].[is_computed] AS [IS_COMPUTED],
    [DC].[definition] AS [COLUMN_DEFAULT],
    [C].[column_id] AS [ORDINAL_POSITION],
    [CC].[definition] AS [COMPUTED_COLUMN_DEFINITION]
FROM sys.tables [T]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [T].[object_id]
    INNER JOIN sys.types [TY] ON [TY].[user_type_id] = [C].[user_type_id]
    LEFT JOIN sys.default_constraints [DC] ON [DC].[object_id] = [C].[default_object_id]
    LEFT JOIN sys.computed_columns [CC] ON [CC].[object_id] = [C].[object_id] AND [CC].[column_id] = [C].[column_id]
    LEFT JOIN sys.indexes [I] ON [I].[object_id] = [T].[object_id] AND [I].[is_primary_key] = 1
    LEFT JOIN sys.index_columns [IC] ON [IC].[object_id] = [I].[object_id] AND [IC].[index_id] = [I].[index_id] AND [IC].[column_id] = [C].[column_id]
WHERE SCHEMA_NAME([T].[schema_id]) = N'{0}' AND [T].[name] = N'{1}'
ORDER BY [C].[column_id];
