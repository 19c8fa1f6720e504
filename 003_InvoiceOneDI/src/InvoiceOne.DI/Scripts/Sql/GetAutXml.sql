-- GetAutXml (DBInvOne): CPF/CNPJ (separated by ';') allowed to download the XML (NF-e autXML); default: none besides the company's own setting.
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
CREATE PROCEDURE [dbo].[GetAutXml]
    @pCompanyDb nvarchar(128),
    @pObjId int,
    @pTblSuffix nvarchar(3),
    @pDocEntry int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CAST(N'' AS nvarchar(1000)) AS AutXml;
END
