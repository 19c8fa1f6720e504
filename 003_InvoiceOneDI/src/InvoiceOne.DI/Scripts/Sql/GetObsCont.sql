-- GetObsCont (DBInvOne): campos livres do contribuinte (obsCont da NF-e: xCampo/xTexto ... xCampo10/xTexto10); padrão: nenhum.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
CREATE PROCEDURE [dbo].[GetObsCont]
    @pCompanyDb nvarchar(128),
    @pObjId int,
    @pTblSuffix nvarchar(3),
    @pDocEntry int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CAST(NULL AS nvarchar(20)) AS xCampo, CAST(NULL AS nvarchar(60)) AS xTexto WHERE 1 = 0;
END
