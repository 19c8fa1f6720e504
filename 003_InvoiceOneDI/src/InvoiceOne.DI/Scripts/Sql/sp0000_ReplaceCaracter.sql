-- ReplaceCaracter (DBInvOne): cada caractere de @chars encontrado em @text é trocado por @replacement
-- (ex.: códigos CNAE comparados sem pontuação: ReplaceCaracter(CNAECode, '@-.,/\()[]', '')).
CREATE OR ALTER FUNCTION [dbo].[ReplaceCaracter] (@text nvarchar(4000), @chars nvarchar(200), @replacement nvarchar(10))
RETURNS nvarchar(4000)
AS
BEGIN
    DECLARE @i int = 1;
    WHILE @text IS NOT NULL AND @i <= LEN(@chars)
    BEGIN
        SET @text = REPLACE(@text, SUBSTRING(@chars, @i, 1), ISNULL(@replacement, N''));
        SET @i = @i + 1;
    END
    RETURN @text;
END
