-- TableInformationIndexesColumns: the columns of each index of the table, key columns first in
-- key order (TIIndexesColumns), for the table information window. IncludedColumn reads YES or
-- NO and ColumnOrder ASC or DESC.
-- string.Format puts the schema (empty when none was typed) at placeholder 0 and the table at 1,
-- each with its quotes doubled.
DECLARE @objectID AS INT;

SET @objectID = OBJECT_ID(CASE WHEN N'{0}' = N'' THEN QUOTENAME(N'{1}') ELSE QUOTENAME(N'{0}') + N'.' + QUOTENAME(N'{1}') END);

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
WHERE [I].[object_id] = @objectID
ORDER BY [I].[index_id], [IC].[is_included_column], [IC].[key_ordinal], [IC].[index_column_id];
