-- Versão para o substituto do HANA (PostgreSQL) de sp0000_ReplaceCaracter.hana.sql: cada caractere de chars encontrado em text é trocado por replacement.
CREATE OR REPLACE FUNCTION "ReplaceCaracter" (p_text text, p_chars text, p_replacement text)
RETURNS text
LANGUAGE plpgsql AS $$
DECLARE
    result text := p_text;
BEGIN
    FOR i IN 1 .. COALESCE(length(p_chars), 0) LOOP
        EXIT WHEN result IS NULL;
        result := replace(result, substr(p_chars, i, 1), COALESCE(p_replacement, ''));
    END LOOP;
    RETURN result;
END;
$$;
