using Nampula.DI;

namespace TaxOne.DI.Helpers
{
    public static class AuxiliarConexaoBanco
    {
        // SAP Business One Cloud Control Center (hospedado): as tabelas do add-on ficam no banco da empresa.
        public static bool EhBancoCCC(string pCompanyDb)
        {
            var parametros = Connection.Instance.ConnectionParameter;
            return parametros != null && parametros.IsHostedEnvironment;
        }
    }
}
