// Stand-in for the SEFAZ web services (see Program.cs): the rules of the services and what they keep in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SefazLocal
{
    public class ServicosDaSefaz
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";
        private const string VerAplic = "SEFAZ-LOCAL-1.0";

        private class NotaAutorizada
        {
            public string Chave;
            public string NProt;
            public string NfeXml;
            public string ProtXml;
            public bool Cancelada;
            public string Destinatario;
            public string Emitente;
            public bool CienciaDoDestinatario;
            public readonly List<string> Eventos = new List<string>();
            public readonly HashSet<string> SequenciasDeEventos = new HashSet<string>();
        }

        private class DocumentoDistribuido
        {
            public long Nsu;
            public string Interessado;
            public string Schema;
            public string Xml;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, NotaAutorizada> _notas = new Dictionary<string, NotaAutorizada>();
        private readonly Dictionary<string, List<XElement>> _lotes = new Dictionary<string, List<XElement>>();
        private readonly List<string> _inutilizacoes = new List<string>();
        private readonly List<DocumentoDistribuido> _distribuicao = new List<DocumentoDistribuido>();
        private readonly Dictionary<string, string> _eventosDoCte = new Dictionary<string, string>();
        private long _sequencia;
        private readonly string _pastaDeCte;

        // pastaDeCte: os CT-e dados ao stand-in, que a distribuição de DF-e do CT-e entrega (nenhum sem ela)
        public ServicosDaSefaz(string pastaDeCte = null)
        {
            _pastaDeCte = pastaDeCte;
        }

        // the message each web service takes
        private static readonly Dictionary<string, string> Mensagens = new Dictionary<string, string>
        {
            { "NFeAutorizacao4", "enviNFe" }, { "NFeRetAutorizacao4", "consReciNFe" }, { "NFeConsultaProtocolo4", "consSitNFe" },
            { "NFeStatusServico4", "consStatServ" }, { "NFeRecepcaoEvento4", "envEvento" }, { "NFeInutilizacao4", "inutNFe" },
            { "NFeDistribuicaoDFe", "distDFeInt" }, { "CTeDistribuicaoDFe", "distDFeInt" }, { "CTeRecepcaoEventoV4", "eventoCTe" }
        };

        public string Processar(string servico, XmlElement mensagem)
        {
            if (!Mensagens.TryGetValue(servico, out var esperada) || esperada != mensagem.LocalName)
                return null;

            lock (_lock)
            {
                switch (mensagem.LocalName)
                {
                    case "enviNFe": return Autorizacao(mensagem).ToString(SaveOptions.DisableFormatting);
                    case "consReciNFe": return RetornoDaAutorizacao(mensagem).ToString(SaveOptions.DisableFormatting);
                    case "consSitNFe": return ConsultaProtocolo(mensagem).ToString(SaveOptions.DisableFormatting);
                    case "consStatServ": return StatusDoServico(mensagem).ToString(SaveOptions.DisableFormatting);
                    case "envEvento": return RecepcaoDeEvento(mensagem).ToString(SaveOptions.DisableFormatting);
                    case "inutNFe": return Inutilizacao(mensagem).ToString(SaveOptions.DisableFormatting);
                    case "distDFeInt": return Distribuicao(mensagem).ToString(SaveOptions.DisableFormatting);
                    case "eventoCTe": return EventoDoCte(mensagem).ToString(SaveOptions.DisableFormatting);
                    default: return null;
                }
            }
        }

        // NFeAutorizacao4: lot with one or more NF-e; synchronous (indSinc 1) answers with the protocols, otherwise a receipt.
        private XElement Autorizacao(XmlElement enviNFe)
        {
            var cUF = Valor(enviNFe, "cUF");
            var tpAmb = Valor(enviNFe, "tpAmb");
            var nfes = enviNFe.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "NFe").ToList();
            // The lot is checked here only for its namespace, its versao, a non-empty idLote and
            // at least one NFe. This stub validates neither the lot nor its notes against the XSD
            // and sets no limit on the number of notes, unlike the SEFAZ authorisers, which
            // validate the whole message against the schema (225) and accept at most 50 NF-e in a
            // lot.
            if (enviNFe.NamespaceURI != Nfe.NamespaceName || enviNFe.GetAttribute("versao") != "4.00" || string.IsNullOrEmpty(Valor(enviNFe, "idLote")) || nfes.Count == 0)
                return Ret("retEnviNFe", tpAmb, cUF, 225, "Rejeição: Falha no Schema XML do lote de NFe");
            if (nfes.Count > 1 && Valor(enviNFe, "indSinc") == "1")
                return Ret("retEnviNFe", tpAmb, cUF, 452, "Rejeição: Solicitada resposta síncrona para Lote com mais de uma NF-e (indSinc=1)");

            var protocolos = nfes.Select(AutorizarNota).ToList();
            if (Valor(enviNFe, "indSinc") == "1")
            {
                var ret = Ret("retEnviNFe", tpAmb, cUF, 104, "Lote processado");
                ret.Add(new XElement(Nfe + "dhRecbto", Agora()));
                ret.Add(protocolos);
                return ret;
            }

            var nRec = cUF.PadLeft(2, '0') + (++_sequencia).ToString("D13");
            // Each NF-e of an asynchronous lot is authorised at once, and its protocols are kept
            // under the receipt number. In this stub a later consReciNFe therefore always finds
            // the lot finished (104) and never gets 105 "Lote em processamento", which the SEFAZ
            // can answer while it still works on a lot.
            _lotes[nRec] = protocolos;
            var recebido = Ret("retEnviNFe", tpAmb, cUF, 103, "Lote recebido com sucesso");
            recebido.Add(new XElement(Nfe + "dhRecbto", Agora()),
                new XElement(Nfe + "infRec", new XElement(Nfe + "nRec", nRec), new XElement(Nfe + "tMed", 1)));
            return recebido;
        }

        private XElement AutorizarNota(XmlElement nfe)
        {
            var infNFe = nfe.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "infNFe");
            var id = infNFe?.GetAttribute("Id") ?? string.Empty;
            var chave = id.StartsWith("NFe") ? id.Substring(3) : id;
            var tpAmb = Valor(infNFe, "tpAmb");

            var rejeicao = VerificarAssinatura(nfe, "infNFe") ?? VerificarChave(chave) ?? VerificarCamposDaChave(infNFe, chave);
            if (rejeicao == null && Valor(infNFe, "mod") == "65" && !Valor(nfe, "qrCode").Contains("p=" + chave))
                rejeicao = Tuple.Create(394, "Rejeição: Nota Fiscal sem a informação do QR-Code");
            if (rejeicao != null)
                return Protocolo(tpAmb, chave, null, rejeicao.Item1, rejeicao.Item2, null);

            if (_notas.TryGetValue(chave, out var existente))
                return Protocolo(tpAmb, chave, null, 204, $"Rejeição: Duplicidade de NF-e [nProt:{existente.NProt}]", null);

            var nProt = NovoProtocolo(tpAmb, chave.Substring(0, 2));
            var digVal = Valor(nfe, "DigestValue");
            var protocolo = Protocolo(tpAmb, chave, nProt, 100, "Autorizado o uso da NF-e", digVal);
            var dest = nfe.SelectSingleNode(".//*[local-name()='dest']") as XmlElement;
            var emit = nfe.SelectSingleNode(".//*[local-name()='emit']") as XmlElement;
            var nota = new NotaAutorizada
            {
                Chave = chave,
                NProt = nProt,
                NfeXml = nfe.OuterXml,
                ProtXml = protocolo.ToString(SaveOptions.DisableFormatting),
                Destinatario = Valor(dest, "CNPJ") + Valor(dest, "CPF"),
                Emitente = Valor(emit, "CNPJ") + Valor(emit, "CPF")
            };
            _notas[chave] = nota;
            Distribuir(nota.Destinatario, "resNFe_v1.01.xsd", Resumo(nfe, chave, nProt, digVal));
            return protocolo;
        }

        // NFeRetAutorizacao4: the protocols of a lot received asynchronously.
        private XElement RetornoDaAutorizacao(XmlElement consulta)
        {
            var tpAmb = Valor(consulta, "tpAmb");
            var nRec = Valor(consulta, "nRec");
            if (!_lotes.TryGetValue(nRec, out var protocolos))
            {
                var naoEncontrado = Ret("retConsReciNFe", tpAmb, nRec.Length >= 2 ? nRec.Substring(0, 2) : "", 106, "Lote não localizado");
                naoEncontrado.Element(Nfe + "verAplic").AddAfterSelf(new XElement(Nfe + "nRec", nRec));
                return naoEncontrado;
            }

            var ret = Ret("retConsReciNFe", tpAmb, nRec.Substring(0, 2), 104, "Lote processado");
            ret.Element(Nfe + "verAplic").AddAfterSelf(new XElement(Nfe + "nRec", nRec));
            ret.Add(new XElement(Nfe + "dhRecbto", Agora()));
            ret.Add(protocolos);
            return ret;
        }

        // NFeConsultaProtocolo4: situation of a note by its key, with its protocol and events.
        private XElement ConsultaProtocolo(XmlElement consulta)
        {
            var tpAmb = Valor(consulta, "tpAmb");
            var chave = Valor(consulta, "chNFe");
            var cUF = chave.Length >= 2 ? chave.Substring(0, 2) : "";
            var rejeicao = VerificarChave(chave);
            XElement ret;
            if (rejeicao != null)
                ret = Ret("retConsSitNFe", tpAmb, cUF, rejeicao.Item1, rejeicao.Item2);
            else if (!_notas.TryGetValue(chave, out var nota))
                ret = Ret("retConsSitNFe", tpAmb, cUF, 217, "Rejeição: NF-e não consta na base de dados da SEFAZ");
            else
            {
                ret = nota.Cancelada
                    ? Ret("retConsSitNFe", tpAmb, cUF, 101, "Cancelamento de NF-e homologado")
                    : Ret("retConsSitNFe", tpAmb, cUF, 100, "Autorizado o uso da NF-e");
                ret.Add(new XElement(Nfe + "dhRecbto", Agora()), new XElement(Nfe + "chNFe", chave), XElement.Parse(nota.ProtXml));
                ret.Add(nota.Eventos.Select(XElement.Parse));
                return ret;
            }

            ret.Add(new XElement(Nfe + "dhRecbto", Agora()), new XElement(Nfe + "chNFe", chave));
            return ret;
        }

        private XElement StatusDoServico(XmlElement consulta)
        {
            // This stub answers 107 on every call, whatever the cUF. The SEFAZ answers 108 or 109
            // when the service is paralysed.
            var ret = Ret("retConsStatServ", Valor(consulta, "tpAmb"), Valor(consulta, "cUF"), 107, "Serviço em Operação");
            ret.Add(new XElement(Nfe + "dhRecbto", Agora()), new XElement(Nfe + "tMed", 1));
            return ret;
        }

        // NFeRecepcaoEvento4: cancel (110111), CC-e (110110), EPEC (110140), recipient's manifest (2102xx) and others.
        private XElement RecepcaoDeEvento(XmlElement envEvento)
        {
            var eventos = envEvento.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "evento").ToList();
            var primeiro = eventos.FirstOrDefault();
            var tpAmb = Valor(primeiro, "tpAmb");
            var cOrgao = Valor(primeiro, "cOrgao");
            var ret = new XElement(Nfe + "retEnvEvento", new XAttribute("versao", "1.00"),
                new XElement(Nfe + "idLote", Valor(envEvento, "idLote")),
                new XElement(Nfe + "tpAmb", tpAmb),
                new XElement(Nfe + "verAplic", VerAplic),
                new XElement(Nfe + "cOrgao", cOrgao));
            if (string.IsNullOrEmpty(Valor(envEvento, "idLote")) || eventos.Count == 0 || eventos.Count > 20)
            {
                ret.Add(new XElement(Nfe + "cStat", 215), new XElement(Nfe + "xMotivo", "Rejeição: Falha no schema XML"));
                return ret;
            }

            ret.Add(new XElement(Nfe + "cStat", 128), new XElement(Nfe + "xMotivo", "Lote de Evento Processado"));
            foreach (var evento in eventos)
            {
                ret.Add(RegistrarEvento(evento));
            }

            return ret;
        }

        private XElement RegistrarEvento(XmlElement evento)
        {
            var infEvento = evento.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "infEvento");
            var chave = Valor(infEvento, "chNFe");
            var tpEvento = Valor(infEvento, "tpEvento");
            var nSeq = Valor(infEvento, "nSeqEvento");
            var tpAmb = Valor(infEvento, "tpAmb");
            var cOrgao = Valor(infEvento, "cOrgao");
            var idEsperado = "ID" + tpEvento + chave + nSeq.PadLeft(2, '0');

            Tuple<int, string> rejeicao = VerificarAssinatura(evento, "infEvento") ?? VerificarChave(chave);
            if (rejeicao == null && infEvento.GetAttribute("Id") != idEsperado)
                rejeicao = Tuple.Create(215, "Rejeição: Falha no schema XML (Id do evento difere de ID + tpEvento + chNFe + nSeqEvento)");

            _notas.TryGetValue(chave ?? "", out var nota);
            var vinculado = nota != null;
            if (rejeicao == null)
            {
                switch (tpEvento)
                {
                    // A cancellation is refused here only for an unknown note, a note already
                    // cancelled, a different nProt or a short xJust. This stub sets no time limit
                    // on it, unlike the SEFAZ, which rejects a cancellation asked after the legal
                    // term.
                    case "110111":
                        if (nota == null)
                            rejeicao = Tuple.Create(217, "Rejeição: NF-e não consta na base de dados da SEFAZ");
                        else if (nota.Cancelada)
                            rejeicao = Tuple.Create(573, "Rejeição: Duplicidade de Evento");
                        else if (Valor(infEvento, "nProt") != nota.NProt)
                            rejeicao = Tuple.Create(222, "Rejeição: Protocolo de Autorização de Uso difere do cadastrado");
                        else if (Valor(infEvento, "xJust").Trim().Length < 15)
                            rejeicao = Tuple.Create(215, "Rejeição: Falha no schema XML (xJust com menos de 15 caracteres)");
                        break;
                    case "110110":
                        if (nota == null)
                            rejeicao = Tuple.Create(217, "Rejeição: NF-e não consta na base de dados da SEFAZ");
                        else if (nota.Cancelada)
                            rejeicao = Tuple.Create(218, "Rejeição: NF-e já está cancelada na base de dados da SEFAZ");
                        else if (Valor(infEvento, "xCorrecao").Trim().Length < 15)
                            rejeicao = Tuple.Create(215, "Rejeição: Falha no schema XML (xCorrecao com menos de 15 caracteres)");
                        break;
                }
            }

            if (rejeicao == null && nota != null && nota.SequenciasDeEventos.Contains(tpEvento + "|" + nSeq))
                rejeicao = Tuple.Create(573, "Rejeição: Duplicidade de Evento");

            var retInf = new XElement(Nfe + "infEvento",
                new XElement(Nfe + "tpAmb", tpAmb),
                new XElement(Nfe + "verAplic", VerAplic),
                new XElement(Nfe + "cOrgao", cOrgao));
            if (rejeicao != null)
            {
                retInf.Add(new XElement(Nfe + "cStat", rejeicao.Item1), new XElement(Nfe + "xMotivo", rejeicao.Item2), new XElement(Nfe + "chNFe", chave),
                    new XElement(Nfe + "tpEvento", tpEvento), new XElement(Nfe + "nSeqEvento", nSeq), new XElement(Nfe + "dhRegEvento", Agora()));
                return new XElement(Nfe + "retEvento", new XAttribute("versao", "1.00"), retInf);
            }

            var nProt = NovoProtocolo(tpAmb, cOrgao);
            retInf.SetAttributeValue("Id", "ID" + nProt);
            retInf.Add(new XElement(Nfe + "cStat", vinculado ? 135 : 136),
                new XElement(Nfe + "xMotivo", vinculado ? "Evento registrado e vinculado a NF-e" : "Evento registrado, mas não vinculado a NF-e"),
                new XElement(Nfe + "chNFe", chave),
                new XElement(Nfe + "tpEvento", tpEvento),
                new XElement(Nfe + "xEvento", Valor(infEvento, "descEvento")),
                new XElement(Nfe + "nSeqEvento", nSeq),
                new XElement(Nfe + "dhRegEvento", Agora()),
                new XElement(Nfe + "nProt", nProt));
            var retEvento = new XElement(Nfe + "retEvento", new XAttribute("versao", "1.00"), retInf);

            var procEvento = $"<procEventoNFe versao=\"1.00\" xmlns=\"{Nfe}\">{evento.OuterXml}{retEvento.ToString(SaveOptions.DisableFormatting)}</procEventoNFe>";
            if (nota != null)
            {
                nota.SequenciasDeEventos.Add(tpEvento + "|" + nSeq);
                nota.Eventos.Add(procEvento);
                if (tpEvento == "110111")
                    nota.Cancelada = true;
                Distribuir(nota.Destinatario, "procEventoNFe_v1.00.xsd", procEvento);
                // a ciência ou a confirmação do destinatário libera para ele a NF-e completa
                if ((tpEvento == "210210" || tpEvento == "210200") && Valor(infEvento, "CNPJ") + Valor(infEvento, "CPF") == nota.Destinatario && !nota.CienciaDoDestinatario)
                {
                    nota.CienciaDoDestinatario = true;
                    Distribuir(nota.Destinatario, "procNFe_v4.00.xsd", ProcNFe(nota));
                }
            }

            return retEvento;
        }

        // NFeInutilizacao4: a range of numbers not used.
        private XElement Inutilizacao(XmlElement inutNFe)
        {
            var infInut = inutNFe.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "infInut");
            var tpAmb = Valor(infInut, "tpAmb");
            var cUF = Valor(infInut, "cUF");
            var documento = Valor(infInut, "CNPJ") + Valor(infInut, "CPF");
            long.TryParse(Valor(infInut, "nNFIni"), out var inicio);
            long.TryParse(Valor(infInut, "nNFFin"), out var fim);
            int.TryParse(Valor(infInut, "serie"), out var serie);
            int.TryParse(Valor(infInut, "mod"), out var mod);
            var idEsperado = "ID" + cUF + Valor(infInut, "ano") + documento.PadLeft(14, '0') + mod.ToString("D2") + serie.ToString("D3") + inicio.ToString("D9") + fim.ToString("D9");

            var rejeicao = VerificarAssinatura(inutNFe, "infInut");
            if (rejeicao == null && infInut.GetAttribute("Id") != idEsperado)
                rejeicao = Tuple.Create(215, "Rejeição: Falha no schema XML (Id da inutilização difere dos campos)");
            if (rejeicao == null && (inicio <= 0 || fim < inicio))
                rejeicao = Tuple.Create(242, "Rejeição: Número inicial maior que o número final");
            if (rejeicao == null && Valor(infInut, "xJust").Trim().Length < 15)
                rejeicao = Tuple.Create(215, "Rejeição: Falha no schema XML (xJust com menos de 15 caracteres)");
            if (rejeicao == null && _notas.Values.Any(n => NaFaixa(n.Chave, documento, mod, serie, inicio, fim)))
                rejeicao = Tuple.Create(563, "Rejeição: Já existe pedido de Inutilização com a mesma faixa de inutilização ou NF-e emitida na faixa");
            var faixa = $"{documento}|{mod}|{serie}|";
            if (rejeicao == null && _inutilizacoes.Any(i => i.StartsWith(faixa) && Sobrepoe(i, inicio, fim)))
                rejeicao = Tuple.Create(256, "Rejeição: Uma NF-e da faixa já está inutilizada na Base de dados da SEFAZ");

            var retInf = new XElement(Nfe + "infInut",
                new XElement(Nfe + "tpAmb", tpAmb),
                new XElement(Nfe + "verAplic", VerAplic));
            if (rejeicao != null)
            {
                retInf.Add(new XElement(Nfe + "cStat", rejeicao.Item1), new XElement(Nfe + "xMotivo", rejeicao.Item2), new XElement(Nfe + "cUF", cUF),
                    new XElement(Nfe + "dhRecbto", Agora()));
                return new XElement(Nfe + "retInutNFe", new XAttribute("versao", "4.00"), retInf);
            }

            _inutilizacoes.Add($"{faixa}{inicio}|{fim}");
            var nProt = NovoProtocolo(tpAmb, cUF);
            retInf.SetAttributeValue("Id", "ID" + nProt);
            retInf.Add(new XElement(Nfe + "cStat", 102), new XElement(Nfe + "xMotivo", "Inutilização de número homologado"),
                new XElement(Nfe + "cUF", cUF), new XElement(Nfe + "ano", Valor(infInut, "ano")),
                string.IsNullOrEmpty(Valor(infInut, "CNPJ")) ? new XElement(Nfe + "CPF", documento) : new XElement(Nfe + "CNPJ", documento),
                new XElement(Nfe + "mod", mod), new XElement(Nfe + "serie", serie), new XElement(Nfe + "nNFIni", inicio), new XElement(Nfe + "nNFFin", fim),
                new XElement(Nfe + "dhRecbto", Agora()), new XElement(Nfe + "nProt", nProt));
            return new XElement(Nfe + "retInutNFe", new XAttribute("versao", "4.00"), retInf);
        }

        // NFeDistribuicaoDFe / CTeDistribuicaoDFe: the documents of interest of a CNPJ/CPF (here: the notes it received).
        private XElement Distribuicao(XmlElement distDFeInt)
        {
            XNamespace ns = distDFeInt.NamespaceURI;
            var tpAmb = Valor(distDFeInt, "tpAmb");
            var interessado = Valor(distDFeInt, "CNPJ") + Valor(distDFeInt, "CPF");
            var distribuidos = ns == Nfe ? _distribuicao.Where(d => d.Interessado == interessado).ToList() : CtesDoInteressado(interessado);
            var maxNsu = distribuidos.Select(d => d.Nsu).DefaultIfEmpty(0).Max();
            List<DocumentoDistribuido> documentos;
            if (distDFeInt.SelectSingleNode("*[local-name()='distNSU']") != null)
            {
                long.TryParse(Valor(distDFeInt, "ultNSU"), out var ultNsu);
                documentos = distribuidos.Where(d => d.Nsu > ultNsu).OrderBy(d => d.Nsu).Take(50).ToList();
            }
            else if (distDFeInt.SelectSingleNode("*[local-name()='consNSU']") != null)
            {
                long.TryParse(Valor(distDFeInt, "NSU"), out var nsu);
                documentos = distribuidos.Where(d => d.Nsu == nsu).ToList();
            }
            else
            {
                // pela chave: ao emitente a NF-e completa; ao destinatário o resumo até a sua ciência, a completa depois
                var chave = Valor(distDFeInt, "chNFe") + Valor(distDFeInt, "chCTe");
                documentos = new List<DocumentoDistribuido>();
                if (_notas.TryGetValue(chave, out var nota) && nota.Emitente == interessado)
                    documentos.Add(new DocumentoDistribuido { Schema = "procNFe_v4.00.xsd", Xml = ProcNFe(nota) });
                else if (nota != null && nota.Destinatario == interessado)
                    documentos = distribuidos.Where(d => d.Xml.Contains(chave) && !d.Schema.StartsWith("procEvento")).Reverse().Take(1).ToList();
            }

            var ultimo = documentos.Select(d => d.Nsu).DefaultIfEmpty(maxNsu).Max();
            var ret = new XElement(ns + "retDistDFeInt", new XAttribute("versao", distDFeInt.GetAttribute("versao")),
                new XElement(ns + "tpAmb", tpAmb),
                new XElement(ns + "verAplic", VerAplic),
                new XElement(ns + "cStat", documentos.Any() ? 138 : 137),
                new XElement(ns + "xMotivo", documentos.Any() ? "Documento localizado" : "Nenhum documento localizado"),
                new XElement(ns + "dhResp", Agora()),
                new XElement(ns + "ultNSU", ultimo.ToString("D15")),
                new XElement(ns + "maxNSU", maxNsu.ToString("D15")));
            if (documentos.Any())
            {
                ret.Add(new XElement(ns + "loteDistDFeInt", documentos.Select(d =>
                    new XElement(ns + "docZip", new XAttribute("NSU", d.Nsu.ToString("D15")), new XAttribute("schema", d.Schema), Compactar(d.Xml)))));
            }

            return ret;
        }

        // CTeRecepcaoEventoV4: the taker's events (610110 prestação em desacordo, 610111 its cancelling).
        private XElement EventoDoCte(XmlElement eventoCTe)
        {
            XNamespace ns = eventoCTe.NamespaceURI;
            var infEvento = eventoCTe.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "infEvento");
            var chave = Valor(infEvento, "chCTe");
            var tpEvento = Valor(infEvento, "tpEvento");
            var nSeq = Valor(infEvento, "nSeqEvento");
            var tpAmb = Valor(infEvento, "tpAmb");
            var cOrgao = Valor(infEvento, "cOrgao");

            var rejeicao = VerificarAssinatura(eventoCTe, "infEvento") ?? VerificarChave(chave);
            if (rejeicao == null && infEvento.GetAttribute("Id") != "ID" + tpEvento + chave + nSeq.PadLeft(3, '0'))
                rejeicao = Tuple.Create(215, "Rejeição: Falha no schema XML (Id do evento difere de ID + tpEvento + chCTe + nSeqEvento)");
            if (rejeicao == null && tpEvento == "610110" && _eventosDoCte.ContainsKey(chave))
                rejeicao = Tuple.Create(631, "Rejeição: Duplicidade de evento");
            if (rejeicao == null && tpEvento == "610111" && (!_eventosDoCte.TryGetValue(chave, out var protocolo) || protocolo != Valor(infEvento, "nProtEvPrestDes")))
                rejeicao = Tuple.Create(222, "Rejeição: Protocolo do evento de desacordo difere do cadastrado");
            if (rejeicao == null && tpEvento != "610110" && tpEvento != "610111")
                rejeicao = Tuple.Create(491, "Rejeição: O tpEvento informado inválido");

            var retInf = new XElement(ns + "infEvento",
                new XElement(ns + "tpAmb", tpAmb),
                new XElement(ns + "verAplic", VerAplic),
                new XElement(ns + "cOrgao", cOrgao));
            if (rejeicao != null)
            {
                retInf.Add(new XElement(ns + "cStat", rejeicao.Item1), new XElement(ns + "xMotivo", rejeicao.Item2));
                return new XElement(ns + "retEventoCTe", new XAttribute("versao", eventoCTe.GetAttribute("versao")), retInf);
            }

            var nProt = NovoProtocolo(tpAmb, cOrgao);
            if (tpEvento == "610110")
                _eventosDoCte[chave] = nProt;
            else
                _eventosDoCte.Remove(chave);
            retInf.SetAttributeValue("Id", "ID" + nProt);
            retInf.Add(new XElement(ns + "cStat", 135), new XElement(ns + "xMotivo", "Evento registrado e vinculado a CT-e"),
                new XElement(ns + "chCTe", chave), new XElement(ns + "tpEvento", tpEvento), new XElement(ns + "xEvento", Valor(infEvento, "descEvento")),
                new XElement(ns + "nSeqEvento", nSeq), new XElement(ns + "dhRegEvento", Agora()), new XElement(ns + "nProt", nProt));
            return new XElement(ns + "retEventoCTe", new XAttribute("versao", eventoCTe.GetAttribute("versao")), retInf);
        }

        // CTeDistribuicaoDFe: os CT-e dados ao stand-in (os XML da pasta, NSU = a sua ordem pelo nome) que citam o CNPJ/CPF,
        // e os eventos (procEventoCTe) que o citam ou que são de um CT-e que o cita.
        private List<DocumentoDistribuido> CtesDoInteressado(string interessado)
        {
            var documentos = new List<DocumentoDistribuido>();
            if (_pastaDeCte == null || !Directory.Exists(_pastaDeCte))
                return documentos;
            var nsu = 0;
            var chavesDoInteressado = new HashSet<string>();
            foreach (var arquivo in Directory.GetFiles(_pastaDeCte, "*.xml").OrderBy(a => a, StringComparer.Ordinal))
            {
                nsu++;
                var xml = File.ReadAllText(arquivo);
                var raiz = XDocument.Parse(xml).Root;
                var chave = raiz.Descendants().FirstOrDefault(e => e.Name.LocalName == "chCTe")?.Value;
                if (!raiz.Descendants().Any(e => (e.Name.LocalName == "CNPJ" || e.Name.LocalName == "CPF") && e.Value == interessado)
                    && !(raiz.Name.LocalName == "procEventoCTe" && chavesDoInteressado.Contains(chave)))
                    continue;
                chavesDoInteressado.Add(chave);
                var schema = (raiz.Name.LocalName == "cteOSProc" ? "procCTeOS" : raiz.Name.LocalName == "procEventoCTe" ? "procEventoCTe" : "procCTe") + "_v" + (string)raiz.Attribute("versao") + ".xsd";
                documentos.Add(new DocumentoDistribuido { Nsu = nsu, Interessado = interessado, Schema = schema, Xml = xml });
            }

            return documentos;
        }

        private static string ProcNFe(NotaAutorizada nota)
        {
            return $"<nfeProc versao=\"4.00\" xmlns=\"{Nfe}\">{nota.NfeXml}{nota.ProtXml}</nfeProc>";
        }

        // resNFe 1.01: o resumo da NF-e que o destinatário recebe antes de manifestar-se
        private static string Resumo(XmlElement nfe, string chave, string nProt, string digVal)
        {
            var emit = nfe.SelectSingleNode(".//*[local-name()='emit']") as XmlElement;
            var resumo = new XElement(Nfe + "resNFe", new XAttribute("versao", "1.01"),
                new XElement(Nfe + "chNFe", chave),
                string.IsNullOrEmpty(Valor(emit, "CNPJ")) ? new XElement(Nfe + "CPF", Valor(emit, "CPF")) : new XElement(Nfe + "CNPJ", Valor(emit, "CNPJ")),
                new XElement(Nfe + "xNome", Valor(emit, "xNome")),
                new XElement(Nfe + "IE", Valor(emit, "IE")),
                new XElement(Nfe + "dhEmi", Valor(nfe, "dhEmi")),
                new XElement(Nfe + "tpNF", Valor(nfe, "tpNF")),
                new XElement(Nfe + "vNF", Valor(nfe, "vNF")),
                new XElement(Nfe + "digVal", digVal),
                new XElement(Nfe + "dhRecbto", Agora()),
                new XElement(Nfe + "nProt", nProt),
                new XElement(Nfe + "cSitNFe", 1));
            return resumo.ToString(SaveOptions.DisableFormatting);
        }

        private void Distribuir(string interessado, string schema, string xml)
        {
            if (string.IsNullOrEmpty(interessado))
                return;
            var nsu = _distribuicao.Count + 1;
            _distribuicao.Add(new DocumentoDistribuido { Nsu = nsu, Interessado = interessado, Schema = schema, Xml = xml });
        }

        // Signature of the element signed (enveloped, reference to its Id), checked with the certificate in KeyInfo.
        private static Tuple<int, string> VerificarAssinatura(XmlElement pai, string elementoAssinado)
        {
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(pai.OuterXml);
            var raiz = documento.DocumentElement;
            var assinatura = raiz.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "Signature" && c.NamespaceURI == SignedXml.XmlDsigNamespaceUrl);
            var alvo = raiz.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == elementoAssinado);
            if (assinatura == null || alvo == null)
                return Tuple.Create(298, "Rejeição: Assinatura difere do padrão do Sistema");

            try
            {
                var signedXml = new SignedXml(documento);
                signedXml.LoadXml(assinatura);
                var referencias = signedXml.SignedInfo.References.OfType<Reference>().ToList();
                if (referencias.Count != 1 || referencias[0].Uri != "#" + alvo.GetAttribute("Id"))
                    return Tuple.Create(298, "Rejeição: Assinatura difere do padrão do Sistema");

                // The certificate is taken as it comes in KeyInfo. This stub checks neither its
                // chain, validity or revocation nor whether its CNPJ matches the emitter's, unlike
                // the SEFAZ, which rejects certificates not issued under ICP-Brasil and a
                // certificate CNPJ base that differs from the emitter's.
                var certificado = signedXml.KeyInfo?.OfType<KeyInfoX509Data>().SelectMany(k => k.Certificates.OfType<X509Certificate2>()).FirstOrDefault();
                if (certificado == null)
                    return Tuple.Create(290, "Rejeição: Certificado Assinatura inválido");

                // With verifySignatureOnly set to true, CheckSignature checks only the signature
                // value against the certificate's public key. The certificate itself is not
                // validated, so this is the last check the stub makes on the signature.
                if (!signedXml.CheckSignature(certificado, true))
                    return Tuple.Create(297, "Rejeição: Assinatura difere do calculado");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Assinatura: " + ex.Message);
                return Tuple.Create(297, "Rejeição: Assinatura difere do calculado");
            }

            return null;
        }

        private static Tuple<int, string> VerificarChave(string chave)
        {
            if (string.IsNullOrEmpty(chave) || chave.Length != 44 || !chave.All(char.IsDigit))
                return Tuple.Create(236, "Rejeição: Chave de Acesso inválida");
            if (DigitoVerificador(chave.Substring(0, 43)) != chave[43] - '0')
                return Tuple.Create(236, "Rejeição: Chave de Acesso com dígito verificador inválido");
            return null;
        }

        // the key has to be the concatenation of the fields of the note
        private static Tuple<int, string> VerificarCamposDaChave(XmlElement infNFe, string chave)
        {
            var ide = infNFe.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "ide");
            var emit = infNFe.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "emit");
            int.TryParse(Valor(ide, "mod"), out var mod);
            int.TryParse(Valor(ide, "serie"), out var serie);
            long.TryParse(Valor(ide, "nNF"), out var nNF);
            long.TryParse(Valor(ide, "cNF"), out var cNF);
            var dhEmi = Valor(ide, "dhEmi");
            var aamm = dhEmi.Length >= 7 ? dhEmi.Substring(2, 2) + dhEmi.Substring(5, 2) : "";
            var montada = Valor(ide, "cUF") + aamm + (Valor(emit, "CNPJ") + Valor(emit, "CPF")).PadLeft(14, '0') + mod.ToString("D2") + serie.ToString("D3") +
                          nNF.ToString("D9") + Valor(ide, "tpEmis") + cNF.ToString("D8") + Valor(ide, "cDV");
            return montada == chave ? null : Tuple.Create(502, "Rejeição: Erro na Chave de Acesso - Campo Id não corresponde à concatenação dos campos correspondentes");
        }

        private static int DigitoVerificador(string chave)
        {
            int soma = 0, peso = 2;
            for (var i = chave.Length - 1; i >= 0; i--)
            {
                soma += (chave[i] - '0') * peso;
                peso = peso == 9 ? 2 : peso + 1;
            }

            var resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }

        private static bool NaFaixa(string chave, string documento, int mod, int serie, long inicio, long fim)
        {
            return chave.Substring(6, 14) == documento.PadLeft(14, '0') && int.Parse(chave.Substring(20, 2)) == mod &&
                   int.Parse(chave.Substring(22, 3)) == serie && long.Parse(chave.Substring(25, 9)) >= inicio && long.Parse(chave.Substring(25, 9)) <= fim;
        }

        private static bool Sobrepoe(string faixa, long inicio, long fim)
        {
            var partes = faixa.Split('|');
            return long.Parse(partes[3]) <= fim && long.Parse(partes[4]) >= inicio;
        }

        private string NovoProtocolo(string tpAmb, string cUF)
        {
            return (tpAmb == "1" ? "1" : "2") + cUF.PadLeft(2, '0') + DateTime.Now.ToString("yy") + (++_sequencia).ToString("D10");
        }

        private static XElement Protocolo(string tpAmb, string chave, string nProt, int cStat, string xMotivo, string digVal)
        {
            var infProt = new XElement(Nfe + "infProt",
                new XElement(Nfe + "tpAmb", tpAmb),
                new XElement(Nfe + "verAplic", VerAplic),
                new XElement(Nfe + "chNFe", chave),
                new XElement(Nfe + "dhRecbto", Agora()));
            if (nProt != null)
            {
                infProt.SetAttributeValue("Id", "ID" + nProt);
                infProt.Add(new XElement(Nfe + "nProt", nProt), new XElement(Nfe + "digVal", digVal));
            }

            infProt.Add(new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo));
            return new XElement(Nfe + "protNFe", new XAttribute("versao", "4.00"), infProt);
        }

        private static XElement Ret(string nome, string tpAmb, string cUF, int cStat, string xMotivo)
        {
            return new XElement(Nfe + nome, new XAttribute("versao", "4.00"),
                new XElement(Nfe + "tpAmb", string.IsNullOrEmpty(tpAmb) ? "2" : tpAmb),
                new XElement(Nfe + "verAplic", VerAplic),
                new XElement(Nfe + "cStat", cStat),
                new XElement(Nfe + "xMotivo", xMotivo),
                new XElement(Nfe + "cUF", cUF));
        }

        private static string Compactar(string xml)
        {
            using (var saida = new MemoryStream())
            {
                using (var gzip = new GZipStream(saida, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(xml);
                    gzip.Write(bytes, 0, bytes.Length);
                }

                return Convert.ToBase64String(saida.ToArray());
            }
        }

        private static string Valor(XmlNode raiz, string nome)
        {
            return raiz?.SelectSingleNode(".//*[local-name()='" + nome + "']")?.InnerText ?? string.Empty;
        }

        // Data e hora de Brasília (UTC-03:00, sem horário de verão), como a SEFAZ responde
        private static string Agora()
        {
            return DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(-3)).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }
    }
}
