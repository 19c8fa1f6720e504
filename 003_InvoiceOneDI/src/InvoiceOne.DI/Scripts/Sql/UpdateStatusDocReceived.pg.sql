-- Versão para o substituto do HANA (PostgreSQL) do UpdateStatusDocReceived.hana.sql (mesmas regras do UpdateStatusDocReceived.sql).
CREATE OR REPLACE FUNCTION "UpdateStatusDocReceived" (db_name text, object_type text, transaction_type text,
    num_of_cols_in_key int, list_of_key_cols_tab_del text, list_of_cols_val_tab_del text)
RETURNS void
LANGUAGE plpgsql SET search_path FROM CURRENT AS $$
DECLARE
    v_tbl text; v_doc_entry int; v_draft_key int; v_doc_num int;
BEGIN
    IF num_of_cols_in_key <> 1 OR list_of_cols_val_tab_del !~ '^[0-9]+$' THEN
        RETURN;
    END IF;
    v_doc_entry := list_of_cols_val_tab_del::int;

    IF object_type = '112' AND transaction_type = 'D' THEN
        UPDATE "DocReceived" SET "StatusId" = 3, "DocEntry" = NULL, "DocNum" = NULL, "IsDraft" = FALSE
         WHERE "IsDraft" = TRUE AND "DocEntry" = v_doc_entry
           AND "CompanyId" IN (SELECT "Id" FROM "CompanySource" WHERE "CompanyDb" = db_name);
        RETURN;
    END IF;
    IF transaction_type <> 'A' THEN
        RETURN;
    END IF;

    v_tbl := CASE object_type
        WHEN '13' THEN 'OINV' WHEN '14' THEN 'ORIN' WHEN '15' THEN 'ODLN' WHEN '16' THEN 'ORDN'
        WHEN '18' THEN 'OPCH' WHEN '19' THEN 'ORPC' WHEN '20' THEN 'OPDN' WHEN '21' THEN 'ORPD'
        WHEN '22' THEN 'OPOR' WHEN '204' THEN 'ODPO' ELSE NULL END;
    IF v_tbl IS NULL THEN
        RETURN;
    END IF;

    EXECUTE format('SELECT MAX("draftKey"), MAX("DocNum") FROM %I.%I WHERE "DocEntry" = $1', db_name, v_tbl)
        INTO v_draft_key, v_doc_num USING v_doc_entry;
    IF COALESCE(v_draft_key, 0) <= 0 THEN
        RETURN;
    END IF;

    UPDATE "DocReceived" SET "StatusId" = 4, "DocEntry" = v_doc_entry, "DocNum" = v_doc_num,
                             "DocTypeId" = object_type::int, "IsDraft" = FALSE, "DataDeLancamentoSap" = CURRENT_TIMESTAMP
     WHERE "IsDraft" = TRUE AND "DocEntry" = v_draft_key
       AND "CompanyId" IN (SELECT "Id" FROM "CompanySource" WHERE "CompanyDb" = db_name);
END;
$$;
