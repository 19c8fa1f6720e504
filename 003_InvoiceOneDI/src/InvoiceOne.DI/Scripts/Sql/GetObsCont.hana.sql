-- GetObsCont (schema DBInvOne), HANA: campos livres do contribuinte (obsCont da NF-e: xCampo/xTexto ... xCampo10/xTexto10); padrão: nenhum.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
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
