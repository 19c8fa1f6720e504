/*
 * Drives NF-e and NFC-e 4.00 exchanges with the SEFAZ services. LerNota maps a note's XML into a
 * domain note, and ObterChaveDeAutorizacaoDaNotaFiscal completes it with a supplied 44-digit key
 * or a newly generated one. ObterDadosDeEnvio writes those key fields into the XML, signs it as an
 * enviNFe batch, adds the NFC-e QR code and keeps the result on the request, which
 * PedidoDeAutorizacao then sends. The receipt and protocol queries rebuild nfeProc from the signed
 * batch text the caller supplies. Events go through the shared EnvioDeEventosDaNfe, some with a
 * fixed event code, while inutilização is signed and sent here.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Nfe.Sefaz.Conversores;
using TaxOne.Sefaz;
using TaxOne.Tipos;

namespace TaxOne.Nfe.Sefaz.Servicos
{
    // NF-e/NFC-e 4.00 com a SEFAZ: chave de acesso, assinatura e validação do lote, autorização (NFeAutorizacao4),
    // resultado pelo recibo (NFeRetAutorizacao4), consulta pela chave (NFeConsultaProtocolo4), eventos (NFeRecepcaoEvento4)
    // e inutilização (NFeInutilizacao4).
    public class ServicoDeAutorizacaoDeNotaFiscalEletronica : IServicoDeAutorizacaoDeNotaFiscalEletronica
    {
        /// <summary>
        /// Elements created directly in this class use this namespace. MontarNfeProc also looks up
        /// NFe in it, so a sent document whose NFe lies in another namespace yields no nfeProc.
        /// </summary>
        private const string Ns = XmlDaSefaz.NamespaceNfe;

        private readonly IComunicadorBaseDaSefaz _comunicador;
        private readonly IAssinador _assinador;
        private readonly IValidadorDeSchema _validadorDeSchema;
        private readonly IGeradorDeChaveDeAcesso _geradorDeChave;
        /// <summary>
        /// Built in the constructor from the same communicator and signer, so events and
        /// authorizations share them.
        /// </summary>
        private readonly EnvioDeEventosDaNfe _eventos;
        /// <summary>
        /// Used here only for the inutilização XML.
        /// </summary>
        private readonly ConversorDeXmlDosEventos _conversor = new ConversorDeXmlDosEventos();

        public ServicoDeAutorizacaoDeNotaFiscalEletronica(IComunicadorBaseDaSefaz comunicador, IAssinador assinador,
            IValidadorDeSchema validadorDeSchema, IGeradorDeChaveDeAcesso geradorDeChave)
        {
            _comunicador = comunicador;
            _assinador = assinador;
            _validadorDeSchema = validadorDeSchema;
            _geradorDeChave = geradorDeChave;
            _eventos = new EnvioDeEventosDaNfe(comunicador, assinador);
        }

        public ChaveDeAutorizacaoDaNotaFiscal ObterChaveDeAutorizacaoDaNotaFiscal(string xml, string chaveDeAcesso, bool considerarSchemaSefaz, bool considerarSchemasSefaz)
        {
            // Note fields come from the XML first, and the key-derived fields below then override
            // them.
            var chave = LerNota<ChaveDeAutorizacaoDaNotaFiscal>(xml);
            // A valid key (exactly 44 digits) is used as given: tpEmis, cNF and cDV are cut from
            // it and nothing is generated.
            if (ChaveValida(chaveDeAcesso))
            {
                AplicarChave(chave, chaveDeAcesso);
                return chave;
            }

            // With no valid key, a fresh random cNF is drawn that differs from nNF.
            chave.ide_cNF = _geradorDeChave.GerarCodigoNumerico(chave.ide_nNF);
            // A zero tpEmis becomes Normal before it is written into the 35th digit of the key.
            if (chave.ide_tpEmis == 0)
                chave.ide_tpEmis = TipoDeEmissaoDaNfe.Normal;
            // The CNPJ is used when present, and the CPF otherwise.
            chave.ChaveDeAcesso = _geradorDeChave.GerarChave(chave.ide_cUF, chave.ide_dhEmi, string.IsNullOrEmpty(chave.emit_CNPJ) ? chave.emit_CPF : chave.emit_CNPJ,
                chave.ide_mod, chave.ide_serie, chave.ide_nNF, chave.ide_tpEmis, chave.ide_cNF);
            // The check digit is the key's last character taken as a number, so a key ending in 7
            // gives 7.
            chave.ide_cDV = (short)(chave.ChaveDeAcesso[43] - '0');
            return chave;
        }

        public NotaFiscalEletronica ObterNotaFiscalDoXmlNaoAutorizado(string xml, string chave, bool validarEstruturaXml)
        {
            // Unlike the method above, an invalid key is never replaced. It is stored as given,
            // even null, and tpEmis, cNF and cDV keep their XML values.
            var nota = LerNota<NotaFiscalEletronica>(xml);
            if (ChaveValida(chave))
                AplicarChave(nota, chave);
            else
                nota.ChaveDeAcesso = chave;
            return nota;
        }

        // O lote pronto para enviar: namespace da SEFAZ, Id/cNF/cDV/tpEmis da chave, dados de contingência, assinatura, schema.
        public XmlDocument ObterDadosDeEnvio(RequisicaoDeAutorizacaoDaNotaFiscal requisicao, bool considerarSchemasSefaz)
        {
            // The request's note must already hold ChaveDeAcesso, cNF, cDV, tpEmis and tpAmb, as
            // ObterChaveDeAutorizacaoDaNotaFiscal sets them, because they are written into the XML
            // below.
            var chave = requisicao.ChaveDaNotaFiscal;
            var documento = XmlDaSefaz.ParaNamespaceDaSefaz(chave.Xml);
            // A bare NFe root is wrapped in a new enviNFe with the note's IdLote and indSinc 1.
            // ImportNode copies the NFe because a node cannot move between documents. An existing
            // envelope is kept as it is.
            if (documento.DocumentElement.LocalName == "NFe")
            {
                var lote = new XmlDocument();
                var raiz = lote.CreateElement("enviNFe", Ns);
                lote.AppendChild(raiz);
                XmlDaSefaz.Adicionar(raiz, "idLote", chave.IdLote);
                XmlDaSefaz.Adicionar(raiz, "indSinc", 1);
                raiz.AppendChild(lote.ImportNode(documento.DocumentElement, true));
                documento = lote;
            }

            var enviNFe = documento.DocumentElement;
            // The envelope's version is forced to 4.00, whatever the source said.
            enviNFe.SetAttribute("versao", "4.00");
            var idLote = XmlDaSefaz.Elemento(enviNFe, "idLote");
            // An empty idLote is filled from the note, and a non-empty one is kept.
            if (idLote != null && string.IsNullOrWhiteSpace(idLote.InnerText))
                idLote.InnerText = chave.IdLote.ToString();

            // o envelope dos mapeadores (leiaute oobj) também leva tpAmb e tpEmis: o da SEFAZ tem só idLote, indSinc e a NF-e
            foreach (var extra in enviNFe.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "tpAmb" || c.LocalName == "tpEmis").ToList())
                enviNFe.RemoveChild(extra);
            // o leiaute oobj também deixa um campo ir vazio (<fone/>) e dá ao grupo de pagamento o seu próprio total (pag/vPag, tPag, cartão):
            // o da SEFAZ não tem elementos vazios e só detPag e vTroco em pag
            foreach (var vazio in enviNFe.SelectNodes(".//*[not(*) and not(@*) and not(normalize-space())]").OfType<XmlElement>().ToList())
                vazio.ParentNode.RemoveChild(vazio);
            // The empty-element sweep above is a single pass over a snapshot. A parent that only
            // becomes empty once its children are removed is therefore kept.
            var infNFe = XmlDaSefaz.Elemento(enviNFe, "infNFe");
            // The inner ToList takes a snapshot of pag's children so they can be removed while
            // iterating.
            foreach (var pag in infNFe.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "pag"))
                foreach (var extra in pag.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName != "detPag" && c.LocalName != "vTroco").ToList())
                    pag.RemoveChild(extra);
            var ide = XmlDaSefaz.Elemento(infNFe, "ide");
            // tpAmb in ide is overwritten with the note's value, which LerNota may have taken from
            // the envelope.
            Definir(ide, "tpAmb", chave.ide_tpAmb.ToString());
            // verProc (versão do programa emissor) é o do integrador no leiaute oobj
            if (XmlDaSefaz.Elemento(ide, "verProc") == null)
                Definir(ide, "verProc", ("TaxOne " + typeof(ServicoDeAutorizacaoDeNotaFiscalEletronica).Assembly.GetName().Version).MaxLength(20));
            // Id and versao are removed and set again so the element ends with versao and then Id.
            // The Id is "NFe" plus the 44-digit key, and MontarNfeProc later matches on it.
            infNFe.RemoveAttribute("Id");
            infNFe.RemoveAttribute("versao");
            infNFe.SetAttribute("versao", "4.00");
            infNFe.SetAttribute("Id", "NFe" + chave.ChaveDeAcesso);
            // cNF is padded to eight digits, so 1234 becomes 00001234. tpEmis is set before cDV so
            // that Definir can place a missing cDV right after it.
            Definir(ide, "cNF", chave.ide_cNF.ToString("D8"));
            Definir(ide, "tpEmis", chave.ide_tpEmis.ToString());
            Definir(ide, "cDV", chave.ide_cDV.ToString());
            // dhCont and xJust are written only for a non-normal emission that has a contingency
            // time. Otherwise, whatever ide already holds is left alone.
            if (chave.ide_tpEmis != TipoDeEmissaoDaNfe.Normal && chave.ide_dhCont != DateTime.MinValue)
            {
                Definir(ide, "dhCont", XmlDaSefaz.DataW3C(chave.ide_dhCont));
                Definir(ide, "xJust", chave.ide_xJust);
            }

            // Signing comes after every edit to infNFe, so the signature covers the final content.
            // The QR code follows because infNFeSupl lies outside the signed part and the offline
            // form reads the signature's DigestValue.
            _assinador.Assinar(requisicao.Certificate2, documento, "NFe", "infNFe");
            if (chave.ide_mod == 65)
                PreencherQrCodeDaNfce(requisicao, documento, infNFe);
            // Validation runs last so the schema sees the signature and infNFeSupl.
            if (requisicao.ValidarSchema)
                _validadorDeSchema.Validar(documento, "enviNFe_v4.00.xsd");

            // Storing the batch lets PedidoDeAutorizacao send it without building and signing it
            // again.
            requisicao.dadosDeEnvio = documento;
            return documento;
        }

        // infNFeSupl da NFC-e (depois do infNFe, fora da parte assinada): o QR code e o endereço de consulta do estado.
        // A versão 2 leva o hash do CSC (em contingência também o dia, vNF e o digest da assinatura); a versão 3 (NT 2025.001) só a chave.
        private void PreencherQrCodeDaNfce(RequisicaoDeAutorizacaoDaNotaFiscal requisicao, XmlDocument documento, XmlElement infNFe)
        {
            // The NFe element is infNFe's parent, and infNFeSupl is infNFe's sibling.
            var nfe = (XmlElement)infNFe.ParentNode;
            var supl = nfe.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "infNFeSupl");
            // An existing non-blank qrCode is kept unless the request asks for it to be rebuilt
            // after signing.
            if (supl != null && !requisicao.AtualizarQrCodeComAssinatura && !string.IsNullOrWhiteSpace(XmlDaSefaz.Valor(supl, "qrCode")))
                return;

            var chave = requisicao.ChaveDaNotaFiscal;
            var urls = new UrlDoServicos();
            var tpAmb = chave.ide_tpAmb.ToString();
            // Only offline NFC-e contingency counts here; other non-normal emission types use the
            // online form.
            var contingencia = chave.ide_tpEmis == TipoDeEmissaoDaNfe.ContingenciaOffLineNfce;
            string parametros;
            // Version 3 needs both the flag and online emission, so contingency always uses
            // version 2. Example with tpAmb 2: the parameters are "<key>|3|2", with no hash.
            if (requisicao.NotaTecnica2025_001_v100 && !contingencia)
            {
                parametros = $"{chave.ChaveDeAcesso}|3|{tpAmb}";
            }
            else
            {
                var cscId = requisicao.CscId.ToString();
                // The online version 2 parameters are the key, 2, tpAmb and the CSC id.
                parametros = $"{chave.ChaveDeAcesso}|2|{tpAmb}|{cscId}";
                if (contingencia)
                {
                    var digVal = XmlDaSefaz.Valor(nfe, "DigestValue");
                    // The DigestValue text is hex-encoded byte by byte from its UTF-8 form; it is
                    // not base64-decoded first.
                    var digValHex = string.Concat(Encoding.UTF8.GetBytes(digVal).Select(b => b.ToString("x2")));
                    // Adds the two-digit day of dhEmi and vNF with a dot and two decimals, so
                    // 1234.5 becomes 1234.50 in any culture.
                    parametros = $"{chave.ChaveDeAcesso}|2|{tpAmb}|{chave.ide_dhEmi:dd}|{chave.total_ICMSTot_vNF.ToString("0.00", CultureInfo.InvariantCulture)}|{digValHex}|{cscId}";
                }

                using (var sha1 = SHA1.Create())
                {
                    // The CSC is appended only to the text being hashed. The URL gets the
                    // 40-character uppercase SHA-1 hex of that text instead of the CSC itself.
                    var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(parametros + requisicao.Csc));
                    parametros += "|" + string.Concat(hash.Select(b => b.ToString("X2")));
                }
            }

            // Any previous infNFeSupl is removed so the note holds exactly one, rebuilt from the
            // current values.
            if (supl != null)
                nfe.RemoveChild(supl);
            supl = documento.CreateElement("infNFeSupl", Ns);
            // The query URL depends on the state, model 65, the environment and the version, and
            // the parameters follow "?p=".
            XmlDaSefaz.Adicionar(supl, "qrCode", urls.UrlQrCode(chave.ide_cUF, 65, chave.ide_tpAmb, chave.versao) + "?p=" + parametros);
            XmlDaSefaz.Adicionar(supl, "urlChave", urls.ObterUrl("NFCeUrlChave", chave.ide_cUF.ToString(), chave.ide_tpAmb));
            nfe.InsertAfter(supl, infNFe);
        }

        public RetornoNfeAutorizacao PedidoDeAutorizacao(RequisicaoDeAutorizacaoDaNotaFiscal requisicao)
        {
            // A batch already built by ObterDadosDeEnvio is sent as is. Otherwise it is built,
            // signed and, if requested, validated now.
            var documento = requisicao.dadosDeEnvio ?? ObterDadosDeEnvio(requisicao, false);
            var chave = requisicao.ChaveDaNotaFiscal;
            var resposta = _comunicador.Enviar("NFeAutorizacao4", chave.ide_cUF, chave.ide_tpAmb, documento, requisicao.Certificate2, requisicao.tipoDeEmissao);
            var retorno = resposta.Retorno;

            var resultado = new RetornoNfeAutorizacao
            {
                tpAmb = XmlDaSefaz.ValorShort(retorno, "tpAmb"),
                verAplic = XmlDaSefaz.Valor(retorno, "verAplic"),
                cStat = XmlDaSefaz.ValorShort(retorno, "cStat"),
                xMotivo = XmlDaSefaz.Valor(retorno, "xMotivo"),
                cUF = XmlDaSefaz.ValorShort(retorno, "cUF"),
                dhRecbto = XmlDaSefaz.ValorData(retorno, "dhRecbto"),
                XmlEnvio = resposta.XmlEnvio,
                XmlRetorno = resposta.XmlRetorno,
                url = resposta.Url
            };
            // The status starts as the batch's status and is replaced by the protocol's status
            // when the reply carries protNFe.
            resultado.CodigoDeStatusDaAutorizacao = resultado.cStat;

            var infRec = XmlDaSefaz.Elemento(retorno, "infRec");
            // A reply with infRec gives the receipt number that ConsultaPedidoDeAutorizacao later
            // asks about; tMed is cast to int.
            if (infRec != null)
            {
                resultado.nRec = XmlDaSefaz.Valor(infRec, "nRec");
                resultado.ProtocoloAssincrono = new ReciboDoLote { infRec_nRec = resultado.nRec, infRec_tMed = (int)XmlDaSefaz.ValorLong(infRec, "tMed") };
            }

            var protNFe = XmlDaSefaz.Elemento(retorno, "protNFe");
            if (protNFe != null)
            {
                resultado.Protocolo = LerProtocolo(protNFe);
                resultado.CodigoDeStatusDaAutorizacao = resultado.Protocolo.infProt_cStat;
                resultado.DataHoraAutorizacao = resultado.Protocolo.infProt_dhRecbto;
                // XMLProc stays null unless MontarNfeProc accepts the protocol status and finds
                // the matching NFe in the sent batch.
                resultado.XMLProc = MontarNfeProc(documento, protNFe);
                // The XML declaration is added only when the request asks for it, and never to a
                // null proc.
                if (requisicao.AjustarCabecalhoXmlAutorizado && resultado.XMLProc != null)
                    resultado.XMLProc = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + resultado.XMLProc;
            }

            return resultado;
        }

        public RetornoNfeRetAutorizacao ConsultaPedidoDeAutorizacao(RequisicaoNfeRetAutorizacao requisicao)
        {
            // Builds consReciNFe 4.00 with just tpAmb and the receipt number.
            var documento = new XmlDocument();
            var consulta = documento.CreateElement("consReciNFe", Ns);
            consulta.SetAttribute("versao", "4.00");
            documento.AppendChild(consulta);
            XmlDaSefaz.Adicionar(consulta, "tpAmb", requisicao.NotaFiscal.ide_tpAmb);
            XmlDaSefaz.Adicionar(consulta, "nRec", requisicao.nRec);

            // The query goes to the state and environment recorded on the request's note.
            var resposta = _comunicador.Enviar("NFeRetAutorizacao4", requisicao.NotaFiscal.ide_cUF, requisicao.NotaFiscal.ide_tpAmb, documento, requisicao.Certificate2, requisicao.tipoDeEmissao);
            var retorno = resposta.Retorno;
            var resultado = new RetornoNfeRetAutorizacao
            {
                tpAmb = XmlDaSefaz.ValorShort(retorno, "tpAmb"),
                verAplic = XmlDaSefaz.Valor(retorno, "verAplic"),
                nRec = XmlDaSefaz.Valor(retorno, "nRec"),
                cStat = XmlDaSefaz.ValorShort(retorno, "cStat"),
                xMotivo = XmlDaSefaz.Valor(retorno, "xMotivo"),
                cUF = XmlDaSefaz.ValorShort(retorno, "cUF"),
                dhRecbto = XmlDaSefaz.ValorData(retorno, "dhRecbto"),
                // o lote a que este recibo responde: o histórico que autoriza o guarda como XML enviado (o lote assinado do processo)
                XmlEnvio = string.IsNullOrWhiteSpace(requisicao.XmlDoEnvioAssinado) ? resposta.XmlEnvio : requisicao.XmlDoEnvioAssinado,
                XmlRetorno = resposta.XmlRetorno,
                url = resposta.Url
            };

            // This is the caller's signed batch text. Blank text means no nfeProc can be built,
            // and malformed text makes LoadXml throw.
            var enviado = CarregarEnvio(requisicao.XmlDoEnvioAssinado);
            foreach (var protNFe in retorno.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "protNFe"))
            {
                var protocolo = LerProtocolo(protNFe);
                resultado.Protocolos.Add(protocolo);
                // Every protNFe is kept in Protocolos, but XMLProc comes from the first one that
                // yields a proc. In a multi-note batch, the other notes get none here.
                if (resultado.XMLProc == null && enviado != null)
                    resultado.XMLProc = MontarNfeProc(enviado, protNFe);
            }

            return resultado;
        }

        public RetornoDaConsultaDeProtocolo ConsultaProtocolo(RequisicaoDaConsultaDoProtocolo requisicao)
        {
            var documento = new XmlDocument();
            var consulta = documento.CreateElement("consSitNFe", Ns);
            consulta.SetAttribute("versao", "4.00");
            documento.AppendChild(consulta);
            XmlDaSefaz.Adicionar(consulta, "tpAmb", requisicao.tpAmb);
            XmlDaSefaz.Adicionar(consulta, "xServ", "CONSULTAR");
            XmlDaSefaz.Adicionar(consulta, "chNFe", requisicao.ChaveDeAcesso);

            // Without an explicit cUF, the state comes from the key's first two digits, so a key
            // starting with 35 gives 35. A key shorter than two characters throws.
            var cUF = requisicao.cUF != 0 ? requisicao.cUF : short.Parse(requisicao.ChaveDeAcesso.Substring(0, 2));
            var resposta = _comunicador.Enviar("NFeConsultaProtocolo4", cUF, requisicao.tpAmb, documento, requisicao.Certificate2, requisicao.tipoDeEmissao);
            var retorno = resposta.Retorno;
            var resultado = new RetornoDaConsultaDeProtocolo
            {
                tpAmb = XmlDaSefaz.ValorShort(retorno, "tpAmb"),
                verAplic = XmlDaSefaz.Valor(retorno, "verAplic"),
                cStat = XmlDaSefaz.ValorShort(retorno, "cStat"),
                xMotivo = XmlDaSefaz.Valor(retorno, "xMotivo"),
                cUF = XmlDaSefaz.ValorShort(retorno, "cUF"),
                dhRecbto = XmlDaSefaz.ValorData(retorno, "dhRecbto"),
                chNFe = XmlDaSefaz.Valor(retorno, "chNFe"),
                XmlEnvio = resposta.XmlEnvio,
                XmlRetorno = resposta.XmlRetorno,
                url = resposta.Url
            };

            // Only the first protNFe is read.
            var protNFe = retorno.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "protNFe");
            if (protNFe != null)
            {
                resultado.Protocolo = LerProtocolo(protNFe);
                // nRec receives the protocol number here, not a batch receipt.
                resultado.nRec = resultado.Protocolo.infProt_nProt;
                var enviado = CarregarEnvio(requisicao.XmlDoEnvioAssinado);
                if (enviado != null)
                    resultado.XMLProc = MontarNfeProc(enviado, protNFe);
            }

            // Each procEventoNFe yields a ProtocoloDoEvento. For XmlProcEvento, events 110110,
            // 110111, 110110 in that order leave the 110111 one. With no 110111 the first event is
            // kept, and with several 110111 events the last one wins.
            foreach (var procEvento in retorno.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "procEventoNFe"))
            {
                // Expects each procEventoNFe to hold retEvento/infEvento and evento. The request
                // side is rebuilt by LerEvento.
                var retornoDoEvento = EnvioDeEventosDaNfe.LerRetornoDoEvento(XmlDaSefaz.Elemento(XmlDaSefaz.Elemento(procEvento, "retEvento"), "infEvento"));
                resultado.ProtocolosDosEventos.Add(new ProtocoloDoEvento
                {
                    RequisicaoDoEvento = LerEvento(XmlDaSefaz.Elemento(procEvento, "evento")),
                    RetornoDoEvento = retornoDoEvento,
                    XmlProcEvento = procEvento.OuterXml
                });
                // o evento de cancelamento é o que importa para a nota; senão o último
                if (resultado.XmlProcEvento == null || retornoDoEvento.tpEvento == "110111")
                    resultado.XmlProcEvento = procEvento.OuterXml;
            }

            return resultado;
        }

        public RetornoDoCancelamento PedidoDeCancelamento(RequisicaoDoCancelamento requisicao)
        {
            // Cancellation, correction letter, EPEC and ICMS extension pass straight through, so
            // the event code comes from the request as the caller built it.
            return _eventos.Enviar<RetornoDoCancelamento>(requisicao);
        }

        public RetornoCartaDeCorrecao PedidoDeCartaDeCorrecao(RequisicaoDaCartaDeCorrecao requisicao)
        {
            return _eventos.Enviar<RetornoCartaDeCorrecao>(requisicao);
        }

        public RetornoDoEPEC PedidoDeEPEC(RequisicaoDoEPEC requisicao)
        {
            return _eventos.Enviar<RetornoDoEPEC>(requisicao);
        }

        public RetornoDaProrrogacaoDoIcms PedidoDeProrrogacaoIcms(RequisicaoDaProrrogacao requisicao)
        {
            return _eventos.Enviar<RetornoDaProrrogacaoDoIcms>(requisicao);
        }

        // as respostas do fisco aos pedidos de suspensão do ICMS vêm como eventos da nota (4115xx)
        public RetornoDaConsultaDeProtocolo ConsultaPedidoProrrogacao(RequisicaoDaConsultaDoProtocolo requisicao)
        {
            // The fisco's answers arrive as events, and LerEvento reads them into respPedido.
            return ConsultaProtocolo(requisicao);
        }

        public RetornoCanhotoDigital PedidoDeEventoComprovanteEntrega(RequisicaoDoCanhotoDigital requisicao)
        {
            // Each of the six methods from here passes a fixed event code that overwrites the
            // request's TipoDoProcesso.
            return Evento<RetornoCanhotoDigital>(requisicao, "110130");
        }

        public RetornoCancelamentoCanhotoDigital PedidoDeCancelamentoEventoComprovanteEntrega(RequisicaoDoCanhotoDigital requisicao)
        {
            return Evento<RetornoCancelamentoCanhotoDigital>(requisicao, "110131");
        }

        public RetornoInsucessoEntrega PedidoDeEventoInsucessoEntrega(RequisicaoDoEventoInsucessoEntrega requisicao)
        {
            return Evento<RetornoInsucessoEntrega>(requisicao, "110192");
        }

        public RetornoInsucessoEntrega PedidoDeEventoCancelamentoInsucessoEntrega(RequisicaoDoEventoInsucessoEntrega requisicao)
        {
            return Evento<RetornoInsucessoEntrega>(requisicao, "110193");
        }

        public RetornoEconf PedidoDeEventoEconf(RequisicaoDoEventoEconf requisicao)
        {
            return Evento<RetornoEconf>(requisicao, "110750");
        }

        public RetornoEconf PedidoDeEventoCancelamentoEconf(RequisicaoDoEventoEconf requisicao)
        {
            return Evento<RetornoEconf>(requisicao, "110751");
        }

        /// <summary>
        /// From here on no code is forced, so the request's own TipoDoProcesso is sent.
        /// </summary>
        public RetornoAtorInteressadoNfe PedidoDeEventoAtorInteressadoNfe(RequisicaoDoEventoAtorInteresseNfe requisicao)
        {
            return Evento<RetornoAtorInteressadoNfe>(requisicao);
        }

        public RetornoCancelamentoDeEvento PedidoDeEventoCancelamentoDeEvento(RequisicaoDoEventoCancelamentoDeEvento requisicao)
        {
            return Evento<RetornoCancelamentoDeEvento>(requisicao);
        }

        public RetornoPagamentoIntegralCreditoPresumido PedidoDeEventoPagamentoIntegralCreditoPresumido(RequisicaoDoEventoPagamentoIntegralCreditoPresumido requisicao)
        {
            return Evento<RetornoPagamentoIntegralCreditoPresumido>(requisicao);
        }

        public RetornoImportacaoAlcZfmNaoConvertidaIsencao PedidoDeEventoImportacaoAlcZfmNaoConvertidaIsencao(RequisicaoDoEventoImportacaoAlcZfmNaoConvertidaIsencao requisicao)
        {
            return Evento<RetornoImportacaoAlcZfmNaoConvertidaIsencao>(requisicao);
        }

        public RetornoPerecimentoPerdaTransporteFornecedor PedidoDeEventoPerecimentoPerdaTransporteFornecedor(RequisicaoDoEventoPerecimentoPerdaTransporteFornecedor requisicao)
        {
            return Evento<RetornoPerecimentoPerdaTransporteFornecedor>(requisicao);
        }

        public RetornoFornecimentoNaoRealizadoPagamentoAntecipado PedidoDeEventoFornecimentoNaoRealizadoPagamentoAntecipado(RequisicaoDoEventoFornecimentoNaoRealizadoPagamentoAntecipado requisicao)
        {
            return Evento<RetornoFornecimentoNaoRealizadoPagamentoAntecipado>(requisicao);
        }

        public RetornoPrevisaoEntrega PedidoDeEventoPrevisaoEntrega(RequisicaoDoEventoPrevisaoEntrega requisicao)
        {
            return Evento<RetornoPrevisaoEntrega>(requisicao);
        }

        public RetornoApropriacaoCreditoPresumido PedidoDeEventoApropriacaoCreditoPresumido(RequisicaoDoEventoApropriacaoCreditoPresumido requisicao)
        {
            return Evento<RetornoApropriacaoCreditoPresumido>(requisicao);
        }

        private T Evento<T>(RequisicaoDoEvento requisicao, string tipoDoEvento = null) where T : RetornoDeEventos, new()
        {
            // A given code overwrites whatever TipoDoProcesso the caller set, on the caller's own
            // request object and before the XML is built.
            if (tipoDoEvento != null)
                requisicao.Evento.TipoDoProcesso = tipoDoEvento;
            return _eventos.Enviar<T>(requisicao);
        }

        public RetornoDaInutilizacao PedidoDeInutilizacao(RequisicaoDaInutilizacao requisicao)
        {
            // The inutilização XML is built, signed and sent to NFeInutilizacao4 without a
            // tipoDeEmissao argument, unlike the other calls.
            var documento = _assinador.Assinar(requisicao.Certificate2, _conversor.ObterXmlDaInutilizacao(requisicao), "inutNFe", "infInut");
            var inutilizacao = requisicao.Inutilizacao;
            var resposta = _comunicador.Enviar("NFeInutilizacao4", inutilizacao.cUF, inutilizacao.tpAmb, documento, requisicao.Certificate2);
            var retorno = resposta.Retorno;
            var resultado = new RetornoDaInutilizacao
            {
                tpAmb = XmlDaSefaz.ValorShort(retorno, "tpAmb"),
                verAplic = XmlDaSefaz.Valor(retorno, "verAplic"),
                cStat = XmlDaSefaz.ValorShort(retorno, "cStat"),
                xMotivo = XmlDaSefaz.Valor(retorno, "xMotivo"),
                cUF = XmlDaSefaz.ValorShort(retorno, "cUF"),
                ano = XmlDaSefaz.Valor(retorno, "ano"),
                CNPJ = XmlDaSefaz.Valor(retorno, "CNPJ"),
                CPF = XmlDaSefaz.Valor(retorno, "CPF"),
                mod = XmlDaSefaz.ValorShort(retorno, "mod"),
                serie = XmlDaSefaz.ValorShort(retorno, "serie"),
                nNFIni = XmlDaSefaz.ValorLong(retorno, "nNFIni"),
                nNFFin = XmlDaSefaz.ValorLong(retorno, "nNFFin"),
                dhRecbto = XmlDaSefaz.ValorData(retorno, "dhRecbto"),
                nProt = XmlDaSefaz.Valor(retorno, "nProt"),
                XmlEnvio = resposta.XmlEnvio,
                XmlRetorno = resposta.XmlRetorno,
                url = resposta.Url
            };
            // Only status 102 yields ProcInutNFe, which wraps the signed request and the whole
            // reply element.
            if (resultado.cStat == 102)
                resultado.XmlProcInut = $"<ProcInutNFe versao=\"4.00\" xmlns=\"{Ns}\">{documento.DocumentElement.OuterXml}{retorno.OuterXml}</ProcInutNFe>";
            return resultado;
        }

        // o evento de um procEventoNFe, com a resposta do fisco a um pedido de suspensão do ICMS quando há uma
        private static RequisicaoDoEvento LerEvento(XmlElement evento)
        {
            var infEvento = XmlDaSefaz.Elemento(evento, "infEvento");
            var detEvento = XmlDaSefaz.Elemento(infEvento, "detEvento");
            // A dhEvento equal to DateTime.MinValue is mapped to null.
            var dhEvento = XmlDaSefaz.ValorData(infEvento, "dhEvento");
            var requisicao = new RequisicaoDoEvento
            {
                tpEvento = (int)XmlDaSefaz.ValorLong(infEvento, "tpEvento"),
                dhEvento = dhEvento == DateTime.MinValue ? (DateTime?)null : dhEvento,
                tpAmb = XmlDaSefaz.ValorShort(infEvento, "tpAmb"),
                cUF = XmlDaSefaz.ValorShort(infEvento, "cOrgao"),
                versao = evento?.GetAttribute("versao"),
                detEvento_nProt = XmlDaSefaz.Valor(detEvento, "nProt"),
                detEvento_idPedido = XmlDaSefaz.Valor(detEvento, "idPedido")
            };
            var respostas = detEvento?.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "respPedido").ToList();
            // respPedido is set only when detEvento has at least one respPedido child. Each item
            // keeps its numItem attribute, and a blank statPedido becomes null.
            if (respostas != null && respostas.Any())
            {
                requisicao.respPedido = respostas.Select(r => new RespostaDoPedido
                {
                    ItemNum = r.GetAttribute("numItem"),
                    statPedido = string.IsNullOrEmpty(XmlDaSefaz.Valor(r, "statPedido")) ? (int?)null : (int)XmlDaSefaz.ValorLong(r, "statPedido"),
                    justStatus = XmlDaSefaz.Valor(r, "justStatus"),
                    justStaOutra = XmlDaSefaz.Valor(r, "justStaOutra")
                }).ToList();
            }

            return requisicao;
        }

        private static T LerNota<T>(string xml) where T : NotaFiscalEletronica, new()
        {
            var documento = XmlDaSefaz.ParaNamespaceDaSefaz(xml);
            var raiz = documento.DocumentElement;
            var ide = XmlDaSefaz.Elemento(raiz, "ide");
            var emit = XmlDaSefaz.Elemento(raiz, "emit");
            var dest = XmlDaSefaz.Elemento(raiz, "dest");
            var icmsTot = XmlDaSefaz.Elemento(raiz, "ICMSTot");
            // An absent or non-numeric idLote or indSinc leaves 0.
            ulong.TryParse(XmlDaSefaz.Valor(raiz, "idLote"), out var idLote);
            short.TryParse(XmlDaSefaz.Valor(raiz, "indSinc"), out var indSinc);
            var infNFe = XmlDaSefaz.Elemento(raiz, "infNFe");
            // A missing versao attribute gives an empty string, which becomes 4.00 below.
            var versao = infNFe?.GetAttribute("versao");
            // o ambiente que os mapeadores dão é o do envelope (leiaute oobj), que o ide não repete
            var tpAmbDoLote = raiz.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "tpAmb");
            // o tipo de emissão em vigor (EPEC, contingências) é o do envelope (layout oobj) quando ele o traz
            var tpEmisDoLote = raiz.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == "tpEmis");

            // Xml keeps the caller's original text, not the namespace-converted document.
            return new T
            {
                Xml = xml,
                IdLote = idLote,
                indSinc = indSinc,
                versao = string.IsNullOrEmpty(versao) ? "4.00" : versao,
                ide_cUF = XmlDaSefaz.ValorShort(ide, "cUF"),
                ide_cNF = XmlDaSefaz.ValorLong(ide, "cNF"),
                ide_natOp = XmlDaSefaz.Valor(ide, "natOp"),
                ide_mod = XmlDaSefaz.ValorShort(ide, "mod"),
                ide_serie = XmlDaSefaz.ValorShort(ide, "serie"),
                ide_nNF = XmlDaSefaz.ValorLong(ide, "nNF"),
                ide_dhEmi = DataDeEmissao(ide),
                ide_tpNF = XmlDaSefaz.ValorShort(ide, "tpNF"),
                ide_tpEmis = XmlDaSefaz.ValorShort(tpEmisDoLote ?? ide, "tpEmis"),
                ide_cDV = XmlDaSefaz.ValorShort(ide, "cDV"),
                ide_tpAmb = XmlDaSefaz.ValorShort(tpAmbDoLote ?? ide, "tpAmb"),
                ide_dhCont = XmlDaSefaz.ValorData(ide, "dhCont"),
                ide_xJust = XmlDaSefaz.Valor(ide, "xJust"),
                emit_CNPJ = XmlDaSefaz.Valor(emit, "CNPJ"),
                emit_CPF = XmlDaSefaz.Valor(emit, "CPF"),
                emit_IE = XmlDaSefaz.Valor(emit, "IE"),
                dest_CNPJ = XmlDaSefaz.Valor(dest, "CNPJ"),
                dest_CPF = XmlDaSefaz.Valor(dest, "CPF"),
                dest_idEstrangeiro = XmlDaSefaz.Valor(dest, "idEstrangeiro"),
                dest_IE = XmlDaSefaz.Valor(dest, "IE"),
                dest_enderDest_UF = XmlDaSefaz.Valor(XmlDaSefaz.Elemento(dest, "enderDest"), "UF"),
                total_ICMSTot_vICMS = XmlDaSefaz.ValorDecimal(icmsTot, "vICMS"),
                total_ICMSTot_vST = XmlDaSefaz.ValorDecimal(icmsTot, "vST"),
                total_ICMSTot_vNF = XmlDaSefaz.ValorDecimal(icmsTot, "vNF")
            };
        }

        private static DateTime DataDeEmissao(XmlElement ide)
        {
            // The local current time is used when dhEmi is missing, so a generated key then
            // carries the current year and month.
            var dhEmi = XmlDaSefaz.ValorData(ide, "dhEmi");
            // NFC-e enviada sem a data recebe a hora do envio
            return dhEmi == DateTime.MinValue ? DateTime.Now : dhEmi;
        }

        private static bool ChaveValida(string chave)
        {
            // The key must be exactly 44 characters, all digits; anything else, including null, is
            // invalid.
            return !string.IsNullOrEmpty(chave) && chave.Length == 44 && chave.All(char.IsDigit);
        }

        private static void AplicarChave(NotaFiscalEletronica nota, string chave)
        {
            // Offsets follow the key layout: index 34 is tpEmis, 35–42 is cNF and 43 is cDV. For
            // example, a key whose last ten digits are 1000012347 gives tpEmis 1, cNF 1234 and cDV
            // 7.
            nota.ChaveDeAcesso = chave;
            nota.ide_tpEmis = (short)(chave[34] - '0');
            nota.ide_cNF = long.Parse(chave.Substring(35, 8));
            nota.ide_cDV = (short)(chave[43] - '0');
        }

        private static void Definir(XmlElement ide, string nome, string valor)
        {
            // An existing child, matched by local name only, just gets new text and keeps its
            // position.
            var elemento = ide.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == nome);
            if (elemento != null)
            {
                elemento.InnerText = valor;
                return;
            }

            // um elemento que falta vai no seu lugar do leiaute: cNF depois de cUF, cDV depois de tpEmis, verProc depois de procEmi, dhCont/xJust depois de verProc
            var anterior = nome == "cNF" ? "cUF" : nome == "cDV" ? "tpEmis" : nome == "verProc" ? "procEmi" : nome == "dhCont" ? "verProc" : nome == "xJust" ? "dhCont" : null;
            // A new element goes in the SEFAZ namespace after its listed predecessor. If that
            // predecessor is absent, or the name has none listed, it is appended at the end of
            // ide.
            elemento = ide.OwnerDocument.CreateElement(nome, Ns);
            elemento.InnerText = valor;
            var referencia = anterior == null ? null : ide.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == anterior);
            if (referencia != null)
                ide.InsertAfter(elemento, referencia);
            else
                ide.AppendChild(elemento);
        }

        private static XmlDocument CarregarEnvio(string xml)
        {
            // Blank or null text gives null, which callers treat as having no signed batch.
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            var documento = new XmlDocument();
            documento.LoadXml(xml);
            return documento;
        }

        private static ProtocoloDeRecebimento LerProtocolo(XmlElement protNFe)
        {
            // XmlDoProtocolo keeps the full protNFe text.
            var infProt = XmlDaSefaz.Elemento(protNFe, "infProt");
            return new ProtocoloDeRecebimento
            {
                infProt_tpAmb = XmlDaSefaz.ValorShort(infProt, "tpAmb"),
                infProt_verAplic = XmlDaSefaz.Valor(infProt, "verAplic"),
                infProt_chNFe = XmlDaSefaz.Valor(infProt, "chNFe"),
                infProt_dhRecbto = XmlDaSefaz.ValorData(infProt, "dhRecbto"),
                infProt_nProt = XmlDaSefaz.Valor(infProt, "nProt"),
                infProt_digVal = XmlDaSefaz.Valor(infProt, "digVal"),
                infProt_cStat = XmlDaSefaz.ValorShort(infProt, "cStat"),
                infProt_xMotivo = XmlDaSefaz.Valor(infProt, "xMotivo"),
                XmlDoProtocolo = protNFe.OuterXml
            };
        }

        // nfeProc = a NFe assinada enviada + o seu protocolo, só quando o protocolo concede o uso (100, 150) ou o denega (110, 301, 302, ...)
        private static string MontarNfeProc(XmlDocument enviado, XmlElement protNFe)
        {
            var cStat = XmlDaSefaz.ValorShort(protNFe, "cStat");
            // Any other status produces no nfeProc.
            if (cStat != 100 && cStat != 150 && cStat != 110 && cStat != 205 && cStat != 301 && cStat != 302 && cStat != 303)
                return null;

            var chave = XmlDaSefaz.Valor(protNFe, "chNFe");
            // The NFe is found by namespace and by its infNFe Id, so in a multi-note batch only
            // the note this protocol answers is wrapped.
            var nfe = enviado.GetElementsByTagName("NFe", Ns).OfType<XmlElement>()
                .FirstOrDefault(n => XmlDaSefaz.Elemento(n, "infNFe")?.GetAttribute("Id") == "NFe" + chave);
            if (nfe == null)
                return null;
            // Concatenates the raw NFe and protNFe texts inside a new nfeProc 4.00 root.
            return $"<nfeProc versao=\"4.00\" xmlns=\"{Ns}\">{nfe.OuterXml}{protNFe.OuterXml}</nfeProc>";
        }
    }
}
