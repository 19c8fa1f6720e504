using InvoiceOne.Tests.Infra;

namespace InvoiceOne.Tests.Import
{
    // PostgreSQL versions of DBInvOne's own HANA functions that the import calls (Scripts/Sql/*.hana.sql are SQLScript,
    // which the HANA stand-in can't run, so DBInvOne.Start leaves them out): the stand-in set-up lacks them.
    public static class FuncoesDoBancoDeTeste
    {
        public static void Criar()
        {
            BancoDeTeste.Iniciar();
            BancoDeTeste.Sql("CREATE OR REPLACE FUNCTION \"DBInvOne\".\"ReplaceCaracter\"(texto VARCHAR, chars VARCHAR, troca VARCHAR) " +
                "RETURNS VARCHAR LANGUAGE plpgsql AS $$ DECLARE i INT := 1; BEGIN " +
                "WHILE texto IS NOT NULL AND i <= LENGTH(chars) LOOP texto := REPLACE(texto, SUBSTRING(chars, i, 1), COALESCE(troca, '')); i := i + 1; END LOOP; " +
                "RETURN texto; END $$;");
        }
    }
}
