-- DropTableIfExists (schema DBInvOne), HANA: drops a table of this schema when it exists (used by the upgrades).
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
