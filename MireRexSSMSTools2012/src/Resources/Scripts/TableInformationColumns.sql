-- TableInformationColumns: the columns of the table in column order (TIColumns), for the table
-- information window. The flags read YES or NO.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
SELECT
    [C].[name] AS [ColumnName],
    CASE
        WHEN [TY].[is_user_defined] = 1 THEN QUOTENAME(SCHEMA_NAME([TY].[schema_id])) + N'.' + QUOTENAME([TY].[name])
        WHEN [TY].[name] IN (N'char', N'varchar', N'binary', N'varbinary') THEN [TY].[name] + N'(' + CASE WHEN [C].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [C].[max_length]) END + N')'
        WHEN [TY].[name] IN (N'nchar', N'nvarchar') THEN [TY].[name] + N'(' + CASE WHEN [C].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [C].[max_length] / 2) END + N')'
        WHEN [TY].[name] IN (N'decimal', N'numeric') THEN [TY].[name] + N'(' + CONVERT(NVARCHAR(10), [C].[precision]) + N', ' + CONVERT(NVARCHAR(10), [C].[scale]) + N')'
        WHEN [TY].[name] IN (N'datetime2', N'time', N'datetimeoffset') THEN [TY].[name] + N'(' + CONVERT(NVARCHAR(10), [C].[scale]) + N')'
        ELSE [TY].[name]
    END AS [DataType],
    CASE WHEN [C].[is_nullable] = 1 THEN N'YES' ELSE N'NO' END AS [IsNullable],
    CASE WHEN [C].[is_identity] = 1 THEN N'YES' ELSE N'NO' END AS [IsIdentity],
    CASE WHEN [C].[is_computed] = 1 THEN N'YES' ELSE N'NO' END AS [IsComputed],
    ISNULL([DC].[definition], N'') AS [DefaultValue],
    [C].[column_id] AS [OrdinalPosition]
FROM sys.columns [C]
    INNER JOIN sys.types [TY] ON [TY].[user_type_id] = [C].[user_type_id]
    LEFT JOIN sys.default_constraints [DC] ON [DC].[object_id] = [C].[default_object_id]
WHERE [C].[object_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END)
ORDER BY [C].[column_id];
