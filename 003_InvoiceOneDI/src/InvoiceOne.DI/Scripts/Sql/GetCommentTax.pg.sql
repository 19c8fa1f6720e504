-- HANA stand-in (PostgreSQL) version of GetCommentTax.hana.sql: text of the document for the NF-e infAdFisco (default: none).
CREATE OR REPLACE FUNCTION "GetCommentTax" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("Comentario" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT ''::text;
END;
$$;
