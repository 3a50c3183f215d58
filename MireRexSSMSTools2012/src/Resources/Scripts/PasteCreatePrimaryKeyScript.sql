-- PasteCreatePrimaryKeyScript: adds the copied primary key to a table that has none.
-- CopyPrimaryKey.GetCreatePrimaryKeyScript puts the schema at placeholder 0, the table at 1, the
-- key name at 2 (empty when the table had no key) and the bracketed key columns at 3.
IF(N'{2}' <> N'' AND (SELECT COUNT(*) FROM sys.key_constraints [KC] WHERE [KC].[parent_object_id] = OBJECT_ID(N'[{0}].[{1}]', N'U') AND [KC].[type] = 'PK') = 0)
    BEGIN
        EXEC(N'ALTER TABLE [{0}].[{1}] ADD CONSTRAINT [{2}] PRIMARY KEY ({3});');
    END
