-- CopyAssemblies: the user assemblies of the database with their binary, for the copy wizard.
SELECT
    [A].[assembly_id] AS [ASSEMBLY_ID],
    [A].[name] AS [ASSEMBLY_NAME],
    [AF].[content] AS [BINARY_CONTENT]
FROM sys.assemblies [A]
    INNER JOIN sys.assembly_files [AF] ON [AF].[assembly_id] = [A].[assembly_id] AND [AF].[file_id] = 1
WHERE [A].[is_user_defined] = 1
ORDER BY [A].[assembly_id];
