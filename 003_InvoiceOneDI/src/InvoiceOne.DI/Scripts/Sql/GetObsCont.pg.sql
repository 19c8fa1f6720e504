-- Versão para o substituto do HANA (PostgreSQL) de GetObsCont.hana.sql: campos livres do contribuinte (obsCont da NF-e: xCampo/xTexto); padrão: nenhum.
CREATE OR REPLACE FUNCTION "GetObsCont" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("xCampo" varchar(20), "xTexto" varchar(60))
LANGUAGE plpgsql AS $$
BEGIN
    RETURN;
END;
$$;
