/*
 * Maps the DocObjType table through TableAdapter with three columns: an integer Id, a description
 * of up to 200 characters and a table suffix of up to 3 characters. The constructor hooks
 * OnBeforeLoadValues, and the handler fills InicialValues with one row per key of the static
 * docObjecs map, taking each row's name and suffix from DocumentObjectType. The same map also
 * backs GetAddressType, a static lookup that needs no instance. So the seeded rows and the address
 * lookup always cover the same eight document types.
 */
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    public class DocObjType : TableAdapter
    {
        #region Struct

        public struct Definition
        {
            public readonly static string TableName = "DocObjType";
        }

        public struct FieldsName
        {
            public readonly static string Id = "Id";
            public readonly static string Description = "Description";
            public readonly static string TblSuffix = "TblSuffix";
        }

        public struct FieldsDescription
        {
            public readonly static string Id = "Código";
            public readonly static string Description = "Descrição";
            public readonly static string TblSuffix = "Tabela";
        }

        #endregion

        #region Fields

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, false);
        private TableAdapterField m_Description = new TableAdapterField(FieldsName.Description, FieldsDescription.Description, 200);
        private TableAdapterField m_TblSuffix = new TableAdapterField(FieldsName.TblSuffix, FieldsDescription.TblSuffix, 3);
        /// <summary>
        /// Sales-side document types map to the ship-to address and purchase-side types map to the
        /// bill-to address. These eight keys are also the only rows seeded by the load handler.
        /// </summary>
        private static readonly Dictionary<eDocumentObjectType, eAdresType> docObjecs = new Dictionary<eDocumentObjectType, eAdresType>
        {
             { eDocumentObjectType.oInvoices, eAdresType.atShipTo },
             { eDocumentObjectType.oCreditNotes, eAdresType.atShipTo },
             { eDocumentObjectType.oDeliveryNotes, eAdresType.atShipTo },
             { eDocumentObjectType.oReturns, eAdresType.atShipTo },

             { eDocumentObjectType.oPurchaseInvoices, eAdresType.atBillTo },
             { eDocumentObjectType.oPurchaseCreditNotes, eAdresType.atBillTo },
             { eDocumentObjectType.oPurchaseDeliveryNotes, eAdresType.atBillTo },
             { eDocumentObjectType.oPurchaseReturns, eAdresType.atBillTo },
        };

        #endregion

        #region Constutors
        public DocObjType() : base(Definition.TableName, false)
        {
            // This is set before the handler is attached, so the instance is flagged for initial
            // values before the base class can raise the load event.
            InicialValue = true;
            OnBeforeLoadValues += DocType_OnBeforeLoadValues;
        }

        private void DocType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // Select is lazy, so the rows are only built when AddRange enumerates them. Each row
            // is a full DocObjType whose own constructor attaches its own handler.
            var valores = new List<eDocumentObjectType>(docObjecs.Keys).Select(c => new
            DocObjType
            {
                IdEnum = c,
                Description = DocumentObjectType.GetName(c),
                TblSuffix = DocumentObjectType.GetTableNameSufix(c)

            });

            // Assigns a new list rather than appending, so a repeated load replaces the earlier
            // seed rows and does not duplicate them.
            InicialValues = new List<TableAdapter>();
            InicialValues.AddRange(valores);
        }

        public DocObjType(DocObjType pDocType) : this()
        {
            // This() runs first, so the copy gets its own event handler before CopyBy takes the
            // field values from the source.
            CopyBy(pDocType);
        }
        #endregion

        #region Propertys

        public int Id
        {
            get
            {
                return m_Id.GetInt32();
            }
            set
            {
               m_Id.Value = value;

            }
        }

        public eDocumentObjectType IdEnum
        {
            get
            {
                // This is a plain cast with no range check, so a stored Id outside the enum comes
                // back as an unnamed enum value.
                return (eDocumentObjectType)Id;
            }
            set
            {
                // Stores the enum as its integer through Id, so IdEnum and Id read and write the
                // same field.
                Id = value.To<int>();
            }
        }

        public string Description
        {
            get
            {
                return m_Description.GetString();
            }
            set
            {
               m_Description.Value = value;
            }
        }
        public string TblSuffix
        {
            get
            {
                return m_TblSuffix.GetString();
            }
            set
            {
               m_TblSuffix.Value = value;
            }
        }
        #endregion
        public static eAdresType GetAddressType(eDocumentObjectType documentObjectType)
        {
            // Returns eAdresType.None for any type outside the map. For example, oPurchaseInvoices
            // gives atBillTo and oInvoices gives atShipTo.
            return !docObjecs.ContainsKey(documentObjectType) ? eAdresType.None : docObjecs[documentObjectType];
        }
    }
}
