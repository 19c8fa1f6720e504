namespace TaxOne.Dominio.Sbo.Empresas
{
    // Uma empresa do SAP Business One (o seu banco).
    public interface IEmpresaDoSap
    {
        string CompanyDb { get; }
    }

    // A empresa SAP à qual o programa está conectado.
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
    // O usuário do SAP com que o programa está conectado.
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
