-- Is_Numeric (DBInvOne): 1 quando o texto é um número inteiro feito só de dígitos (chaves do SAP, códigos), senão 0.
CREATE OR ALTER FUNCTION [dbo].[Is_Numeric] (@value nvarchar(4000))
RETURNS int
AS
BEGIN
    IF @value IS NULL OR LEN(@value) = 0 OR @value LIKE N'%[^0-9]%'
        RETURN 0;
    RETURN 1;
END
