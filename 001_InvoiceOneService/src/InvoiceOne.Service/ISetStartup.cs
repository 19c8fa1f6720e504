using TaxOne.Dominio.ConfiguracoesGerais.Entidades;

namespace InvoiceOne.Service
{
    /// <summary>Binds, for the TaxOne services, the SAP company, its user and the database connection (Program.SetStartup).</summary>
    public interface ISetStartup
    {
        void Start(string databaseName, int userId, string userName, Entidade entidade);

        void SetConnectionString(string databaseName);
    }
}
