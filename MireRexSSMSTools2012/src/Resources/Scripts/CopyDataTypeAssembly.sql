-- CopyDataTypeAssembly: the types that user assemblies implement, with the assembly and its class.
SELECT
    [T].[name] AS [DATA_TYPE_NAME],
    SCHEMA_NAME([T].[schema_id]) AS [DATA_TYPE_SCHEMA],
    [A].[name] AS [ASSEMBLY_NAME],
    [T].[assembly_class] AS [ASSEMBLY_CLASS]
FROM sys.assembly_types [T]
    INNER JOIN sys.assemblies [A] ON [A].[assembly_id] = [T].[assembly_id]
WHERE [A].[is_user_defined] = 1
ORDER BY [DATA_TYPE_SCHEMA], [DATA_TYPE_NAME];
