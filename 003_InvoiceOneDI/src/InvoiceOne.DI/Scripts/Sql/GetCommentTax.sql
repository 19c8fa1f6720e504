-- GetCommentTax (DBInvOne): text of the document for the NF-e infAdFisco (default: none).
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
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
