// Stand-in for the maker's licence client (LicenseControlLib) and its licence server, which can't be had here.
// It ALWAYS refuses: every check answers "not licensed" (VerificarCnpjValido returns false). There is no way to
// make it answer otherwise; licence checks stay in force. Only the members the first commit calls.
using LicenseControlLib.DataExtraction;
using LicenseControlLib.Repositorio;

namespace LicenseControlLib
{
    public class LicenseService
    {
        private static readonly LicenseService _instance = new LicenseService();

        private LicenseService()
        {
            AmbientDataCurrent = new DadosDoAmbiente();
            ConnectionString = new DbConnectionString();
        }

        public static LicenseService Instance => _instance;

        public DadosDoAmbiente AmbientDataCurrent { get; private set; }

        public DbConnectionString ConnectionString { get; private set; }

        public string DataBaseName { get; private set; }

        public void Init(string dataBaseName, string password, DadosDoAmbiente dadosDoAmbiente, DbConnectionString connectionString, object parametros)
        {
            DataBaseName = dataBaseName;
            AmbientDataCurrent = dadosDoAmbiente ?? AmbientDataCurrent;
            ConnectionString = connectionString ?? ConnectionString;
        }

        // The licence server of this stand-in never licenses a CPF/CNPJ.
        public bool VerificarCnpjValido(string cnpj)
        {
            return false;
        }

        public bool VerificarCnpjValido(string cnpj, string codigoIbge)
        {
            return false;
        }

        // The real client reads the SAP System Landscape Directory address from the company database; there is none here.
        public string ObterSLDLinkPeloBanco(DbConnectionString connectionString)
        {
            return string.Empty;
        }

        // The real client adds its licence screen under the given menu; the stand-in has no such screen.
        public void CreateMenu(object menuPai)
        {
        }
    }
}
