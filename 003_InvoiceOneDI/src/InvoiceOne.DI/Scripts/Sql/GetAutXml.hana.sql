-- GetAutXml (schema DBInvOne), HANA: CPF/CNPJ (separated by ';') allowed to download the XML (NF-e autXML); default: none besides the company's own setting.
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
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
