-- GetCommentLine (schema DBInvOne), HANA: text of a line for the NF-e infAdProd (default: the line's free text, FreeTxt).
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
CREATE PROCEDURE "GetCommentLine" (
    IN pCompanyDb NVARCHAR(128),
    IN pObjId INT,
    IN pTblSuffix NVARCHAR(3),
    IN pDocEntry INT,
    IN pLineNum INT)
LANGUAGE SQLSCRIPT
AS
BEGIN
    EXEC 'SELECT IFNULL(TO_NVARCHAR(T1."FreeTxt"), '''') AS "Comentario" FROM "' || :pCompanyDb || '"."' || :pTblSuffix || '1" T1 WHERE T1."DocEntry" = ' || :pDocEntry || ' AND T1."LineNum" = ' || :pLineNum;
END;
