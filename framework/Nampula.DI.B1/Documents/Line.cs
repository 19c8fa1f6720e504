/*
 * Maps one document line row (item, quantities, prices, currency, warehouse, base document link,
 * Brazilian fiscal codes, distribution rules and units) and holds in-memory lists of its child
 * rows. The column part follows the sibling classes: a FieldsName and a Description struct, one
 * TableAdapterField per column, and typed properties over those fields. FillDetails and
 * FillSerialNumbers fill the lists by querying child tables keyed by DocEntry and LineNum, so
 * those keys and DBName must be set first; FillDetails also reads TableName. A line whose table
 * name begins with DRF is treated as a draft, and its child tables are opened for the drafts
 * object type instead of the line's own ObjType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.Helpers;

namespace Nampula.DI.B1.Documents
{
    // linha de documento de marketing do SAP Business One (INV1, RIN1, ... : o sufixo do tipo + "1")
    public class Line : DocumentTableAdapter
    {
        /// <summary>
        /// Public column names for line rows. FillDetails takes its filter columns from the child
        /// classes' FieldsName structs in the same way.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String LineNum = "LineNum";
            public static readonly String ObjType = "ObjType";
            public static readonly String LineStatus = "LineStatus";
            public static readonly String ItemCode = "ItemCode";
            public static readonly String Dscription = "Dscription";
            public static readonly String Quantity = "Quantity";
            public static readonly String OpenCreQty = "OpenCreQty";
            public static readonly String Price = "Price";
            public static readonly String PriceBefDi = "PriceBefDi";
            public static readonly String DiscPrcnt = "DiscPrcnt";
            public static readonly String LineTotal = "LineTotal";
            public static readonly String Currency = "Currency";
            public static readonly String Rate = "Rate";
            public static readonly String WhsCode = "WhsCode";
            public static readonly String BaseEntry = "BaseEntry";
            public static readonly String BaseType = "BaseType";
            public static readonly String BaseLine = "BaseLine";
            public static readonly String Usage = "Usage";
            public static readonly String CFOPCode = "CFOPCode";
            public static readonly String CSTCode = "CSTCode";
            public static readonly String CSTfIPI = "CSTfIPI";
            public static readonly String CSTfPIS = "CSTfPIS";
            public static readonly String CSTfCOFINS = "CSTfCOFINS";
            public static readonly String TaxCode = "TaxCode";
            public static readonly String TaxOnly = "TaxOnly";
            public static readonly String WtLiable = "WtLiable";
            public static readonly String AcctCode = "AcctCode";
            public static readonly String OcrCode = "OcrCode";
            public static readonly String OcrCode2 = "OcrCode2";
            public static readonly String OcrCode3 = "OcrCode3";
            public static readonly String OcrCode4 = "OcrCode4";
            public static readonly String OcrCode5 = "OcrCode5";
            public static readonly String unitMsr = "unitMsr";
            public static readonly String NumPerMsr = "NumPerMsr";
            public static readonly String UomEntry = "UomEntry";
            public static readonly String UomCode = "UomCode";
            public static readonly String TreeType = "TreeType";
            public static readonly String SubCatNum = "SubCatNum";
            public static readonly String CodeBars = "CodeBars";
            public static readonly String FreeTxt = "FreeTxt";
            public static readonly String LegalText = "LegalText";
            public static readonly String SlpCode = "SlpCode";
            public static readonly String DocDate = "DocDate";
        }

        /// <summary>
        /// Display labels. This struct is public here, unlike the private FieldsDescription of the
        /// sibling tables.
        /// </summary>
        public struct Description
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String LineNum = "Nº da Linha";
            public static readonly String ObjType = "Tipo de Objeto";
            public static readonly String LineStatus = "Status da Linha";
            public static readonly String ItemCode = "Código do Item";
            public static readonly String Dscription = "Descrição";
            public static readonly String Quantity = "Quantidade";
            public static readonly String OpenCreQty = "Quantidade em Aberto";
            public static readonly String Price = "Preço";
            public static readonly String PriceBefDi = "Preço antes do Desconto";
            public static readonly String DiscPrcnt = "% de Desconto";
            public static readonly String LineTotal = "Total da Linha";
            public static readonly String Currency = "Moeda";
            public static readonly String Rate = "Taxa de Câmbio";
            public static readonly String WhsCode = "Depósito";
            public static readonly String BaseEntry = "Nº Interno do Documento Base";
            public static readonly String BaseType = "Tipo do Documento Base";
            public static readonly String BaseLine = "Linha do Documento Base";
            public static readonly String Usage = "Utilização";
            public static readonly String CFOPCode = "CFOP";
            public static readonly String CSTCode = "CST do ICMS";
            public static readonly String CSTfIPI = "CST do IPI";
            public static readonly String CSTfPIS = "CST do PIS";
            public static readonly String CSTfCOFINS = "CST do COFINS";
            public static readonly String TaxCode = "Código de Imposto";
            public static readonly String TaxOnly = "Somente Imposto";
            public static readonly String WtLiable = "Sujeito a Retenção";
            public static readonly String AcctCode = "Conta Contábil";
            public static readonly String OcrCode = "Regra de Distribuição";
            public static readonly String OcrCode2 = "Regra de Distribuição 2";
            public static readonly String OcrCode3 = "Regra de Distribuição 3";
            public static readonly String OcrCode4 = "Regra de Distribuição 4";
            public static readonly String OcrCode5 = "Regra de Distribuição 5";
            public static readonly String unitMsr = "Unidade de Medida";
            public static readonly String NumPerMsr = "Itens por Unidade";
            public static readonly String UomEntry = "Unidade de Medida (UoM)";
            public static readonly String UomCode = "Código da UoM";
            public static readonly String TreeType = "Tipo de Estrutura";
            public static readonly String SubCatNum = "Nº do Catálogo do Parceiro";
            public static readonly String CodeBars = "Código de Barras";
            public static readonly String FreeTxt = "Texto Livre";
            public static readonly String LegalText = "Texto Legal";
            public static readonly String SlpCode = "Vendedor";
            public static readonly String DocDate = "Data do Documento";
        }

        /// <summary>
        /// DocEntry and LineNum share the longer constructor form, and they are the pair on which
        /// both fill methods key their lookups.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, Description.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, Description.LineNum, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Declared as a text field, although the ObjType property exposes an enum. The setter
        /// writes the enum's number as text, and the getter reads it back with GetInt32.
        /// </summary>
        private readonly TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, Description.ObjType, 20);
        /// <summary>
        /// One character, converted by the LineStatus property through ToeDocStatus and ToCode.
        /// </summary>
        private readonly TableAdapterField m_LineStatus = new TableAdapterField(FieldsName.LineStatus, Description.LineStatus, 1);
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, Description.ItemCode, 50);
        private readonly TableAdapterField m_Dscription = new TableAdapterField(FieldsName.Dscription, Description.Dscription, 200);
        private readonly TableAdapterField m_Quantity = new TableAdapterField(FieldsName.Quantity, Description.Quantity, DbType.Decimal);
        /// <summary>
        /// A decimal quantity kept apart from Quantity.
        /// </summary>
        private readonly TableAdapterField m_OpenCreQty = new TableAdapterField(FieldsName.OpenCreQty, Description.OpenCreQty, DbType.Decimal);
        private readonly TableAdapterField m_Price = new TableAdapterField(FieldsName.Price, Description.Price, DbType.Decimal);
        private readonly TableAdapterField m_PriceBefDi = new TableAdapterField(FieldsName.PriceBefDi, Description.PriceBefDi, DbType.Decimal);
        private readonly TableAdapterField m_DiscPrcnt = new TableAdapterField(FieldsName.DiscPrcnt, Description.DiscPrcnt, DbType.Decimal);
        private readonly TableAdapterField m_LineTotal = new TableAdapterField(FieldsName.LineTotal, Description.LineTotal, DbType.Decimal);
        private readonly TableAdapterField m_Currency = new TableAdapterField(FieldsName.Currency, Description.Currency, 3);
        private readonly TableAdapterField m_Rate = new TableAdapterField(FieldsName.Rate, Description.Rate, DbType.Decimal);
        private readonly TableAdapterField m_WhsCode = new TableAdapterField(FieldsName.WhsCode, Description.WhsCode, 8);
        /// <summary>
        /// BaseEntry, BaseType and BaseLine point at the base document and line, per the labels.
        /// All three are plain integers, and BaseType is cast to the enum on read.
        /// </summary>
        private readonly TableAdapterField m_BaseEntry = new TableAdapterField(FieldsName.BaseEntry, Description.BaseEntry, DbType.Int32);
        private readonly TableAdapterField m_BaseType = new TableAdapterField(FieldsName.BaseType, Description.BaseType, DbType.Int32);
        private readonly TableAdapterField m_BaseLine = new TableAdapterField(FieldsName.BaseLine, Description.BaseLine, DbType.Int32);
        private readonly TableAdapterField m_Usage = new TableAdapterField(FieldsName.Usage, Description.Usage, DbType.Int32);
        /// <summary>
        /// The CFOP and ICMS CST fields are sized 6; the IPI, PIS and COFINS CST fields below are
        /// sized 2.
        /// </summary>
        private readonly TableAdapterField m_CFOPCode = new TableAdapterField(FieldsName.CFOPCode, Description.CFOPCode, 6);
        private readonly TableAdapterField m_CSTCode = new TableAdapterField(FieldsName.CSTCode, Description.CSTCode, 6);
        private readonly TableAdapterField m_CSTfIPI = new TableAdapterField(FieldsName.CSTfIPI, Description.CSTfIPI, 2);
        private readonly TableAdapterField m_CSTfPIS = new TableAdapterField(FieldsName.CSTfPIS, Description.CSTfPIS, 2);
        private readonly TableAdapterField m_CSTfCOFINS = new TableAdapterField(FieldsName.CSTfCOFINS, Description.CSTfCOFINS, 2);
        private readonly TableAdapterField m_TaxCode = new TableAdapterField(FieldsName.TaxCode, Description.TaxCode, 8);
        /// <summary>
        /// TaxOnly and WtLiable are single-character flags. Their properties convert through
        /// ToYesNo and ToYesNoString.
        /// </summary>
        private readonly TableAdapterField m_TaxOnly = new TableAdapterField(FieldsName.TaxOnly, Description.TaxOnly, 1);
        private readonly TableAdapterField m_WtLiable = new TableAdapterField(FieldsName.WtLiable, Description.WtLiable, 1);
        private readonly TableAdapterField m_AcctCode = new TableAdapterField(FieldsName.AcctCode, Description.AcctCode, 15);
        /// <summary>
        /// Five distribution-rule codes, each sized 8.
        /// </summary>
        private readonly TableAdapterField m_OcrCode = new TableAdapterField(FieldsName.OcrCode, Description.OcrCode, 8);
        private readonly TableAdapterField m_OcrCode2 = new TableAdapterField(FieldsName.OcrCode2, Description.OcrCode2, 8);
        private readonly TableAdapterField m_OcrCode3 = new TableAdapterField(FieldsName.OcrCode3, Description.OcrCode3, 8);
        private readonly TableAdapterField m_OcrCode4 = new TableAdapterField(FieldsName.OcrCode4, Description.OcrCode4, 8);
        private readonly TableAdapterField m_OcrCode5 = new TableAdapterField(FieldsName.OcrCode5, Description.OcrCode5, 8);
        private readonly TableAdapterField m_unitMsr = new TableAdapterField(FieldsName.unitMsr, Description.unitMsr, 100);
        private readonly TableAdapterField m_NumPerMsr = new TableAdapterField(FieldsName.NumPerMsr, Description.NumPerMsr, DbType.Decimal);
        private readonly TableAdapterField m_UomEntry = new TableAdapterField(FieldsName.UomEntry, Description.UomEntry, DbType.Int32);
        private readonly TableAdapterField m_UomCode = new TableAdapterField(FieldsName.UomCode, Description.UomCode, 20);
        private readonly TableAdapterField m_TreeType = new TableAdapterField(FieldsName.TreeType, Description.TreeType, 1);
        private readonly TableAdapterField m_SubCatNum = new TableAdapterField(FieldsName.SubCatNum, Description.SubCatNum, 50);
        private readonly TableAdapterField m_CodeBars = new TableAdapterField(FieldsName.CodeBars, Description.CodeBars, 254);
        private readonly TableAdapterField m_FreeTxt = new TableAdapterField(FieldsName.FreeTxt, Description.FreeTxt, 100);
        private readonly TableAdapterField m_LegalText = new TableAdapterField(FieldsName.LegalText, Description.LegalText, 254);
        private readonly TableAdapterField m_SlpCode = new TableAdapterField(FieldsName.SlpCode, Description.SlpCode, DbType.Int32);
        /// <summary>
        /// The only DateTime column in this class.
        /// </summary>
        private readonly TableAdapterField m_DocDate = new TableAdapterField(FieldsName.DocDate, Description.DocDate, DbType.DateTime);

        /// <summary>
        /// Fixes the table to INV1 and leaves ObjType unset. TableObjType and FillSerialNumbers
        /// then depend on whatever ObjType is assigned or loaded later.
        /// </summary>
        public Line() : base("INV1")
        { }

        /// <summary>
        /// Also writes pObjType into the ObjType column, so a new line already carries the type
        /// that TableObjType and FillSerialNumbers read.
        /// </summary>
        public Line(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "1")
        {
            ObjType = pObjType;
        }

        /// <summary>
        /// this() first sets the table to INV1. CopyBy then copies from pLine, and TableName is
        /// assigned last so the copy ends on the source's table; a copy of a DRF-prefixed line
        /// therefore stays a draft for TableObjType. This constructor does nothing with the child
        /// lists.
        /// </summary>
        public Line(Line pLine) : this()
        {
            CopyBy(pLine);
            TableName = pLine.TableName;
        }

        /// <summary>
        /// The lists start empty so they can be iterated before any fill call. FillDetails replaces
        /// the first three with new lists rather than adding to them, and since the setters are
        /// public, a caller can also swap them out.
        /// </summary>
        public List<DocumentTaxAmount> TaxAmounts { get; set; } = new List<DocumentTaxAmount>();
        public List<DocumentWithholdingTax> WithholdingTaxes { get; set; } = new List<DocumentWithholdingTax>();
        public List<DocumentLinesAdditionalExpenses> AdditionalExpenses { get; set; } = new List<DocumentLinesAdditionalExpenses>();
        /// <summary>
        /// Neither fill method in this class sets this list; it holds only what callers put in it.
        /// </summary>
        public List<BatchNumber> BatchNumbes { get; set; } = new List<BatchNumber>();
        /// <summary>
        /// Replaced as a whole by FillSerialNumbers.
        /// </summary>
        public List<LineSerialNumber> SerialNumbers { get; set; } = new List<LineSerialNumber>();

        /// <summary>Desconto da linha calculado pelo mapeador da NF-e (desconto da linha mais sua parte no desconto do rodapé).</summary>
        public decimal DiscSumTemp { get; set; }

        /// <summary>
        /// Lets a draft line read its children from the draft tables. For example, a TableName of
        /// "DRF1" yields oDrafts, while "INV1" falls through to the line's ObjType. TableName is
        /// read directly, so it must be set before this runs.
        /// </summary>
        private eDocumentObjectType TableObjType => TableName.StartsWith("DRF") ? eDocumentObjectType.oDrafts : ObjType;

        // os impostos (INV4), impostos retidos (INV5) e despesas adicionais (INV2) da linha
        internal void FillDetails()
        {
            // Taxes and additional expenses match the line on DocEntry and LineNum. Each call
            // passes a new adapter built for DBName and TableObjType, together with the filter
            // column names and values, and assigns the returned list.
            TaxAmounts = B1Helper.GetChildren<DocumentTaxAmount>(new DocumentTaxAmount(DBName, TableObjType), DocumentTaxAmount.FieldsName.DocEntry, DocEntry, DocumentTaxAmount.FieldsName.LineNum, LineNum);
            // Withholding rows use other key columns. The line's DocEntry is matched against
            // AbsEntry, and its LineNum against Doc1LineNo, not against that table's own LineNum.
            WithholdingTaxes = B1Helper.GetChildren<DocumentWithholdingTax>(new DocumentWithholdingTax(DBName, TableObjType), DocumentWithholdingTax.FieldsName.AbsEntry, DocEntry, DocumentWithholdingTax.FieldsName.Doc1LineNo, LineNum);
            AdditionalExpenses = B1Helper.GetChildren<DocumentLinesAdditionalExpenses>(new DocumentLinesAdditionalExpenses(DBName, TableObjType), DocumentLinesAdditionalExpenses.FieldsName.DocEntry, DocEntry, DocumentLinesAdditionalExpenses.FieldsName.LineNum, LineNum);
        }

        // números de série que a linha movimentou (SRI1)
        public void FillSerialNumbers()
        {
            // Passes ObjType itself rather than the draft-aware TableObjType used by FillDetails.
            // The result replaces the whole SerialNumbers list.
            SerialNumbers = LineSerialNumber.GetBy(DBName, ObjType, DocEntry, LineNum);
        }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        /// <summary>
        /// Example: setting a type whose number is 13 stores the text "13". Reading casts whatever
        /// integer GetInt32 yields, with no check that it is a defined member.
        /// </summary>
        public eDocumentObjectType ObjType { get => (eDocumentObjectType)m_ObjType.GetInt32(); set => m_ObjType.Value = ((Int32)value).ToString(); }
        /// <summary>
        /// Converts between the one-character code and eDocStatus through ToeDocStatus on read and
        /// ToCode on write.
        /// </summary>
        public eDocStatus LineStatus { get => m_LineStatus.GetString().ToeDocStatus(); set => m_LineStatus.Value = value.ToCode(); }
        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public String Dscription { get => m_Dscription.GetString(); set => m_Dscription.Value = value; }
        public Decimal Quantity { get => m_Quantity.GetDecimal(); set => m_Quantity.Value = value; }
        public Decimal OpenCreQty { get => m_OpenCreQty.GetDecimal(); set => m_OpenCreQty.Value = value; }
        public Decimal Price { get => m_Price.GetDecimal(); set => m_Price.Value = value; }
        public Decimal PriceBefDi { get => m_PriceBefDi.GetDecimal(); set => m_PriceBefDi.Value = value; }
        public Decimal DiscPrcnt { get => m_DiscPrcnt.GetDecimal(); set => m_DiscPrcnt.Value = value; }
        public Decimal LineTotal { get => m_LineTotal.GetDecimal(); set => m_LineTotal.Value = value; }
        public String Currency { get => m_Currency.GetString(); set => m_Currency.Value = value; }
        public Decimal Rate { get => m_Rate.GetDecimal(); set => m_Rate.Value = value; }
        public String WhsCode { get => m_WhsCode.GetString(); set => m_WhsCode.Value = value; }
        public Int32 BaseEntry { get => m_BaseEntry.GetInt32(); set => m_BaseEntry.Value = value; }
        /// <summary>
        /// Stored as an integer and cast on read, so an undefined number passes through unchanged.
        /// </summary>
        public eDocumentObjectType BaseType { get => (eDocumentObjectType)m_BaseType.GetInt32(); set => m_BaseType.Value = (Int32)value; }
        public Int32 BaseLine { get => m_BaseLine.GetInt32(); set => m_BaseLine.Value = value; }
        /// <summary>
        /// An integer here, unlike the text MainUsage column of the tax extension.
        /// </summary>
        public Int32 Usage { get => m_Usage.GetInt32(); set => m_Usage.Value = value; }
        public String CFOPCode { get => m_CFOPCode.GetString(); set => m_CFOPCode.Value = value; }
        public String CSTCode { get => m_CSTCode.GetString(); set => m_CSTCode.Value = value; }
        public String CSTfIPI { get => m_CSTfIPI.GetString(); set => m_CSTfIPI.Value = value; }
        public String CSTfPIS { get => m_CSTfPIS.GetString(); set => m_CSTfPIS.Value = value; }
        public String CSTfCOFINS { get => m_CSTfCOFINS.GetString(); set => m_CSTfCOFINS.Value = value; }
        public String TaxCode { get => m_TaxCode.GetString(); set => m_TaxCode.Value = value; }
        /// <summary>
        /// TaxOnly and WtLiable convert their one-character text through ToYesNo on read and
        /// ToYesNoString on write.
        /// </summary>
        public eYesNo TaxOnly { get => m_TaxOnly.GetString().ToYesNo(); set => m_TaxOnly.Value = value.ToYesNoString(); }
        public eYesNo WtLiable { get => m_WtLiable.GetString().ToYesNo(); set => m_WtLiable.Value = value.ToYesNoString(); }
        public String AcctCode { get => m_AcctCode.GetString(); set => m_AcctCode.Value = value; }
        public String OcrCode { get => m_OcrCode.GetString(); set => m_OcrCode.Value = value; }
        public String OcrCode2 { get => m_OcrCode2.GetString(); set => m_OcrCode2.Value = value; }
        public String OcrCode3 { get => m_OcrCode3.GetString(); set => m_OcrCode3.Value = value; }
        public String OcrCode4 { get => m_OcrCode4.GetString(); set => m_OcrCode4.Value = value; }
        public String OcrCode5 { get => m_OcrCode5.GetString(); set => m_OcrCode5.Value = value; }
        public String unitMsr { get => m_unitMsr.GetString(); set => m_unitMsr.Value = value; }
        /// <summary>
        /// A decimal factor, alongside the text unit name unitMsr and the UomEntry/UomCode pair.
        /// </summary>
        public Decimal NumPerMsr { get => m_NumPerMsr.GetDecimal(); set => m_NumPerMsr.Value = value; }
        public Int32 UomEntry { get => m_UomEntry.GetInt32(); set => m_UomEntry.Value = value; }
        public String UomCode { get => m_UomCode.GetString(); set => m_UomCode.Value = value; }
        public String TreeType { get => m_TreeType.GetString(); set => m_TreeType.Value = value; }
        public String SubCatNum { get => m_SubCatNum.GetString(); set => m_SubCatNum.Value = value; }
        public String CodeBars { get => m_CodeBars.GetString(); set => m_CodeBars.Value = value; }
        public String FreeTxt { get => m_FreeTxt.GetString(); set => m_FreeTxt.Value = value; }
        public String LegalText { get => m_LegalText.GetString(); set => m_LegalText.Value = value; }
        public Int32 SlpCode { get => m_SlpCode.GetInt32(); set => m_SlpCode.Value = value; }
        /// <summary>
        /// Read through GetDateTime, the only date accessor in these tables.
        /// </summary>
        public DateTime DocDate { get => m_DocDate.GetDateTime(); set => m_DocDate.Value = value; }
    }
}
