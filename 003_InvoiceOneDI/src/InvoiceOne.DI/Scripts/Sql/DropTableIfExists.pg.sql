-- Versão para o substituto do HANA (PostgreSQL) de DropTableIfExists.hana.sql: apaga uma tabela deste schema quando ela existe (usada pelas atualizações).
CREATE OR REPLACE FUNCTION "DropTableIfExists" (tableName text)
RETURNS void
LANGUAGE plpgsql AS $$
BEGIN
    EXECUTE format('DROP TABLE IF EXISTS %I.%I', current_schema(), tableName);
END;
$$;
