-- Is_Numeric (schema DBInvOne), HANA: 1 quando o texto é um número inteiro feito só de dígitos, senão 0.
CREATE OR REPLACE FUNCTION "Is_Numeric" (IN value NVARCHAR(4000))
RETURNS result INT
LANGUAGE SQLSCRIPT
AS
BEGIN
    IF :value IS NULL OR LENGTH(:value) = 0 OR LENGTH(LTRIM(:value, '0123456789')) > 0 THEN
        result := 0;
    ELSE
        result := 1;
    END IF;
END;
