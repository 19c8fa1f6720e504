/*
 * Reads an NFS-e event XML document and exposes its access key and a readable event name. The
 * caller sets XmlString first. IsValidXml strips namespaces from that text and loads it into the
 * shared _xDoc to check for the evento and infEvento elements. Deserializer separately strips
 * namespaces, turns non-breaking spaces into ordinary spaces, and drops xDesc children of event
 * elements. It then builds the TCEvento held in _nfse. ChaveNfse and TipoDoEvento read only from
 * _nfse, so they give meaningful results only after Deserializer has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Xmls.NFSe.Nacional
{
    public class EventoNacional : IXmlNfse
    {
        /// <summary>
        /// A single static log shared by every instance; messages from different documents are told
        /// apart by the object or XML text passed into each format call.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("EventoNacional");

        /// <summary>
        /// Reused by every IsValidXml call, each LoadXml replacing the previous content;
        /// Deserializer parses through its own path and never reads this document.
        /// </summary>
        private readonly XmlDocument _xDoc = new XmlDocument();

        /// <summary>
        /// Stays null until Deserializer completes, and is replaced on each successful call.
        /// </summary>
        private TCEvento _nfse;

        private string _xmlString;
        /// <summary>
        /// Fixed identifiers; RootTag names the same infEvento element that IsValidXml requires and
        /// that ChaveNfse and TipoDoEvento navigate through.
        /// </summary>
        public XmlTypeEnum XmlType => XmlTypeEnum.EventNfe;
        public string RootTag => "infEvento";


        public string XmlString
        {
            get => _xmlString;
            // Whatever is assigned is passed through ConvertNullCharacterToEmpty before storage,
            // so later reads and both parsing paths see the converted text rather than the raw
            // value.
            set => _xmlString = value.ConvertNullCharacterToEmpty();
        }


        public string ChaveNfse
        {
            // Walks infEvento, pedRegEvento and infPedReg with no null checks, so it throws
            // NullReferenceException when Deserializer has not run or any level of that path is
            // absent.
            get => _nfse.infEvento.pedRegEvento.infPedReg.chNFSe;
            set { }
        }

        public string TipoDoEvento
        {
            get
            {
                // The catch covers every failure on the way: a null _nfse, a missing level of the
                // path, or a null Item1 making GetType throw inside ObterNomeEvento. All of these
                // yield the same cancellation name that ObterNomeEvento uses for unknown types.
                try
                {
                    return ObterNomeEvento(_nfse.infEvento.pedRegEvento.infPedReg.Item1);
                }
                catch (Exception)
                {
                    return "Cancelamento de NFS-e";
                }
            }
            set { }
        }

        public string CpfCnpjPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string IePrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string CidadePrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string NumeroNfse
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string SerieNfse
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public DateTime DataNfse
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string HoraNfse
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorTotal
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorDesconto
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorIr
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorInss
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorContribuicaoSocial
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorRps
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorPis
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorCofins
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorCsll
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string Observacao
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string TipoIdentificacaoTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string CpfCnpjTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string IeTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string RazaoSocialTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        public string NomeFantasiaTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        public string LogradouroTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string EmailTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string ComplementoTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string PontoReferenciaTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string BairroTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string CidadeTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string CepTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        public string DddComercialTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string TelefoneComercialTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string DddResidencialTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string TelefoneResidencialTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string DddFaxTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string FaxTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public decimal ValorReembolsado { get; set; }

        public IXmlItem[] Items
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string SubStr
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string LocalPrestacao
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string InscricaoMunicipalPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string RazaoSocialPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }
        public string NomeFantasiaPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string TelefonePrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string PaisPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string UfPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string CodigoIbgePrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string BairroPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string CepPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string ComplementoPrestador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string SimplesNacionalPrestador { get; set; }

        public string SimplesNacionalTomador { get; set; }

        public string LougradoroNumeroTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public string UfTomador
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public void Deserializer()
        {
            Log.DebugFormat("[INICIO] DESERIALIZANDO {0}", this);
            // The steps run in a fixed order: namespaces are removed first, then spaces are
            // normalized, then xDesc elements are removed, and only then is the text turned into a
            // TCEvento.
            string nfse = XmlString.RemoverNameSpaces();
            // Replaces each U+00A0 with an ordinary space, so the text handed to the XML parser
            // and to GetObject carries plain spaces in its content.
            nfse = nfse.Replace("\u00A0", " ");
            // For example, an xDesc directly inside an element named e101101 is removed before
            // deserialization, while an xDesc under any other parent survives into the text given
            // to GetObject.
            nfse = IgnorarDescricaoDosEventos(nfse);

            // There is no try here. If GetObject throws, the exception reaches the caller and
            // _nfse keeps whatever value it held before.
            _nfse = nfse.GetObject<TCEvento>();
            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);

        }

        /// <summary>
        /// Returns true only when the namespace-stripped text parses and contains both required
        /// elements; any exception while stripping or loading is logged and turned into false.
        /// </summary>
        public bool IsValidXml()
        {
            try
            {
                Log.DebugFormat("Lendo XML Document : {0}", this);
                string xml = XmlString.RemoverNameSpaces();
                _xDoc.LoadXml(xml);
                // Each tag is counted anywhere in the tree and matched by its qualified name, so
                // the check does not require infEvento to sit inside evento.
                return _xDoc.GetElementsByTagName("evento").Count > 0 && _xDoc.GetElementsByTagName("infEvento").Count > 0;
            }
            catch (Exception ex)
            {
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: " + ex.Message, ex);
                return false;
            }
        }

        public string ObterXml()
        {
            return string.Empty;
        }

        /// <summary>
        /// Picks the display name from the runtime type of the event item using an exact Type
        /// match; a subclass of a listed type falls to the default. For example, an object of type
        /// TE305102 yields "Bloqueio de NFS-e por Ofício".
        /// </summary>
        private static string ObterNomeEvento(object codigo)
        {
            // The map is rebuilt on every call. Each key is a distinct type, so the collection
            // initializer's Add calls cannot fail on duplicates.
            var eventos = new Dictionary<Type, string>
            {
                { typeof(TE101101), "Cancelamento de NFS-e" },
                { typeof(TE101103), "Solicitação de Análise Fiscal para Cancelamento de NFS-e" },
                { typeof(TE105102), "Cancelamento de NFS-e por Substituição" },
                { typeof(TE105104), "Cancelamento de NFS-e Deferido por Análise Fiscal" },
                { typeof(TE105105), "Cancelamento de NFS-e Indeferido por Análise Fiscal" },
                { typeof(TE202201), "Manifestação de NFS-e - Confirmação do Prestador" },
                { typeof(TE202205), "Manifestação de NFS-e - Rejeição do Prestador" },
                { typeof(TE203202), "Manifestação de NFS-e - Confirmação do Tomador" },
                { typeof(TE203206), "Manifestação de NFS-e - Rejeição do Tomador" },
                { typeof(TE204203), "Manifestação de NFS-e - Confirmação do Intermediário" },
                { typeof(TE204207), "Manifestação de NFS-e - Rejeição do Intermediário" },
                { typeof(TE205204), "Manifestação de NFS-e - Confirmação Tácita" },
                { typeof(TE205208), "Manifestação de NFS-e - Anulação da Rejeição" },
                { typeof(TE305101), "Cancelamento de NFS-e por Ofício" },
                { typeof(TE305102), "Bloqueio de NFS-e por Ofício" },
                { typeof(TE305103), "Desbloqueio de NFS-e por Ofício" }
            };

            // Any unlisted type returns the same text as TE101101. A null codigo throws
            // NullReferenceException at GetType, which TipoDoEvento catches.
            return eventos.TryGetValue(codigo.GetType(), out var nomeEvento) ? nomeEvento : "Cancelamento de NFS-e";
        }

        /// <summary>
        /// Parses its own copy of the XML and removes xDesc elements whose parent is an event
        /// element. Parse or edit errors are logged, and the input string is returned unchanged, so
        /// Deserializer carries on with the unmodified text.
        /// </summary>
        private static string IgnorarDescricaoDosEventos(string xml)
        {
            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml);

                // local-name() matches xDesc whatever its prefix or namespace, so the search still
                // works if namespace removal left any behind.
                var nodesXDesc = xmlDocument.SelectNodes("//*[local-name()='xDesc']");
                if (nodesXDesc == null || nodesXDesc.Count == 0)
                    return xml;

                bool removido = false;
                foreach (XmlNode nodeXDesc in nodesXDesc)
                {
                    // Only the immediate parent is checked; an xDesc nested deeper inside an event
                    // element, or under a parent such as infPedReg, is left in place.
                    var nodeEvento = nodeXDesc.ParentNode;
                    if (nodeEvento != null && EhTagDeEvento(nodeEvento.LocalName))
                    {
                        Log.InfoFormat("Descrição '{0}' do evento {1} ignorada na leitura.", nodeXDesc.InnerText, nodeEvento.LocalName);
                        nodeEvento.RemoveChild(nodeXDesc);
                        removido = true;
                    }
                }

                // When nothing was removed, the original string is returned as is, keeping its
                // exact formatting; otherwise the re-serialized document is returned.
                return removido ? xmlDocument.OuterXml : xml;
            }
            catch (Exception ex)
            {
                Log.Fatal("Erro ao ignorar a descrição dos eventos: " + ex.Message, ex);
                return xml;
            }
        }

        private static bool EhTagDeEvento(string tag)
        {
            // Anchored match for a lowercase e followed by exactly six digits. For example,
            // "e101101" passes, while "E101101", "e10110" and "e1011010" do not. The null or empty
            // test runs first because Regex.IsMatch throws on a null input.
            return !string.IsNullOrEmpty(tag) && Regex.IsMatch(tag, @"^e\d{6}$");
        }
    }
}
