-- GetObsCont (DBInvOne): free fields of the taxpayer (NF-e obsCont: xCampo/xTexto ... xCampo10/xTexto10); default: none.
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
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
