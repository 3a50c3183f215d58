-- PasteCheckForeignKeyTables: of the tables that copied foreign keys refer to, returns those the
-- database lacks. string.Format puts the database collation at placeholder 0 and the INSERT lines
-- of #tblTablesToCheck at 1.
SET NOCOUNT ON;

CREATE TABLE #tblTablesToCheck (TABLE_SCHEMA NVARCHAR(128) COLLATE {0}, TABLE_NAME NVARCHAR(128) COLLATE {0});

{1}

SELECT DISTINCT [TC].[TABLE_SCHEMA], [TC].[TABLE_NAME]
FROM #tblTablesToCheck [TC]
WHERE NOT EXISTS (SELECT 1 FROM sys.tables [T] WHERE SCHEMA_NAME([T].[schema_id]) = [TC].[TABLE_SCHEMA] AND [T].[name] = [TC].[TABLE_NAME]);

DROP TABLE #tblTablesToCheck;
