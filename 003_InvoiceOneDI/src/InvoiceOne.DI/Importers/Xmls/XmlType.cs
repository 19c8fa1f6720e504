/*
 * Defines the domain table named XmlType, whose rows pair each XmlTypeEnum value with a display
 * description. The constructor passes the table name to the base class and subscribes a handler to
 * the before-load event. That handler builds the seed list that the base class uses as the table's
 * initial values.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.Xmls
{
    public class XmlType : TableAdapterDomain<XmlTypeEnum>
    {
        public XmlType() : base(Definition.TableName)
        {
            // The subscription is made in the constructor, so every instance subscribes, including
            // the row objects created inside the seed list.
            this.OnBeforeLoadValues += XmlType_OnBeforeLoadValues;
        }

        private void XmlType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Each time the event fires, InicialValues is replaced with a new list; the IDs come
            // from the enum, so reordering the entries does not change them.
            InicialValues = new List<TableAdapter>
            {
                new XmlType {ID = XmlTypeEnum.None, Description = "Nenhum"},
                new XmlType {ID = XmlTypeEnum.Nfe200, Description = "NFe200"},
                new XmlType {ID = XmlTypeEnum.Cte104, Description = "CTe"},
                new XmlType {ID = XmlTypeEnum.Nfe310, Description = "NFe310"},
                new XmlType {ID = XmlTypeEnum.NfSe, Description = "NFS-e"},
                new XmlType {ID = XmlTypeEnum.Nfe400, Description = "NFe400"},
                new XmlType {ID = XmlTypeEnum.Cte300, Description = "Cte300"},
                new XmlType {ID = XmlTypeEnum.CteOs300, Description = "CTeOS300"},
                new XmlType {ID = XmlTypeEnum.ResNfe400, Description = "ResNFe"},
                new XmlType {ID = XmlTypeEnum.NfeDI400, Description = "NFe400 - DI"},
                new XmlType {ID = XmlTypeEnum.Cte400, Description = "Cte400"},
                new XmlType {ID = XmlTypeEnum.Nf3e100, Description = "Nf3e100"},
                new XmlType {ID = XmlTypeEnum.CteOs400, Description = "CTeOS400"},
                new XmlType {ID = XmlTypeEnum.CteSimp, Description = "CTeSimp"},
                new XmlType {ID = XmlTypeEnum.Nfcom, Description = "NFCom"},
                new XmlType {ID = XmlTypeEnum.NfeDI400nNF, Description = "NFe400DInNF"}
            };
        }

        /// <summary>
        /// Declared new so it hides an inherited Definition of the same name; the constructor reads
        /// TableName from here.
        /// </summary>
        public new struct Definition { public static readonly string TableName = "XmlType"; }
    }
}
