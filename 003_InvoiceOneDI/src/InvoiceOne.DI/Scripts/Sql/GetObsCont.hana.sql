-- GetObsCont (schema DBInvOne), HANA: free fields of the taxpayer (NF-e obsCont: xCampo/xTexto ... xCampo10/xTexto10); default: none.
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
CREATE PROCEDURE "GetObsCont" (
    IN pCompanyDb NVARCHAR(128),
    IN pObjId INT,
    IN pTblSuffix NVARCHAR(3),
    IN pDocEntry INT)
LANGUAGE SQLSCRIPT
AS
BEGIN
    SELECT CAST(NULL AS NVARCHAR(20)) AS "xCampo", CAST(NULL AS NVARCHAR(60)) AS "xTexto" FROM DUMMY WHERE 1 = 0;
END;
