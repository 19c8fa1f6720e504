-- GetCommentDoc (schema DBInvOne), HANA: texto do documento para o infCpl da NF-e (padrão: as observações de abertura, Header, do documento do SAP).
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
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
