-- GetProcRef (DBInvOne): referenced processes (NF-e procRef: nProc, indProc); default: none.
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
CREATE PROCEDURE [dbo].[GetProcRef]
    @pCompanyDb nvarchar(128),
    @pObjId int,
    @pTblSuffix nvarchar(3),
    @pDocEntry int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT CAST(NULL AS nvarchar(60)) AS nProc, CAST(NULL AS nvarchar(1)) AS indProc WHERE 1 = 0;
END
