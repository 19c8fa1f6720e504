-- GetProdAgro (schema DBInvOne), HANA: dados agropecuários da NF-e (receituário de defensivo, guia de trânsito); padrão: nenhum.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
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
