/*
 * Turns an XmlTypeEnum value into a fresh, empty reader for that layout; the caller then sets
 * XmlString and parses through the returned IXml. Each listed value creates a new instance, so two
 * calls never share a reader. The new instance is also stored in a thread-static field, and that
 * field is what gets returned.
 */
using InvoiceOne.DI.Importers.Xmls.CTe300;
using InvoiceOne.DI.Importers.Xmls.CTeOS300;
using InvoiceOne.DI.Importers.Xmls.CTeOs400;
using InvoiceOne.DI.Importers.Xmls.Eventos;
using InvoiceOne.DI.Importers.Xmls.Nfe400;
using InvoiceOne.DI.Importers.Xmls.Nf3e100;
using InvoiceOne.DI.Importers.Xmls.NFCom;
using InvoiceOne.DI.Importers.Xmls.ResNfe400;


namespace InvoiceOne.DI.Importers.Xmls
{
    public class XmlFactory
    {
        // Um por thread: o leitor criado não é trocado pelo de outra thread antes do return; os tipos sem leitor
        // (NfSe, NfeDI400nNF), que XmlProcService também percorre, seguem devolvendo o último criado nesta thread.
        [System.ThreadStatic]
        static IXml ixml;

        /// <summary>
        /// Each thread's copy of the field starts as null. So on a thread where no listed type has
        /// been requested yet, an unlisted value returns null.
        /// </summary>
        public static IXml CreateBy(XmlTypeEnum xmlType)
        {
            switch (xmlType)
            {
                case XmlTypeEnum.Nfe200:
                    ixml = new Nfe200Xml();
                    break;
                case XmlTypeEnum.Cte104:
                    ixml = new Cte104Xml();
                    break;
                case XmlTypeEnum.Nfe310:
                    ixml = new Nfe310Xml();
                    break;
                case XmlTypeEnum.Cte300:
                    ixml = new Cte300Xml();
                    break;
                case XmlTypeEnum.CteOs300:
                    ixml = new CteOs300Xml();
                    break;
                case XmlTypeEnum.CteOs400:
                    ixml = new CteOs400Xml();
                    break;
                case XmlTypeEnum.Nfe400:
                    ixml = new Nfe400Xml();
                    break;
                case XmlTypeEnum.ResNfe400:
                    ixml = new ResNfe400Xml();
                    break;
                case XmlTypeEnum.EventCte:
                    ixml = new EventoCte();
                    break;
                case XmlTypeEnum.EventNfe:
                    ixml = new EventoNfe();
                    break;
                case XmlTypeEnum.NfeDI400:
                    ixml = new NfeDi400Xml();
                    break;
                case XmlTypeEnum.Cte400:
                    ixml = new CTe400.Cte400Xml();
                    break;
                case XmlTypeEnum.EventCte400:
                    ixml = new EventoCte400();
                    break;
                case XmlTypeEnum.Nf3e100:
                    ixml = new Nf3e100.Nf3e100Xml();    
                    break;    
                case XmlTypeEnum.CteSimp:
                    ixml = new CteSimpXml();
                    break;
                case XmlTypeEnum.Nfcom:
                    ixml = new NFComXml();
                    break;
            }

            // The result comes from the thread-static field rather than a local, which ties it to
            // this thread's most recent assignment.
            return ixml;
        }
    }
}
