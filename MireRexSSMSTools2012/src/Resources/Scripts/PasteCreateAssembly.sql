-- PasteCreateAssembly: creates an assembly of the copy file unless the database has one of that
-- name. The paste wizard binds @assemblyName and @assemblyData.
IF((SELECT COUNT(*) FROM sys.assemblies [A] WHERE [A].[name] = @assemblyName) = 0)
    BEGIN
        DECLARE @createAssembly AS NVARCHAR(MAX);

        SET @createAssembly = N'CREATE ASSEMBLY ' + QUOTENAME(@assemblyName) + N' FROM @assemblyData;';

        EXEC sys.sp_executesql @createAssembly, N'@assemblyData VARBINARY(MAX)', @assemblyData = @assemblyData;
    END
