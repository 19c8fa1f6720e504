-- GetCommentLine (DBInvOne): text of a line for the NF-e infAdProd (default: the line's free text, FreeTxt).
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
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
