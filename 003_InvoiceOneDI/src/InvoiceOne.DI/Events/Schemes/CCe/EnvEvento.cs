using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes.CCe
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.oobj.com.br/nfe")]
    [System.Xml.Serialization.XmlRootAttribute("envEvento", Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class TEnvEvento
    {

        private string idLoteField;

        private TAmb tpAmbField;

        private bool tpAmbFieldSpecified;

        private TEvento eventoField;

        private string versaoField;

        public string idLote
        {
            get
            {
                return this.idLoteField;
            }
            set
            {
                this.idLoteField = value;
            }
        }

        public TAmb tpAmb
        {
            get
            {
                return this.tpAmbField;
            }
            set
            {
                this.tpAmbField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tpAmbSpecified
        {
            get
            {
                return this.tpAmbFieldSpecified;
            }
            set
            {
                this.tpAmbFieldSpecified = value;
            }
        }

        public TEvento evento
        {
            get
            {
                return this.eventoField;
            }
            set
            {
                this.eventoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string versao
        {
            get
            {
                return this.versaoField;
            }
            set
            {
                this.versaoField = value;
            }
        }
    }
}
