-- DropTableIfExists (schema DBInvOne), HANA: apaga uma tabela deste schema quando ela existe (usada pelas atualizações).
CREATE OR REPLACE PROCEDURE "DropTableIfExists" (IN tableName NVARCHAR(128))
LANGUAGE SQLSCRIPT
AS
BEGIN
    DECLARE found INT;
    SELECT COUNT(*) INTO found FROM SYS.TABLES WHERE SCHEMA_NAME = CURRENT_SCHEMA AND TABLE_NAME = :tableName;
    IF :found > 0 THEN
        EXEC 'DROP TABLE "' || :tableName || '"';
    END IF;
END;
