/*
 * Renders the DANFE or DANFC-e from a FastReport layout, either to a file through GerarDanfe or to
 * an in-memory PDF through GerarPdf. Both go through ObterReport, which registers the print
 * parameters, the note, and its item, duplicate, volume and payment collections.
 */
using System.IO;
using FastReport;
using TaxOne.Dominio.Nfe.Impressoes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;

namespace TaxOne.Nfe.Sefaz.Danfe
{
    // DANFE (NF-e) e DANFC-e (NFC-e): o leiaute recebe os parâmetros de impressão, a nota e seus itens,
    // duplicatas, volumes e pagamentos como fontes de dados.
    public class ImpressaoDeDanfeDaNfe : IImpressaoDeDanfeDaNfe
    {
        public string GerarDanfe(string caminho, MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao, bool ajustarDpiNoPdf)
        {
            return RelatorioDoFastReport.Gravar(caminho, ajustarDpiNoPdf, () => GerarPdf(layout, parametrosDeImpressao));
        }

        public MemoryStream GerarPdf(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao)
        {
            // The report is disposed once it has been exported. The returned PDF stream is
            // separate from it and is positioned at zero.
            using (var report = ObterReport(layout, parametrosDeImpressao))
            {
                return RelatorioDoFastReport.ExportarPdf(report);
            }
        }

        public Report ObterReport(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao)
        {
            var nota = parametrosDeImpressao.NotaFiscalEletronica;
            // The source names must match the layout. A null collection is registered as an empty
            // source, while a null NotaFiscalEletronica throws when its collections are read.
            return RelatorioDoFastReport.Preparar(layout,
                "ParametrosDeImpressao", new[] { parametrosDeImpressao },
                "NotaFiscalEletronica", new[] { nota },
                "Detalhes", nota.Detalhes,
                "Duplicatas", nota.Duplicatas,
                "VolumeDoTransportes", nota.VolumeDoTransportes,
                "DadosDosPagamentos", nota.DadosDosPagamentos);
        }
    }
}
