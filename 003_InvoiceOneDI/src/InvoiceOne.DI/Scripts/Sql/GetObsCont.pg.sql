-- HANA stand-in (PostgreSQL) version of GetObsCont.hana.sql: free fields of the taxpayer (NF-e obsCont: xCampo/xTexto); default: none.
CREATE OR REPLACE FUNCTION "GetObsCont" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("xCampo" varchar(20), "xTexto" varchar(60))
LANGUAGE plpgsql AS $$
BEGIN
    RETURN;
END;
$$;
