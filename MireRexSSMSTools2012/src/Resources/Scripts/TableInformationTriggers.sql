-- TableInformationTriggers: the triggers of the table (TITriggers), for the table information
-- window. The flags read YES or NO, the events are listed with commas and the dates read
-- yyyy-mm-dd hh:mi:ss.
-- The schema and the table come as the parameters @Schema and @Table; an empty @Schema (a typed
-- Sales..name or .name) takes the table name alone, as T-SQL reads it: the default schema's.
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
WHERE [TR].[parent_id] = OBJECT_ID(CASE WHEN @Schema = N'' THEN QUOTENAME(@Table) ELSE QUOTENAME(@Schema) + N'.' + QUOTENAME(@Table) END)
ORDER BY [TR].[name];
