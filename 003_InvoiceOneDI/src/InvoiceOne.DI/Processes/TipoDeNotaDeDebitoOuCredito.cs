/*
 * Finds the first compressed input that decompresses to non-blank text, parses it as XML, and
 * copies the tpNFDebito and tpNFCredito values onto a Process. CarregarXml does the loading and
 * returns null rather than throwing on bad bytes or malformed XML; ReferenciaDeDocumentoNoXml uses
 * it as well. The two dictionaries map two-digit type codes to descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public static class TipoDeNotaDeDebitoOuCredito
    {
        private const string TagTipoDeNotaDeDebito = "tpNFDebito";
        private const string TagTipoDeNotaDeCredito = "tpNFCredito";

        /// <summary>
        /// The credit and debit tables reuse codes with different meanings. "01" is "Multa e juros"
        /// for credit but a cooperative credit transfer for debit, so a lookup must use the table
        /// that matches the tag the code came from.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> TiposDeNotaDeCredito =
            new Dictionary<string, string>
            {
                { "01", "Multa e juros" },
                { "02", "Apropriação de crédito presumido ZFM" },
                { "03", "Retorno por recusa na entrega ou por não localização" },
                { "04", "Redução de valores" },
                { "05", "Transferência de crédito na sucessão" },
                { "06", "Retorno por recusa parcial na entrega" }
            };

        public static readonly IReadOnlyDictionary<string, string> TiposDeNotaDeDebito =
            new Dictionary<string, string>
            {
                { "01", "Transferência de créditos para Cooperativas" },
                { "02", "Anulação de Crédito por Saídas Imunes/Isentas" },
                { "03", "Débitos de notas fiscais não processadas na apuração" },
                { "04", "Multa e juros" },
                { "05", "Transferência de crédito na sucessão" },
                { "06", "Pagamento antecipado" },
                { "07", "Perda em estoque (Perecimento,Perda,Furto,Roubo)" },
                { "08", "Desenquadramento do SN" },
                { "09", "Retorno por recusa parcial na entrega" }
            };

        /// <summary>
        /// When no document loads, returns without touching process, so earlier values stay.
        /// Otherwise both properties are overwritten, and a tag that is absent or blank sets its
        /// property to null.
        /// </summary>
        public static void PreencherPeloXml(Process process, params byte[][] xmlsCompactados)
        {
            var documento = CarregarXml(xmlsCompactados);
            if (documento == null) return;

            process.TipoDeNotaDeDebito = ObterValorDaTag(documento, TagTipoDeNotaDeDebito);
            process.TipoDeNotaDeCredito = ObterValorDaTag(documento, TagTipoDeNotaDeCredito);
        }

        internal static XmlDocument CarregarXml(params byte[][] xmlsCompactados)
        {
            // The query is lazy, so decompression stops at the first input that yields non-blank
            // text. Example: (null, corrupt bytes, valid bytes) skips the null, turns the corrupt
            // bytes into an empty string, and uses the third.
            var documentoCodificado = xmlsCompactados
                .Where(c => c != null && c.Length > 0)
                .Select(DescompactarSemFalhar)
                .FirstOrDefault(c => !string.IsNullOrWhiteSpace(c));

            if (string.IsNullOrWhiteSpace(documentoCodificado)) return null;

            var documento = new XmlDocument();

            try
            {
                // Only that first decompressed text is parsed. If it is not well-formed XML the
                // method returns null without trying later inputs.
                documento.LoadXml(documentoCodificado);
            }
            catch (XmlException)
            {
                return null;
            }

            return documento;
        }

        /// <summary>
        /// Any exception from UnZipStr becomes an empty string, which the whitespace filter in
        /// CarregarXml then skips.
        /// </summary>
        private static string DescompactarSemFalhar(byte[] xmlCompactado)
        {
            try
            {
                return xmlCompactado.UnZipStr();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ObterValorDaTag(XmlDocument documento, string tag)
        {
            // The "*" namespace matches the tag's local name in any namespace. Only the first
            // match is read, and trimming turns whitespace-only text into null.
            var valor = documento.GetElementsByTagName(tag, "*")
                .Cast<XmlNode>()
                .FirstOrDefault()?.InnerText?.Trim();

            return string.IsNullOrEmpty(valor) ? null : valor;
        }
    }
}
