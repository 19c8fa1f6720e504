-- GetProcRef (schema DBInvOne), HANA: processos referenciados (procRef da NF-e: nProc, indProc); padrão: nenhum.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
CREATE PROCEDURE "GetProcRef" (
    IN pCompanyDb NVARCHAR(128),
    IN pObjId INT,
    IN pTblSuffix NVARCHAR(3),
    IN pDocEntry INT)
LANGUAGE SQLSCRIPT
AS
BEGIN
    SELECT CAST(NULL AS NVARCHAR(60)) AS "nProc", CAST(NULL AS NVARCHAR(1)) AS "indProc" FROM DUMMY WHERE 1 = 0;
END;
