using TaxOne.Dominio.Sbo.Empresas;

namespace TaxOne.Dominio.BancoDeDados
{
    // Versão principal do servidor de banco de uma empresa SAP ("16" = SQL Server 2022, "15" = 2019, ...).
    public class VersaoDeBancoDeDados
    {
        public string Codigo { get; set; }
    }

    public interface ITodasAsVersaoDoBancoDeDados
    {
        VersaoDeBancoDeDados Obter(IEmpresaDoSap empresaDoSap);
    }
}
