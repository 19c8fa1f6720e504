-- GetProcRef (DBInvOne): processos referenciados (procRef da NF-e: nProc, indProc); padrão: nenhum.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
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
