using System.Linq;
using System.Xml.Linq;
using InvoiceOne.DI.Importers.Xmls;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.CloudDfe
{
    /// <summary>
    /// Resolve estado fiscal lendo o cStat direto do XML armazenado no DocReceived.
    ///
    /// Usado quando o documento não tem cStat do SEFAZ: o primeiro elemento &lt;cStat&gt;
    /// do XML descompactado é mapeado pela escala do tipo de documento.
    /// </summary>
    public sealed class XmlFiscalStatusResolver : IXmlFiscalStatusResolver
    {
        public EstadoFiscalResolvido ResolverPorXml(DocReceived doc)
        {
            if (doc == null)
                return EstadoFiscalResolvido.SemFonte(EstadoFiscalParaCloud.Indeterminado, "Documento nulo.");

            var xml = ExtrairXmlDescompactado(doc);
            if (string.IsNullOrWhiteSpace(xml))
                return EstadoFiscalResolvido.SemFonte(
                    EstadoFiscalParaCloud.Indeterminado,
                    "Documento sem XML utilizável para análise fiscal.");

            XDocument xdoc;
            try { xdoc = XDocument.Parse(xml); }
            catch (System.Exception ex)
            {
                return EstadoFiscalResolvido.SemFonte(
                    EstadoFiscalParaCloud.Indeterminado,
                    "XML mal-formado: " + ex.Message);
            }

            return ResolverPorCStat(xdoc, doc.XmlTypeEnum);
        }

        private static string ExtrairXmlDescompactado(DocReceived doc)
        {
            // NFS-e: XmlFileNfse tem precedência; demais documentos usam XmlFile.
            if (doc.XmlFileNfse != null && doc.XmlFileNfse.Length > 0)
                return doc.XmlFileNfse.UnZipStr();
            if (doc.XmlFile != null && doc.XmlFile.Length > 0)
                return doc.XmlFile.UnZipStr();
            return string.Empty;
        }

        /// <summary>
        /// Lê o cStat do elemento &lt;cStat&gt; e roteia para o mapper correto pelo tipo de XML:
        /// NFS-e, família CT-e ou NF-e. cStat fora da tabela vira CStatDesconhecido.
        /// </summary>
        private static EstadoFiscalResolvido ResolverPorCStat(XDocument xdoc, XmlTypeEnum xmlType)
        {
            var cStat = ProcurarTextoElemento(xdoc, "cStat");
            if (string.IsNullOrWhiteSpace(cStat))
                return EstadoFiscalResolvido.SemFonte(
                    EstadoFiscalParaCloud.Indeterminado,
                    "XML sem TAG <cStat>.");

            cStat = cStat.Trim();

            EstadoFiscalParaCloud estado;
            string escala;

            if (xmlType == XmlTypeEnum.NfSe)
            {
                estado = EstadoFiscalParaCloudMapper.MapearCStatNfse(cStat);
                escala = "NFS-e";
            }
            else if (EstadoFiscalParaCloudMapper.EhFamiliaCte(xmlType))
            {
                estado = EstadoFiscalParaCloudMapper.MapearCStatCte(cStat);
                escala = "CT-e";
            }
            else
            {
                estado = EstadoFiscalParaCloudMapper.MapearCStatNfe(cStat);
                escala = "NF-e";
            }

            if (estado == EstadoFiscalParaCloud.Indeterminado)
                return EstadoFiscalResolvido.SemFonte(
                    EstadoFiscalParaCloud.CStatDesconhecido,
                    $"cStat '{cStat}' extraído do XML não está na tabela {escala}.");

            return EstadoFiscalResolvido.DeXmlEvidencia(estado, $"cStat={cStat} extraído do XML");
        }

        private static string ProcurarTextoElemento(XDocument xdoc, string localName)
        {
            var el = xdoc.Descendants()
                         .FirstOrDefault(e => string.Equals(e.Name.LocalName, localName, System.StringComparison.Ordinal));
            return el?.Value;
        }
    }
}
