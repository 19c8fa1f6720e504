/*
 * Identification block of a CTe. Enum fields serialize as fixed codes, and a toma3 or toma4 child
 * names the taker. toma3 carries only a code from 0 to 3. toma4 carries code 4 plus the taker's
 * own identity and address.
 */
using System.Xml.Serialization;

namespace CTe_v300
{
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteIde
    {
        public string CFOP { get; set; }
        public string natOp { get; set; }
        public TModCT mod { get; set; }
        public string serie { get; set; }
        public string nCT { get; set; }
        public string dhEmi { get; set; }
        /// <summary>
        /// Uses ChoiceTipoAmbiente, not TAmb; both write "1" or "2". As a value type it is always
        /// written, so an unset field emits "1".
        /// </summary>
        public ChoiceTipoAmbiente tpAmb { get; set; }
        /// <summary>
        /// Plain string, unlike the enum-typed tpCTe of the OS variant, so any text is accepted
        /// here without validation.
        /// </summary>
        public string tpCTe { get; set; }
        public TModTransp modal { get; set; }
        public string cMunIni { get; set; }
        public string cMunFim { get; set; }
        /// <summary>
        /// A TCTeInfCteIdeToma3 instance is written as toma3 and a TCTeInfCteIdeToma4 as toma4. A
        /// null Item writes neither element.
        /// </summary>
        [XmlElement("toma3", typeof(TCTeInfCteIdeToma3))]
        [XmlElement("toma4", typeof(TCTeInfCteIdeToma4))]
        public object Item { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteIdeToma3
    {
        public TCTeInfCteIdeToma3Toma toma { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/cte")]
    public class TCTeInfCteIdeToma4
    {
        public TCTeInfCteIdeToma4Toma toma { get; set; }
        /// <summary>
        /// Same CNPJ/CPF choice as the party types, tagged through ItemChoiceType6.
        /// </summary>
        [XmlElement("CNPJ", typeof(string))]
        [XmlElement("CPF", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType6 ItemElementName { get; set; }
        public string IE { get; set; }
        public string xNome { get; set; }
        public string xFant { get; set; }
        public string fone { get; set; }
        public TEndereco enderToma { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// Serialized as the digit text. For example, Item2 becomes &lt;toma&gt;2&lt;/toma&gt;, and a
    /// value outside "0" to "3" fails when read.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TCTeInfCteIdeToma3Toma
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    /// <summary>
    /// Single member, so a toma4 always writes &lt;toma&gt;4&lt;/toma&gt; whatever the caller sets.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte")]
    public enum TCTeInfCteIdeToma4Toma
    {
        [XmlEnum("4")]
        Item4
    }
}
