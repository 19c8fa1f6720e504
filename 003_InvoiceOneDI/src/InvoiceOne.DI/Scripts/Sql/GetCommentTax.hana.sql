-- GetCommentTax (schema DBInvOne), HANA: texto do documento para o infAdFisco da NF-e (padrão: nenhum).
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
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
