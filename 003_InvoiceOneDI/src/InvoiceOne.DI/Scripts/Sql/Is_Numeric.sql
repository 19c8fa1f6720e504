-- Is_Numeric (DBInvOne): 1 when the text is a whole number made only of digits (SAP keys, codes), else 0.
CREATE OR ALTER FUNCTION [dbo].[Is_Numeric] (@value nvarchar(4000))
RETURNS int
AS
BEGIN
    IF @value IS NULL OR LEN(@value) = 0 OR @value LIKE N'%[^0-9]%'
        RETURN 0;
    RETURN 1;
END
