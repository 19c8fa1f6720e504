namespace TaxOne.Dominio.Regularidade
{
    // A resposta de um provedor de regularidade para um CNPJ: a sua situação cadastral (ATIVA, SUSPENSA, INAPTA, BAIXADA, NULA, ...).
    public class SituacaoDeRegularidade
    {
        public string Situacao { get; set; }
        public string Descricao { get; set; }
    }

    // Os campos de usuário do parceiro de negócios do SAP (OCRD) que guardam a última resposta dos provedores (CUFD.AliasID; colunas "U_" + alias).
    public static class CamposDeUsuarioDeRegularidade
    {
        public const string Tabela = "OCRD";
        public const string Situacao = "TX_RegSituacao";
        public const string Descricao = "TX_RegDescricao";
        public const string DataDaConsulta = "TX_RegDataConsulta";
        public static readonly string[] Todos = { Situacao, Descricao, DataDaConsulta };
    }
}
