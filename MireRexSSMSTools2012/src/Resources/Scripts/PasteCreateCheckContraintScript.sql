-- PasteCreateCheckContraintScript: adds a copied check constraint unless the schema has an object
-- of that name. string.Format puts the schema at placeholder 0, the table at 1, the constraint
-- name at 2 and its definition, quotes doubled, at 3.
IF(OBJECT_ID(N'[{0}].[{2}]') IS NULL)
    BEGIN
        EXEC(N'ALTER TABLE [{0}].[{1}] ADD CONSTRAINT [{2}] CHECK {3};');
    END
