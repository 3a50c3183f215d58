-- TableInformationIndexesColumns: the columns of each index of the table, key columns first in
-- key order (TIIndexesColumns), for the table information window. IncludedColumn reads YES or
-- NO and ColumnOrder ASC or DESC.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
SELECT
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [I].[name] AS [IndexName],
    [C].[name] AS [ColumnName],
    CASE WHEN [IC].[is_included_column] = 1 THEN N'YES' ELSE N'NO' END AS [IncludedColumn],
    CASE WHEN [IC].[is_descending_key] = 1 THEN N'DESC' ELSE N'ASC' END AS [ColumnOrder],
    [IC].[index_column_id] AS [OrdinalPosition]
FROM sys.indexes [I]
    INNER JOIN sys.objects [O] ON [O].[object_id] = [I].[object_id]
    INNER JOIN sys.index_columns [IC] ON [IC].[object_id] = [I].[object_id] AND [IC].[index_id] = [I].[index_id]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [IC].[object_id] AND [C].[column_id] = [IC].[column_id]
WHERE [I].[object_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END)
ORDER BY [I].[index_id], [IC].[is_included_column], [IC].[key_ordinal], [IC].[index_column_id];
