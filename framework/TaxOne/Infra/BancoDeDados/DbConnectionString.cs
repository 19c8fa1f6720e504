using TaxOne.Dominio.Contexto;

namespace TaxOne.Infra.BancoDeDados
{
    public class DbConnectionString : IDbConnectionString
    {
        public bool IsHana { get; set; }
        public string Server { get; set; }
        public string DbUser { get; set; }
        public string DbPassword { get; set; }
        public string CompanyDb { get; set; }
        public string UserName { get; set; }
        public bool AmbienteCloud { get; set; }
        public string BancoDoAddon { get; set; }
    }

    // A empresa da DI do SAP aberta pelas telas (ou pelo serviço) para a empresa atual.
    public interface ISboCompanyFromTelas
    {
        SAPbobsCOM.ICompany Company { get; }
    }
}
