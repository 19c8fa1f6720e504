/*
 * Turns parsed document item data into DI API XML strings for item master records, catalogue
 * entries and document references. ObterXmlDoItem picks the sales-side or purchase-side builder by
 * isOutput. Each builder copies product fields and ReceiptSetting options into an ItemDoSap, and
 * ObterXml then wraps that item in a BOM/BO envelope. Building an item first queries the NCM table
 * through Connection.Instance, so a working connection is needed before any item XML can be
 * produced. Catalogue and reference XML follow the same pattern of a StringBuilder filled through
 * the AppendGroup, AppendRow and Append helpers.
 */
using Nampula.DI.B1.Documents;
using System;
using System.Linq;
using System.Web;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;
using Environment = System.Environment;
using Nampula.DI;
using System.Text;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Companies;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Has no fields. Every method builds its result only from its arguments and, for the code
    /// lookups, from the database.
    /// </summary>
    public class ConversorDeXmlDoDfe
    {
        /// <summary>
        /// Both builders receive itemAdmPorLote unchanged. ObterXml gets no database copy, so it
        /// substitutes an empty ItemDoSap for it.
        /// </summary>
        internal string ObterXmlDoItem(IXmlDet prod, CompanySource company, ReceiptSetting receiptSetting, bool isOutput, string itemAdmPorLote = null)
        {
            var itemDoSap = isOutput
                ? ObterItemSaidaDoSap(prod, company, receiptSetting, itemAdmPorLote)
                : ObterItemEntradaDoSap(prod, company, receiptSetting, itemAdmPorLote);

            return ObterXml(itemDoSap);
        }

        /// <summary>
        /// Uses the Saida settings for the group, the inventory, sales and purchase flags, and the
        /// material type, and unlike the entry builder it sets no Series. A cEAN or cEANTrib equal
        /// to "SEM GTIN" is written as an empty barcode.
        /// </summary>
        private ItemDoSap ObterItemSaidaDoSap(IXmlDet prod, CompanySource company, ReceiptSetting receiptSetting, string itemAdmPorLote = null)
        {
            // Get NcmId to use in Item and UoM
            int ncmId = ObterCodigoNcm(company.CompanyDb, prod.NCM);
            // uCom fills the purchase, sales and inventory units alike. Below, FatorTrib is qTrib
            // / qCom (qCom 2 and qTrib 10 give 5) and is 0 when qCom is 0, which avoids dividing
            // by zero. ManBtchNum takes itemAdmPorLote only when prod has traceability entries and
            // itemAdmPorLote is non-empty.
            string uom = prod.uCom;

            // validação de rastro, item nfe pode ter varios lotes, mas o item sap só aceita um.
            bool admPorLote = prod?.InfRastro != null && !prod.InfRastro.IsEmpty();

            //var build Item against DIAPI Add
            var itemPara = new ItemDoSap
            {
                ItemCode = prod.cProd,
                ItemName = prod.xProd,
                ItemsGroupCode = receiptSetting.ItemSaidaGrupo,
                InventoryItem = receiptSetting.ItemEstoqueSaida ? "Y" : "N",
                SalesItem = receiptSetting.ItemVendaSaida ? "Y" : "N",
                PurchaseItem = receiptSetting.ItemCompraSaida ? "Y" : "N",
                BarCode = prod.cEAN != "SEM GTIN" ? prod.cEAN : string.Empty,
                CodigoCei = prod.CEST,
                NCMCode = ncmId,
                BuyUnitMsr = uom,
                SalUnitMsr = uom,
                InvntryUom = uom,
                ProductSrc = prod.Imposto.OrigemForIcms.To<int>(),
                ExIpi = prod.EXTIPI,
                Utrib = prod.uTrib,
                FatorTrib = prod.qCom == 0 ? 0 : prod.qTrib / prod.qCom,
                PerUnTrib = prod.vUnTrib > 0 ? "Y" : "N",
                CodEANTrib = prod.cEANTrib != "SEM GTIN" ? prod.cEANTrib : string.Empty,
                CodAnvi = prod?.Med?.FirstOrDefault()?.cProdANVISA ?? string.Empty,

                TipoDoItem = receiptSetting.TipoMaterialSaida,
                ManBtchNum = (admPorLote && !string.IsNullOrEmpty(itemAdmPorLote)) ? itemAdmPorLote : string.Empty,
                MngMethod = ObterMetodoPorLote(receiptSetting, itemAdmPorLote, prod?.InfRastro)
            };

            // The caller serialises this object through ObterXml.
            return itemPara;
        }

        /// <summary>
        /// Decides the batch management method from the batch flag, the traceability data and the
        /// company setting.
        /// </summary>
        private static string ObterMetodoPorLote(ReceiptSetting receiptSetting, string itemAdmPorLote, IXmlRastro[] infRastro)
        {
            // Any of these yields an empty method: no flag, the flag "N", or no traceability
            // entries. So "N" with three traceability entries still gives "".
            if (string.IsNullOrEmpty(itemAdmPorLote)
                || itemAdmPorLote == "N"
                || infRastro.IsEmpty())
            {
                return string.Empty;
            }

            // Gives "R" only when the setting equals ApenasNaLiberacao and "A" for every other
            // value. For example, a flag "Y" with traceability entries gives "A" under any other
            // setting.
            return receiptSetting.MetodoAdminItemPorLote != (int)MetodoAdminPorLoteEnum.ApenasNaLiberacao ? "A" : "R";
        }

        /// <summary>
        /// Mirrors the output builder but reads the Entrada settings. It also sets Series from
        /// receiptSetting.SerieItem, which the output builder leaves unset.
        /// </summary>
        private ItemDoSap ObterItemEntradaDoSap(IXmlDet prod, CompanySource company, ReceiptSetting receiptSetting, string itemAdmPorLote = null)
        {
            // Get NcmId to use in Item and UoM
            int ncmId = ObterCodigoNcm(company.CompanyDb, prod.NCM);
            // The same FatorTrib, barcode and ManBtchNum rules as the output builder apply to the
            // object below.
            string uom = prod.uCom;

            // validação de rastro, item nfe pode ter varios lotes, mas o item sap só aceita um.
            bool admPorLote = prod?.InfRastro != null && !prod.InfRastro.IsEmpty();

            //var build Item against DIAPI Add
            var itemPara = new ItemDoSap
            {
                ItemCode = prod.cProd,
                ItemName = prod.xProd,
                ItemsGroupCode = receiptSetting.ItemEntradaGrupo,
                InventoryItem = receiptSetting.ItemEstoqueEntrada ? "Y" : "N",
                SalesItem = receiptSetting.ItemVendaEntrada ? "Y" : "N",
                PurchaseItem = receiptSetting.ItemCompraEntrada ? "Y" : "N",
                BarCode = prod.cEAN != "SEM GTIN" ? prod.cEAN : string.Empty,
                CodigoCei = prod.CEST,
                NCMCode = ncmId,
                BuyUnitMsr = uom,
                SalUnitMsr = uom,
                InvntryUom = uom,
                ProductSrc = prod.Imposto.OrigemForIcms.To<int>(),
                ExIpi = prod.EXTIPI,
                Utrib = prod.uTrib,
                FatorTrib = prod.qCom == 0 ? 0 : prod.qTrib / prod.qCom,
                PerUnTrib = prod.vUnTrib > 0 ? "Y" : "N",
                CodEANTrib = prod.cEANTrib != "SEM GTIN" ? prod.cEANTrib : string.Empty,
                CodAnvi = prod?.Med?.FirstOrDefault()?.cProdANVISA ?? string.Empty,

                Series = receiptSetting.SerieItem,
                TipoDoItem = receiptSetting.TipoMaterialEntrada,
                ManBtchNum = (admPorLote && !string.IsNullOrEmpty(itemAdmPorLote)) ? itemAdmPorLote : string.Empty,
                MngMethod = ObterMetodoPorLote(receiptSetting, itemAdmPorLote, prod.InfRastro)
            };

            // Passed to ObterXml by ObterXmlDoItem, like the output item.
            return itemPara;
        }

        /// <summary>
        /// Produces a single DocumentReference group holding one row per entry of
        /// document.DocumentRefenceList.
        /// </summary>
        public string ObterXmlReferencia(Document document)
        {
            var referenceInformation = new DocumentReferenceInformation();
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendGroup("DocumentReference", sb =>
            {
                // Fills the group passed in by AppendGroup, not the outer builder.
                AppendReference(sb, document);
            });
            return stringBuilder.ToString();
        }

        private void AppendReference(StringBuilder stringBuilder, Document document)
        {
            // An empty list appends no rows.
            foreach (var notaRef in document.DocumentRefenceList)
            {
                stringBuilder.AppendRow(xb =>
                {
                    // Calls the overload that takes DocumentReferenceInformation, not this one.
                    AppendReference(xb, notaRef);
                });
            }
        }

        /// <summary>
        /// Writes six fields per reference. RefDocNum goes out under the name ExtDocNum, and
        /// RefObjType is turned into text by ObterTipoDocumentoRef.
        /// </summary>
        private void AppendReference(StringBuilder stringBuilder, DocumentReferenceInformation notaRef)
        {
            stringBuilder
                .Append("RefDocEntr", notaRef, x => x.RefDocEntr)
                .Append("RefObjType", notaRef, x => ObterTipoDocumentoRef(x.RefObjType))
                .Append("ExtDocNum", notaRef, x => x.RefDocNum)
                .Append("IssuerCNPJ", notaRef, x => x.IssuerCNPJ)
                .Append("IssuerCode", notaRef, x => x.IssuerCode)
                .Append("AccessKey", notaRef, x => x.AccessKey);
        }

        /// <summary>
        /// Maps four known object types to reference type names.
        /// </summary>
        private string ObterTipoDocumentoRef(eDocumentObjectType refObjType)
        {
            switch (refObjType)
            {
                case eDocumentObjectType.oInvoices:
                    return "rot_SalesInvoice";
                case eDocumentObjectType.oPurchaseInvoices:
                    return "rot_PurchaseInvoice";
                case eDocumentObjectType.oDownPayments:
                    return "rot_DownPaymentIncoming";
                case eDocumentObjectType.oCreditNotes:
                    return "rot_SalesCreditNote";                    
                // Any other object type, such as a purchase credit note, is sent as an external
                // document.
                default:
                    return "rot_ExternalDocument";
            }
        }

        /// <summary>
        /// A null database item is replaced by an empty ItemDoSap, so each Append call always
        /// receives two instances.
        /// </summary>
        public string ObterXml(ItemDoSap itemDoSap, ItemDoSap itemDoSapDoBancoDeDados = null)
        {
            itemDoSapDoBancoDeDados = itemDoSapDoBancoDeDados ?? new ItemDoSap();

            //var build Item against DIAPI
            var stringBuilder = new System.Text.StringBuilder();
            // The envelope declares UTF-16 and AdmInfo Object 4, followed by a single OITM row.
            stringBuilder.Append("<?xml version=\"1.0\" encoding=\"UTF-16\"?><BOM><BO><AdmInfo><Object>4</Object></AdmInfo>");
            stringBuilder.AppendGroup("OITM", sb =>
            sb.AppendRow(xp =>
                 {
                     AppendItems(xp, itemDoSap, itemDoSapDoBancoDeDados);
                 }
                 ));

            // Closes the BO and BOM elements opened in the header. The string has no placeholders,
            // so AppendFormat appends it as literal text.
            stringBuilder.AppendFormat("</BO></BOM>");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Passes both the new item and the database item to every Append call, keyed by the DI
        /// field name. Some names differ from the properties: BarCode becomes CodeBars, TipoDoItem
        /// becomes MatType, and CodigoCei becomes U_TX_CodigoCest. FatorTrib is the only call with
        /// an extra false argument.
        /// </summary>
        private void AppendItems(StringBuilder stringBuilder, ItemDoSap itemDoSap, ItemDoSap itemDoSapBancoDeDados)
        {
            stringBuilder
            .Append("ItemCode", itemDoSap, itemDoSapBancoDeDados, x => x.ItemCode)
            .Append("ItemName", itemDoSap, itemDoSapBancoDeDados, x => x.ItemName)
            .Append("CodeBars", itemDoSap, itemDoSapBancoDeDados, x => x.BarCode)
            .Append("ItmsGrpCod", itemDoSap, itemDoSapBancoDeDados, x => x.ItemsGroupCode)
            .Append("PrchseItem", itemDoSap, itemDoSapBancoDeDados, x => x.PurchaseItem.To<string>())
            .Append("SellItem", itemDoSap, itemDoSapBancoDeDados, x => x.SalesItem.To<string>())
            .Append("InvntItem", itemDoSap, itemDoSapBancoDeDados, x => x.InventoryItem.To<string>())
            .Append("NCMCode", itemDoSap, itemDoSapBancoDeDados, x => x.NCMCode.To<string>())
            .Append("BuyUnitMsr", itemDoSap, itemDoSapBancoDeDados, x => x.BuyUnitMsr)
            .Append("SalUnitMsr", itemDoSap, itemDoSapBancoDeDados, x => x.SalUnitMsr)
            .Append("InvntryUom", itemDoSap, itemDoSapBancoDeDados, x => x.InvntryUom)
            .Append("ProductSrc", itemDoSap, itemDoSapBancoDeDados, x => x.ProductSrc)
            .Append("Series", itemDoSap, itemDoSapBancoDeDados, x => x.Series)
            .Append("MatType", itemDoSap, itemDoSapBancoDeDados, x => x.TipoDoItem)
            .Append("ManBtchNum", itemDoSap, itemDoSapBancoDeDados, x => x.ManBtchNum)
            .Append("MngMethod", itemDoSap, itemDoSapBancoDeDados, x => x.MngMethod)
            .Append("U_TX_CodigoCest", itemDoSap, itemDoSapBancoDeDados, x => x.CodigoCei.To<string>())
            .Append("U_TX_ExIpi", itemDoSap, itemDoSapBancoDeDados, x => x.ExIpi)
            .Append("U_TX_Utrib", itemDoSap, itemDoSapBancoDeDados, x => x.Utrib)
            .Append("U_TX_FatorTrib", itemDoSap, itemDoSapBancoDeDados, x => x.FatorTrib, false)
            .Append("U_TX_PerUnTrib", itemDoSap, itemDoSapBancoDeDados, x => x.PerUnTrib)
            .Append("U_TX_CodEANTrib", itemDoSap, itemDoSapBancoDeDados, x => x.CodEANTrib)
            .Append("U_TX_CodAnvi", itemDoSap, itemDoSapBancoDeDados, x => x.CodAnvi);
        }

        /// <summary>
        /// Builds a catalogue entry linking our itemCode to the partner's cProd. MaxLength is
        /// called with 50 for ItemCode, 15 for CardCode, 50 for the substitute code and 200 for the
        /// description.
        /// </summary>
        public string ObterXmlDoCatalogo(IXmlDet prod, string itemCode, string cardCode)
        {
            //build Catalogue against DIAPI Add
            var itemDoCatalogo = new ItemDoSap
            {
                ItemCodeCat = itemCode.MaxLength(50), // Q_50
                CardCodeCat = cardCode.MaxLength(15),
                SubstituteCat = prod.cProd.MaxLength(50),              // Q_50
                IsDefaultCat = "N",
                DescriptioCat = prod.xProd.MaxLength(200)             // Q_200
            };

            // Passes null, so the overload below uses an empty ItemDoSap as the database copy.
            return ObterXmlDoCatalogo(itemDoCatalogo, null);
        }

        /// <summary>
        /// Same envelope pattern as ObterXml, but with object 73 and an OSCN group.
        /// </summary>
        public string ObterXmlDoCatalogo(ItemDoSap itemDoSap, ItemDoSap itemDoSapDoBancoDeDados = null)
        {
            itemDoSapDoBancoDeDados = itemDoSapDoBancoDeDados ?? new ItemDoSap();

            //var build Catalog Reference (OSCN) against DIAPI
            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("<?xml version=\"1.0\" encoding=\"UTF-16\"?><BOM><BO><AdmInfo><Object>73</Object></AdmInfo>");
            stringBuilder.AppendGroup("OSCN", sb =>
                sb.AppendRow(xp =>
                {
                    AppendCatalogo(xp, itemDoSap, itemDoSapDoBancoDeDados);
                }));
            stringBuilder.AppendFormat("</BO></BOM>");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes only ItemCode, CardCode and Substitute, so IsDefaultCat and DescriptioCat set
        /// above never reach the XML.
        /// </summary>
        private void AppendCatalogo(StringBuilder stringBuilder, ItemDoSap itemDoSap, ItemDoSap itemDoSapBancoDeDados)
        {
            stringBuilder
            .Append("ItemCode", itemDoSap, itemDoSapBancoDeDados, x => x.ItemCodeCat)
            .Append("CardCode", itemDoSap, itemDoSapBancoDeDados, x => x.CardCodeCat)
            .Append("Substitute", itemDoSap, itemDoSapBancoDeDados, x => x.SubstituteCat);
        }

        /// <summary>
        /// Dots are stripped on both sides, so an input of "8471.30.12" matches a stored "84713012"
        /// or "8471.3012". When several rows match, Max returns the highest AbsEntry.
        /// </summary>
        public int ObterCodigoNcm(string companyDb, string codigo)
        {
            codigo = codigo.Replace(".", "");
            // The code value is quoted through EscaparSql, while companyDb is placed inside
            // brackets as given. ConvertSql is applied to the finished text before it runs.
            var sqlString = ("Select Max([AbsEntry]) From [" + companyDb + "]..[ONCM] Where Replace([NcmCode], '.','')  = '" + EscaparSql(codigo) + "' ").ConvertSql();
            return Connection.Instance.SqlExecuteScalar<int>(sqlString);
        }

        /// <summary>
        /// Unlike the NCM lookup, the UoM code must match UomCode exactly, dots included, and the
        /// highest matching UomEntry is returned.
        /// </summary>
        public int ObterCodigoUm(string companyDb, string codigo)
        {
            var sqlString = ("Select Max([UomEntry]) From [" + companyDb + "]..[OUOM] Where [UomCode]  = '" + EscaparSql(codigo) + "' ").ConvertSql();
            return Connection.Instance.SqlExecuteScalar<int>(sqlString);
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL literal: a'b becomes a''b.
        /// Null comes back as null.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor?.Replace("'", "''");
        }
    }
}
