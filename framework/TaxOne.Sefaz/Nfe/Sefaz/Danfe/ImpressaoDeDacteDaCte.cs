/*
 * Renders a CT-e DACTE to a PDF file from a FastReport layout. The print parameters, the CT-e, its
 * value components and its originating documents are fed in as named data sources through
 * RelatorioDoFastReport.
 */
using System.IO;
using FastReport;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Sefaz.Impressao;
using TaxOne.Dominio.CTe.Sefaz.Impressao;

namespace TaxOne.Nfe.Sefaz.Danfe
{
    // DACTE do CT-e/CT-e OS: o leiaute recebe os parâmetros, o CT-e, seus componentes de valor e documentos.
    public class ImpressaoDeDacteDaCte : IImpressaoDeDacteDaCte
    {
        public string GerarDanfe(string caminho, MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao, bool ajustarDpiNoPdf)
        {
            // The report is built and disposed inside the callback, so the optional 96-DPI
            // override in Gravar covers both preparation and export.
            return RelatorioDoFastReport.Gravar(caminho, ajustarDpiNoPdf, () =>
            {
                using (var report = ObterReport(layout, parametrosDeImpressao))
                {
                    return RelatorioDoFastReport.ExportarPdf(report);
                }
            });
        }

        public Report ObterReport(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao)
        {
            var cte = parametrosDeImpressao.CTe;
            // These names must match the data sources in the .frx layout. A null collection
            // becomes an empty source, and a null CT-e throws here when its collections are read.
            return RelatorioDoFastReport.Preparar(layout,
                "ParametrosDeImpressao", new[] { parametrosDeImpressao },
                "CTe", new[] { cte },
                "Componentes", cte.Componentes,
                "DocumentosOriginarios", cte.DocumentosOriginarios);
        }
    }
}
