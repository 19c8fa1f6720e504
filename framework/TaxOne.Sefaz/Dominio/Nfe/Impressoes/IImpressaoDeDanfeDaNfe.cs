using System.IO;
using FastReport;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;

namespace TaxOne.Dominio.Nfe.Impressoes
{
    // Imprime a DANFE de uma NF-e/NFC-e com um leiaute FastReport (.frx).
    public interface IImpressaoDeDanfeDaNfe
    {
        string GerarDanfe(string caminho, MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao, bool ajustarDpiNoPdf);
        MemoryStream GerarPdf(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao);
        Report ObterReport(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao);
    }

    // Os conversores do XML autorizado da NF-e, por pacote de schemas (PL_009k_NT2023_001_v120, ...).
    public interface IConversoresDeXml
    {
        IConversorDeXml ObterConversorPara(string pacoteDeLiberacao);
    }

    public interface IConversorDeXml
    {
        NotaFiscalEletronica ObterNotaFiscalDoXmlAutorizado(string xml);
    }
}
