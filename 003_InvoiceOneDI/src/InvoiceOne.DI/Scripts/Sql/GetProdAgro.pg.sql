-- HANA stand-in (PostgreSQL) version of GetProdAgro.hana.sql: agricultural data of the NF-e (defensive prescription, transit guide); default: none.
CREATE OR REPLACE FUNCTION "GetProdAgro" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("NumeroReceituario" varchar(30), "CpfRespTec" varchar(11), "TipoGuia" varchar(1),
               "UfGuia" varchar(2), "SerieGuia" varchar(9), "NumeroGuia" varchar(9))
LANGUAGE plpgsql AS $$
BEGIN
    RETURN;
END;
$$;
