-- Types: every type of the database, for the copy wizard (DataType) and the CRUD window.
-- System type names are upper case, as DataType.CopyDataType and the paste wizard compare them;
-- user type names stay as they are. An alias type gives its base type in upper case, with the
-- length of a character or binary base and the precision and scale of a DECIMAL or NUMERIC base
-- (empty text where there is none). Types a parameter can't be declared with give the type to
-- declare instead in PARAMETER_REPLACEMENT_TYPE (empty for the others).
SELECT
    [T].[user_type_id] AS [DATA_TYPE_ID],
    CASE WHEN [T].[is_user_defined] = 0 THEN UPPER([T].[name]) ELSE [T].[name] END AS [DATA_TYPE_NAME],
    SCHEMA_NAME([T].[schema_id]) AS [DATA_TYPE_SCHEMA],
    CASE [B].[name]
        WHEN N'text' THEN N'VARCHAR(MAX)'
        WHEN N'ntext' THEN N'NVARCHAR(MAX)'
        WHEN N'image' THEN N'VARBINARY(MAX)'
        WHEN N'timestamp' THEN N'BINARY(8)'
        ELSE N''
    END AS [PARAMETER_REPLACEMENT_TYPE],
    [T].[is_user_defined] AS [IS_USER_DEFINED_TYPE],
    [T].[is_assembly_type] AS [IS_ASSEMBLY_TYPE],
    CONVERT(BIT, CASE WHEN [A].[is_user_defined] = 0 THEN 1 ELSE 0 END) AS [IS_MICROSOFT_ASSEMBLY_TYPE],
    CONVERT(BIT, CASE WHEN [T].[is_table_type] = 1 OR [B].[name] IN (N'text', N'ntext', N'image', N'timestamp') THEN 0 ELSE 1 END) AS [IS_USABLE_AS_PARAMETER],
    CASE WHEN [AB].[name] IS NULL THEN N'' ELSE UPPER([AB].[name]) END AS [BASED_DATA_TYPE],
    CASE
        WHEN [AB].[name] IN (N'char', N'varchar', N'binary', N'varbinary') THEN CASE WHEN [T].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [T].[max_length]) END
        WHEN [AB].[name] IN (N'nchar', N'nvarchar') THEN CASE WHEN [T].[max_length] = -1 THEN N'MAX' ELSE CONVERT(NVARCHAR(10), [T].[max_length] / 2) END
        ELSE N''
    END AS [BASE_CHARACTER_MAX_LENGHT],
    CASE WHEN [AB].[name] IN (N'decimal', N'numeric') THEN CONVERT(NVARCHAR(10), [T].[precision]) ELSE N'' END AS [BASE_NUMERIC_PRECISION],
    CASE WHEN [AB].[name] IN (N'decimal', N'numeric') THEN CONVERT(NVARCHAR(10), [T].[scale]) ELSE N'' END AS [BASE_NUMERIC_SCALE]
FROM sys.types [T]
    LEFT JOIN sys.types [B] ON [B].[user_type_id] = [T].[system_type_id]
    LEFT JOIN sys.types [AB] ON [AB].[user_type_id] = [T].[system_type_id] AND [T].[is_user_defined] = 1 AND [T].[is_assembly_type] = 0 AND [T].[is_table_type] = 0
    LEFT JOIN sys.assembly_types [AT] ON [AT].[user_type_id] = [T].[user_type_id]
    LEFT JOIN sys.assemblies [A] ON [A].[assembly_id] = [AT].[assembly_id]
ORDER BY [DATA_TYPE_SCHEMA], [DATA_TYPE_NAME];
