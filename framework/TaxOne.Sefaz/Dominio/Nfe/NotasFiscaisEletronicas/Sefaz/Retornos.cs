/*
 * Plain result types for replies from the SEFAZ web services; they hold data and have no logic.
 * RetornoDaNfe carries the header that the service replies share, plus the XML that was sent and
 * received and the endpoint used. Each subclass adds what one service returns: lot authorization,
 * the lot result query, protocol query, events and number inutilization. ProtocoloDeRecebimento,
 * ProtocoloDoEvento and RetornoDoEvento are records that are nested inside several of these
 * results. Collections start empty, so a new instance never has a null list.
 */
using System;
using System.Collections.Generic;

namespace TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz
{
    // O que toda resposta da SEFAZ traz, mais o XML enviado e recebido e o endereço usado.
    public class RetornoDaNfe
    {
        public short cStat { get; set; }
        public string xMotivo { get; set; }
        public short cUF { get; set; }
        public short tpAmb { get; set; }
        public string verAplic { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue until a reply sets it.
        /// </summary>
        public DateTime dhRecbto { get; set; }
        public string XmlEnvio { get; set; }
        public string XmlRetorno { get; set; }
        public string XmlProcEvento { get; set; }
        public string url { get; set; }
    }

    // protNFe/infProt de uma NF-e.
    public class ProtocoloDeRecebimento
    {
        public short infProt_tpAmb { get; set; }
        public string infProt_verAplic { get; set; }
        public string infProt_chNFe { get; set; }
        public DateTime infProt_dhRecbto { get; set; }
        public string infProt_nProt { get; set; }
        public string infProt_digVal { get; set; }
        public short infProt_cStat { get; set; }
        public string infProt_xMotivo { get; set; }
        public string XmlDoProtocolo { get; set; }
    }

    // infRec de um lote assíncrono.
    public class ReciboDoLote
    {
        public string infRec_nRec { get; set; }
        public int infRec_tMed { get; set; }
    }

    public class RetornoNfeAutorizacao : RetornoDaNfe
    {
        public string nRec { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until a receipt is stored.
        /// </summary>
        public ReciboDoLote ProtocoloAssincrono { get; set; }
        /// <summary>
        /// Starts as an empty protocol, so callers can read its members before any protocol is
        /// filled in.
        /// </summary>
        public ProtocoloDeRecebimento Protocolo { get; set; } = new ProtocoloDeRecebimento();
        // cStat do protocolo da nota quando há um, senão o do lote
        public short CodigoDeStatusDaAutorizacao { get; set; }
        public DateTime DataHoraAutorizacao { get; set; }
        public string XMLProc { get; set; }
        public bool NaoAtualizarRetorno { get; set; }
    }

    public class RetornoNfeRetAutorizacao : RetornoDaNfe
    {
        public string nRec { get; set; }
        /// <summary>
        /// Holds one entry per protocol returned for the receipt. It starts empty.
        /// </summary>
        public List<ProtocoloDeRecebimento> Protocolos { get; set; } = new List<ProtocoloDeRecebimento>();
        public string XMLProc { get; set; }
    }

    public class RetornoDaConsultaDeProtocolo : RetornoDaNfe
    {
        public string chNFe { get; set; }
        public string nRec { get; set; }
        /// <summary>
        /// Unlike the authorization result, this has no initializer and is null until it is set.
        /// </summary>
        public ProtocoloDeRecebimento Protocolo { get; set; }
        /// <summary>
        /// Holds one entry per event registered for the key. It starts empty.
        /// </summary>
        public List<ProtocoloDoEvento> ProtocolosDosEventos { get; set; } = new List<ProtocoloDoEvento>();
        public string XMLProc { get; set; }
    }

    // retEvento/infEvento de um evento.
    public class RetornoDoEvento
    {
        public short tpAmb { get; set; }
        public string verAplic { get; set; }
        public short cOrgao { get; set; }
        public short cStat { get; set; }
        public string xMotivo { get; set; }
        public string chNFe { get; set; }
        public string tpEvento { get; set; }
        public string xEvento { get; set; }
        public string nSeqEvento { get; set; }
        public DateTime dhRegEvento { get; set; }
        public string nProt { get; set; }
        public string XmlDoRetornoDoEvento { get; set; }
    }

    // procEventoNFe de uma consulta: o evento e o seu registro.
    public class ProtocoloDoEvento
    {
        public RequisicaoDoEvento RequisicaoDoEvento { get; set; }
        public RetornoDoEvento RetornoDoEvento { get; set; }
        public string XmlProcEvento { get; set; }
    }

    // retEnvEvento: o lote e a resposta de cada evento; XmlProcEvento = procEventoNFe do primeiro registrado.
    public class RetornoDeEventos : RetornoDaNfe
    {
        public long idLote { get; set; }
        public string nRec { get; set; }
        /// <summary>
        /// Holds one entry per event answer in the lot. It starts empty.
        /// </summary>
        public List<RetornoDoEvento> RetornosDosEventos { get; set; } = new List<RetornoDoEvento>();
    }

    /// <summary>
    /// Adds no members, so only its type tells it apart from other event results, for example as
    /// the type argument of a generic event sender.
    /// </summary>
    public class RetornoDoCancelamento : RetornoDeEventos
    {
    }

    public class RetornoCartaDeCorrecao : RetornoDeEventos
    {
    }

    public class RetornoDoManifesto : RetornoDeEventos
    {
    }

    public class RetornoDoEPEC : RetornoDeEventos
    {
    }

    // retInutNFe.
    public class RetornoDaInutilizacao : RetornoDaNfe
    {
        public string nProt { get; set; }
        public string ano { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public short mod { get; set; }
        public short serie { get; set; }
        /// <summary>
        /// Together with nNFFin, gives the bounds of the inutilized number range.
        /// </summary>
        public long nNFIni { get; set; }
        public long nNFFin { get; set; }
        public string XmlProcInut { get; set; }
    }
}
