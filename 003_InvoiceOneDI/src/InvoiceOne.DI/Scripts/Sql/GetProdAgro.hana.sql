-- GetProdAgro (schema DBInvOne), HANA: agricultural data of the NF-e (defensive prescription, transit guide); default: none.
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
CREATE PROCEDURE "GetProdAgro" (
    IN pCompanyDb NVARCHAR(128),
    IN pObjId INT,
    IN pTblSuffix NVARCHAR(3),
    IN pDocEntry INT)
LANGUAGE SQLSCRIPT
AS
BEGIN
    SELECT CAST(NULL AS NVARCHAR(30)) AS "NumeroReceituario", CAST(NULL AS NVARCHAR(11)) AS "CpfRespTec",
           CAST(NULL AS NVARCHAR(1)) AS "TipoGuia", CAST(NULL AS NVARCHAR(2)) AS "UfGuia",
           CAST(NULL AS NVARCHAR(9)) AS "SerieGuia", CAST(NULL AS NVARCHAR(9)) AS "NumeroGuia" FROM DUMMY WHERE 1 = 0;
END;
