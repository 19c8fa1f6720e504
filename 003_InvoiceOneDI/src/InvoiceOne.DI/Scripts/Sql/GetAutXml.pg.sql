-- Versão para o substituto do HANA (PostgreSQL) de GetAutXml.hana.sql: CPF/CNPJ (separados por ';') autorizados a baixar o XML (autXML da NF-e); padrão: nenhum.
CREATE OR REPLACE FUNCTION "GetAutXml" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("AutXml" text)
LANGUAGE plpgsql AS $$
BEGIN
    RETURN QUERY SELECT ''::text;
END;
$$;
