-- PasteCheckForeignKeyColumns: of the columns that copied foreign keys refer to, returns the
-- tables of those the database lacks. string.Format puts the database collation at placeholder 0
-- and the INSERT lines of #tblColumnToCheck at 1.
SET NOCOUNT ON;

CREATE TABLE #tblColumnToCheck (TABLE_SCHEMA NVARCHAR(128) COLLATE {0}, TABLE_NAME NVARCHAR(128) COLLATE {0}, COLUMN_NAME NVARCHAR(128) COLLATE {0});

{1}

SELECT DISTINCT [CC].[TABLE_SCHEMA], [CC].[TABLE_NAME]
FROM #tblColumnToCheck [CC]
WHERE NOT EXISTS (SELECT 1 FROM sys.tables [T] INNER JOIN sys.columns [C] ON [C].[object_id] = [T].[object_id]
                  WHERE SCHEMA_NAME([T].[schema_id]) = [CC].[TABLE_SCHEMA] AND [T].[name] = [CC].[TABLE_NAME] AND [C].[name] = [CC].[COLUMN_NAME]);

DROP TABLE #tblColumnToCheck;
