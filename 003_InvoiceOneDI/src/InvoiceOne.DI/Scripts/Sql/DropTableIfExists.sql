-- DropTableIfExists (DBInvOne): apaga uma tabela deste banco quando ela existe (usada pelas atualizações).
CREATE OR ALTER PROCEDURE [dbo].[DropTableIfExists]
    @tableName nvarchar(128)
AS
BEGIN
    SET NOCOUNT ON;
    IF OBJECT_ID(QUOTENAME(@tableName), N'U') IS NOT NULL
    BEGIN
        DECLARE @sql nvarchar(max) = N'DROP TABLE ' + QUOTENAME(@tableName);
        EXEC sp_executesql @sql;
    END
END
