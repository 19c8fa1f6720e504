-- GetProcRef (schema DBInvOne), HANA: referenced processes (NF-e procRef: nProc, indProc); default: none.
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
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
