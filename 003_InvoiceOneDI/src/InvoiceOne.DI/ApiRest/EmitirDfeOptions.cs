/*
 * Request options holding a company identifier, environment, model code, layout and XML payload,
 * plus a flag, a CompanySource and an X509 certificate. Three option types in this folder inherit
 * from it and add year, series and number fields.
 */
using InvoiceOne.DI.Companies;
using System.Security.Cryptography.X509Certificates;

namespace InvoiceOne.DI.ApiRest
{
    public class EmitirDfeOptions
    {
        public string CnpjDaEmpresa { get; set; }
        public EmitirDfeOptionsAmbiente Ambiente { get; set; }
        public string CodigoDoModelo { get; set; }
        public EmitirDfeOptionsLayout Layout { get; set; }
        public string XmlDaNfe { get; set; }

        public bool HabilitarApiDoSapBTP { get; set; }
        public CompanySource Empresa { get; set; }
        public X509Certificate2 Certificado { get; set; }
    }
}
