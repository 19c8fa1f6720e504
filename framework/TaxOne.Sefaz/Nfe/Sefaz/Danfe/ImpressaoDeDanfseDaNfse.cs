/*
 * Renders municipal and national NFS-e documents from FastReport layouts into PDFs. The municipal
 * class can also write the file through Gravar, with the optional 96-DPI setting, while the
 * national one only returns the PDF stream. Both leave loading, data registration and preparation
 * to RelatorioDoFastReport.
 */
using System.IO;
using FastReport;
using TaxOne.Dominio.Nfse.Impressao;
using TaxOne.Dominio.Nfse.Impressao.Nacional;

namespace TaxOne.Nfe.Sefaz.Danfe
{
    // DANFSe de uma NFS-e municipal: o leiaute recebe os parâmetros e a NFS-e.
    public class ImpressaoDeDanfseDaNfse
    {
        public string GerarDanfe(string caminho, MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao, bool ajustarDpiNoPdf)
        {
            return RelatorioDoFastReport.Gravar(caminho, ajustarDpiNoPdf, () => GerarPdf(layout, parametrosDeImpressao));
        }

        public MemoryStream GerarPdf(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao)
        {
            // Disposing the report after export leaves the returned stream usable, rewound to its
            // start.
            using (var report = ObterReport(layout, parametrosDeImpressao))
            {
                return RelatorioDoFastReport.ExportarPdf(report);
            }
        }

        public Report ObterReport(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao)
        {
            // Each value is wrapped in a one-element array because Preparar casts every data item
            // to IEnumerable.
            return RelatorioDoFastReport.Preparar(layout,
                "ParametrosDeImpressao", new[] { parametrosDeImpressao },
                "Nfse", new[] { parametrosDeImpressao.Nfse });
        }
    }

    // DANFSe da NFS-e do padrão nacional (ADN): o leiaute recebe os dados de impressão.
    public class ImpressaoDoDanfseNacional
    {
        public MemoryStream GerarPdf(MemoryStream layout, DadosDeImpressaoNacional dadosDeImpressao)
        {
            using (var report = ObterReport(layout, dadosDeImpressao))
            {
                return RelatorioDoFastReport.ExportarPdf(report);
            }
        }

        public Report ObterReport(MemoryStream layout, DadosDeImpressaoNacional dadosDeImpressao)
        {
            // The layout sees a single source named DadosDeImpressao that holds one item.
            return RelatorioDoFastReport.Preparar(layout, "DadosDeImpressao", new[] { dadosDeImpressao });
        }
    }
}
