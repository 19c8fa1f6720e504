/*
 * The request is turned into a distDFeInt message by ObterXmlDaConsulta. Its cUFAutor, CNPJ or CPF
 * choice and query type decide the message content. LerRetorno walks a response, passing the
 * header values to one callback and each decompressed docZip to another. The parameters of those
 * callbacks line up with the properties of RetornoDistribuicaoDfe and ArquivoZipDaNfe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;

namespace TaxOne.Sefaz
{
    // Pedido da distribuição de DF-e (distDFeInt 1.01 para NF-e, 1.00 para CT-e) dos documentos de interesse de um CNPJ/CPF:
    // TipoDeConsulta = "dist_NSU" (a partir do ultNSU), "consNSU" (um NSU) ou "consChNFe" (uma chave).
    public class RequisicaoDaDistribuicaoDfe
    {
        public RequisicaoDaDistribuicaoDfe(X509Certificate2 certificado)
        {
            Certificado = certificado;
        }

        public X509Certificate2 Certificado { get; set; }
        public short cUFAutor { get; set; }
        /// <summary>
        /// Only the exact value "CPF" sends CPFInteressado. Any other value, including the default,
        /// sends CNPJInteressado.
        /// </summary>
        public string CnpjOrCpf { get; set; } = "CNPJ";
        public string CNPJInteressado { get; set; }
        public string CPFInteressado { get; set; }
        /// <summary>
        /// A value that ObterXmlDaConsulta does not recognize, or null, is treated like "dist_NSU".
        /// </summary>
        public string TipoDeConsulta { get; set; } = "dist_NSU";
        /// <summary>
        /// Sent with non-digits removed and left-padded with zeros to 15 characters.
        /// </summary>
        public string ultNSU { get; set; }
        public string NSU { get; set; }
        /// <summary>
        /// Also carries the CT-e key when the query is by key.
        /// </summary>
        public string chNFe { get; set; }
        public string versao { get; set; }
        public short cUF { get; set; }
        public short tpAmb { get; set; }
        public string versaoSchema { get; set; }
    }

    // Um documento da resposta da distribuição: NSU, schema e o XML descompactado (docZip é base64 de gzip).
    public class ArquivoZipDaNfe
    {
        public string NSU { get; set; }
        public string schema { get; set; }
        public string ArquivoDescompactado { get; set; }

        /// <summary>
        /// The text is decoded from base64, gunzipped and read as UTF-8. Bad base64 throws
        /// FormatException, and data that is not gzip makes GZipStream throw.
        /// </summary>
        public static string Descompactar(string base64)
        {
            using (var entrada = new MemoryStream(Convert.FromBase64String(base64)))
            using (var gzip = new GZipStream(entrada, CompressionMode.Decompress))
            using (var leitor = new StreamReader(gzip, Encoding.UTF8))
            {
                return leitor.ReadToEnd();
            }
        }
    }

    public class ArquivoZipDoCte : ArquivoZipDaNfe
    {
    }

    public class RetornoDistribuicaoDfe
    {
        public short tpAmb { get; set; }
        public string verAplic { get; set; }
        public short cStat { get; set; }
        public string xMotivo { get; set; }
        /// <summary>
        /// DateTime.MinValue when the response has no readable dhResp.
        /// </summary>
        public DateTime dhResp { get; set; }
        public string ultNSU { get; set; }
        public string maxNSU { get; set; }
        /// <summary>
        /// Starts empty, so it is never null even when the response has no documents.
        /// </summary>
        public List<ArquivoZipDaNfe> docZip { get; set; } = new List<ArquivoZipDaNfe>();
        public string XmlEnvio { get; set; }
        public string XmlRetorno { get; set; }
        public string url { get; set; }
    }

    public class RetornoDistribuicaoCte
    {
        public short tpAmb { get; set; }
        public string verAplic { get; set; }
        public short cStat { get; set; }
        public string xMotivo { get; set; }
        public DateTime dhResp { get; set; }
        public string ultNSU { get; set; }
        public string maxNSU { get; set; }
        public List<ArquivoZipDoCte> docZip { get; set; } = new List<ArquivoZipDoCte>();
        public string XmlEnvio { get; set; }
        public string XmlRetorno { get; set; }
        public string url { get; set; }
    }

    public static class DistribuicaoDfe
    {
        /// <summary>
        /// ns and versao come from the caller, so the same builder serves NF-e and CT-e. Children
        /// are added in the fixed order tpAmb, cUFAutor, CNPJ or CPF, then the query choice.
        /// </summary>
        public static XmlDocument ObterXmlDaConsulta(RequisicaoDaDistribuicaoDfe requisicao, string ns, string versao, string elementoDaChave)
        {
            var documento = new XmlDocument();
            var raiz = documento.CreateElement("distDFeInt", ns);
            raiz.SetAttribute("versao", versao);
            documento.AppendChild(raiz);
            XmlDaSefaz.Adicionar(raiz, "tpAmb", requisicao.tpAmb, ns);
            // Two-digit code, so 9 becomes "09" and 35 stays "35".
            XmlDaSefaz.Adicionar(raiz, "cUFAutor", requisicao.cUFAutor.ToString("D2"), ns);
            if (requisicao.CnpjOrCpf == "CPF")
                XmlDaSefaz.Adicionar(raiz, "CPF", requisicao.CPFInteressado, ns);
            else
                XmlDaSefaz.Adicionar(raiz, "CNPJ", requisicao.CNPJInteressado, ns);

            switch (requisicao.TipoDeConsulta)
            {
                case "consNSU":
                    // When NSU is null, ultNSU is used in its place.
                    XmlDaSefaz.Adicionar(XmlDaSefaz.Adicionar(raiz, "consNSU", null, ns), "NSU", Nsu(requisicao.NSU ?? requisicao.ultNSU), ns);
                    break;
                case "consChNFe":
                case "consChCTe":
                    // Both case labels give the same result, because the element names follow
                    // elementoDaChave. With "chCTe" the output is consChCTe/chCTe, and with any
                    // other value it is consChNFe plus that element.
                    XmlDaSefaz.Adicionar(XmlDaSefaz.Adicionar(raiz, elementoDaChave == "chCTe" ? "consChCTe" : "consChNFe", null, ns), elementoDaChave, requisicao.chNFe, ns);
                    break;
                default:
                    // Covers "dist_NSU", null and any unknown value.
                    XmlDaSefaz.Adicionar(XmlDaSefaz.Adicionar(raiz, "distNSU", null, ns), "ultNSU", Nsu(requisicao.ultNSU), ns);
                    break;
            }

            return documento;
        }

        /// <summary>
        /// Keeps only digits and pads them on the left to 15. For example "NSU 1234" becomes
        /// "000000000001234" and null becomes fifteen zeros. Longer input is not cut.
        /// </summary>
        private static string Nsu(string nsu)
        {
            var digitos = new string((nsu ?? string.Empty).Where(char.IsDigit).ToArray());
            return digitos.PadLeft(15, '0');
        }

        /// <summary>
        /// Each header field is the first descendant with that local name. A missing field arrives
        /// as an empty string, 0 or DateTime.MinValue.
        /// </summary>
        public static void LerRetorno(XmlElement retorno, Action<short, string, short, string, DateTime, string, string> cabecalho, Action<string, string, string> documento)
        {
            cabecalho(XmlDaSefaz.ValorShort(retorno, "tpAmb"), XmlDaSefaz.Valor(retorno, "verAplic"), XmlDaSefaz.ValorShort(retorno, "cStat"),
                XmlDaSefaz.Valor(retorno, "xMotivo"), XmlDaSefaz.ValorData(retorno, "dhResp"), XmlDaSefaz.Valor(retorno, "ultNSU"), XmlDaSefaz.Valor(retorno, "maxNSU"));
            // Every docZip at any depth is handled in document order. A decompression failure
            // stops the loop after the earlier documents have already been passed on.
            foreach (var doc in retorno.SelectNodes(".//*[local-name()='docZip']").OfType<XmlElement>())
            {
                documento(doc.GetAttribute("NSU"), doc.GetAttribute("schema"), ArquivoZipDaNfe.Descompactar(doc.InnerText));
            }
        }
    }
}
