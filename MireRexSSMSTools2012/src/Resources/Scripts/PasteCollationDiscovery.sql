-- PasteCollationDiscovery: what the paste wizard needs to know of one table before it imports it.
-- string.Format puts the schema at placeholder 0, the table at 1, the quoted names of its text
-- columns at 2 and, at 3, a SELECT of one row per text column with the database collation
-- (@dbCollation). Four result sets: whether the table exists, whether its schema exists, the
-- database collation, and one row with a column per text column holding its collation (the
-- table's own where it has that column).
SET NOCOUNT ON;

DECLARE @dbCollation AS NVARCHAR(128);
DECLARE @columnList AS NVARCHAR(MAX);

SET @dbCollation = CONVERT(NVARCHAR(128), DATABASEPROPERTYEX(DB_NAME(), 'Collation'));

SELECT CONVERT(BIT, CASE WHEN OBJECT_ID(N'[{0}].[{1}]', N'U') IS NULL THEN 0 ELSE 1 END) AS [IS_TABLE_EXISTING];

SELECT CONVERT(BIT, CASE WHEN SCHEMA_ID(N'{0}') IS NULL THEN 0 ELSE 1 END) AS [IS_SCHEMA_EXISTING];

SELECT @dbCollation AS [DATABASE_COLLATION];

SELECT [CL].[COLUMN_NAME], ISNULL([C].[collation_name], [CL].[COLLATION_NAME]) AS [COLLATION_NAME]
INTO #tblColumnCollation
FROM ({3}) AS [CL]
    LEFT JOIN sys.columns [C] ON [C].[object_id] = OBJECT_ID(N'[{0}].[{1}]', N'U') AND [C].[name] IN ({2}) AND [C].[name] = [CL].[COLUMN_NAME] COLLATE DATABASE_DEFAULT
WHERE [CL].[COLUMN_NAME] <> '';

SELECT @columnList = ISNULL(@columnList + N', ', N'') + QUOTENAME([COLUMN_NAME]) FROM #tblColumnCollation;

IF(@columnList IS NULL)
    SELECT @dbCollation AS [DATABASE_COLLATION];
ELSE
    EXEC(N'SELECT ' + @columnList + N' FROM #tblColumnCollation PIVOT (MAX([COLLATION_NAME]) FOR [COLUMN_NAME] IN (' + @columnList + N')) AS [P];');

DROP TABLE #tblColumnCollation;
