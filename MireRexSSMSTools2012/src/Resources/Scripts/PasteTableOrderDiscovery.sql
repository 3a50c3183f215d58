-- PasteTableOrderDiscovery: the order in which the paste wizard imports the tables, every table
-- after the tables its foreign keys refer to. string.Format puts the database collation at
-- placeholder 0, the INSERT lines of #tblTableToImport at 1 and those of #tblImpotReferences at 2.
-- Tables caught in a cycle of references get no order (NULL), so they come last.
SET NOCOUNT ON;

DECLARE @importOrder AS INT;

CREATE TABLE #tblTableToImport (TABLE_SCHEMA NVARCHAR(128) COLLATE {0}, TABLE_NAME NVARCHAR(128) COLLATE {0}, NR_TableImportOrder INT);
CREATE TABLE #tblImpotReferences (TABLE_SCHEMA NVARCHAR(128) COLLATE {0}, TABLE_NAME NVARCHAR(128) COLLATE {0}, REFERENTIED_TABLE_SCHEMA NVARCHAR(128) COLLATE {0}, REFERENTIED_TABLE_NAME NVARCHAR(128) COLLATE {0});

{1}

{2}

SET @importOrder = 0;

WHILE((SELECT COUNT(*) FROM #tblTableToImport WHERE [NR_TableImportOrder] = -1) > 0)
    BEGIN
        UPDATE [T] SET [T].[NR_TableImportOrder] = @importOrder
        FROM #tblTableToImport [T]
        WHERE [T].[NR_TableImportOrder] = -1
            AND NOT EXISTS (SELECT 1 FROM #tblImpotReferences [R]
                                INNER JOIN #tblTableToImport [P] ON [P].[TABLE_SCHEMA] = [R].[REFERENTIED_TABLE_SCHEMA] AND [P].[TABLE_NAME] = [R].[REFERENTIED_TABLE_NAME]
                            WHERE [R].[TABLE_SCHEMA] = [T].[TABLE_SCHEMA] AND [R].[TABLE_NAME] = [T].[TABLE_NAME]
                                AND [P].[NR_TableImportOrder] = -1
                                AND NOT ([P].[TABLE_SCHEMA] = [T].[TABLE_SCHEMA] AND [P].[TABLE_NAME] = [T].[TABLE_NAME]));

        IF(@@ROWCOUNT = 0)
            BREAK;

        SET @importOrder = @importOrder + 1;
    END

SELECT [T].[TABLE_SCHEMA], [T].[TABLE_NAME], NULLIF([T].[NR_TableImportOrder], -1) AS [NR_TableImportOrder]
FROM #tblTableToImport [T]
ORDER BY [T].[NR_TableImportOrder];

DROP TABLE #tblTableToImport;
DROP TABLE #tblImpotReferences;
