/*
 * Holds the inputs of a DF-e query: the certificate plus fields for last NSU, CNPJ, municipality,
 * cStat, environment and version strings.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe.Modelo
{
    using System.Security.Cryptography.X509Certificates;

    public class RequisicaoDfe
    {
        public X509Certificate2 Certificate2 { get; set; }
        /// <summary>
        /// The only constructor takes the certificate; every other field is set afterwards.
        /// </summary>
        public RequisicaoDfe(X509Certificate2 certificate)
        {
            Certificate2 = certificate;
        }

        public int municipio { get; set; } 
        public string ultNSU { get; set; }
        public string CnpjConsulta { get; set; }
        public short cStat { get; set; }
        public short tpAmb { get; set; }
        public string versao { get; set; }
        public string versaoSchema { get; set; }
      
    }
}
