// NFS-e de Bauru-SP (leiaute ABRASF, CompNfse como o importador a lê): nomes como o importador os usa.
using System.Xml.Serialization;

namespace XsdBauru
{
    /// <summary>
    /// Root of the read: XmlSerializer walks CompNfse down through Nfse and InfNfse. Every class
    /// here carries the ABRASF namespace, so an element in any other namespace is not matched and
    /// its property stays null.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    [XmlRoot("CompNfse", Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", IsNullable = false)]
    public class tcCompNfse
    {
        public tcNfse Nfse { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcNfse
    {
        public tcInfNfse InfNfse { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcInfNfse
    {
        public string Numero { get; set; }
        public string CodigoVerificacao { get; set; }
        /// <summary>
        /// Not nullable: a missing DataEmissao element leaves DateTime.MinValue, which looks the
        /// same as an unset value.
        /// </summary>
        public System.DateTime DataEmissao { get; set; }
        public tcIdentificacaoRps IdentificacaoRps { get; set; }
        public tcDadosServico Servico { get; set; }
        public tcDadosPrestador PrestadorServico { get; set; }
        /// <summary>
        /// TomadorServico and Tomador have the same type but different element names, and each is
        /// filled only when its own element appears, so a reader may need to check both.
        /// </summary>
        public tcDadosTomador TomadorServico { get; set; }
        public tcDadosTomador Tomador { get; set; }
        /// <summary>
        /// Holds a second set of Servico, Prestador and Tomador, one level down under
        /// InfDeclaracaoPrestacaoServico.
        /// </summary>
        public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcIdentificacaoRps
    {
        public string Numero { get; set; }
        public string Serie { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcDadosServico
    {
        public tcValores Valores { get; set; }
        /// <summary>
        /// IssRetido is mapped both here and in tcValores; as an int it reads 0 when its element is
        /// absent.
        /// </summary>
        public int IssRetido { get; set; }
        public string ItemListaServico { get; set; }
        public string Discriminacao { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcValores
    {
        /// <summary>
        /// Each decimal reads 0 when its element is absent, so a zero amount cannot be told apart
        /// from a missing one.
        /// </summary>
        public decimal ValorServicos { get; set; }
        public decimal ValorPis { get; set; }
        public decimal ValorCofins { get; set; }
        public decimal ValorInss { get; set; }
        public decimal ValorIr { get; set; }
        public decimal ValorCsll { get; set; }
        public int IssRetido { get; set; }
        public decimal ValorIss { get; set; }
        public decimal Aliquota { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcDadosPrestador
    {
        public tcIdentificacaoPrestador IdentificacaoPrestador { get; set; }
        public string RazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public tcEndereco Endereco { get; set; }
        public tcContato Contato { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcIdentificacaoPrestador
    {
        /// <summary>
        /// Both the CpfCnpj choice and a plain Cnpj element are mapped, so a provider's CNPJ may
        /// arrive in either property.
        /// </summary>
        public tcCpfCnpj CpfCnpj { get; set; }
        public string Cnpj { get; set; }
        public string InscricaoMunicipal { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcDadosTomador
    {
        public tcIdentificacaoTomador IdentificacaoTomador { get; set; }
        public string RazaoSocial { get; set; }
        public tcEndereco Endereco { get; set; }
        public tcContato Contato { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcIdentificacaoTomador
    {
        public tcCpfCnpj CpfCnpj { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcCpfCnpj
    {
        /// <summary>
        /// Item takes the text of whichever of Cnpj or Cpf appears, and ItemElementName records
        /// which one it was, as XmlChoiceIdentifier requires.
        /// </summary>
        [XmlElement("Cnpj", typeof(string))]
        [XmlElement("Cpf", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// XmlIgnore keeps the choice enum itself out of the XML; before serializing, it must be
        /// set to name the element written for Item.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcEndereco
    {
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string CodigoMunicipio { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcContato
    {
        public string Telefone { get; set; }
        public string Email { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcDeclaracaoPrestacaoServico
    {
        public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico { get; set; }
    }

    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd")]
    public class tcInfDeclaracaoPrestacaoServico
    {
        public tcDadosServico Servico { get; set; }
        public tcIdentificacaoPrestador Prestador { get; set; }
        public tcDadosTomador Tomador { get; set; }
    }

    /// <summary>
    /// IncludeInSchema = false keeps this helper enum out of generated schemas; its member names
    /// must match the element names given to Item.
    /// </summary>
    [XmlType(Namespace = "http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Cnpj,
        Cpf
    }
}
