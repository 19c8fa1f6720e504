-- UpdateStatusDocReceived (schema DBInvOne), HANA: mesmas regras do UpdateStatusDocReceived.sql.
CREATE OR REPLACE PROCEDURE "UpdateStatusDocReceived" (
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
    DECLARE doc_entry INT;
    DECLARE draft_key INT;
    DECLARE doc_num INT;

    IF :num_of_cols_in_key <> 1 OR LENGTH(LTRIM(:list_of_cols_val_tab_del, '0123456789')) > 0 THEN
        RETURN;
    END IF;

    doc_entry := TO_INT(:list_of_cols_val_tab_del);

    IF :object_type = '112' AND :transaction_type = 'D' THEN
        UPDATE "DocReceived" SET "StatusId" = 3, "DocEntry" = NULL, "DocNum" = NULL, "IsDraft" = FALSE
         WHERE "IsDraft" = TRUE AND "DocEntry" = :doc_entry
           AND "CompanyId" IN (SELECT "Id" FROM "CompanySource" WHERE "CompanyDb" = :db_name);
        RETURN;
    END IF;

    IF :transaction_type <> 'A' THEN
        RETURN;
    END IF;

    tbl := CASE :object_type
        WHEN '13' THEN 'OINV' WHEN '14' THEN 'ORIN' WHEN '15' THEN 'ODLN' WHEN '16' THEN 'ORDN'
        WHEN '18' THEN 'OPCH' WHEN '19' THEN 'ORPC' WHEN '20' THEN 'OPDN' WHEN '21' THEN 'ORPD'
        WHEN '22' THEN 'OPOR' WHEN '204' THEN 'ODPO' ELSE NULL END;
    IF :tbl IS NULL THEN
        RETURN;
    END IF;

    EXEC 'SELECT MAX("draftKey"), MAX("DocNum") FROM "' || :db_name || '"."' || :tbl || '" WHERE "DocEntry" = ?'
      INTO draft_key, doc_num USING :doc_entry;

    IF IFNULL(:draft_key, 0) <= 0 THEN
        RETURN;
    END IF;

    UPDATE "DocReceived" SET "StatusId" = 4, "DocEntry" = :doc_entry, "DocNum" = :doc_num,
                             "DocTypeId" = TO_INT(:object_type), "IsDraft" = FALSE, "DataDeLancamentoSap" = CURRENT_TIMESTAMP
     WHERE "IsDraft" = TRUE AND "DocEntry" = :draft_key
       AND "CompanyId" IN (SELECT "Id" FROM "CompanySource" WHERE "CompanyDb" = :db_name);
END;
