-- Versão para o substituto do HANA (PostgreSQL) de GetCommentTax.hana.sql: texto do documento para o infAdFisco da NF-e (padrão: nenhum).
CREATE OR REPLACE FUNCTION "GetCommentTax" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("Comentario" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT ''::text;
END;
$$;
