/*
 * Read-only contract that every parsed fiscal XML exposes to the import, whatever its layout:
 * issuer and recipient data, items, billing, references, totals, protocol and status. Only
 * CodigoLayout and XmlString can be set; every other member is get-only.
 */
using System;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.Xmls
{
    // Implementada por Cte104Xml, Cte300Xml, CteOs300Xml, CteOs400Xml, CteSimpXml, EventoCte, EventoCte400, EventoNfe, NFComXml, Nf3e100Xml, Nfe200Xml, Nfe310Xml, Nfe400Xml, NfeDi400Xml, ResNfe400Xml.
    public interface IXml
    {
        string Cfop { get; }
        string ChNFe { get; }
        IXmlCobranca[] Cob { get; }
        string CodigoExportador { get; }
        string CodigoLayout { get; set; }
        string CstForIcms { get; }
        /// <summary>
        /// Takes no arguments and returns nothing, so the XML it deserializes must already be on
        /// the instance; XmlString is the only settable text member.
        /// </summary>
        void Deserializer();
        string DestBairro { get; }
        string DestCep { get; }
        string DestcMun { get; }
        string DestCnpj { get; }
        string DestcPais { get; }
        string DestCpf { get; }
        string DestCpl { get; }
        string DestEmail { get; }
        string DestFone { get; }
        string DestIe { get; }
        string DestIndIe { get; }
        string DestLgr { get; }
        string DestName { get; }
        string DestNro { get; }
        bool DestPaisSpecified { get; }
        string DestUf { get; }
        string DestxMun { get; }
        string DestxPais { get; }
        IXmlDet[] Det { get; }
        /// <summary>
        /// Emission and receipt times are DateTime here, not text, so each implementation converts
        /// the XML value itself.
        /// </summary>
        DateTime DhEmi { get; }
        DateTime DhRecbto { get; }
        string EmitterBairro { get; }
        string EmitterCep { get; }
        string EmittercMun { get; }
        string EmitterCnae { get; }
        string EmitterCnpj { get; }
        string EmittercPais { get; }
        string EmitterCpf { get; }
        string EmitterCpl { get; }
        string EmitterFant { get; }
        string EmitterFone { get; }
        string EmitterIe { get; }
        string EmitterIest { get; }
        string EmitterIm { get; }
        string EmitterLgr { get; }
        string EmitterName { get; }
        string EmitterNro { get; }
        string EmitterUf { get; }
        string EmitterxMun { get; }
        string EmitterxPais { get; }
        string ExpedCnpj { get; }
        string indFinal { get; }
        string InfAdFisco { get; }
        string InfCpl { get; }
        IXmlInfDoc[] InfDocRef { get; }
        bool IsNfce { get; }
        bool IsValidXml();
        /// <summary>
        /// Untyped array: its elements are objects, so readers must check each one's runtime type
        /// before use.
        /// </summary>
        object[] Items { get; }
        int Model { get; }
        int ModFrete { get; }
        string NatOp { get; }
        /// <summary>
        /// Unnamed (string, string) tuples, so the positions Item1 and Item2 are the only way to
        /// tell the two strings apart.
        /// </summary>
        List<(string, string)> ObsCont { get; }
        string Nf { get; }
        IXmlReference[] NFref { get; }
        bool Nfse { get; }
        string Prot { get; }
        string RemCnpj { get; }
        IXmRetTrib RetTrib { get; }
        string RootTag { get; }
        int Serial { get; }
        string SeriesStr { get; }
        string Stat { get; }
        bool TemDestinatario { get; }
        string TipoEvento { get; }
        decimal TotalNf { get; }
        string TpAmb { get; }
        string TpCTe { get; }
        string TranspCpfCnpj { get; }
        decimal ValorIssRet { get; }
        decimal VCargaAverb { get; }
        IXmlVol[] Vol { get; }
        IXmlVPrest VPrest { get; }
        string XmlString { get; set; }
        /// <summary>
        /// Gives the document kind as XmlTypeEnum, the same enum that ReceiptSettingUserField keys
        /// its fields by.
        /// </summary>
        XmlTypeEnum XmlType { get; }
    }
}
