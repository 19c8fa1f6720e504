/*
 * XmlSerializer mapping, with every type unqualified, of a CTe-OS document. The infCte body
 * carries identification, complement, issuer, service taker, service value and tax, followed by
 * either normal or complementary content. Choice members pair a value with an enum that records
 * which element name it belongs to, so reading and writing must keep the two in step. Amounts,
 * dates and codes stay as strings, just as they appear in the XML.
 */
using System.Xml.Serialization;

namespace CTe_v400
{
    [XmlType(Namespace = "")]
    public class TCTeOS
    {
        public TCTeOSInfCte infCte { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCte
    {
        public TCTeOSInfCteIde ide { get; set; }
        public TCTeOSInfCteCompl compl { get; set; }
        public TCTeOSInfCteEmit emit { get; set; }
        public TCTeOSInfCteToma toma { get; set; }
        public TCTeOSInfCteVPrest vPrest { get; set; }
        public TCTeOSInfCteImp imp { get; set; }
        /// <summary>
        /// Each entry's runtime type, TCTeOSInfCteInfCTeNorm or TCTeOSInfCteInfCteComp, decides
        /// whether it is written as infCTeNorm or infCteComp.
        /// </summary>
        [XmlElement("infCTeNorm", typeof(TCTeOSInfCteInfCTeNorm))]
        [XmlElement("infCteComp", typeof(TCTeOSInfCteInfCteComp))]
        public object[] Items { get; set; }
        /// <summary>
        /// versao appears both here and on TCTeOS, each as an attribute of its own element.
        /// </summary>
        [XmlAttribute]
        public string versao { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteIde
    {
        public string CFOP { get; set; }
        public string natOp { get; set; }
        public TModCTOS mod { get; set; }
        public string serie { get; set; }
        public string nCT { get; set; }
        public string dhEmi { get; set; }
        public TAmb tpAmb { get; set; }
        public TFinCTe tpCTe { get; set; }
        public TModTranspOS modal { get; set; }
        public string cMunIni { get; set; }
        public string cMunFim { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteCompl
    {
        public string xObs { get; set; }
        [XmlElement("ObsCont")]
        public TCTeOSInfCteComplObsCont[] ObsCont { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteComplObsCont
    {
        public string xTexto { get; set; }
        [XmlAttribute]
        public string xCampo { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteEmit
    {
        public string CNPJ { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public TEndeEmi enderEmit { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteToma
    {
        /// <summary>
        /// Item holds the CNPJ or the CPF text, and ItemElementName says which. For example, Item
        /// "123" with CPF writes &lt;CPF&gt;123&lt;/CPF&gt;.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// XmlIgnore keeps the tag out of the XML; the serializer sets it when reading and consults
        /// it when writing.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType8 ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public string fone { get; set; }
        public TEndereco enderToma { get; set; }
        public string email { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteVPrest
    {
        public string vTPrest { get; set; }
        public string vRec { get; set; }
        /// <summary>
        /// Each Comp is one named part of the service value.
        /// </summary>
        [XmlElement("Comp")]
        public TCTeOSInfCteVPrestComp[] Comp { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteVPrestComp
    {
        public string xNome { get; set; }
        public string vComp { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteImp
    {
        public TImpOS ICMS { get; set; }
        public string infAdFisco { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteInfCTeNorm
    {
        [XmlElement("infDocRef")]
        public TCTeOSInfCteInfCTeNormInfDocRef[] infDocRef { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteInfCTeNormInfDocRef
    {
        /// <summary>
        /// Items and ItemsElementName are parallel arrays, where the name at position i tells which
        /// element Items[i] is. For example, Items {"10", "1"} with names {nDoc, serie} writes
        /// &lt;nDoc&gt;10&lt;/nDoc&gt;&lt;serie&gt;1&lt;/serie&gt;. Both arrays need the same
        /// length when writing.
        /// </summary>
        [XmlElement("nDoc", typeof(string))]
        [XmlElement("serie", typeof(string))]
        [XmlElement("subserie", typeof(string))]
        [XmlElement("dEmi", typeof(string))]
        [XmlElement("vDoc", typeof(string))]
        [XmlElement("chBPe", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items { get; set; }
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "")]
    public class TCTeOSInfCteInfCteComp
    {
        public string chCTe { get; set; }
    }
}
