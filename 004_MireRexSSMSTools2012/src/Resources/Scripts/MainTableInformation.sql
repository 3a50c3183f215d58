-- MainTableInformation: one row on the table, for the table information window.
-- string.Format puts the schema (empty when none was typed) at placeholder 0 and the table at 1,
-- each with its quotes doubled.
DECLARE @objectID AS INT;

SET @objectID = OBJECT_ID(CASE WHEN N'{0}' = N'' THEN QUOTENAME(N'{1}') ELSE QUOTENAME(N'{0}') + N'.' + QUOTENAME(N'{1}') END);

SELECT
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [O].[type_desc] AS [TableType],
    CONVERT(NVARCHAR(30), [O].[create_date], 120) AS [CreateDate],
    CONVERT(NVARCHAR(30), [O].[modify_date], 120) AS [ModifyDate],
    (SELECT SUM([PS].[rows]) FROM sys.partitions [PS] WHERE [PS].[object_id] = [O].[object_id] AND [PS].[index_id] IN (0, 1)) AS [RowCount]
FROM sys.objects [O]
WHERE [O].[object_id] = @objectID;
