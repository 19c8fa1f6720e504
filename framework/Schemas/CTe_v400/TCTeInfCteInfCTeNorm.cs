/*
 * Cargo and document data for a normal CTe, where each document list can mix several element kinds
 * in one ordered array. Every list is typed object[], and the runtime type of each entry decides
 * its element name; reading rebuilds entries as the matching class. The cUnid codes are enums, so
 * unknown text fails on reading.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCTeNorm
    {
        /// <summary>
        /// A null value omits infCarga entirely when writing.
        /// </summary>
        public TCTeInfCteInfCTeNormInfCarga infCarga { get; set; }
        public TCTeInfCteInfCTeNormInfDoc infDoc { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCTeNormInfCarga
    {
        /// <summary>
        /// Repeated infQ elements directly under infCarga, with no wrapper; their order is kept as
        /// written.
        /// </summary>
        [XmlElement("infQ")]
        public TCTeInfCteInfCTeNormInfCargaInfQ[] infQ { get; set; }
        /// <summary>
        /// Values and quantities here are plain strings, so any decimal formatting is left entirely
        /// to the caller.
        /// </summary>
        public string vCargaAverb { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCTeNormInfCargaInfQ
    {
        /// <summary>
        /// Value-type enum, always written; left unset it produces "00".
        /// </summary>
        public TCTeInfCteInfCTeNormInfCargaInfQCUnid cUnid { get; set; }
        public string tpMed { get; set; }
        public string qCarga { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCTeNormInfDoc
    {
        /// <summary>
        /// Mixed list kept in document order: TCTeInfCteInfCTeNormInfDocInfNF is written as infNF,
        /// ...InfNFe as infNFe and ...InfOutros as infOutros. For example, {InfNFe, InfNF} writes
        /// an infNFe element and then an infNF element.
        /// </summary>
        [XmlElement("infNF", typeof(TCTeInfCteInfCTeNormInfDocInfNF))]
        [XmlElement("infNFe", typeof(TCTeInfCteInfCTeNormInfDocInfNFe))]
        [XmlElement("infOutros", typeof(TCTeInfCteInfCTeNormInfDocInfOutros))]
        public object[] Items { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCTeNormInfDocInfNF
    {
        public TModNF mod { get; set; }
        public string serie { get; set; }
        public string nDoc { get; set; }
        /// <summary>
        /// A TUnidCarga entry is written as infUnidCarga and a TUnidadeTransp entry as
        /// infUnidTransp; both kinds may be interleaved.
        /// </summary>
        [XmlElement("infUnidCarga", typeof(TUnidCarga))]
        [XmlElement("infUnidTransp", typeof(TUnidadeTransp))]
        public object[] Items { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCTeNormInfDocInfNFe
    {
        public string chave { get; set; }
        [XmlElement("infUnidCarga", typeof(TUnidCarga))]
        [XmlElement("infUnidTransp", typeof(TUnidadeTransp))]
        public object[] Items { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteInfCTeNormInfDocInfOutros
    {
        public string nDoc { get; set; }
        [XmlElement("infUnidCarga", typeof(TUnidCarga))]
        [XmlElement("infUnidTransp", typeof(TUnidadeTransp))]
        public object[] Items { get; set; }
    }

    /// <summary>
    /// Six codes, "00" to "05"; the C# names only add an Item prefix to the XML text.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TCTeInfCteInfCTeNormInfCargaInfQCUnid
    {
        [XmlEnum("00")]
        Item00,
        [XmlEnum("01")]
        Item01,
        [XmlEnum("02")]
        Item02,
        [XmlEnum("03")]
        Item03,
        [XmlEnum("04")]
        Item04,
        [XmlEnum("05")]
        Item05
    }
}
