-- GetCommentDoc (schema DBInvOne), HANA: text of the document for the NF-e infCpl (default: the opening remarks, Header, of the SAP document).
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
CREATE PROCEDURE "GetCommentDoc" (
    IN pCompanyDb NVARCHAR(128),
    IN pObjId INT,
    IN pTblSuffix NVARCHAR(3),
    IN pDocEntry INT)
LANGUAGE SQLSCRIPT
AS
BEGIN
    EXEC 'SELECT IFNULL(TO_NVARCHAR(T0."Header"), '''') AS "Comentario" FROM "' || :pCompanyDb || '"."O' || :pTblSuffix || '" T0 WHERE T0."DocEntry" = ' || :pDocEntry;
END;
