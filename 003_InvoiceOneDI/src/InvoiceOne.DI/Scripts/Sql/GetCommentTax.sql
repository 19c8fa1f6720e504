-- GetCommentTax (DBInvOne): texto do documento para o infAdFisco da NF-e (padrão: nenhum).
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
CREATE PROCEDURE [dbo].[GetCommentTax]
    @pCompanyDb nvarchar(128),
    @pObjId int,
    @pTblSuffix nvarchar(3),
    @pDocEntry int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CAST(N'' AS nvarchar(2000)) AS Comentario;
END
