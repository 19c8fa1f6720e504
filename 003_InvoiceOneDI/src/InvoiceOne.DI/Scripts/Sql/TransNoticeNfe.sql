-- TransNoticeNfe (DBInvOne): chamada pela SBO_SP_TransactionNotification de cada empresa SAP (TransNoticeUpdate),
-- sendo @dbName o banco dessa empresa.
-- Um documento de marketing/estoque incluído com uma sequência de NF-e (55) ou NFC-e (65) que pertence a uma empresa do
-- SettingCompany (SettingCompanySeqCode) vira um Process na fila de envio (status 1, Em Processamento).
-- Cancelar no SAP um documento autorizado o transforma em pedido de cancelamento (status 8, Pedido de Cancelamento).
CREATE OR ALTER PROCEDURE [dbo].[TransNoticeNfe]
    @dbName nvarchar(128),
    @object_type nvarchar(30),
    @transaction_type nchar(1),
    @num_of_cols_in_key int,
    @list_of_key_cols_tab_del nvarchar(255),
    @list_of_cols_val_tab_del nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON;

    IF @transaction_type NOT IN (N'A', N'C') OR @num_of_cols_in_key <> 1 OR ISNUMERIC(@list_of_cols_val_tab_del) = 0
        RETURN;

    DECLARE @table nvarchar(4) = CASE @object_type
        WHEN N'13' THEN N'OINV' WHEN N'14' THEN N'ORIN' WHEN N'15' THEN N'ODLN' WHEN N'16' THEN N'ORDN'
        WHEN N'18' THEN N'OPCH' WHEN N'19' THEN N'ORPC' WHEN N'20' THEN N'OPDN' WHEN N'21' THEN N'ORPD'
        WHEN N'59' THEN N'OIGN' WHEN N'60' THEN N'OIGE' WHEN N'67' THEN N'OWTR'
        WHEN N'203' THEN N'ODPI' WHEN N'204' THEN N'ODPO' ELSE NULL END;
    IF @table IS NULL
        RETURN;

    DECLARE @objType int = CAST(@object_type AS int);
    DECLARE @docEntry int = CAST(@list_of_cols_val_tab_del AS int);
    DECLARE @seqCode int, @model nvarchar(6), @canceled nchar(1), @sql nvarchar(max);

    SET @sql = N'SELECT @seq = T0.SeqCode, @mod = M.NfmCode, @can = T0.CANCELED FROM '
             + QUOTENAME(@dbName) + N'..' + QUOTENAME(@table) + N' T0 LEFT JOIN '
             + QUOTENAME(@dbName) + N'..[ONFM] M ON M.AbsEntry = T0.Model WHERE T0.DocEntry = @de';
    EXEC sp_executesql @sql, N'@de int, @seq int OUTPUT, @mod nvarchar(6) OUTPUT, @can nchar(1) OUTPUT',
         @docEntry, @seqCode OUTPUT, @model OUTPUT, @canceled OUTPUT;

    IF @model IS NULL OR @model NOT IN (N'55', N'65')
        RETURN;

    DECLARE @companyId int, @enviromentId int, @layoutId int, @emissionId int, @provedorId int;
    SELECT TOP 1 @companyId = S.CompanyId,
                 @enviromentId = S.EnviromentId,
                 @layoutId = CASE WHEN @model = N'65' THEN ISNULL(S.LayoutVersionNfceId, S.LayoutVersionId) ELSE S.LayoutVersionId END,
                 @emissionId = CASE WHEN @model = N'65' THEN S.EmissionTypeNfceId ELSE S.EmissionTypeId END,
                 @provedorId = S.ProvedorSefazId
      FROM dbo.SettingCompany S
      JOIN dbo.SettingCompanySeqCode Q ON Q.CompanyId = S.CompanyId
     WHERE S.CompanyDb = @dbName AND Q.SeqCode = @seqCode;

    IF @companyId IS NULL
        RETURN;

    DECLARE @batchId bigint;

    IF @transaction_type = N'A'
    BEGIN
        -- o documento que o SAP inclui ao cancelar outro não é uma nova NF-e
        IF @canceled = N'C'
            RETURN;

        IF EXISTS (SELECT 1 FROM dbo.Process WHERE CompanyId = @companyId AND DocType = @objType AND DocEntry = @docEntry)
            RETURN;

        SET @batchId = CAST(CONCAT(@companyId, @objType, RIGHT(CONCAT(REPLICATE(N'0', 10), @docEntry), 10)) AS bigint);

        INSERT INTO dbo.Process (BatchId, CompanyId, DocType, DocEntry, CreateDate, StatusId, IsManual, IsCanceled,
                                 IsChargeBack, IsDisabling, IsExtemporaneous, ModelId, LayoutVersionId, LayoutVersion,
                                 EmissionTypeId, ProvedorSefazId, AtualizadoViaTrans, NaoEnviarAutomaticamente)
        VALUES (@batchId, @companyId, @objType, @docEntry, GETDATE(), 1, 0, 0,
                0, 0, 0, @model, @layoutId, CASE WHEN @layoutId = 0 THEN N'3.10' ELSE N'4.00' END,
                @emissionId, @provedorId, 1, 0);

        INSERT INTO dbo.ProcessHist (BatchId, EnviromentId, StatusId, Hist, DateAdd, UserName, Machine, EventType, NumSeq)
        VALUES (@batchId, @enviromentId, 1, N'Documento incluído no SAP.', GETDATE(), SUSER_SNAME(), HOST_NAME(), 3, 1);
        RETURN;
    END

    -- cancelado no SAP: a chave pode ser o documento de cancelamento, cujas linhas apontam para o original
    IF @canceled = N'C'
    BEGIN
        DECLARE @base int;
        SET @sql = N'SELECT TOP 1 @b = BaseEntry FROM ' + QUOTENAME(@dbName) + N'..' + QUOTENAME(SUBSTRING(@table, 2, 3) + N'1')
                 + N' WHERE DocEntry = @de AND BaseType = @ot';
        EXEC sp_executesql @sql, N'@de int, @ot int, @b int OUTPUT', @docEntry, @objType, @base OUTPUT;
        IF @base IS NULL
            RETURN;
        SET @docEntry = @base;
    END

    SELECT @batchId = BatchId FROM dbo.Process
     WHERE CompanyId = @companyId AND DocType = @objType AND DocEntry = @docEntry AND StatusId = 4;
    IF @batchId IS NULL
        RETURN;

    UPDATE dbo.Process SET IsCanceled = 1, StatusId = 8, AtualizadoViaTrans = 1 WHERE BatchId = @batchId;

    INSERT INTO dbo.ProcessHist (BatchId, EnviromentId, StatusId, Hist, DateAdd, UserName, Machine, EventType, NumSeq)
    SELECT @batchId, @enviromentId, 8, N'Documento cancelado no SAP.', GETDATE(), SUSER_SNAME(), HOST_NAME(), 110111,
           ISNULL(MAX(NumSeq), 0) + 1
      FROM dbo.ProcessHist WHERE BatchId = @batchId AND EventType = 110111;
END
