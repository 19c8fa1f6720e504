-- Versão para o substituto do HANA (PostgreSQL) de GetProdAgro.hana.sql: dados agropecuários da NF-e (receituário de defensivo, guia de trânsito); padrão: nenhum.
CREATE OR REPLACE FUNCTION "GetProdAgro" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("NumeroReceituario" varchar(30), "CpfRespTec" varchar(11), "TipoGuia" varchar(1),
               "UfGuia" varchar(2), "SerieGuia" varchar(9), "NumeroGuia" varchar(9))
LANGUAGE plpgsql AS $$
BEGIN
    RETURN;
END;
$$;
