/*
 * XmlSerializer classes for a national NFS-e event. evento wraps infEvento, which holds the
 * pedRegEvento request; its infPedReg carries environment, author, timestamp, note key and one
 * typed event element. Item takes CNPJAutor or CPFAutor, with ItemElementName recording which.
 * Item1 maps each of sixteen event element names to its own class, so the element that was read
 * decides the runtime type.
 */
using System.Xml.Serialization;

// Eventos da NFS-e nacional (evento_v1.00.xsd, pedRegEvento_v1.00.xsd), nomes do xsd.exe, sem o namespace XML:
// o EventoNacional os lê com os namespaces removidos e o manifesto o recoloca em infPedReg.
namespace InvoiceOne.DI.Importers.Xmls.NFSe.Nacional
{
    [XmlRoot("evento", IsNullable = false)]
    public class TCEvento
    {
        public TCInfEvento infEvento { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    public class TCInfEvento
    {
        public TCPedRegEvt pedRegEvento { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    /// <summary>
    /// pedRegEvento has its own XmlRoot, so it can also be read or written as a standalone
    /// document.
    /// </summary>
    [XmlRoot("pedRegEvento", IsNullable = false)]
    public class TCPedRegEvt
    {
        public TCInfPedReg infPedReg { get; set; }
        [XmlAttribute]
        public string versao { get; set; }
    }

    public class TCInfPedReg
    {
        public TSTipoAmbiente tpAmb { get; set; }
        public string verAplic { get; set; }
        public string dhEvento { get; set; }
        [XmlElement("CNPJAutor", typeof(string))]
        [XmlElement("CPFAutor", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// XmlIgnore keeps this out of the XML; the serializer sets it on reading, and it must
        /// match Item's element before writing.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType9 ItemElementName { get; set; }
        public string chNFSe { get; set; }
        [XmlElement("e101101", typeof(TE101101))]
        [XmlElement("e101103", typeof(TE101103))]
        [XmlElement("e105102", typeof(TE105102))]
        [XmlElement("e105104", typeof(TE105104))]
        [XmlElement("e105105", typeof(TE105105))]
        [XmlElement("e202201", typeof(TE202201))]
        [XmlElement("e202205", typeof(TE202205))]
        [XmlElement("e203202", typeof(TE203202))]
        [XmlElement("e203206", typeof(TE203206))]
        [XmlElement("e204203", typeof(TE204203))]
        [XmlElement("e204207", typeof(TE204207))]
        [XmlElement("e205204", typeof(TE205204))]
        [XmlElement("e205208", typeof(TE205208))]
        [XmlElement("e305101", typeof(TE305101))]
        [XmlElement("e305102", typeof(TE305102))]
        [XmlElement("e305103", typeof(TE305103))]
        public object Item1 { get; set; }
        [XmlAttribute(DataType = "ID")]
        public string Id { get; set; }
    }

    // Rejeição do tomador.
    public class TE203206
    {
        public TE203206XDesc xDesc { get; set; }
        /// <summary>
        /// cMotivo accepts only the XML codes listed in TSCodMotivoRejeicao; an unlisted code makes
        /// deserialization fail.
        /// </summary>
        public TSCodMotivoRejeicao cMotivo { get; set; }
        public string xMotivo { get; set; }
    }

    public enum TE203206XDesc
    {
        /// <summary>
        /// The only accepted xDesc text is exactly "Rejeição do Tomador"; any other value makes
        /// deserialization fail.
        /// </summary>
        [XmlEnum("Rejeição do Tomador")]
        RejeiçãodoTomador
    }

    // Os outros eventos só se distinguem pelo seu elemento (o leitor os nomeia pelo tipo).
    public class TE101101 { }
    public class TE101103 { }
    public class TE105102 { }
    public class TE105104 { }
    public class TE105105 { }
    public class TE202201 { }
    public class TE202205 { }
    public class TE203202 { }
    public class TE204203 { }
    public class TE204207 { }
    public class TE205204 { }
    public class TE205208 { }
    public class TE305101 { }
    public class TE305102 { }
    public class TE305103 { }
}
