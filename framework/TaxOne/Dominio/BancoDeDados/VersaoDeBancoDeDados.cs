using TaxOne.Dominio.Sbo.Empresas;

namespace TaxOne.Dominio.BancoDeDados
{
    // Major version of the database server of a SAP company ("16" = SQL Server 2022, "15" = 2019, ...).
    public class VersaoDeBancoDeDados
    {
        public string Codigo { get; set; }
    }

    public interface ITodasAsVersaoDoBancoDeDados
    {
        VersaoDeBancoDeDados Obter(IEmpresaDoSap empresaDoSap);
    }
}
