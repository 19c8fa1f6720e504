using System.Xml.Serialization;

// Enumerações do leiaute da NFCom 1.00 (nfcomTiposBasico_v1.00.xsd, tiposGeralNFCom_v1.00.xsd), nomes do xsd.exe.
namespace InvoiceOne.DI.Importers.Xmls.NFCom
{
    /// <summary>
    /// The namespace must match the namespace of the serialized document, or the serializer will
    /// not link this type to the schema type of the same name.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TAmb
    {
        /// <summary>
        /// The member name and the XML text differ, so code compares against Item1 while the
        /// document holds "1". Text such as " 1" or "01" does not match.
        /// </summary>
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TMod
    {
        /// <summary>
        /// Only one value is accepted, so any other model code in the document fails
        /// deserialization instead of being read.
        /// </summary>
        [XmlEnum("62")]
        Item62
    }

    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TCodUfIBGE
    {
        /// <summary>
        /// The codes are not contiguous: 18 to 20, 30, 34 and 36 to 40, among others, have no
        /// member. Such text is rejected even though it lies inside the numeric range.
        /// </summary>
        [XmlEnum("11")] Item11, [XmlEnum("12")] Item12, [XmlEnum("13")] Item13, [XmlEnum("14")] Item14,
        [XmlEnum("15")] Item15, [XmlEnum("16")] Item16, [XmlEnum("17")] Item17, [XmlEnum("21")] Item21,
        [XmlEnum("22")] Item22, [XmlEnum("23")] Item23, [XmlEnum("24")] Item24, [XmlEnum("25")] Item25,
        [XmlEnum("26")] Item26, [XmlEnum("27")] Item27, [XmlEnum("28")] Item28, [XmlEnum("29")] Item29,
        [XmlEnum("31")] Item31, [XmlEnum("32")] Item32, [XmlEnum("33")] Item33, [XmlEnum("35")] Item35,
        [XmlEnum("41")] Item41, [XmlEnum("42")] Item42, [XmlEnum("43")] Item43, [XmlEnum("50")] Item50,
        [XmlEnum("51")] Item51, [XmlEnum("52")] Item52, [XmlEnum("53")] Item53
    }

    /// <summary>
    /// There is no XmlEnum on any member, so each member is written and matched by its own name:
    /// CNPJ, CPF or idOutros. IncludeInSchema = false keeps it out of generated schemas.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF,
        idOutros
    }

    /// <summary>
    /// Like ItemChoiceType, but without the idOutros option. A choice limited to CNPJ or CPF can
    /// use only these two names.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfcom", IncludeInSchema = false)]
    public enum ItemChoiceType3
    {
        CNPJ,
        CPF
    }

    /// <summary>
    /// AnonymousType = true marks an enum that comes from an unnamed simple type nested in an
    /// element. That is why the name spells out the path TNFCom/infNFCom/ide/tpEmis.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComIdeTpEmis
    {
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComIdeFinNFCom
    {
        /// <summary>
        /// The accepted values skip 1 and 2, so "1" or "2" in this field does not deserialize.
        /// </summary>
        [XmlEnum("0")] Item0, [XmlEnum("3")] Item3, [XmlEnum("4")] Item4
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComIdeTpFat
    {
        [XmlEnum("0")] Item0, [XmlEnum("1")] Item1, [XmlEnum("2")] Item2
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComIdeIndPrePago
    {
        [XmlEnum("1")] Item1
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComIdeIndCessaoMeiosRede
    {
        [XmlEnum("1")] Item1
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComIdeIndNotaEntrada
    {
        [XmlEnum("1")] Item1
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComEmitCRT
    {
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2, [XmlEnum("3")] Item3
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDestIndIEDest
    {
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2, [XmlEnum("9")] Item9
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComAssinanteTpAssinante
    {
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2, [XmlEnum("3")] Item3, [XmlEnum("4")] Item4, [XmlEnum("5")] Item5,
        [XmlEnum("6")] Item6, [XmlEnum("7")] Item7, [XmlEnum("8")] Item8, [XmlEnum("99")] Item99
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComAssinanteTpServUtil
    {
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2, [XmlEnum("3")] Item3, [XmlEnum("4")] Item4, [XmlEnum("5")] Item5,
        [XmlEnum("6")] Item6, [XmlEnum("7")] Item7
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComGSubMotSub
    {
        /// <summary>
        /// These values are two-digit text, so "1" does not match Item01. The document must carry
        /// the leading zero.
        /// </summary>
        [XmlEnum("01")] Item01, [XmlEnum("02")] Item02, [XmlEnum("03")] Item03, [XmlEnum("04")] Item04, [XmlEnum("05")] Item05
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComGCofatGNFMod
    {
        [XmlEnum("21")] Item21, [XmlEnum("22")] Item22
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetProdUMed
    {
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2, [XmlEnum("3")] Item3, [XmlEnum("4")] Item4
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetGProcRefIndDevolucao
    {
        [XmlEnum("1")] Item1
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetGProcRefGProcTpProc
    {
        [XmlEnum("0")] Item0, [XmlEnum("1")] Item1, [XmlEnum("2")] Item2
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.portalfiscal.inf.br/nfcom")]
    public enum TNFComInfNFComDetGRessarcTpRessarc
    {
        /// <summary>
        /// The value "99" sits beside 1 to 3. It is matched as a whole string, not as a number
        /// range.
        /// </summary>
        [XmlEnum("1")] Item1, [XmlEnum("2")] Item2, [XmlEnum("3")] Item3, [XmlEnum("99")] Item99
    }
}
