-- UpdateStatusDocReceived (DBInvOne): chamada pela SBO_SP_TransactionNotification de cada empresa SAP depois da
-- TransNoticeNfe. Um documento recebido importado no SAP como esboço (DocReceived.IsDraft) acompanha o seu esboço:
-- o esboço transformado em documento liga o documento (status 4, Importado); o esboço apagado volta o documento
-- recebido para 3 (Registro encontrado) para que possa ser importado de novo.
CREATE OR ALTER PROCEDURE [dbo].[UpdateStatusDocReceived]
    @dbName nvarchar(128),
    @object_type nvarchar(30),
    @transaction_type nchar(1),
    @num_of_cols_in_key int,
    @list_of_key_cols_tab_del nvarchar(255),
    @list_of_cols_val_tab_del nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON;

    IF @num_of_cols_in_key <> 1 OR ISNUMERIC(@list_of_cols_val_tab_del) = 0
        RETURN;

    DECLARE @docEntry int = CAST(@list_of_cols_val_tab_del AS int);

    IF @object_type = N'112' AND @transaction_type = N'D'
    BEGIN
        UPDATE R SET R.StatusId = 3, R.DocEntry = NULL, R.DocNum = NULL, R.IsDraft = 0
          FROM dbo.DocReceived R
          JOIN dbo.CompanySource C ON C.Id = R.CompanyId
         WHERE C.CompanyDb = @dbName AND R.IsDraft = 1 AND R.DocEntry = @docEntry;
        RETURN;
    END

    IF @transaction_type <> N'A'
        RETURN;

    DECLARE @table nvarchar(4) = CASE @object_type
        WHEN N'13' THEN N'OINV' WHEN N'14' THEN N'ORIN' WHEN N'15' THEN N'ODLN' WHEN N'16' THEN N'ORDN'
        WHEN N'18' THEN N'OPCH' WHEN N'19' THEN N'ORPC' WHEN N'20' THEN N'OPDN' WHEN N'21' THEN N'ORPD'
        WHEN N'22' THEN N'OPOR' WHEN N'204' THEN N'ODPO' ELSE NULL END;
    IF @table IS NULL
        RETURN;

    DECLARE @draftKey int, @docNum int, @sql nvarchar(max);
    SET @sql = N'SELECT @dk = draftKey, @dn = DocNum FROM ' + QUOTENAME(@dbName) + N'..' + QUOTENAME(@table) + N' WHERE DocEntry = @de';
    EXEC sp_executesql @sql, N'@de int, @dk int OUTPUT, @dn int OUTPUT', @docEntry, @draftKey OUTPUT, @docNum OUTPUT;

    IF ISNULL(@draftKey, 0) <= 0
        RETURN;

    UPDATE R SET R.StatusId = 4, R.DocEntry = @docEntry, R.DocNum = @docNum, R.DocTypeId = CAST(@object_type AS int),
                 R.IsDraft = 0, R.DataDeLancamentoSap = GETDATE()
      FROM dbo.DocReceived R
      JOIN dbo.CompanySource C ON C.Id = R.CompanyId
     WHERE C.CompanyDb = @dbName AND R.IsDraft = 1 AND R.DocEntry = @draftKey;
END
