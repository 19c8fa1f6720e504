/*
 * Reads an authorized NF-e or NFC-e XML into NotaFiscalEletronica and its item lists so the DANFE
 * can print it. The factory returns the same converter for any schema package and only records the
 * package name. Preencher fills scalar properties by reflection: it splits each property name on
 * "_" and follows the parts down to a leaf element. Lista builds each repeated group from the
 * direct children of a parent element, fills each one with Preencher, and then lets a callback add
 * nested lists and special fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using TaxOne.Dominio.Nfe.Impressoes;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Sefaz;

namespace TaxOne.Nfe.Sefaz.Conversores
{
    public class ConversoresDeXml : IConversoresDeXml
    {
        /// <summary>
        /// The package name does not change how parsing is done. It is only copied into
        /// versaoSchema.
        /// </summary>
        public IConversorDeXml ObterConversorPara(string pacoteDeLiberacao)
        {
            // todo pacote de schemas da NF-e 4.00 (PL_009*, PL_010*) mantém o leiaute dos grupos impressos
            return new ConversorDeXmlDaNfeAutorizada(pacoteDeLiberacao);
        }
    }

    // Lê a NF-e/NFC-e autorizada (nfeProc, ou uma NFe sozinha) para o que a sua DANFE imprime. Os campos têm o nome
    // do seu lugar no XML (grupo_subgrupo_tag, ex. emit_enderEmit_xMun, imposto_icms00_vBC), então cada
    // um é preenchido a partir do elemento a que o seu nome leva; os grupos repetidos viram as listas.
    public class ConversorDeXmlDaNfeAutorizada : IConversorDeXml
    {
        /// <summary>
        /// Only properties of these types are filled. Lists, bools and other types are left as they
        /// are.
        /// </summary>
        private static readonly Type[] TiposPreenchidos = { typeof(string), typeof(DateTime), typeof(decimal), typeof(short), typeof(int), typeof(long), typeof(ulong) };
        private readonly string _pacoteDeLiberacao;

        public ConversorDeXmlDaNfeAutorizada(string pacoteDeLiberacao)
        {
            _pacoteDeLiberacao = pacoteDeLiberacao;
        }

        public NotaFiscalEletronica ObterNotaFiscalDoXmlAutorizado(string xml)
        {
            var raiz = XmlDaSefaz.ParaNamespaceDaSefaz(xml).DocumentElement;
            var infNFe = XmlDaSefaz.Elemento(raiz, "infNFe");
            var infAdic = XmlDaSefaz.Elemento(infNFe, "infAdic");
            var cana = XmlDaSefaz.Elemento(infNFe, "cana");
            // GetAttribute returns an empty string when the attribute is missing, so the fallback
            // only applies when there is no infNFe.
            var id = infNFe?.GetAttribute("Id") ?? string.Empty;

            var nota = Preencher(new NotaFiscalEletronica(), raiz);
            nota.Xml = xml;
            nota.XmlProc = xml;
            // For the same reason, "4.00" is used only when infNFe itself is missing.
            nota.versao = infNFe?.GetAttribute("versao") ?? "4.00";
            nota.versaoSchema = _pacoteDeLiberacao;
            // Example: Id "NFe123" gives the key "123". An Id without that prefix falls back to
            // the protocol key read by Preencher.
            nota.ChaveDeAcesso = id.StartsWith("NFe") ? id.Substring(3) : nota.infProt_chNFe;
            nota.Detalhes = Lista<DetalhesDaNotaFiscalEletronica>(infNFe, "det", (det, elemento) =>
            {
                var prod = XmlDaSefaz.Elemento(elemento, "prod");
                var icms = XmlDaSefaz.Elemento(elemento, "ICMS");
                // A missing or non-numeric nItem gives 0.
                int.TryParse(elemento.GetAttribute("nItem"), out var nItem);
                det.nItem = nItem;
                // Joins CST and CSOSN into the single field the DANFE prints.
                det.imposto_icms_CST = XmlDaSefaz.Valor(icms, "CST") + XmlDaSefaz.Valor(icms, "CSOSN");
                // Each DI item gets its own list of adi children.
                det.DadosDeImportadacaoDoProdutos = Lista<DadosDeImportadacaoDoProduto>(prod, "DI", (di, e) => di.Adicoes = Lista<AdicoesDaImportacaoDoProduto>(e, "adi"));
                det.DetalhesDeExportacao = Lista<DetalhesDeExportacao>(prod, "detExport");
                det.MedicamentosOuFarmaceuticos = Lista<MedicamentoOuFarmaceutico>(prod, "med");
                det.NomesDoValoresAduaneiros = Lista<NomeclaturaDoValorAduaneiro>(prod, "NVE");
                det.RastreabilidadesDoProduto = Lista<RastreabilidadeDoProduto>(prod, "rastro");
            });
            // When there is no cobr group, the list is empty, because Lista accepts a null parent.
            nota.Duplicatas = Lista<DadosDeDuplicatasDaNota>(XmlDaSefaz.Elemento(infNFe, "cobr"), "dup");
            nota.VolumeDoTransportes = Lista<VolumeDoTransporte>(XmlDaSefaz.Elemento(infNFe, "transp"), "vol", (vol, e) => vol.Lacres = Lista<LacreDoVolumeDoTransporte>(e, "lacres"));
            nota.ReboqueDoVeiculoDeTransportes = Lista<ReboqueDoVeiculoDeTransporte>(XmlDaSefaz.Elemento(infNFe, "transp"), "reboque");
            nota.DadosDosPagamentos = Lista<DadoDoPagamento>(XmlDaSefaz.Elemento(infNFe, "pag"), "detPag");
            nota.Referencias = Lista<InformacaoDaReferenciaDaNfe>(XmlDaSefaz.Elemento(infNFe, "ide"), "NFref", (referencia, e) =>
            {
                // Records which kind of reference the group holds by the name of its first child,
                // for example refNFe.
                referencia.NFref_choice = e.FirstChild?.LocalName;
                referencia.refNFe_chave = XmlDaSefaz.Valor(e, "refNFe");
                referencia.refCTE_chave = XmlDaSefaz.Valor(e, "refCTe");
            });
            nota.AutorizadosDownload = Lista<AutorizadoDownloadDaNota>(infNFe, "autXML");
            nota.ObservacoesDoContribuinte = Lista<ObservacaoDoContribuinte>(infAdic, "obsCont");
            nota.ObservacoesDoFisco = Lista<ObservacaoDoFisco>(infAdic, "obsFisco");
            nota.ProcessosReferenciados = Lista<ProcessoReferenciado>(infAdic, "procRef");
            nota.FornecimentoDiarioDeCana = Lista<FornecimentoDiarioDeCana>(cana, "forDia");
            nota.DeducoesDeAquisicaoDeCana = Lista<DeducaoDaAquisicaoDeCana>(cana, "deduc");
            return nota;
        }

        /// <summary>
        /// Matches only direct children, by exact local name. With a null parent, the result is an
        /// empty list. The callback runs after Preencher, so it can overwrite fields that Preencher
        /// set.
        /// </summary>
        private static List<T> Lista<T>(XmlElement pai, string nome, Action<T, XmlElement> completar = null) where T : new()
        {
            var lista = new List<T>();
            foreach (var elemento in pai == null ? new XmlElement[0] : pai.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == nome))
            {
                var item = Preencher(new T(), elemento);
                completar?.Invoke(item, elemento);
                lista.Add(item);
            }

            return lista;
        }

        /// <summary>
        /// Example: imposto_icms00_vBC finds "imposto", then "ICMS00" inside it (case is ignored),
        /// then vBC. The first part is cached per call, so sibling properties reuse the same group
        /// element. A property is set only when its path ends at an element with no child elements;
        /// a missing or non-leaf element leaves it untouched.
        /// </summary>
        private static T Preencher<T>(T objeto, XmlElement origem)
        {
            var grupos = new Dictionary<string, XmlElement>(StringComparer.OrdinalIgnoreCase);
            foreach (var propriedade in typeof(T).GetProperties().Where(p => p.CanWrite && TiposPreenchidos.Contains(p.PropertyType)))
            {
                var caminho = propriedade.Name.Split('_');
                if (!grupos.TryGetValue(caminho[0], out var elemento))
                {
                    elemento = Descendente(origem, caminho[0]);
                    grupos[caminho[0]] = elemento;
                }

                for (var i = 1; i < caminho.Length && elemento != null; i++)
                {
                    elemento = Descendente(elemento, caminho[i]);
                }

                if (elemento != null && !elemento.ChildNodes.OfType<XmlElement>().Any())
                {
                    propriedade.SetValue(objeto, Converter(elemento.InnerText, propriedade.PropertyType));
                }
            }

            return objeto;
        }

        private static XmlElement Descendente(XmlElement pai, string nome)
        {
            // An element whose own name matches is returned itself. This lets a property path
            // start with the name of the list item being filled.
            if (pai == null || string.Equals(pai.LocalName, nome, StringComparison.OrdinalIgnoreCase))
                return pai;
            // Otherwise returns the first descendant at any depth, in document order. When a tag
            // name appears in several groups, the first one wins.
            return pai.GetElementsByTagName("*").OfType<XmlElement>().FirstOrDefault(e => string.Equals(e.LocalName, nome, StringComparison.OrdinalIgnoreCase));
        }

        private static object Converter(string texto, Type tipo)
        {
            if (tipo == typeof(string))
                return texto;
            if (tipo == typeof(DateTime))
                return XmlDaSefaz.Data(texto);
            // Parses with the invariant culture, so the decimal separator is a dot. Text that
            // cannot be parsed becomes 0.
            decimal.TryParse(texto, NumberStyles.Any, CultureInfo.InvariantCulture, out var numero);
            // Integer types truncate the value, so "12.99" becomes 12 for an int.
            return tipo == typeof(decimal) ? numero : Convert.ChangeType(decimal.Truncate(numero), tipo, CultureInfo.InvariantCulture);
        }
    }
}
