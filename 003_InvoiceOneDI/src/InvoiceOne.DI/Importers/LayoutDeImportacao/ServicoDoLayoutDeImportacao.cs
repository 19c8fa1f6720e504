/*
 * Turns a service-invoice XML into the converter's XML by reading each field through paths set in
 * an import layout. Each public call strips namespace text from the input, loads it into the
 * shared _xmlDoc, picks a layout (ObterLayout) or takes the given one, then ObterXml builds a Nota
 * from helpers that all query _xmlDoc and passes it to ServicoDeConversorDeXml. An instance holds
 * one loaded document at a time, so every helper reads whichever document was loaded last. LoadXml
 * must therefore run before any Obter* helper.
 */
using InvoiceOne.DI.Importers.LayoutDeImportacao.Log;
using InvoiceOne.DI.Importers.Modelo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    public class ServicoDoLayoutDeImportacao
    {
        /// <summary>
        /// Converts with a layout chosen by the caller, skipping layout matching. The source XML is
        /// the layout's own stored Xml, turned into a string by UnZipStr.
        /// </summary>
        public DadoDaConversao TestarConversao(LayoutDeImportacaoDfe layout)
        {
            var xmlConvertido = layout.Xml.UnZipStr();

            xmlConvertido = RemoverNamespaces(xmlConvertido);

            // The private helpers never receive the document; they read _xmlDoc, so it must be
            // loaded before ObterXml runs.
            _xmlDoc.LoadXml(xmlConvertido);

            var xml = ObterXml(layout, xmlConvertido);

            return new DadoDaConversao() { IdLayout = layout.Id, CodigoLayout = layout.CodigoLayout, Xml = xml};
        }

        /// <summary>
        /// Picks the first active layout that matches the document and converts the document with
        /// it.
        /// </summary>
        public DadoDaConversao ObterDadosConvertidos(string xml)
        {
            var layouts = _servicoInfra.ObterLayouts(inativo: false);

            xml = RemoverNamespaces(xml);

            // ObterLayout calls LoadXml again with the same text, so the document it matches
            // against is the one converted below.
            _xmlDoc.LoadXml(xml);

            var layout = ObterLayout(xml, layouts);
            var xmlConvertido = ObterXml(layout, xml);

            return new DadoDaConversao() { IdLayout = layout.Id, CodigoLayout = layout.CodigoLayout, Xml = xmlConvertido };
        }

        /// <summary>
        /// The "Chave" field becomes both the Nota Id and the service verification code. Both
        /// service totals are read in decimal mode, so they come back as dot-decimal text without
        /// "R$".
        /// </summary>
        private string ObterXml(LayoutDeImportacaoDfe layout, string xml)
        {
            var codigoVerificacao = ObterValorDoXml(layout, "Chave");

            var nota = new Nota()
            {
                Id = codigoVerificacao,
                Prestador = ObterPrestador(layout),
                Tomador = ObterTomador(layout),
                Retencao = ObterRetencoes(layout),
                Protocolo = string.Empty,
                Servicos = ObterServicos(layout, codigoVerificacao),
                ValorServicos = ObterValorDoXml(layout, "ValorServicos", true),
                ValorDeducoes = ObterValorDoXml(layout, "ValorDeducoes", true),
                Xml = string.Empty,
                XmlAutorizado = xml,
                Modelo = layout.Modelo
            };

            // For multi-item layouts, item data only fills gaps: totals come from the items when
            // ValorServicos parses to zero, and code and description come from them only when the
            // service fields are empty.
            if (layout.MultiplosItens)
            {
                // ObterServicos always returns a one-element list, so this is the single service,
                // and changes to it land in nota.
                var servico = nota.Servicos.First();
                var item = ObterItens(layout);

                if (nota.ValorServicos.ParseDecimalXml() == 0)
                {
                    // Takes the sum of every item's ItemValorTotal from ObterItens, formatted by
                    // ParseToString with argument 4.
                    nota.ValorServicos = item.TotalDoItem.ParseToString(4);
                }

                if (String.IsNullOrEmpty(servico.itemListaServico))
                {
                    servico.itemListaServico = item.CodigoItem;
                }

                if (String.IsNullOrEmpty(servico.discriminacaoServico))
                {
                    servico.discriminacaoServico = item.DescricaoItem;
                }
            }

            // Only the Xml property of the converter's result is returned.
            return _servicoDeConversorDeXml.ConverterJson(nota).Xml;
        }

        /// <summary>
        /// Folds every item node into one ItemDfe. Code and description come from the first item,
        /// while quantity and total are summed over all items. The item count is set by
        /// TagItemPadrao, and each item field is then read by index from its own path's matches.
        /// Throws when TagItemPadrao matches nothing.
        /// </summary>
        private ItemDfe ObterItens(LayoutDeImportacaoDfe layout)
        {
            var itens = _xmlDoc.SelectNodes(layout.TagItemPadrao);

            if (itens is null || itens.Count == 0)
            {
                throw new Exception("Não encontrada a tag de itens configurada.");
            }

            var valorTotal = 0m;
            var quantidade = 0m;
            var codigoItem = string.Empty;
            var descricaoItem = string.Empty;

            for (int i = 0; i < itens.Count; i++)
            {                
                // If a field path matches fewer nodes than there are items, the later positions
                // come back empty or 0, because the node list indexer returns null when out of
                // range.
                var codigo = ObterValorDoXmlItem(layout, "ItemCodigo", i);
                var descricao = ObterValorDoXmlItem(layout, "ItemDescricao", i);

                if (i == 0)
                {
                    codigoItem = codigo;
                    descricaoItem = descricao;
                }

                quantidade += ObterValorDecimalDoXmlItem(layout, "ItemQuantidade", i);
                valorTotal += ObterValorDecimalDoXmlItem(layout, "ItemValorTotal", i);
            }

            return new ItemDfe() { CodigoItem = codigoItem, DescricaoItem = descricaoItem, QuantidadeDoItem = quantidade, TotalDoItem = valorTotal };
        }

        /// <summary>
        /// Returns the text of the index-th match of the field's path. Returns empty when the field
        /// is not configured or there is no such match. If a field name appears twice in the
        /// layout, the first entry wins.
        /// </summary>
        private string ObterValorDoXmlItem(LayoutDeImportacaoDfe layout, string nomeCampo, int index)
        {
            var campoDoLayout = layout.CamposDoLayoutDfe.Where(c => c.Campo == nomeCampo).FirstOrDefault();

            if (campoDoLayout is null)
            {
                return string.Empty;
            }

            return _xmlDoc.SelectNodes(campoDoLayout.Caminho)[index]?.InnerText ?? string.Empty;
        }

        /// <summary>
        /// Reads the index-th match of the field and parses it as a decimal. Returns 0 when the
        /// field is not configured.
        /// </summary>
        private decimal ObterValorDecimalDoXmlItem(LayoutDeImportacaoDfe layout, string nomeCampo, int index)
        {
            var campoDoLayout = layout.CamposDoLayoutDfe.Where(c => c.Campo == nomeCampo).FirstOrDefault();

            if (campoDoLayout is null)
            {
                return 0m;
            }

            var nodes = _xmlDoc.SelectNodes(campoDoLayout.Caminho);

            var valor = string.Empty;
            // Strips "R$" and trims before checking for separators. For example, "R$ 1.234,56"
            // becomes "1.234,56".
            var valorString = nodes[index]?.InnerText != null ? nodes[index]?.InnerText.SafeReplace("R$", "").SafeTrim() : string.Empty;

            // When both separators are present, the dot is read as a thousands mark and the comma
            // as the decimal mark: "1.234,56" becomes "1234.56". A lone comma becomes a dot
            // ("12,5" becomes "12.5"), and text with no comma passes through unchanged.
            if (valorString.Contains(".") && valorString.Contains(","))
            {
                valor = valorString.SafeReplace(".", "").SafeReplace(",", ".").SafeTrim();
            }
            else if (valorString.Contains(","))
            {
                valor = valorString.SafeReplace(",", ".").SafeTrim();
            }
            else
            {
                valor = valorString;
            }

            return valor.ParseDecimalXml();
        }

        /// <summary>
        /// Builds exactly one service, always with situacao "AUTORIZADA". itemListaServico falls
        /// back to the municipal taxation code when CodigoServico is blank or whitespace.
        /// </summary>
        private List<Servico> ObterServicos(LayoutDeImportacaoDfe layout, string codigoVerificacao)
        {
            var servicos = new List<Servico>();

            var itemListaServico = ObterValorDoXml(layout, "CodigoServico");
            var codigoTributacaoMunicipio = ObterValorDoXml(layout, "CodigoTributacaoMunicipio");

            var servico = new Servico()
            {
                rps = ObterRps(layout),
                nfse = ObterNfse(layout, codigoVerificacao),
                iss = ObterIss(layout),
                _id = codigoVerificacao,
                situacao = "AUTORIZADA",
                discriminacaoServico = ObterValorDoXml(layout, "DescricaoServicos"),
                codigoTributacaoMunicipio = codigoTributacaoMunicipio,
                itemListaServico = !String.IsNullOrWhiteSpace(itemListaServico) ? itemListaServico : codigoTributacaoMunicipio
            };

            servicos.Add(servico);

            return servicos;
        }

        /// <summary>
        /// Each ISS value is read in decimal mode, so "R$" and comma formats are normalised before
        /// ParseDecimalXml.
        /// </summary>
        private Iss ObterIss(LayoutDeImportacaoDfe layout)
        {
            return new Iss()
            {
                valor = ObterValorDoXml(layout, "ValorIss", true).ParseDecimalXml(),
                aliquota = ObterValorDoXml(layout, "AliquotaIss", true).ParseDecimalXml(),
                retido = ObterValorDoXml(layout, "IssRetido", true).ParseDecimalXml()
            };
        }

        /// <summary>
        /// DataEmissao fills both the NFS-e authorisation date here and the RPS issue date in
        /// ObterRps.
        /// </summary>
        private Nfse ObterNfse(LayoutDeImportacaoDfe layout, string codigoVerificacao)
        {
            return new Nfse()
            {
                numero = ObterValorDoXml(layout, "Numero"),
                dataAutorizacao = ObterValorDoXml(layout, "DataEmissao"),
                codigoVerificacao = codigoVerificacao
            };
        }

        private Rps ObterRps(LayoutDeImportacaoDfe layout)
        {
            return new Rps()
            {
                serie = ObterValorDoXml(layout, "Serie"),
                numero = ObterValorDoXml(layout, "Rps"),
                dataEmissao = ObterValorDoXml(layout, "DataEmissao")
            };
        }

        /// <summary>
        /// Every withholding field is read in decimal mode and then parsed to a decimal.
        /// </summary>
        private Retencao ObterRetencoes(LayoutDeImportacaoDfe layout)
        {
            return new Retencao()
            {
                pis = ObterValorDoXml(layout, "Pis", true).ParseDecimalXml(),
                cofins = ObterValorDoXml(layout, "Cofins", true).ParseDecimalXml(),
                inss = ObterValorDoXml(layout, "Inss", true).ParseDecimalXml(),
                ir = ObterValorDoXml(layout, "Ir", true).ParseDecimalXml(),
                csll = ObterValorDoXml(layout, "Csll", true).ParseDecimalXml()
            };
        }

        private Prestador ObterPrestador(LayoutDeImportacaoDfe layout)
        {
            return new Prestador()
            {
                endereco = ObterEndPrestador(layout),
                razaoSocial = ObterValorDoXml(layout, "PresRazaoSocial"),
                nomeFantasia = ObterValorDoXml(layout, "PresNomeFantasia"),
                cpfCnpj = ObterValorDoXml(layout, "PresCpfCnpj"),
                inscricaoMunicipal = ObterValorDoXml(layout, "PresIm"),
                inscricaoEstadual = ObterValorDoXml(layout, "PresIe")
            };
        }

        private Endereco ObterEndPrestador(LayoutDeImportacaoDfe layout)
        {
            return new Endereco()
            {
                endereco = ObterValorDoXml(layout, "EndPresLgr"),
                numero = ObterValorDoXml(layout, "EndPresNro"),
                complemento = ObterValorDoXml(layout, "EndPresCpl"),
                bairro = ObterValorDoXml(layout, "EndPresBairro"),
                codigoCidade = ObterValorDoXml(layout, "EndPresMunicipio"),
                cep = ObterValorDoXml(layout, "EndPresCep"),
                uf = ObterValorDoXml(layout, "EndPresUf")
            };
        }

        /// <summary>
        /// Email and telephone are never read from the XML; they are always empty.
        /// </summary>
        private Tomador ObterTomador(LayoutDeImportacaoDfe layout)
        {
            return new Tomador()
            {
                endereco = ObterEndTomador(layout),
                razaoSocial = ObterValorDoXml(layout, "TomRazaoSocial"),
                nomeFantasia = ObterValorDoXml(layout, "TomNomeFantasia"),
                cpfCnpj = ObterValorDoXml(layout, "TomCpfCnpj"),
                inscricaoMunicipal = ObterValorDoXml(layout, "TomIm"),
                inscricaoEstadual = ObterValorDoXml(layout, "TomIe"),
                email = String.Empty,
                telefone = String.Empty
            };
        }

        private Endereco ObterEndTomador(LayoutDeImportacaoDfe layout)
        {
            return new Endereco()
            {
                endereco = ObterValorDoXml(layout, "EndTomLgr"),
                numero = ObterValorDoXml(layout, "EndTomNro"),
                complemento = ObterValorDoXml(layout, "EndTomCpl"),
                bairro = ObterValorDoXml(layout, "EndTomBairro"),
                codigoCidade = ObterValorDoXml(layout, "EndTomMunicipio"),
                cep = ObterValorDoXml(layout, "EndTomCep"),
                uf = ObterValorDoXml(layout, "EndTomUf")
            };
        }

        /// <summary>
        /// Looks up the layout field by name and evaluates its path on _xmlDoc. Each matching node
        /// overwrites valor, so with several matches the last one wins. Returns empty when the
        /// field is not configured or its path matches nothing.
        /// </summary>
        private string ObterValorDoXml(LayoutDeImportacaoDfe layout, string nomeCampo, bool valorDecimal = false)
        {
            var valor = string.Empty;
            var campoDoLayout = layout.CamposDoLayoutDfe.Where(c => c.Campo == nomeCampo).FirstOrDefault();

            if (campoDoLayout is null)
            {
                return string.Empty;
            }

            var nodes = _xmlDoc.SelectNodes(campoDoLayout.Caminho);

            if(nodes != null && nodes.Count > 0)
            {                
                foreach (XmlNode node in nodes)
                {
                    if (valorDecimal)
                    {
                        // Writes the stripped text back into the node, which changes _xmlDoc.
                        // Later reads of the same node see the text without "R$".
                        node.InnerText = node.InnerText.SafeReplace("R$", "").SafeTrim();

                        // Uses the same separator rules as ObterValorDecimalDoXmlItem: "1.234,56"
                        // becomes "1234.56", "12,5" becomes "12.5", and anything else is kept as
                        // is.
                        if (node.InnerText.Contains(".") && node.InnerText.Contains(","))
                        {
                            valor = node.InnerText.SafeReplace(".", "").SafeReplace(",", ".").SafeTrim();
                        }
                        else if(node.InnerText.Contains(","))
                        {
                            valor = node.InnerText.SafeReplace(",", ".").SafeTrim();
                        }
                        else
                        {
                            valor = node.InnerText;
                        }
                        continue;
                    }
                    else if (node.InnerText.Contains(","))
                    {
                        valor = node.InnerText.SafeReplace(",", ".").SafeTrim();
                        valor = int.TryParse(valor, out int valorConvertidoEmInt) ? valorConvertidoEmInt.ToString() : node.InnerText;
                        continue;
                    }
                    else
                    {
                        valor = node.InnerText;
                        continue;
                    }
                }
            }

            return valor;
        }

        /// <summary>
        /// Reports whether any active layout matches the document. Any failure, including an XML
        /// parse error, is rethrown as a plain Exception whose message is prefixed with the
        /// original message.
        /// </summary>
        public bool ExisteLayout(string xml)
        {
            try
            {
                var layouts = _servicoInfra.ObterLayouts(inativo: false);

                xml = RemoverNamespaces(xml);

                var layout = ObterLayout(xml, layouts);

                return layout != null;
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao obter o layout configurado :: " + ex.Message);
            }            
        }

        /// <summary>
        /// Tries layouts in list order and returns the first match, so list order decides between
        /// layouts that match the same document. Returns null when no layout matches.
        /// </summary>
        private LayoutDeImportacaoDfe ObterLayout(string xml, List<LayoutDeImportacaoDfe> layouts)
        {
            _xmlDoc.LoadXml(xml);
            var existeNoLayout = true;
            foreach (var layout in layouts)
            {
                existeNoLayout = true;
                // GetByKey is called on each layout before its TagPadrao, municipalities and tags
                // are read.
                layout.GetByKey();

                // When TagPadrao is set but matches no node, the layout is skipped. When a matched
                // node's text, converted by To<int>, equals any municipality Ibge code, the layout
                // wins at once. If nodes exist but no code matches, the tag check below still
                // runs.
                if (!String.IsNullOrEmpty(layout.TagPadrao))
                {
                    var nodes = _xmlDoc.SelectNodes(layout.TagPadrao);

                    if(nodes != null && nodes.Count > 0)
                    {
                        foreach (XmlNode node in nodes)
                        {
                            var valor = node.InnerText;

                            if (layout.MunicipiosDoLayoutDfe.Any(c => c.Ibge == valor.To<int>()))
                            {
                                return layout;
                            }
                        }
                    }
                    else
                    {
                        existeNoLayout = false;
                        continue;
                    }
                }

                // Every path in TagsDoLayoutDfe must match at least one node. A layout with no
                // tags keeps existeNoLayout true from the start of the loop and is returned.
                foreach (var municipio in layout.TagsDoLayoutDfe)
                {
                    var nodes = _xmlDoc.SelectNodes(municipio.Tag);

                    if(nodes == null || nodes.Count == 0)
                    {
                        existeNoLayout = false;
                        break;
                    }
                    existeNoLayout = true;
                }

                if (existeNoLayout)
                {
                    return layout;
                }
            }

            return null;
        }

        /// <summary>
        /// Parses the document only to read the root element's namespace declarations, then removes
        /// them by plain text replacement. Declarations are grouped by prefix, with the default
        /// xmlns under an empty key, and only the first URI per prefix is used.
        /// </summary>
        private static string RemoverNamespaces(string xmlString)
        {
            var attributes = System.Xml.Linq.XDocument.Parse(xmlString)
                                 .Root
                                 .Attributes()
                                 .Where(a => a.IsNamespaceDeclaration);

            var uniqueNamespaces = attributes.GroupBy(a => a.Name.Namespace == System.Xml.Linq.XNamespace.None ? String.Empty : a.Name.LocalName, a => System.Xml.Linq.XNamespace.Get(a.Value))
                            .ToDictionary(g => g.Key, g => g.First());

            foreach (var attribute in uniqueNamespaces)
            {
                var oldNameSpace = String.IsNullOrWhiteSpace(attribute.Key) ? "xmlns" : $"xmlns:{attribute.Key}";

                // Removes only declarations written exactly as prefix="uri" with double quotes.
                // For a prefixed namespace, every "prefix:" occurrence anywhere in the text is
                // deleted, including inside element content and attribute values.
                xmlString = xmlString.Replace($"{oldNameSpace}=\"{attribute.Value}\"", String.Empty);
                if (!String.IsNullOrWhiteSpace(attribute.Key))
                    xmlString = xmlString.Replace($"{attribute.Key}:", String.Empty);
            }

            xmlString = RemoverNamespacesFixos(xmlString);

            // "ns4:" is removed unconditionally, whether or not the root declared it.
            xmlString = xmlString.Replace("ns4:", "");

            return xmlString;
        }

        /// <summary>
        /// Deletes a fixed set of namespace declarations by exact text, which also covers ones
        /// declared below the root. The last replacement rewrites one specific GerarNfseResposta
        /// opening tag to the bare element name.
        /// </summary>
        private static string RemoverNamespacesFixos(string xmlString)
        {
            xmlString = xmlString
                .Replace("xmlns:default=\"http://nfe.sjp.pr.gov.br/tipos_v03.xsd\"", "")
                .Replace("xmlns=\"http://nfe.sjp.pr.gov.br/tipos_v03.xsd\"", "")
                .Replace("xmlns=\"http://www.abrasf.org.br/nfse.xsd\"", "")
                .Replace("GerarNfseResposta xmlns=\"http//www.abrasf.org.br/nfse.xsd\"", "GerarNfseResposta");

            return xmlString;
        }

        /// <summary>
        /// Each instance creates its own infrastructure service and converter.
        /// </summary>
        private readonly ServicoDoLayoutDeImportacaoInfra _servicoInfra = new ServicoDoLayoutDeImportacaoInfra();
        private readonly ServicoDeConversorDeXml _servicoDeConversorDeXml = new ServicoDeConversorDeXml();
        /// <summary>
        /// Not readonly, but created once per instance and reloaded by every LoadXml call. It is
        /// the only place the helper methods read the document from.
        /// </summary>
        private XmlDocument _xmlDoc = new XmlDocument();
    }
}
