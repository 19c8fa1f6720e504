/*
 * Builds the request objects handed to the SEFAZ service interfaces. The abstract base holds the
 * signing certificate and the header values each request sends: emission type, state code,
 * environment, layout version and schema version. The constructors that take a key, note or event
 * copy state code and environment from it, so a request is derived from an existing domain object
 * rather than filled field by field. Event requests keep the wrapped object in Evento, and the
 * manifest, cancellation and voiding subclasses expose it again through a typed cast.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz
{
    public abstract class RequisicaoDaNfe
    {
        /// <summary>
        /// The certificate may be null; the parameterless event constructor passes null.
        /// </summary>
        protected RequisicaoDaNfe(X509Certificate2 certificado)
        {
            Certificate2 = certificado;
        }

        public X509Certificate2 Certificate2 { get; set; }
        /// <summary>
        /// Defaults to 1 and no constructor here changes it, so any other value must be set by the
        /// caller.
        /// </summary>
        public short tipoDeEmissao { get; set; } = 1;
        public short cUF { get; set; }
        public short tpAmb { get; set; }
        /// <summary>
        /// Defaults to "4.00"; the authorization and event constructors overwrite it from their
        /// source, even with null, while RequisicaoNfeRetAutorizacao keeps the default and leaves
        /// versaoSchema null.
        /// </summary>
        public string versao { get; set; } = "4.00";
        public string versaoSchema { get; set; }
    }

    // Autorização de uma NF-e: os dados da chave calculados a partir do seu XML e as opções do envio.
    public class RequisicaoDeAutorizacaoDaNotaFiscal : RequisicaoDaNfe
    {
        public RequisicaoDeAutorizacaoDaNotaFiscal(ChaveDeAutorizacaoDaNotaFiscal chaveDaNotaFiscal, X509Certificate2 certificado) : base(certificado)
        {
            ChaveDaNotaFiscal = chaveDaNotaFiscal;
            // Reading the key's fields means a null key throws NullReferenceException here.
            cUF = chaveDaNotaFiscal.ide_cUF;
            tpAmb = chaveDaNotaFiscal.ide_tpAmb;
            versao = chaveDaNotaFiscal.versao;
            versaoSchema = chaveDaNotaFiscal.versaoSchema;
        }

        public ChaveDeAutorizacaoDaNotaFiscal ChaveDaNotaFiscal { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays null until the payload is assigned.
        /// </summary>
        public XmlDocument dadosDeEnvio { get; set; }
        public bool ValidarSchema { get; set; }
        public int CscId { get; set; }
        public string Csc { get; set; }
        public bool DevePreencherRespCSRT { get; set; }
        public bool NotaTecnica2025_001_v100 { get; set; }
        public bool AjustarCabecalhoXmlAutorizado { get; set; }
        public bool AtualizarQrCodeComAssinatura { get; set; }
    }

    // Resultado de um lote assíncrono pelo seu número de recibo (consReciNFe).
    public class RequisicaoNfeRetAutorizacao : RequisicaoDaNfe
    {
        /// <summary>
        /// Reads ide_cUF and ide_tpAmb from the note, so a null note throws NullReferenceException.
        /// </summary>
        public RequisicaoNfeRetAutorizacao(NotaFiscalEletronica notaFiscal, string numeroDoRecibo, X509Certificate2 certificado) : base(certificado)
        {
            NotaFiscal = notaFiscal;
            nRec = numeroDoRecibo;
            cUF = notaFiscal.ide_cUF;
            tpAmb = notaFiscal.ide_tpAmb;
        }

        public NotaFiscalEletronica NotaFiscal { get; set; }
        public string nRec { get; set; }
        public string XmlDoEnvioAssinado { get; set; }
    }

    // Um evento a enviar, ou um evento lido de volta da SEFAZ (procEventoNFe de uma consulta: a resposta do
    // fisco a um pedido de suspensão do ICMS, 4115xx, com respPedido).
    public class RequisicaoDoEvento : RequisicaoDaNfe
    {
        /// <summary>
        /// Leaves the certificate and Evento null and cUF and tpAmb at 0.
        /// </summary>
        public RequisicaoDoEvento() : base(null)
        {
        }

        public RequisicaoDoEvento(ProcessoDaNfe evento, X509Certificate2 certificado) : base(certificado)
        {
            Evento = evento;
            // Copies all four header values from the event, so a null event throws
            // NullReferenceException here.
            cUF = evento.cUF;
            tpAmb = evento.tpAmb;
            versao = evento.versao;
            versaoSchema = evento.versaoSchema;
        }

        public ProcessoDaNfe Evento { get; set; }
        public int tpEvento { get; set; }
        public DateTime? dhEvento { get; set; }
        public string detEvento_nProt { get; set; }
        public string detEvento_idPedido { get; set; }
        /// <summary>
        /// Null until assigned; no constructor creates the list.
        /// </summary>
        public List<RespostaDoPedido> respPedido { get; set; }
    }

    // detEvento/respPedido da resposta do fisco a um pedido de suspensão do ICMS (prorrogação).
    public class RespostaDoPedido
    {
        public string ItemNum { get; set; }
        /// <summary>
        /// Nullable, so an item without a status stays null instead of 0.
        /// </summary>
        public int? statPedido { get; set; }
        public string justStatus { get; set; }
        public string justStaOutra { get; set; }
    }

    public class RequisicaoDoManifesto : RequisicaoDoEvento
    {
        public RequisicaoDoManifesto(EventoManifestoDestinatario evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }

        /// <summary>
        /// Throws InvalidCastException if Evento was later set to another ProcessoDaNfe type, and
        /// returns null if Evento is null; the same holds for the other typed accessors.
        /// </summary>
        public EventoManifestoDestinatario EventoDeManifesto => (EventoManifestoDestinatario)Evento;
    }

    public class RequisicaoDoCancelamento : RequisicaoDoEvento
    {
        public RequisicaoDoCancelamento(EventoDeCancelamento evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }

        public EventoDeCancelamento EventoDeCancelamento => (EventoDeCancelamento)Evento;
    }

    public class RequisicaoDaCartaDeCorrecao : RequisicaoDoEvento
    {
        /// <summary>
        /// Has no typed accessor, so callers cast Evento themselves, as with RequisicaoDoEPEC.
        /// </summary>
        public RequisicaoDaCartaDeCorrecao(EventoDeCartaDeCorrecao evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }

    public class RequisicaoDaInutilizacao : RequisicaoDoEvento
    {
        public RequisicaoDaInutilizacao(EventoDeInutilizacaoDeLote evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }

        public EventoDeInutilizacaoDeLote Inutilizacao => (EventoDeInutilizacaoDeLote)Evento;
    }

    public class RequisicaoDoEPEC : RequisicaoDoEvento
    {
        public RequisicaoDoEPEC(EventoPrevioDeEmissaoEmContingencia evento, X509Certificate2 certificado) : base(evento, certificado)
        {
        }
    }
}
