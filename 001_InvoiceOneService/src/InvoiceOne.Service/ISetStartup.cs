using TaxOne.Dominio.ConfiguracoesGerais.Entidades;

namespace InvoiceOne.Service
{
    /// <summary>Liga, para os serviços do TaxOne, a empresa SAP, seu usuário e a conexão com o banco (Program.SetStartup).</summary>
    public interface ISetStartup
    {
        void Start(string databaseName, int userId, string userName, Entidade entidade);

        void SetConnectionString(string databaseName);
    }
}
