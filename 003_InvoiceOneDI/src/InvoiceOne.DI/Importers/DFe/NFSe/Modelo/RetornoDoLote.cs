/*
 * One DF-e batch entry: NSU, access key, document type, XML content as text and generation time.
 */
namespace InvoiceOne.DI.Importers.DFe.NFSe.Modelo
{
    using System;
    using System.Xml.Serialization;

    public class LoteDFe
    {
        [XmlElement("NSU")]
        public int NSU { get; set; }
        [XmlElement("ChaveAcesso")]
        public string ChaveAcesso { get; set; }
        [XmlElement("TipoDocumento")]
        public string TipoDocumento { get; set; }
        [XmlElement("ArquivoXml")]
        public string ArquivoXml { get; set; }
        /// <summary>
        /// Has no XmlElement attribute, so XmlSerializer maps it by its property name.
        /// </summary>
        public DateTime DataHoraGeracao { get; set; }
    }
}
