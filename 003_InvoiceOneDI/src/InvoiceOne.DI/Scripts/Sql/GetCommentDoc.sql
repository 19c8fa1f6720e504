-- GetCommentDoc (DBInvOne): text of the document for the NF-e infCpl (default: the opening remarks, Header, of the SAP document).
-- Created once with this default (OnlyCreate); each installation may rewrite it for its own rules.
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
