-- Versão para o substituto do HANA (PostgreSQL) de GetCommentDoc.hana.sql: texto do documento para o infCpl da NF-e (padrão: as observações de abertura, Header).
CREATE OR REPLACE FUNCTION "GetCommentDoc" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("Comentario" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE format('SELECT COALESCE(T0."Header"::text, '''') FROM %I.%I T0 WHERE T0."DocEntry" = $1', pCompanyDb, 'O' || pTblSuffix) USING pDocEntry;
END;
$$;
