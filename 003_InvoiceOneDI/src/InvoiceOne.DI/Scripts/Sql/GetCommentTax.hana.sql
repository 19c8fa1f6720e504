-- GetCommentTax (schema DBInvOne), HANA: text of the document for the NF-e infAdFisco (default: none).
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
CREATE PROCEDURE "GetCommentTax" (
    IN pCompanyDb NVARCHAR(128),
    IN pObjId INT,
    IN pTblSuffix NVARCHAR(3),
    IN pDocEntry INT)
LANGUAGE SQLSCRIPT
AS
BEGIN
    SELECT '' AS "Comentario" FROM DUMMY;
END;
