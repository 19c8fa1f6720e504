namespace TaxOne.Dominio.Contexto
{
    // Onde estão os bancos: o banco da empresa SAP e o próprio banco do add-on (BancoDoAddon).
    public interface IDbConnectionString
    {
        bool IsHana { get; }
        string Server { get; }
        string DbUser { get; }
        string DbPassword { get; }
        string CompanyDb { get; }
        string UserName { get; }
        bool AmbienteCloud { get; }
        string BancoDoAddon { get; }
    }
}
