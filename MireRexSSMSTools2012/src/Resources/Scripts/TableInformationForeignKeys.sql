-- TableInformationForeignKeys: one row per column of each foreign key of the table, in key order
-- (TIForeignKeys), for the table information window. The referenced key is the unique index the
-- foreign key relies on; the rules read as NO ACTION, CASCADE, SET NULL or SET DEFAULT.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
SELECT
    SCHEMA_NAME([FK].[schema_id]) AS [ForeignKeySchema],
    [FK].[name] AS [ForeignKeyName],
    SCHEMA_NAME([T].[schema_id]) AS [TableSchema],
    [T].[name] AS [TableName],
    [C].[name] AS [ColumnName],
    SCHEMA_NAME([RT].[schema_id]) AS [ReferentiedKeySchema],
    [RI].[name] AS [ReferentiedKeyName],
    SCHEMA_NAME([RT].[schema_id]) AS [ReferentiedTableSchema],
    [RT].[name] AS [ReferentiedTableName],
    [RC].[name] AS [ReferentiedColumnName],
    N'SIMPLE' AS [MatchOption],
    REPLACE([FK].[update_referential_action_desc], N'_', N' ') AS [UpdateRule],
    REPLACE([FK].[delete_referential_action_desc], N'_', N' ') AS [DeleteRule],
    [FKC].[constraint_column_id] AS [OrdinalPosition]
FROM sys.foreign_keys [FK]
    INNER JOIN sys.foreign_key_columns [FKC] ON [FKC].[constraint_object_id] = [FK].[object_id]
    INNER JOIN sys.objects [T] ON [T].[object_id] = [FK].[parent_object_id]
    INNER JOIN sys.columns [C] ON [C].[object_id] = [FKC].[parent_object_id] AND [C].[column_id] = [FKC].[parent_column_id]
    INNER JOIN sys.objects [RT] ON [RT].[object_id] = [FK].[referenced_object_id]
    INNER JOIN sys.columns [RC] ON [RC].[object_id] = [FKC].[referenced_object_id] AND [RC].[column_id] = [FKC].[referenced_column_id]
    LEFT JOIN sys.indexes [RI] ON [RI].[object_id] = [FK].[referenced_object_id] AND [RI].[index_id] = [FK].[key_index_id]
WHERE [FK].[parent_object_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END)
ORDER BY [FK].[name], [FKC].[constraint_column_id];
