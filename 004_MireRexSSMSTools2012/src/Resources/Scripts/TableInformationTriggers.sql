-- TableInformationTriggers: the triggers of the table (TITriggers), for the table information
-- window. The flags read YES or NO, the events are listed with commas and the dates read
-- yyyy-mm-dd hh:mi:ss.
-- string.Format puts the schema (empty when none was typed) at placeholder 0 and the table at 1,
-- each with its quotes doubled.
DECLARE @objectID AS INT;

SET @objectID = OBJECT_ID(CASE WHEN N'{0}' = N'' THEN QUOTENAME(N'{1}') ELSE QUOTENAME(N'{0}') + N'.' + QUOTENAME(N'{1}') END);

SELECT
    SCHEMA_NAME([O].[schema_id]) AS [TableSchema],
    [O].[name] AS [TableName],
    [TR].[name] AS [TriggerName],
    [TR].[type_desc] AS [TriggerType],
    CASE WHEN [TR].[is_disabled] = 0 THEN N'YES' ELSE N'NO' END AS [Enabled],
    CASE WHEN [TR].[is_not_for_replication] = 1 THEN N'YES' ELSE N'NO' END AS [IsNotForReplication],
    CASE WHEN [TR].[is_instead_of_trigger] = 1 THEN N'YES' ELSE N'NO' END AS [IsInteadOf],
    STUFF((SELECT N', ' + [TE].[type_desc] FROM sys.trigger_events [TE] WHERE [TE].[object_id] = [TR].[object_id] ORDER BY [TE].[type] FOR XML PATH('')), 1, 2, N'') AS [TriggerEvents],
    CONVERT(NVARCHAR(30), [TR].[create_date], 120) AS [TriggerCreateDate],
    CONVERT(NVARCHAR(30), [TR].[modify_date], 120) AS [TriggerModifyDate]
FROM sys.triggers [TR]
    INNER JOIN sys.objects [O] ON [O].[object_id] = [TR].[parent_id]
WHERE [TR].[parent_id] = @objectID
ORDER BY [TR].[name];
