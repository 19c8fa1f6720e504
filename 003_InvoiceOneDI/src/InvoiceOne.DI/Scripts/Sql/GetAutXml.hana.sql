-- GetAutXml (schema DBInvOne), HANA: CPF/CNPJ (separados por ';') autorizados a baixar o XML (autXML da NF-e); padrão: nenhum além do parâmetro da própria empresa.
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
CREATE PROCEDURE "GetAutXml" (
    IN pCompanyDb NVARCHAR(128),
    IN pObjId INT,
    IN pTblSuffix NVARCHAR(3),
    IN pDocEntry INT)
LANGUAGE SQLSCRIPT
AS
BEGIN
    SELECT '' AS "AutXml" FROM DUMMY;
END;
