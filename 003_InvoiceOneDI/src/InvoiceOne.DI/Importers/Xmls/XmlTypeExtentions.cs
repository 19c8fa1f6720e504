/*
 * Groups XmlTypeEnum values into families through extension methods. The int overload converts the
 * number to the enum and then reuses the enum check.
 */
using System;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls
{
    public static class XmlTypeExtentions
    {
        public static Boolean IsCte(this XmlTypeEnum xmlType)
        {
            switch (xmlType)
            {
                case XmlTypeEnum.Cte104:
                case XmlTypeEnum.Cte300:
                case XmlTypeEnum.CteOs300:
                case XmlTypeEnum.Cte400:
                case XmlTypeEnum.CteOs400:
                case XmlTypeEnum.CteSimp:
                    return true;
                // Any value not listed, such as None or an NF-e type, is not treated as a CTe.
                default:
                    return false;
            }
        }

        /// <summary>
        /// The integer is converted with To&lt;XmlTypeEnum&gt;() first, so the result depends on
        /// that conversion.
        /// </summary>
        public static Boolean IsCte(this int xmlType)
        {
            return xmlType.To<XmlTypeEnum>().IsCte();
        }

        /// <summary>
        /// The event types are checked apart from IsCte, so EventCte returns false there even
        /// though it relates to CTe.
        /// </summary>
        public static Boolean IsEvento(this XmlTypeEnum xmlType)
        {
            switch (xmlType)
            {
                case XmlTypeEnum.EventCte:
                case XmlTypeEnum.EventCte400:
                case XmlTypeEnum.EventNfe:
                    return true;
                default:
                    return false;
            }
        }
    }
}
