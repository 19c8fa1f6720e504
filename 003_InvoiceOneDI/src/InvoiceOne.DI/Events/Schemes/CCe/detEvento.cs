using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes.CCe
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.oobj.com.br/nfe", IsNullable = false)]
    public class detEvento
    {

        private detEventoDescEvento descEventoField;

        private bool descEventoFieldSpecified;

        private string xCorrecaoField;

        private detEventoXCondUso xCondUsoField;

        private bool xCondUsoFieldSpecified;

        public detEventoDescEvento descEvento
        {
            get
            {
                return this.descEventoField;
            }
            set
            {
                this.descEventoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool descEventoSpecified
        {
            get
            {
                return this.descEventoFieldSpecified;
            }
            set
            {
                this.descEventoFieldSpecified = value;
            }
        }

        public string xCorrecao
        {
            get
            {
                return this.xCorrecaoField;
            }
            set
            {
                this.xCorrecaoField = value;
            }
        }

        public detEventoXCondUso xCondUso
        {
            get
            {
                return this.xCondUsoField;
            }
            set
            {
                this.xCondUsoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool xCondUsoSpecified
        {
            get
            {
                return this.xCondUsoFieldSpecified;
            }
            set
            {
                this.xCondUsoFieldSpecified = value;
            }
        }
    }
}
