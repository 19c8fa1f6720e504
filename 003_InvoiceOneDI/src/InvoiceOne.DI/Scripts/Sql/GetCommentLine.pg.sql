-- Versão para o substituto do HANA (PostgreSQL) de GetCommentLine.hana.sql: texto de uma linha para o infAdProd da NF-e (padrão: o texto livre da linha, FreeTxt).
CREATE OR REPLACE FUNCTION "GetCommentLine" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int, pLineNum int)
RETURNS TABLE ("Comentario" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY EXECUTE format('SELECT COALESCE(T1."FreeTxt"::text, '''') FROM %I.%I T1 WHERE T1."DocEntry" = $1 AND T1."LineNum" = $2', pCompanyDb, pTblSuffix || '1') USING pDocEntry, pLineNum;
END;
$$;
