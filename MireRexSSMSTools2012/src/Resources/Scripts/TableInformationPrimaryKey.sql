-- TableInformationPrimaryKey: the primary key columns of the table in key order (TIPrimaryKey),
-- for the table information window.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
SELECT
    SCHEMA_NAME([KC].[schema_id]) AS [PimaryKeySchema],
    [KC].[name] AS [PimaryKeyName],
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [C].[name] AS [ColumnName],
    CONVERT(INT, [IC].[key_ordinal]) AS [OrdinalPosition]
FROM sys.key_constraints [KC]
    INNER JOIN sys.objects [O] ON [O].[object_id] = [KC].[parent_object_id]
    INNER JOIN sys.index_columns [IC] ON [IC].[object_id] = [KC].[parent_object_id] AND [IC].[index_id] = [KC].[unique_index_id]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [IC].[object_id] AND [C].[column_id] = [IC].[column_id]
WHERE [KC].[parent_object_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END) AND [KC].[type] = 'PK'
ORDER BY [IC].[key_ordinal];
