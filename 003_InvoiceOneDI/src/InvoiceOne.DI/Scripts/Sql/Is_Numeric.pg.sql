-- HANA stand-in (PostgreSQL) version of Is_Numeric.hana.sql: 1 when the text is a whole number made only of digits, else 0.
CREATE OR REPLACE FUNCTION "Is_Numeric" (value text)
RETURNS int
LANGUAGE plpgsql AS $$
BEGIN
    RETURN CASE WHEN value ~ '^[0-9]+$' THEN 1 ELSE 0 END;
END;
$$;
