-- HANA stand-in (PostgreSQL) version of DropTableIfExists.hana.sql: drops a table of this schema when it exists (used by the upgrades).
CREATE OR REPLACE FUNCTION "DropTableIfExists" (tableName text)
RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE format('DROP TABLE IF EXISTS %I.%I', current_schema(), tableName);
END;
$$;
