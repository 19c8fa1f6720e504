using Nampula.DI;

namespace TaxOne.DI.Helpers
{
    public static class AuxiliarConexaoBanco
    {
        // SAP Business One Cloud Control Center (hosted): the add-on's tables live in the company database.
        public static bool EhBancoCCC(string pCompanyDb)
        {
            var parametros = Connection.Instance.ConnectionParameter;
            return parametros != null && parametros.IsHostedEnvironment;
        }
    }
}
