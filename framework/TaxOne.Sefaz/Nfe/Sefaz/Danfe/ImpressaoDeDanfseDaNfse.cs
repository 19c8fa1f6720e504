using System.IO;
using FastReport;
using TaxOne.Dominio.Nfse.Impressao;
using TaxOne.Dominio.Nfse.Impressao.Nacional;

namespace TaxOne.Nfe.Sefaz.Danfe
{
    // DANFSe of a municipal NFS-e: the layout receives the parameters and the NFS-e.
    public class ImpressaoDeDanfseDaNfse
    {
        public string GerarDanfe(string caminho, MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao, bool ajustarDpiNoPdf)
        {
            return RelatorioDoFastReport.Gravar(caminho, ajustarDpiNoPdf, () => GerarPdf(layout, parametrosDeImpressao));
        }

        public MemoryStream GerarPdf(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao)
        {
            using (var report = ObterReport(layout, parametrosDeImpressao))
            {
                return RelatorioDoFastReport.ExportarPdf(report);
            }
        }

        public Report ObterReport(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao)
        {
            return RelatorioDoFastReport.Preparar(layout,
                "ParametrosDeImpressao", new[] { parametrosDeImpressao },
                "Nfse", new[] { parametrosDeImpressao.Nfse });
        }
    }

    // DANFSe of the national standard NFS-e (ADN): the layout receives the printing data.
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
            return RelatorioDoFastReport.Preparar(layout, "DadosDeImpressao", new[] { dadosDeImpressao });
        }
    }
}
