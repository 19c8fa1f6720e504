namespace TaxOne.Dominio.Sbo.Empresas
{
    // A SAP Business One company (its database).
    public interface IEmpresaDoSap
    {
        string CompanyDb { get; }
    }

    // The SAP company the program is connected to.
    public interface IEmpresaDoSapConectada : IEmpresaDoSap
    {
        bool AmbienteCloud { get; }
        bool IsHana { get; }
    }

    public class EmpresaDoSapConectada : IEmpresaDoSapConectada
    {
        public EmpresaDoSapConectada(bool ambienteCloud, bool isHana)
        {
            AmbienteCloud = ambienteCloud;
            IsHana = isHana;
        }

        public string CompanyDb { get; set; }
        public bool AmbienteCloud { get; }
        public bool IsHana { get; }
    }
}

namespace TaxOne.Dominio.Sbo.Configuracoes
{
    // The SAP user the program is connected as.
    public interface IUsuarioDoSapConectado
    {
        int UserId { get; }
        string UserName { get; }
    }

    public class UsuarioDoSapConectado : IUsuarioDoSapConectado
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
    }
}
