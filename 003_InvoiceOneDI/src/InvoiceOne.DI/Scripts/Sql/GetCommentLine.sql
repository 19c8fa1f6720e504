-- GetCommentLine (DBInvOne): texto de uma linha para o infAdProd da NF-e (padrão: o texto livre da linha, FreeTxt).
-- Criada uma vez com este padrão (OnlyCreate); cada instalação pode reescrevê-la com as suas regras.
CREATE PROCEDURE [dbo].[GetCommentLine]
    @pCompanyDb nvarchar(128),
    @pObjId int,
    @pTblSuffix nvarchar(3),
    @pDocEntry int,
    @pLineNum int
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @sql nvarchar(max);
    SET @sql = N'SELECT ISNULL(CAST(T1.FreeTxt AS nvarchar(max)), N'''') AS Comentario FROM '
             + QUOTENAME(@pCompanyDb) + N'..' + QUOTENAME(@pTblSuffix + N'1') + N' T1 WHERE T1.DocEntry = @de AND T1.LineNum = @ln';
    EXEC sp_executesql @sql, N'@de int, @ln int', @pDocEntry, @pLineNum;
END
