namespace TaxOne.DI.RegrasImportacaoXml
{
    // value of a SAP user field (U_...) that an import rule looks at, from the document or from one of its lines
    public abstract class ValorDoCampoDeUsuario
    {
        protected ValorDoCampoDeUsuario(string pNome, string pValor)
        {
            Nome = pNome;
            Valor = pValor;
        }

        public string Nome { get; }
        public string Valor { get; }
    }

    public class ValorDoCampoDeUsuarioDoDocumento : ValorDoCampoDeUsuario
    {
        public ValorDoCampoDeUsuarioDoDocumento(string pNome, string pValor) : base(pNome, pValor)
        { }
    }

    public class ValorDoCampoDeUsuarioDaLinhaDoDocumento : ValorDoCampoDeUsuario
    {
        public ValorDoCampoDeUsuarioDaLinhaDoDocumento(string pNome, string pValor) : base(pNome, pValor)
        { }
    }
}
