-- HANA stand-in (PostgreSQL) version of GetCommentDoc.hana.sql: text of the document for the NF-e infCpl (default: the opening remarks, Header).
CREATE OR REPLACE FUNCTION "GetCommentDoc" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("Comentario" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE format('SELECT COALESCE(T0."Header"::text, '''') FROM %I.%I T0 WHERE T0."DocEntry" = $1', pCompanyDb, 'O' || pTblSuffix) USING pDocEntry;
END;
$$;
