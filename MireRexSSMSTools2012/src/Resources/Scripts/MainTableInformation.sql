-- MainTableInformation: one row on the table, for the table information window.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
SELECT
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [O].[type_desc] AS [TableType],
    CONVERT(NVARCHAR(30), [O].[create_date], 120) AS [CreateDate],
    CONVERT(NVARCHAR(30), [O].[modify_date], 120) AS [ModifyDate],
    (SELECT SUM([PS].[rows]) FROM sys.partitions [PS] WHERE [PS].[object_id] = [O].[object_id] AND [PS].[index_id] IN (0, 1)) AS [RowCount]
FROM sys.objects [O]
WHERE [O].[object_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END);
