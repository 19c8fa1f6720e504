-- GetProdAgro (DBInvOne): dados agropecuários da NF-e (receituário de defensivo, guia de trânsito); padrão: nenhum.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
CREATE PROCEDURE [dbo].[GetProdAgro]
    @pCompanyDb nvarchar(128),
    @pObjId int,
    @pTblSuffix nvarchar(3),
    @pDocEntry int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CAST(NULL AS nvarchar(30)) AS NumeroReceituario, CAST(NULL AS nvarchar(11)) AS CpfRespTec,
           CAST(NULL AS nvarchar(1)) AS TipoGuia, CAST(NULL AS nvarchar(2)) AS UfGuia,
           CAST(NULL AS nvarchar(9)) AS SerieGuia, CAST(NULL AS nvarchar(9)) AS NumeroGuia WHERE 1 = 0;
END
