/*
 * Keeps a fixed map, filled once in the constructor, from each target document type to the
 * document types it may be based on. It also hands out fixed groups of input and output types.
 * Both the map and the groups use keys made by negating a member's integer value. Such keys must
 * be built the same way by any caller that looks them up.
 */
using System.Collections.Generic;
using System.Linq;
using Nampula.DI.B1.Documents;

namespace InvoiceOne.DI.Importers
{
    public class DocTypeBaseService
    {
        /// <summary>
        /// Key is the target type and value is its allowed base types. An empty list means the
        /// target has no base. The map is only filled in the constructor.
        /// </summary>
        readonly Dictionary<eDocumentObjectType, List<eDocumentObjectType>> _relationDocs = new Dictionary<eDocumentObjectType, List<eDocumentObjectType>>();

        public DocTypeBaseService()
        {
            _relationDocs.Add(eDocumentObjectType.oPurchaseInvoices, new List<eDocumentObjectType>() { eDocumentObjectType.oPurchaseOrders, eDocumentObjectType.oPurchaseDeliveryNotes });
            _relationDocs.Add(eDocumentObjectType.oPurchaseCreditNotes, new List<eDocumentObjectType>() { eDocumentObjectType.oPurchaseInvoices, eDocumentObjectType.oGoodsReturnRequest });
            _relationDocs.Add(eDocumentObjectType.oPurchaseDeliveryNotes, new List<eDocumentObjectType>() { eDocumentObjectType.oPurchaseOrders, eDocumentObjectType.oPurchaseReturns });
            _relationDocs.Add(eDocumentObjectType.oPurchaseReturns, new List<eDocumentObjectType>() { eDocumentObjectType.oPurchaseDeliveryNotes });
            // Purchase orders and sales orders get empty lists, so GetBaseDocsBy returns no bases
            // for them instead of throwing.
            _relationDocs.Add(eDocumentObjectType.oPurchaseOrders, new List<eDocumentObjectType>());
            _relationDocs.Add(eDocumentObjectType.oOrders, new List<eDocumentObjectType>());
            _relationDocs.Add(eDocumentObjectType.oInvoices, new List<eDocumentObjectType>() { eDocumentObjectType.oOrders, eDocumentObjectType.oDeliveryNotes });
            _relationDocs.Add(eDocumentObjectType.oCreditNotes, new List<eDocumentObjectType>() { eDocumentObjectType.oInvoices, eDocumentObjectType.oReturnRequest });
            _relationDocs.Add(eDocumentObjectType.oDeliveryNotes, new List<eDocumentObjectType>() { eDocumentObjectType.oOrders });
            _relationDocs.Add(eDocumentObjectType.oReturns, new List<eDocumentObjectType>() { eDocumentObjectType.oDeliveryNotes, eDocumentObjectType.oReturns });
            // This key is the negated integer value of oPurchaseInvoices cast back to the enum. It
            // holds its own base list (purchase orders and quotations), apart from the plain
            // oPurchaseInvoices entry.
            _relationDocs.Add((eDocumentObjectType)(-(int)eDocumentObjectType.oPurchaseInvoices), new List<eDocumentObjectType>() { eDocumentObjectType.oPurchaseOrders, eDocumentObjectType.oPurchaseQuotations });
            _relationDocs.Add((eDocumentObjectType)(-(int)eDocumentObjectType.oInvoices), new List<eDocumentObjectType>() { eDocumentObjectType.oOrders });
        }

        /// <summary>
        /// Builds a new list on each call. It holds the purchase types, sales credit notes and
        /// returns, and the negated purchase-invoice key.
        /// </summary>
        public List<eDocumentObjectType> GetDocInput()
        {
            return new List<eDocumentObjectType>
            {
                eDocumentObjectType.oCreditNotes,
                eDocumentObjectType.oReturns,
                eDocumentObjectType.oPurchaseInvoices,
                eDocumentObjectType.oPurchaseCreditNotes,
                eDocumentObjectType.oPurchaseDeliveryNotes,
                eDocumentObjectType.oPurchaseReturns,
                eDocumentObjectType.oPurchaseOrders,
                (eDocumentObjectType)(-(int)eDocumentObjectType.oPurchaseInvoices)
            };
        }

        /// <summary>
        /// Same as GetDocInput but without sales credit notes and sales returns.
        /// </summary>
        public List<eDocumentObjectType> GetDocInputCom()
        {
            return new List<eDocumentObjectType>
            {
                eDocumentObjectType.oPurchaseInvoices,
                eDocumentObjectType.oPurchaseCreditNotes,
                eDocumentObjectType.oPurchaseDeliveryNotes,
                eDocumentObjectType.oPurchaseReturns,
                eDocumentObjectType.oPurchaseOrders,
                (eDocumentObjectType)(-(int)eDocumentObjectType.oPurchaseInvoices)
            };
        }

        /// <summary>
        /// Sales-side group: the sales types plus the negated invoice key, in a fresh list per
        /// call.
        /// </summary>
        public List<eDocumentObjectType> GetDocOutput()
        {
            return new List<eDocumentObjectType>
            {
                eDocumentObjectType.oInvoices,
                eDocumentObjectType.oCreditNotes,
                eDocumentObjectType.oDeliveryNotes,
                eDocumentObjectType.oReturns,
                eDocumentObjectType.oOrders,
                (eDocumentObjectType)(-(int)eDocumentObjectType.oInvoices)
            };
        }

        public List<eDocumentObjectType> GetTargetDocs()
        {
            // ToList copies the keys, so changing the result does not alter the map.
            return _relationDocs.Keys.ToList();
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a type with no entry. The stored list itself
        /// is returned, so editing it changes what later calls see for that target.
        /// </summary>
        public List<eDocumentObjectType> GetBaseDocsBy(eDocumentObjectType targeDocType)
        {
            return _relationDocs[targeDocType];
        }
    }
}
