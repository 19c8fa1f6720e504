using System.IO;
using FastReport;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;

namespace TaxOne.Dominio.Nfe.Impressoes
{
    // Prints the DANFE of an NF-e/NFC-e with a FastReport layout (.frx).
    public interface IImpressaoDeDanfeDaNfe
    {
        string GerarDanfe(string caminho, MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao, bool ajustarDpiNoPdf);
        MemoryStream GerarPdf(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao);
        Report ObterReport(MemoryStream layout, ParametrosDeImpressao parametrosDeImpressao);
    }

    // The converters of the authorised XML of the NF-e, by schema package (PL_009k_NT2023_001_v120, ...).
    public interface IConversoresDeXml
    {
        IConversorDeXml ObterConversorPara(string pacoteDeLiberacao);
    }

    public interface IConversorDeXml
    {
        NotaFiscalEletronica ObterNotaFiscalDoXmlAutorizado(string xml);
    }
}
