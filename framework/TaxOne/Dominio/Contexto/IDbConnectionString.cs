namespace TaxOne.Dominio.Contexto
{
    // Where the databases are: the SAP company database and the add-on's own database (BancoDoAddon).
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
