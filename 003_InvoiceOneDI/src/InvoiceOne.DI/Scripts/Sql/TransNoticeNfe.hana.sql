-- TransNoticeNfe (schema DBInvOne), HANA: mesmas regras do TransNoticeNfe.sql.
-- db_name é o schema da empresa SAP (CURRENT_SCHEMA da SBO_SP_TransactionNotification).
CREATE OR REPLACE PROCEDURE "TransNoticeNfe" (
    IN db_name NVARCHAR(128),
    IN object_type NVARCHAR(30),
    IN transaction_type NCHAR(1),
    IN num_of_cols_in_key INT,
    IN list_of_key_cols_tab_del NVARCHAR(255),
    IN list_of_cols_val_tab_del NVARCHAR(255))
LANGUAGE SQLSCRIPT
AS
BEGIN
    DECLARE tbl NVARCHAR(4);
    DECLARE obj_type INT;
    DECLARE doc_entry INT;
    DECLARE seq_code INT;
    DECLARE model NVARCHAR(6);
    DECLARE canceled NVARCHAR(1);
    DECLARE base_entry INT;
    DECLARE company_id INT;
    DECLARE enviroment_id INT;
    DECLARE layout_id INT;
    DECLARE emission_id INT;
    DECLARE provedor_id INT;
    DECLARE batch_id BIGINT;
    DECLARE found INT;

    IF :transaction_type NOT IN ('A', 'C') OR :num_of_cols_in_key <> 1
       OR LENGTH(LTRIM(:list_of_cols_val_tab_del, '0123456789')) > 0 THEN
        RETURN;
    END IF;

    tbl := CASE :object_type
        WHEN '13' THEN 'OINV' WHEN '14' THEN 'ORIN' WHEN '15' THEN 'ODLN' WHEN '16' THEN 'ORDN'
        WHEN '18' THEN 'OPCH' WHEN '19' THEN 'ORPC' WHEN '20' THEN 'OPDN' WHEN '21' THEN 'ORPD'
        WHEN '59' THEN 'OIGN' WHEN '60' THEN 'OIGE' WHEN '67' THEN 'OWTR'
        WHEN '203' THEN 'ODPI' WHEN '204' THEN 'ODPO' ELSE NULL END;
    IF :tbl IS NULL THEN
        RETURN;
    END IF;

    obj_type := TO_INT(:object_type);
    doc_entry := TO_INT(:list_of_cols_val_tab_del);

    EXEC 'SELECT MAX(T0."SeqCode"), MAX(M."NfmCode"), MAX(T0."CANCELED") FROM "' || :db_name || '"."' || :tbl || '" T0 '
      || 'LEFT JOIN "' || :db_name || '"."ONFM" M ON M."AbsEntry" = T0."Model" WHERE T0."DocEntry" = ?'
      INTO seq_code, model, canceled USING :doc_entry;

    IF :model IS NULL OR :model NOT IN ('55', '65') THEN
        RETURN;
    END IF;

    SELECT COUNT(*) INTO found
      FROM "SettingCompany" S
      JOIN "SettingCompanySeqCode" Q ON Q."CompanyId" = S."CompanyId"
     WHERE S."CompanyDb" = :db_name AND Q."SeqCode" = :seq_code;
    IF :found = 0 THEN
        RETURN;
    END IF;

    SELECT TOP 1 S."CompanyId", S."EnviromentId",
           CASE WHEN :model = '65' THEN IFNULL(S."LayoutVersionNfceId", S."LayoutVersionId") ELSE S."LayoutVersionId" END,
           CASE WHEN :model = '65' THEN S."EmissionTypeNfceId" ELSE S."EmissionTypeId" END,
           S."ProvedorSefazId"
      INTO company_id, enviroment_id, layout_id, emission_id, provedor_id
      FROM "SettingCompany" S
      JOIN "SettingCompanySeqCode" Q ON Q."CompanyId" = S."CompanyId"
     WHERE S."CompanyDb" = :db_name AND Q."SeqCode" = :seq_code;

    IF :transaction_type = 'A' THEN
        -- o documento que o SAP inclui ao cancelar outro não é uma nova NF-e
        IF :canceled = 'C' THEN
            RETURN;
        END IF;

        SELECT COUNT(*) INTO found FROM "Process"
         WHERE "CompanyId" = :company_id AND "DocType" = :obj_type AND "DocEntry" = :doc_entry;
        IF :found > 0 THEN
            RETURN;
        END IF;

        batch_id := TO_BIGINT(TO_NVARCHAR(:company_id) || TO_NVARCHAR(:obj_type) || LPAD(TO_NVARCHAR(:doc_entry), 10, '0'));

        INSERT INTO "Process" ("BatchId", "CompanyId", "DocType", "DocEntry", "CreateDate", "StatusId", "IsManual",
                               "IsCanceled", "IsChargeBack", "IsDisabling", "IsExtemporaneous", "ModelId",
                               "LayoutVersionId", "LayoutVersion", "EmissionTypeId", "ProvedorSefazId",
                               "AtualizadoViaTrans", "NaoEnviarAutomaticamente")
        VALUES (:batch_id, :company_id, :obj_type, :doc_entry, CURRENT_TIMESTAMP, 1, FALSE,
                FALSE, FALSE, FALSE, FALSE, :model,
                :layout_id, CASE WHEN :layout_id = 0 THEN '3.10' ELSE '4.00' END, :emission_id, :provedor_id,
                TRUE, FALSE);

        INSERT INTO "ProcessHist" ("BatchId", "EnviromentId", "StatusId", "Hist", "DateAdd", "UserName", "Machine", "EventType", "NumSeq")
        VALUES (:batch_id, :enviroment_id, 1, 'Documento incluído no SAP.', CURRENT_TIMESTAMP, CURRENT_USER, '', 3, 1);
        RETURN;
    END IF;

    -- cancelado no SAP: a chave pode ser o documento de cancelamento, cujas linhas apontam para o original
    IF :canceled = 'C' THEN
        EXEC 'SELECT MAX("BaseEntry") FROM "' || :db_name || '"."' || SUBSTRING(:tbl, 2, 3) || '1" WHERE "DocEntry" = ? AND "BaseType" = ?'
          INTO base_entry USING :doc_entry, :obj_type;
        IF :base_entry IS NULL THEN
            RETURN;
        END IF;
        doc_entry := :base_entry;
    END IF;

    SELECT IFNULL(MAX("BatchId"), 0) INTO batch_id FROM "Process"
     WHERE "CompanyId" = :company_id AND "DocType" = :obj_type AND "DocEntry" = :doc_entry AND "StatusId" = 4;
    IF :batch_id = 0 THEN
        RETURN;
    END IF;

    UPDATE "Process" SET "IsCanceled" = TRUE, "StatusId" = 8, "AtualizadoViaTrans" = TRUE WHERE "BatchId" = :batch_id;

    INSERT INTO "ProcessHist" ("BatchId", "EnviromentId", "StatusId", "Hist", "DateAdd", "UserName", "Machine", "EventType", "NumSeq")
    SELECT :batch_id, :enviroment_id, 8, 'Documento cancelado no SAP.', CURRENT_TIMESTAMP, CURRENT_USER, '', 110111,
           IFNULL(MAX("NumSeq"), 0) + 1
      FROM "ProcessHist" WHERE "BatchId" = :batch_id AND "EventType" = 110111;
END;
