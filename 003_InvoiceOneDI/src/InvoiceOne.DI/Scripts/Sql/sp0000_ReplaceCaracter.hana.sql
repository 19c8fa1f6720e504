-- ReplaceCaracter (schema DBInvOne), HANA: cada caractere de chars encontrado em text é trocado por replacement.
CREATE OR REPLACE FUNCTION "ReplaceCaracter" (IN text NVARCHAR(4000), IN chars NVARCHAR(200), IN replacement NVARCHAR(10))
RETURNS result NVARCHAR(4000)
LANGUAGE SQLSCRIPT
AS
BEGIN
    DECLARE i INT := 1;
    result := :text;
    WHILE :result IS NOT NULL AND :i <= LENGTH(:chars) DO
        result := REPLACE(:result, SUBSTRING(:chars, :i, 1), IFNULL(:replacement, ''));
        i := :i + 1;
    END WHILE;
END;
