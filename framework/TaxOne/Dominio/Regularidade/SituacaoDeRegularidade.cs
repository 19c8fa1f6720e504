namespace TaxOne.Dominio.Regularidade
{
    // A regularity provider's answer for a CNPJ: its registration situation (ATIVA, SUSPENSA, INAPTA, BAIXADA, NULA, ...).
    public class SituacaoDeRegularidade
    {
        public string Situacao { get; set; }
        public string Descricao { get; set; }
    }

    // The user fields of the SAP business partner (OCRD) that keep the providers' last answer (CUFD.AliasID; columns "U_" + alias).
    public static class CamposDeUsuarioDeRegularidade
    {
        public const string Tabela = "OCRD";
        public const string Situacao = "TX_RegSituacao";
        public const string Descricao = "TX_RegDescricao";
        public const string DataDaConsulta = "TX_RegDataConsulta";
        public static readonly string[] Todos = { Situacao, Descricao, DataDaConsulta };
    }
}
