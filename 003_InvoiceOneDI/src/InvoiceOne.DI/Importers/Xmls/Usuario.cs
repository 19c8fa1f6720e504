/*
 * Reads user-defined field values out of NF-e XML by configured XPath, and adapts generated CT-e
 * and NF-e classes to shared interfaces. CamposDeUsuarioDoXml strips root namespace declarations
 * and prefixes from the raw text and loads the result. It then renumbers every det element's nItem
 * attribute to its position. Finally it evaluates each field's XPath and pairs each matched node's
 * text with the item number of its nearest det ancestor. The other classes only read through to
 * the wrapped object; any setters they have discard what is assigned.
 */
using Nampula.DI.B1.Documents;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using TaxOne.Nfe.Sefaz;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class CamposDeUsuarioDoXml
    {
        /// <summary>
        /// Procura em todos os nós do XML o caminho informado, retornando o conteúdo de cada nó.
        /// </summary>
        /// <param name="xmlString"></param>
        /// <param name="nomeAndXPath"></param>
        /// <returns></returns>
        public List<Tuple<ReceiptSettingUserField, int, object>> ObterValoresDoCabecalho(string xmlString,
            List<ReceiptSettingUserField> nomeAndXPath)
        {
            xmlString = RemoverNamespaces(xmlString);

            var doc = new XmlDocument();
            doc.LoadXml(xmlString);
            SortDetNodes(doc);

            var linhas = new List<Tuple<ReceiptSettingUserField, int, object>>();

            // Not reset between fields or nodes: a match outside any det takes the item number of
            // the last det-bound match, or 0 if none came first.
            int itemLinha = 0;
            foreach (var linha in nomeAndXPath)
            {
                // Eh apenas o indicador de "item"
                if (linha.UserFieldName == "nNFDI")
                {
                    continue;
                }

                var nodeList = SelecionarNos(doc, linha);

                // Null means the field has no XPath; an empty list means nothing matched. Either
                // way the field adds no tuple.
                if (nodeList == null || nodeList.Count == 0)
                {
                    continue;
                }

                foreach (XmlNode node in nodeList)
                {
                    var detNode = GetDetNode(node);
                    if (detNode != null)
                    {
                        // SortDetNodes has already rewritten nItem, so this is the det's
                        // zero-based position: a match under the third det gives 2.
                        itemLinha = detNode.Attributes["nItem"].Value.To<int>();
                    }
                    // InnerText joins the text of all descendants, so an XPath that selects an
                    // element with children yields their concatenated text.
                    linhas.Add(new Tuple<ReceiptSettingUserField, int, object>(linha, itemLinha, node.InnerText));
                }
            }
            return linhas;
        }

        private static XmlNodeList SelecionarNos(XmlDocument doc, ReceiptSettingUserField campo)
        {
            // O caminho pode estar vazio caso o campo tenha sido inserido apenas por script,
            // como por exemplo IPI Unitario ou % Frete.
            var xpath = campo.XPath == null ? null : campo.XPath.Trim();
            if (string.IsNullOrEmpty(xpath))
            {
                return null;
            }

            try
            {
                // The document has lost its namespaces, so configured XPaths must use unprefixed
                // element names.
                return doc.SelectNodes(xpath);
            }
            catch (XPathException ex)
            {
                // Keeps the XPathException as inner exception and names the field, so the message
                // points to the setting to correct.
                throw new Exception(
                    $"O XPath [{campo.XPath}] configurado para o campo de usuário [{campo.UserFieldName}] é inválido.\nVerifique o cadastro em Configurações de Recebimento, aba Campos de Usuário.",
                    ex);
            }
        }

        private void SortDetNodes(XmlDocument doc)
        {
            // Tries the nfeProc-wrapped layout first, then a bare NFe root; if neither matches,
            // the list is empty and nothing is renumbered.
            var dets = doc.SelectNodes(@"/nfeProc/NFe/infNFe/det");
            if (dets.Count <= 0)
            {
                dets = doc.SelectNodes(@"/NFe/infNFe/det");
            }
            
            for (var i = 0; i < dets.Count; i++)
            {
                // A single det without nItem aborts the whole extraction, before any field is
                // read.
                if (dets?.Item(i)?.Attributes["nItem"]?.Value == null)
                {
                    throw new Exception("Atributo [nItem] não encontrado.\nVerifique a estrutura do XML.");
                }

                // Replaces the XML's own numbering with the loop index: items numbered 1, 2, 3
                // become 0, 1, 2, and gaps or repeats are flattened.
                dets.Item(i).Attributes["nItem"].Value = $"{i}";
            }
        }

        private XmlNode GetDetNode(XmlNode node)
        {
            // Starts from the parent, so a selected det is not its own match. Returns null once
            // the walk passes the document node, whose ParentNode is null.
            while (node != null)
            {
                node = node.ParentNode;

                if (node?.Name == "det")
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Remover namespaces pq o modo abaixo que anteriormente estava usando no código não funciona pra vários cenários.
        /// doc.SelectNodes(xpath, _namespaceManager); 
        /// Stackoverflow: "All methods of the XPathNavigator and XmlNode (SelectSingleNode(), SelectNodes(), Evaluate()), 
        /// when using XPath queries, will fail when querying an document with namespaces unless you set a namespace resolver, 
        /// because otherwise your queries would be ambigous. 
        /// If you don't expect any specific namespace, you should/could remove namespaces from the document first." 
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        private static String RemoverNamespaces(string xmlString)
        {
            // Parsed only to read the root's declarations. Removal happens on the original text,
            // so declarations on child elements are not collected.
            var doc = XDocument.Parse(xmlString);

            // Gera dic com os namespaces de cada tag.
            var namespaces = doc.Root
                .Attributes()
                .Where(a => a.IsNamespaceDeclaration)
                .GroupBy(a => a.Name.Namespace == XNamespace.None ? string.Empty : a.Name.LocalName,
                    a => XNamespace.Get(a.Value))
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var p in namespaces)
            {
                var emptyNamespace = string.IsNullOrWhiteSpace(p.Key);
                var ns = emptyNamespace ? "xmlns" : "xmlns:" + p.Key;
                // Matches only the exact form name="uri" with double quotes and no spaces around
                // the equals sign.
                xmlString = xmlString.Replace(string.Format("{0}=\"{1}\"", ns, p.Value), string.Empty);
                // For a prefixed namespace, every "prefix:" in the string is also deleted, so
                // p:tag becomes tag.
                if (!emptyNamespace)
                    xmlString = xmlString.Replace(p.Key + ":", string.Empty);
            }

            return xmlString;
        }
    }
    
    /// <summary>
    /// Gives the access key only when the wrapped object is exactly the CT-e NF-e reference type;
    /// any other document kind yields an empty string.
    /// </summary>
    public class Cte104InfDocXml : IXmlInfDoc
    {
        private object _cteInf;

        public Cte104InfDocXml(object cteInf)
        {
            _cteInf = cteInf;
        }
        public string KeyDocReferenced
        {
            get
            {
                if (_cteInf.GetType() == typeof(CTe.TCTeInfCteInfCTeNormInfDocInfNFe))
                {
                    return (_cteInf as CTe.TCTeInfCteInfCTeNormInfDocInfNFe).chave;
                }

                return string.Empty;
            }
            set { }
        }
    }

    public class Cte104VPrestXml : IXmlVPrest
    {
        private CTe.TCTeInfCteVPrest _vPrest;

        /// <summary>
        /// Leaves _vPrest null: ValueTotalPrest and ValueRec then throw on read, while Comp returns
        /// an empty array.
        /// </summary>
        public Cte104VPrestXml()
        {

        }

        public Cte104VPrestXml(CTe.TCTeInfCteVPrest vPrest)
        {
            _vPrest = vPrest;
        }

        public string ValueTotalPrest { get => _vPrest.vTPrest; set { } }
        public string ValueRec { get => _vPrest.vRec; set { } }
        public InfCteVPrestComp[] Comp
        {
            get
            {
                // Built fresh on every read, so editing the returned array does not touch the
                // wrapped CT-e data.
                List<InfCteVPrestComp> infCteVPrestComps = new List<InfCteVPrestComp>();

                if (_vPrest?.Comp != null && _vPrest.Comp.Any())
                    foreach (var item in _vPrest.Comp)
                        infCteVPrestComps.Add(new InfCteVPrestComp()
                        {
                            xNome = item.xNome,
                            vComp = item.vComp
                        });

                return infCteVPrestComps.ToArray();
            }
            set { }
        }
    }

    /// <summary>
    /// Nothing in the class assigns the private setters, so those properties keep their default
    /// values and only the two classification fields can be set from outside.
    /// </summary>
    public class Cte104XmlDetImpost : IXmlDetImposto
    {

        public string CstForIcms { get; private set; }

        public string CstForIpi { get; private set; }

        public string OrigemForIcms { get; private set; }

        public DocumentTaxAmount TaxForIcmsSt { get; private set; }

        public string cClassTrib { get; set; }

        public string cClassTribReg { get; set; }

        public DocumentTaxAmount TaxForIcms { get; private set; }

        public DocumentTaxAmount TaxForIpi { get; private set; }

        public decimal VFcpSt { get; private set; }
    }

    /// <summary>
    /// Exposes no installment data: every field is null.
    /// </summary>
    public class CteCobrancaXml : IXmlCobranca
    {
        public CteCobrancaXml()
        {

        }

        public string nDup => null;
        public string dVenc => null;
        public string vDup => null;
        public string vLiq => null;
    }

    public class InfCteVPrestComp
    {
        public string xNome { get; set; }

        public string vComp { get; set; }
    }

    /// <summary>
    /// Reads number, due date and amount from the NF-e duplicate; vLiq is always an empty string.
    /// </summary>
    internal class Nfe200CobXml : IXmlCobranca
    {
        private readonly Nfe200.ProcNfe.TNFeInfNFeCobrDup _dup;

        public Nfe200CobXml(Nfe200.ProcNfe.TNFeInfNFeCobrDup dup)
        {
            _dup = dup;
        }

        public string nDup { get => _dup.nDup; set { } }
        public string dVenc { get => _dup.dVenc; set { } }
        public string vDup { get => _dup.vDup; set { } }
        public string vLiq { get => string.Empty; set { } }
    }

    /// <summary>
    /// Each property converts on every read, so a malformed date or number fails when read, not
    /// when the wrapper is built; cProdANVISA is always empty.
    /// </summary>
    internal class Nfe200DetMed : IXmlDetMed
    {
        private readonly Nfe200.ProcNfe.TNFeInfNFeDetProdMed _prodMed;

        public Nfe200DetMed(Nfe200.ProcNfe.TNFeInfNFeDetProdMed prodMed)
        {
            _prodMed = prodMed;
        }

        public string cProdANVISA => string.Empty;
        public string nLote => _prodMed.nLote;
        public decimal qLote => _prodMed.qLote.ParseDecimalXml();
        public DateTime dFab => _prodMed.dFab.To<DateTime>();
        public DateTime dVal => _prodMed.dVal.To<DateTime>();
        public decimal vPMC => _prodMed.vPMC.ParseDecimalXml();
    }

    public class Nfe310CobXml : IXmlCobranca
    {
        private readonly Nfe310.TNFeInfNFeCobrDup _dup;
        private readonly string _vLiq;

        /// <summary>
        /// vLiq comes in separately from the duplicate and is returned unchanged.
        /// </summary>
        public Nfe310CobXml(Nfe310.TNFeInfNFeCobrDup dup, string vLiq)
        {
            _dup = dup;
            _vLiq = vLiq;
        }

        public string nDup { get => _dup.nDup; set { } }
        public string dVenc { get => _dup.dVenc; set { } }
        public string vDup { get => _dup.vDup; set { } }
        public string vLiq { get => _vLiq; set { } }
    }
}
