-- Versão para o substituto do HANA (PostgreSQL) de GetProcRef.hana.sql: processos referenciados (procRef da NF-e: nProc, indProc); padrão: nenhum.
CREATE OR REPLACE FUNCTION "GetProcRef" (pCompanyDb text, pObjId int, pTblSuffix text, pDocEntry int)
RETURNS TABLE ("nProc" varchar(60), "indProc" varchar(1))
LANGUAGE plpgsql AS $$
BEGIN
    RETURN;
END;
$$;
