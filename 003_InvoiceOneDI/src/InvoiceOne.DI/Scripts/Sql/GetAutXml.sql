-- GetAutXml (DBInvOne): CPF/CNPJ (separados por ';') autorizados a baixar o XML (autXML da NF-e); padrão: nenhum além do parâmetro da própria empresa.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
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
