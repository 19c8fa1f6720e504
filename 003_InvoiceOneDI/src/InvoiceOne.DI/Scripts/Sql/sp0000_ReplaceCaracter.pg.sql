-- HANA stand-in (PostgreSQL) version of sp0000_ReplaceCaracter.hana.sql: every character of chars found in text is replaced by replacement.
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
