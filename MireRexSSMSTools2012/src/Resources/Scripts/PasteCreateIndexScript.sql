-- PasteCreateIndexScript: adds a copied index when the table has all its columns and no index of
-- that name. string.Format puts the schema at placeholder 0, the table at 1, 1 for a unique index
-- (else 0) at 2, the index name at 3, the quoted names of all its columns at 4, the bracketed key
-- columns at 5, the number of columns at 6, and the INCLUDE and the WHERE filter (quotes doubled,
-- or nothing) at 7 and 8.
IF((SELECT COUNT(*) FROM sys.indexes [I] WHERE [I].[object_id] = OBJECT_ID(N'[{0}].[{1}]', N'U') AND [I].[name] = N'{3}') = 0
    AND (SELECT COUNT(*) FROM sys.columns [C] WHERE [C].[object_id] = OBJECT_ID(N'[{0}].[{1}]', N'U') AND [C].[name] IN ({4})) = {6})
    BEGIN
        IF({2} = 1)
            EXEC(N'CREATE UNIQUE INDEX [{3}] ON [{0}].[{1}] ({5}){7}{8};');
        ELSE
            EXEC(N'CREATE INDEX [{3}] ON [{0}].[{1}] ({5}){7}{8};');
    END
