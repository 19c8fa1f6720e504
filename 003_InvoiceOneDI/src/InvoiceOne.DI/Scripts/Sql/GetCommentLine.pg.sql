-- HANA stand-in (PostgreSQL) version of GetCommentLine.hana.sql: text of a line for the NF-e infAdProd (default: the line's free text, FreeTxt).
CREATE OR REPLACE FUNCTION "GetCommentLine" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int, pLineNum int)
RETURNS TABLE ("Comentario" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE format('SELECT COALESCE(T1."FreeTxt"::text, '''') FROM %I.%I T1 WHERE T1."DocEntry" = $1 AND T1."LineNum" = $2', pCompanyDb, pTblSuffix || '1') USING pDocEntry, pLineNum;
END;
$$;
