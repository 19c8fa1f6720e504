-- HANA stand-in (PostgreSQL) version of GetAutXml.hana.sql: CPF/CNPJ (separated by ';') allowed to download the XML (NF-e autXML); default: none.
CREATE OR REPLACE FUNCTION "GetAutXml" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("AutXml" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT ''::text;
END;
$$;
