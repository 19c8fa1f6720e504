-- Versão para o substituto do HANA (PostgreSQL) do TransNoticeNfe.hana.sql (mesmas regras do TransNoticeNfe.sql).
-- db_name é o schema da empresa SAP; chamada a partir dele (SBO_SP_TransactionNotification), a função mantém o schema em que foi
-- criada (DBInvOne) para as suas próprias tabelas, como uma procedure do HANA faz.
CREATE OR REPLACE FUNCTION "TransNoticeNfe" (db_name text, object_type text, transaction_type text,
    num_of_cols_in_key int, list_of_key_cols_tab_del text, list_of_cols_val_tab_del text)
RETURNS void
LANGUAGE plpgsql SET search_path FROM CURRENT AS $$
DECLARE
    v_tbl text; v_obj_type int; v_doc_entry int; v_seq_code int; v_model text; v_canceled text; v_base_entry int;
    v_company_id int; v_enviroment_id int; v_layout_id int; v_emission_id int; v_provedor_id int; v_batch_id bigint;
BEGIN
    IF transaction_type NOT IN ('A', 'C') OR num_of_cols_in_key <> 1 OR list_of_cols_val_tab_del !~ '^[0-9]+$' THEN
        RETURN;
    END IF;
    v_tbl := CASE object_type
        WHEN '13' THEN 'OINV' WHEN '14' THEN 'ORIN' WHEN '15' THEN 'ODLN' WHEN '16' THEN 'ORDN'
        WHEN '18' THEN 'OPCH' WHEN '19' THEN 'ORPC' WHEN '20' THEN 'OPDN' WHEN '21' THEN 'ORPD'
        WHEN '59' THEN 'OIGN' WHEN '60' THEN 'OIGE' WHEN '67' THEN 'OWTR'
        WHEN '203' THEN 'ODPI' WHEN '204' THEN 'ODPO' ELSE NULL END;
    IF v_tbl IS NULL THEN
        RETURN;
    END IF;
    v_obj_type := object_type::int;
    v_doc_entry := list_of_cols_val_tab_del::int;

    EXECUTE format('SELECT MAX(T0."SeqCode"), MAX(M."NfmCode"), MAX(T0."CANCELED") FROM %I.%I T0 '
        || 'LEFT JOIN %I."ONFM" M ON M."AbsEntry" = T0."Model" WHERE T0."DocEntry" = $1', db_name, v_tbl, db_name)
        INTO v_seq_code, v_model, v_canceled USING v_doc_entry;
    IF v_model IS NULL OR v_model NOT IN ('55', '65') THEN
        RETURN;
    END IF;

    SELECT S."CompanyId", S."EnviromentId",
           CASE WHEN v_model = '65' THEN COALESCE(S."LayoutVersionNfceId", S."LayoutVersionId") ELSE S."LayoutVersionId" END,
           CASE WHEN v_model = '65' THEN S."EmissionTypeNfceId" ELSE S."EmissionTypeId" END,
           S."ProvedorSefazId"
      INTO v_company_id, v_enviroment_id, v_layout_id, v_emission_id, v_provedor_id
      FROM "SettingCompany" S
      JOIN "SettingCompanySeqCode" Q ON Q."CompanyId" = S."CompanyId"
     WHERE S."CompanyDb" = db_name AND Q."SeqCode" = v_seq_code
     LIMIT 1;
    IF NOT FOUND THEN
        RETURN;
    END IF;

    IF transaction_type = 'A' THEN
        -- o documento que o SAP inclui ao cancelar outro não é uma nova NF-e
        IF v_canceled = 'C' OR EXISTS (SELECT 1 FROM "Process"
            WHERE "CompanyId" = v_company_id AND "DocType" = v_obj_type AND "DocEntry" = v_doc_entry) THEN
            RETURN;
        END IF;
        v_batch_id := (v_company_id::text || v_obj_type::text || lpad(v_doc_entry::text, 10, '0'))::bigint;
        INSERT INTO "Process" ("BatchId", "CompanyId", "DocType", "DocEntry", "CreateDate", "StatusId", "IsManual",
                               "IsCanceled", "IsChargeBack", "IsDisabling", "IsExtemporaneous", "ModelId",
                               "LayoutVersionId", "LayoutVersion", "EmissionTypeId", "ProvedorSefazId",
                               "AtualizadoViaTrans", "NaoEnviarAutomaticamente")
        VALUES (v_batch_id, v_company_id, v_obj_type, v_doc_entry, CURRENT_TIMESTAMP, 1, FALSE,
                FALSE, FALSE, FALSE, FALSE, v_model,
                v_layout_id, CASE WHEN v_layout_id = 0 THEN '3.10' ELSE '4.00' END, v_emission_id, v_provedor_id,
                TRUE, FALSE);
        INSERT INTO "ProcessHist" ("BatchId", "EnviromentId", "StatusId", "Hist", "DateAdd", "UserName", "Machine", "EventType", "NumSeq")
        VALUES (v_batch_id, v_enviroment_id, 1, 'Documento incluído no SAP.', CURRENT_TIMESTAMP, CURRENT_USER, '', 3, 1);
        RETURN;
    END IF;

    -- cancelado no SAP: a chave pode ser o documento de cancelamento, cujas linhas apontam para o original
    IF v_canceled = 'C' THEN
        EXECUTE format('SELECT MAX("BaseEntry") FROM %I.%I WHERE "DocEntry" = $1 AND "BaseType" = $2', db_name, substr(v_tbl, 2, 3) || '1')
            INTO v_base_entry USING v_doc_entry, v_obj_type;
        IF v_base_entry IS NULL THEN
            RETURN;
        END IF;
        v_doc_entry := v_base_entry;
    END IF;

    SELECT COALESCE(MAX("BatchId"), 0) INTO v_batch_id FROM "Process"
     WHERE "CompanyId" = v_company_id AND "DocType" = v_obj_type AND "DocEntry" = v_doc_entry AND "StatusId" = 4;
    IF v_batch_id = 0 THEN
        RETURN;
    END IF;
    UPDATE "Process" SET "IsCanceled" = TRUE, "StatusId" = 8, "AtualizadoViaTrans" = TRUE WHERE "BatchId" = v_batch_id;
    INSERT INTO "ProcessHist" ("BatchId", "EnviromentId", "StatusId", "Hist", "DateAdd", "UserName", "Machine", "EventType", "NumSeq")
    SELECT v_batch_id, v_enviroment_id, 8, 'Documento cancelado no SAP.', CURRENT_TIMESTAMP, CURRENT_USER, '', 110111,
           COALESCE(MAX("NumSeq"), 0) + 1
      FROM "ProcessHist" WHERE "BatchId" = v_batch_id AND "EventType" = 110111;
END;
$$;
