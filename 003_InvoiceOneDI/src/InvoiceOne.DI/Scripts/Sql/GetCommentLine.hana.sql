-- GetCommentLine (schema DBInvOne), HANA: texto de uma linha para o infAdProd da NF-e (padrão: o texto livre da linha, FreeTxt).
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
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
