-- HANA stand-in (PostgreSQL) version of GetProcRef.hana.sql: referenced processes (NF-e procRef: nProc, indProc); default: none.
CREATE OR REPLACE FUNCTION "GetProcRef" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("nProc" varchar(60), "indProc" varchar(1))
LANGUAGE plpgsql AS $$
BEGIN
    RETURN;
END;
$$;
