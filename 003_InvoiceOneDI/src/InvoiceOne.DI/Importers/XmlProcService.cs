/*
 * Recognises XML documents and turns them into typed objects, either by trying each concrete
 * XmlTypeEnum type or, for NFSe, by a converter picked from an IBGE code. The general methods ask
 * XmlFactory for an IXml per enum value except Unknown and None, assign the string, and stop at
 * the first one whose IsValidXml passes. When no type accepts it, they fall back to the
 * import-layout service, which can convert the text into an Nfe400 document. Every path sets
 * XmlString before IsValidXml and calls Deserializer only after validation succeeds.
 */
using InvoiceOne.DI.Importers.LayoutDeImportacao;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.Xmls.NFSe;
using InvoiceOne.DI.Processes;
using System;
using System.Linq;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public class XmlProcService
    {
        private static readonly ILog Log = LogFactory.GetLog<XmlProcService>();

        /// <summary>
        /// One layout service per XmlProcService instance, shared by ExisteLayout and
        /// ObterPorLayout.
        /// </summary>
        readonly ServicoDoLayoutDeImportacao _servicoLayout = new ServicoDoLayoutDeImportacao();
        /// <summary>
        /// efetua a validacao apartir de uma string de xml
        /// </summary>
        public bool ValidarXmlPorArquivo(string xmlstring)
        {
            // Enum.GetValues yields values sorted by their underlying number, so when two types
            // accept the same string the lower-numbered one wins.
            foreach (XmlTypeEnum value in Enum.GetValues(typeof(XmlTypeEnum)))
            {
                if (value != XmlTypeEnum.Unknown && value != XmlTypeEnum.None)
                {
                    IXml xmlValido = XmlFactory.CreateBy(value);
                    xmlValido.XmlString = xmlstring;

                    if (xmlValido.IsValidXml())
                    {
                        return true;
                    }
                }
            }

            // The layout lookup runs only after every known type has rejected the string; an
            // exception there counts as false.
            if (this.ExisteLayout(xmlstring))
            {
                return true;
            }

            return false;
        }

        public bool IsXmlSuported(string fileName, string xmlstring = "")
        {
            // A non-empty xmlstring takes precedence and the file is not read; null or empty means
            // the file's contents are used.
            if (string.IsNullOrEmpty(xmlstring))
            {
                xmlstring = FileService.ReadWithEncoding(fileName);
            }

            foreach (XmlTypeEnum value in Enum.GetValues(typeof(XmlTypeEnum)))
            {
                if (value != XmlTypeEnum.Unknown && value != XmlTypeEnum.None)
                {
                    IXml xmlValido = XmlFactory.CreateBy(value);
                    xmlValido.XmlString = xmlstring;

                    if (xmlValido.IsValidXml())
                    {
                        return true;
                    }
                }
            }

            // Same decision as ValidarXmlPorArquivo, returning the layout result directly.
            return this.ExisteLayout(xmlstring);
        }

        public string GetAllRootTags()
        {
            string retornoTags = string.Empty;
            foreach (XmlTypeEnum value in Enum.GetValues(typeof(XmlTypeEnum)))
            {
                if (value != XmlTypeEnum.Unknown && value != XmlTypeEnum.None)
                {
                    IXml xmlValido = XmlFactory.CreateBy(value);
                    // Each tag is prefixed with ", ", so two types with tags A and B give ", A,
                    // B"; the result is empty only if no usable enum value exists.
                    retornoTags = retornoTags + ", " + xmlValido.RootTag;
                }
            }
            return retornoTags;
        }

        /// <summary>
        /// valida e converte em classe apartir de uma string de xml
        /// </summary>
        public IXml GetXml(string xmlString)
        {
            foreach (XmlTypeEnum value in Enum.GetValues(typeof(XmlTypeEnum)))
            {
                if (value != XmlTypeEnum.Unknown && value != XmlTypeEnum.None)
                {
                    var xmlValido = XmlFactory.CreateBy(value);
                    xmlValido.XmlString = xmlString;

                    if (xmlValido.IsValidXml())
                    {
                        // Only the first accepting type is deserialized, so the returned object
                        // already holds the parsed data.
                        xmlValido.Deserializer();
                        return xmlValido;
                    }
                }
            }

            // Yields null when neither a known type nor a layout matches.
            return ObterPorLayout(xmlString);
        }

        private IXml ObterPorLayout(string xmlstr)
        {
            if (!this.ExisteLayout(xmlstr))
            {
                return null;
            }

            // The layout output is always handled as NFe 4.00; CodigoLayout is copied so callers
            // can tell which layout produced it, and both properties are set before Deserializer
            // runs.
            var xml = _servicoLayout.ObterDadosConvertidos(xmlstr);
            var xmlValido = XmlFactory.CreateBy(XmlTypeEnum.Nfe400);
            xmlValido.XmlString = xml.Xml;
            xmlValido.CodigoLayout = xml.CodigoLayout;
            xmlValido.Deserializer();
            return xmlValido;
        }

        private bool ExisteLayout(string xmlstring)
        {
            // Any failure of the layout service is logged as Fatal and reported as "no layout", so
            // callers see an unsupported file instead of an exception.
            try
            {
                return _servicoLayout.ExisteLayout(xmlstring);
            } catch(Exception ex)
            {
                Log.Fatal("Erro: ", ex);
                return false;
            }
        }

        public IXmlNfse GetXmlNfse(string xmlString, int ibgeCode)
        {
            Log.DebugFormat("[XML] Verificando se arquivo de XML validado e convertendo em classe");
            // Must run before the factory call because it can replace the code that selects the
            // converter.
            ibgeCode = AjustarIbgeCodeCasoSejaAdn(xmlString, ibgeCode);
            var conversor = XmlNfseFactory.CreateBy(ibgeCode);
            conversor.XmlString = xmlString;

            if (!conversor.IsValidXml())
            {
                return null;
            }

            Log.DebugFormat("[XML] DESERIALIZANDO o XML");
            conversor.Deserializer();
            return conversor;
        }

        private int AjustarIbgeCodeCasoSejaAdn(string xmlString, int ibgeCode)
        {
            // Plain case-sensitive substring test: a document with <nDFSe> but no </infEvento>
            // maps to code 0, while one containing both keeps the caller's code. A null xmlString
            // throws here.
            if (xmlString.Contains("<nDFSe>") && !xmlString.Contains("</infEvento>"))
            {
                return 0;
            }

            return ibgeCode;
        }

        public IXmlNfseLote ObterXmlDoLoteNfse(string xmlString, int ibgeCode)
        {
            Log.DebugFormat("[XML] Verificando se o arquivo XML validado e convertendo em classe.");
            // CriarPorLote picks the converter for a lot document rather than a single NFSe.
            var conversor = XmlNfseFactory.CriarPorLote(ibgeCode);
            conversor.XmlString = xmlString;

            if (!conversor.IsValidXml())
            {
                return null;
            }

            Log.DebugFormat("[XML] DESERIALIZANDO O XML");
            conversor.Deserializer();
            return conversor;
        }

        public IXmlNfse ObterNfseEmitidaEmLote(string xmlString, int ibgeCode)
        {
            Log.DebugFormat("[XML] Verificando se arquivo de XML validado e convertendo em classe");
            // Returns the single-NFSe interface, but the converter is the one for notes emitted
            // inside a lot.
            var notasDoLote = XmlNfseFactory.ObterNfseEmitidaEmLote(ibgeCode);
            notasDoLote.XmlString = xmlString;

            if (!notasDoLote.IsValidXml())
            {
                return null;
            }

            Log.DebugFormat("[XML] DESERIALIZANDO o XML");
            notasDoLote.Deserializer();
            return notasDoLote;
        }

        public bool IsXmlNfseSuported(string fileName, int ibgeCode)
        {
            // Unlike IsXmlSuported there is no string override; the file is always read.
            var xmlString = FileService.ReadWithEncoding(fileName);
            var conversor = XmlNfseFactory.CreateBy(ibgeCode);

            // A null converter means the factory has no mapping for this IBGE code; that is logged
            // and treated as unsupported.
            if (conversor == null)
            {
                Log.Error($"C�digo IBGE {ibgeCode} da entidade configurada n�o corresponde ao XML");
                return false;
            }

            conversor.XmlString = xmlString;
            return conversor.IsValidXml();
        }

        public bool ValidarXmlNfsePorArquivo(string xmlString, int ibgeCode)
        {
            var conversor = XmlNfseFactory.CreateBy(ibgeCode);

            if (conversor == null)
            {
                Log.Error($"C�digo IBGE {ibgeCode} da entidade configurada n�o corresponde ao XML");
                return false;
            }

            conversor.XmlString = xmlString;
            return conversor.IsValidXml();
        }

        public string GetAllRootTagsNfse(int ibgeCode)
        {
            var retornoTags = string.Empty;

            var conversor = XmlNfseFactory.CreateBy(ibgeCode);
            // Prefixed with ", " to match the format of GetAllRootTags, even though only one tag
            // is ever added.
            retornoTags = retornoTags + ", " + conversor.RootTag;
            return retornoTags;
        }

        public bool SuportaXmlEmlote(string fileName, int ibgeCode)
        {
            var xmlString = FileService.ReadWithEncoding(fileName);
            var conversor = XmlNfseFactory.CriarPorLote(ibgeCode);
            conversor.XmlString = xmlString;

            return conversor.IsValidXml();
        }
    }
}
