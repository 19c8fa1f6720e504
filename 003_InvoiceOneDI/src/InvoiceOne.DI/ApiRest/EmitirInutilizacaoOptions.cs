/*
 * Standalone options that do not derive from EmitirDfeOptions. They repeat its company,
 * environment and model fields and add a NumInicial to NumFinal range within one Ano and Serie,
 * plus Uf and Justificativa.
 */
namespace InvoiceOne.DI.ApiRest
{
    public class EmitirInutilizacaoOptions
    {
        public string CnpjDaEmpresa { get; set; }
        public EmitirDfeOptionsAmbiente Ambiente { get; set; }
        public string CodigoDoModelo { get; set; }
        public int Ano { get; set; }
        public int Serie { get; set; }
        public long NumInicial { get; set; }
        public long NumFinal { get; set; }
        public string Uf { get; set; }
        public string Justificativa { get; set; }
    }
}
