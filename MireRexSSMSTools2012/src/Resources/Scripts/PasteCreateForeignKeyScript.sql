-- PasteCreateForeignKeyScript: adds a copied foreign key when both tables have its columns and
-- the key doesn't exist yet. string.Format puts the schema at placeholder 0, the table at 1, the
-- referenced schema at 2 and table at 3, the key name at 4, the quoted names of the key columns at
-- 5 and of the referenced columns at 6, the bracketed key columns at 7 and referenced columns at 8,
-- the number of columns at 9, and WITH NOCHECK, ON DELETE CASCADE and ON UPDATE CASCADE (or
-- nothing) at 10, 11 and 12.
IF(OBJECT_ID(N'[{0}].[{4}]') IS NULL
    AND (SELECT COUNT(*) FROM sys.columns [C] WHERE [C].[object_id] = OBJECT_ID(N'[{0}].[{1}]', N'U') AND [C].[name] IN ({5})) = {9}
    AND (SELECT COUNT(*) FROM sys.columns [C] WHERE [C].[object_id] = OBJECT_ID(N'[{2}].[{3}]', N'U') AND [C].[name] IN ({6})) = {9})
    BEGIN
        ALTER TABLE [{0}].[{1}] {10} ADD CONSTRAINT [{4}] FOREIGN KEY ({7}) REFERENCES [{2}].[{3}] ({8}) {11} {12};
    END
