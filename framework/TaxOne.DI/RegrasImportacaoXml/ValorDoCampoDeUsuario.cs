namespace TaxOne.DI.RegrasImportacaoXml
{
    // valor de um campo de usuário do SAP (U_...) que uma regra de importação observa, do documento ou de uma das suas linhas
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
