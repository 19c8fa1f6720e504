-- Versão para o substituto do HANA (PostgreSQL) de Is_Numeric.hana.sql: 1 quando o texto é um número inteiro feito só de dígitos, senão 0.
CREATE OR REPLACE FUNCTION "Is_Numeric" (value text)
RETURNS int
LANGUAGE plpgsql AS $$
BEGIN
    RETURN CASE WHEN value ~ '^[0-9]+$' THEN 1 ELSE 0 END;
END;
$$;
