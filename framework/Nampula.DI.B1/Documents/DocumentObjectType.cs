/*
 * Answers three facts for each marketing document type, all held in one static dictionary: the
 * table suffix, a Portuguese display name, and whether the document is a sales or a purchase
 * transaction. Every lookup goes through GetInfo, which strips the sign of the type before
 * searching. Each public accessor substitutes its own default when nothing is found. The card type
 * is derived from the transaction type. The master and lines table names are built from the
 * suffix, then quoted or qualified by the SQL dialect the factory provides.
 */
using System;
using System.Collections.Generic;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.SqlDialects;

namespace Nampula.DI.B1.Documents
{
    // o que o SAP Business One guarda para cada tipo de documento de marketing: sufixo das tabelas (OINV/INV1 -> "INV"), nome e sentido
    public static class DocumentObjectType
    {
        /// <summary>O tipo de objeto de um número de ObjType.</summary>
        public static eDocumentObjectType ToDocumentObjectTypeEnum(this int pObjType)
        {
            // A plain cast with no range check, so any integer becomes an eDocumentObjectType;
            // numbers absent from the map then fall to the defaults of the accessors below.
            return (eDocumentObjectType)pObjType;
        }

        private class Info
        {
            public string Sufix;
            public string Name;
            public eTransactionType Trans;

            public Info(string pSufix, string pName, eTransactionType pTrans)
            {
                Sufix = pSufix;
                Name = pName;
                Trans = pTrans;
            }
        }

        /// <summary>
        /// Keyed by the positive type values. Drafts and blanket agreements are filed under Sales,
        /// so GetCardTypeBy gives the customer card type for them. For example, oPurchaseOrders
        /// maps to "POR", giving master table "OPOR" and lines table "POR1".
        /// </summary>
        private static readonly Dictionary<eDocumentObjectType, Info> m_Infos = new Dictionary<eDocumentObjectType, Info>
        {
            { eDocumentObjectType.oInvoices, new Info("INV", "Nota Fiscal de Saída", eTransactionType.Sales) },
            { eDocumentObjectType.oCreditNotes, new Info("RIN", "Devolução de Nota Fiscal de Saída", eTransactionType.Sales) },
            { eDocumentObjectType.oDeliveryNotes, new Info("DLN", "Entrega", eTransactionType.Sales) },
            { eDocumentObjectType.oReturns, new Info("RDN", "Devolução", eTransactionType.Sales) },
            { eDocumentObjectType.oOrders, new Info("RDR", "Pedido de Venda", eTransactionType.Sales) },
            { eDocumentObjectType.oQuotations, new Info("QUT", "Cotação de Venda", eTransactionType.Sales) },
            { eDocumentObjectType.oDownPayments, new Info("DPI", "Adiantamento de Cliente", eTransactionType.Sales) },
            { eDocumentObjectType.oCorrectionInvoice, new Info("CSI", "Nota Fiscal de Correção de Saída", eTransactionType.Sales) },
            { eDocumentObjectType.oCorrectionInvoiceReversal, new Info("CSV", "Estorno de Nota Fiscal de Correção de Saída", eTransactionType.Sales) },
            { eDocumentObjectType.oReturnRequest, new Info("RRR", "Solicitação de Devolução", eTransactionType.Sales) },
            { eDocumentObjectType.oInventoryGenExit, new Info("IGE", "Saída de Mercadorias", eTransactionType.Sales) },
            { eDocumentObjectType.oPurchaseInvoices, new Info("PCH", "Nota Fiscal de Entrada", eTransactionType.Purchase) },
            { eDocumentObjectType.oPurchaseCreditNotes, new Info("RPC", "Devolução de Nota Fiscal de Entrada", eTransactionType.Purchase) },
            { eDocumentObjectType.oPurchaseDeliveryNotes, new Info("PDN", "Recebimento de Mercadorias", eTransactionType.Purchase) },
            { eDocumentObjectType.oPurchaseReturns, new Info("RPD", "Devolução de Mercadorias", eTransactionType.Purchase) },
            { eDocumentObjectType.oPurchaseOrders, new Info("POR", "Pedido de Compra", eTransactionType.Purchase) },
            { eDocumentObjectType.oPurchaseQuotations, new Info("PQT", "Oferta de Compra", eTransactionType.Purchase) },
            { eDocumentObjectType.oPurchaseRequest, new Info("PRQ", "Solicitação de Compra", eTransactionType.Purchase) },
            { eDocumentObjectType.oPurchaseDownPayments, new Info("DPO", "Adiantamento para Fornecedor", eTransactionType.Purchase) },
            { eDocumentObjectType.oCorrectionPurchaseInvoice, new Info("CPI", "Nota Fiscal de Correção de Entrada", eTransactionType.Purchase) },
            { eDocumentObjectType.oCorrectionPurchaseInvoiceReversal, new Info("CPV", "Estorno de Nota Fiscal de Correção de Entrada", eTransactionType.Purchase) },
            { eDocumentObjectType.oGoodsReturnRequest, new Info("PRR", "Solicitação de Devolução de Mercadorias", eTransactionType.Purchase) },
            { eDocumentObjectType.oInventoryGenEntry, new Info("IGN", "Entrada de Mercadorias", eTransactionType.Purchase) },
            { eDocumentObjectType.oDrafts, new Info("DRF", "Esboço", eTransactionType.Sales) },
            { eDocumentObjectType.oBlanketAgreements, new Info("OAT", "Contrato Global", eTransactionType.Sales) },
        };

        // um tipo negativo é o mesmo documento visto pelo outro lado (como fazem as sementes de quem chama); usa as mesmas tabelas
        private static Info GetInfo(eDocumentObjectType pType)
        {
            Info info;
            // Math.Abs maps both a type and its negation to the same key. An int.MinValue input
            // makes Math.Abs throw an OverflowException instead of returning null.
            return m_Infos.TryGetValue((eDocumentObjectType)Math.Abs((int)pType), out info) ? info : null;
        }

        public static string GetTableNameSufix(eDocumentObjectType pType)
        {
            var info = GetInfo(pType);
            // An unknown type gives an empty suffix, so the table-name builders produce just "O"
            // or "1".
            return info == null ? string.Empty : info.Sufix;
        }

        public static string GetName(eDocumentObjectType pType)
        {
            var info = GetInfo(pType);
            // Falls back to the enum's own ToString text when the type has no entry.
            return info == null ? pType.ToString() : info.Name;
        }

        public static eTransactionType GetDocTransactionType(eDocumentObjectType pType)
        {
            var info = GetInfo(pType);
            // Unknown types count as Sales.
            return info == null ? eTransactionType.Sales : info.Trans;
        }

        public static eCardType GetCardTypeBy(eDocumentObjectType pType)
        {
            // Only Purchase maps to the supplier card type; Sales and every unmapped type give the
            // customer card type.
            return GetDocTransactionType(pType) == eTransactionType.Purchase ? eCardType.cSupplier : eCardType.cCustomer;
        }

        public static int ToInt32(this eDocumentObjectType pType)
        {
            return (int)pType;
        }

        // "O"+sufixo; com um banco de empresa o nome completo ([db]..[OINV] / "db"."OINV"), senão o nome da tabela entre aspas
        public static string GetTableNameMaster(this eDocumentObjectType pType, string pDBName = null)
        {
            // For oInvoices this gives "O" + "INV" = "OINV", which is then quoted or qualified
            // with pDBName.
            return MakeTableName("O" + GetTableNameSufix(pType), pDBName);
        }

        public static string GetTableNameLines(eDocumentObjectType pType, string pDBName = null)
        {
            // Appends "1" to the suffix, so oInvoices gives "INV1" before quoting.
            return MakeTableName(GetTableNameSufix(pType) + "1", pDBName);
        }

        internal static string MakeTableName(string pTableName, string pDBName)
        {
            // The generator is fetched from SqlDialectFactory on each call, so quoting follows
            // whichever dialect the factory holds at that moment. A null and an empty pDBName both
            // take the unqualified branch.
            var generator = SqlDialectFactory.Generator;
            return string.IsNullOrEmpty(pDBName) ? generator.SetQuote(pTableName) : generator.MakeFullTableName(pDBName, pTableName);
        }
    }
}
