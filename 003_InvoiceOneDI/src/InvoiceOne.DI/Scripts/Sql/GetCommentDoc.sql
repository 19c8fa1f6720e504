-- GetCommentDoc (DBInvOne): texto do documento para o infCpl da NF-e (padrão: as observações de abertura, Header, do documento do SAP).
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
CREATE PROCEDURE [dbo].[GetCommentDoc]
    @pCompanyDb nvarchar(128),
    @pObjId int,
    @pTblSuffix nvarchar(3),
    @pDocEntry int
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @sql nvarchar(max);
    SET @sql = N'SELECT ISNULL(CAST(T0.Header AS nvarchar(max)), N'''') AS Comentario FROM '
             + QUOTENAME(@pCompanyDb) + N'..' + QUOTENAME(N'O' + @pTblSuffix) + N' T0 WHERE T0.DocEntry = @de';
    EXEC sp_executesql @sql, N'@de int', @pDocEntry;
END
