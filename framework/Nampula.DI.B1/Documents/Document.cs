/*
 * Maps one header row of a marketing-document table to typed properties and gives access to its
 * child rows. The table is chosen at construction: the parameterless constructor binds OINV, the
 * typed one binds "O" plus the suffix for the given object type, and the copy constructor keeps
 * the source's table. The Fill methods and the TaxExtension getter each build a child adapter with
 * this header's DBName and TableObjType and look rows up by DocEntry. DocEntry must therefore be
 * set, for example through GetByKey, before any of them runs. Child lists start empty, and each
 * Fill call replaces its list rather than appending to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nampula.DI.B1.Helpers;

namespace Nampula.DI.B1.Documents
{
    // cabeçalho de documento de marketing do SAP Business One (OINV, ORIN, ODLN, OPCH, ... : "O" + o sufixo do tipo) de um banco de empresa
    public class Document : DocumentTableAdapter
    {
        /// <summary>
        /// Public column names, usable in queries; each field member below takes its column name
        /// from here.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String DocNum = "DocNum";
            public static readonly String CANCELED = "CANCELED";
            public static readonly String DocStatus = "DocStatus";
            public static readonly String ObjType = "ObjType";
            public static readonly String DocDate = "DocDate";
            public static readonly String DocDueDate = "DocDueDate";
            public static readonly String TaxDate = "TaxDate";
            public static readonly String DocTime = "DocTime";
            public static readonly String CardCode = "CardCode";
            public static readonly String CardName = "CardName";
            public static readonly String NumAtCard = "NumAtCard";
            public static readonly String DocTotal = "DocTotal";
            public static readonly String NfeValue = "NfeValue";
            public static readonly String DiscSum = "DiscSum";
            public static readonly String DiscPrcnt = "DiscPrcnt";
            public static readonly String Comments = "Comments";
            public static readonly String JrnlMemo = "JrnlMemo";
            public static readonly String GroupNum = "GroupNum";
            public static readonly String PeyMethod = "PeyMethod";
            public static readonly String Installmnt = "Installmnt";
            public static readonly String SlpCode = "SlpCode";
            public static readonly String OwnerCode = "OwnerCode";
            public static readonly String Project = "Project";
            public static readonly String PayToCode = "PayToCode";
            public static readonly String ShipToCode = "ShipToCode";
            public static readonly String Serial = "Serial";
            public static readonly String SeriesStr = "SeriesStr";
            public static readonly String WeightUnit = "WeightUnit";
            public static readonly String SubStr = "SubStr";
            public static readonly String Model = "Model";
            public static readonly String SeqCode = "SeqCode";
            public static readonly String BPLId = "BPLId";
            public static readonly String isIns = "isIns";
            public static readonly String Header = "Header";
            public static readonly String Footer = "Footer";
            public static readonly String BPChCode = "BPChCode";
            public static readonly String BPChCntc = "BPChCntc";
        }

        /// <summary>
        /// Labels passed to each field constructor; they are private and are not the column names.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String DocNum = "Nº do Documento";
            public static readonly String CANCELED = "Cancelado";
            public static readonly String DocStatus = "Status";
            public static readonly String ObjType = "Tipo de Objeto";
            public static readonly String DocDate = "Data de Lançamento";
            public static readonly String DocDueDate = "Data de Vencimento";
            public static readonly String TaxDate = "Data do Documento";
            public static readonly String DocTime = "Hora";
            public static readonly String CardCode = "Código do Parceiro";
            public static readonly String CardName = "Nome do Parceiro";
            public static readonly String NumAtCard = "Nº de Referência";
            public static readonly String DocTotal = "Total do Documento";
            public static readonly String NfeValue = "Valor da Nota Fiscal";
            public static readonly String DiscSum = "Desconto";
            public static readonly String DiscPrcnt = "% de Desconto";
            public static readonly String Comments = "Observações";
            public static readonly String JrnlMemo = "Observações do Diário";
            public static readonly String GroupNum = "Condição de Pagamento";
            public static readonly String PeyMethod = "Forma de Pagamento";
            public static readonly String Installmnt = "Nº de Parcelas";
            public static readonly String SlpCode = "Vendedor";
            public static readonly String OwnerCode = "Proprietário";
            public static readonly String Project = "Projeto";
            public static readonly String PayToCode = "Endereço de Cobrança";
            public static readonly String ShipToCode = "Endereço de Entrega";
            public static readonly String Serial = "Nº da Nota Fiscal";
            public static readonly String SeriesStr = "Série";
            public static readonly String WeightUnit = "Unidade de Peso";
            public static readonly String SubStr = "Subsérie";
            public static readonly String Model = "Modelo";
            public static readonly String SeqCode = "Sequência";
            public static readonly String BPLId = "Filial";
            public static readonly String isIns = "Reserva";
            public static readonly String Header = "Cabeçalho";
            public static readonly String Footer = "Rodapé";
            public static readonly String BPChCode = "Parceiro Responsável";
            public static readonly String BPChCntc = "Contato do Parceiro Responsável";
        }

        /// <summary>
        /// DocEntry is the only field built with the longer constructor and a trailing true, and it
        /// is the value the Fill methods and TaxExtension use to find child rows.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_DocNum = new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, DbType.Int32);
        private readonly TableAdapterField m_CANCELED = new TableAdapterField(FieldsName.CANCELED, FieldsDescription.CANCELED, 1);
        /// <summary>
        /// DocStatus and CANCELED are both one-character codes, but only DocStatus is converted to
        /// an enum by its property; CANCELED stays raw text.
        /// </summary>
        private readonly TableAdapterField m_DocStatus = new TableAdapterField(FieldsName.DocStatus, FieldsDescription.DocStatus, 1);
        /// <summary>
        /// ObjType is declared as text of up to 20 characters even though its property exposes an
        /// enum; the property converts between the number and the text.
        /// </summary>
        private readonly TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType, 20);
        /// <summary>
        /// The three dates are read with GetDateTime while DocTime is a separate Int32 column read
        /// with GetInt32; combining a date with a time is left to the caller.
        /// </summary>
        private readonly TableAdapterField m_DocDate = new TableAdapterField(FieldsName.DocDate, FieldsDescription.DocDate, DbType.DateTime);
        private readonly TableAdapterField m_DocDueDate = new TableAdapterField(FieldsName.DocDueDate, FieldsDescription.DocDueDate, DbType.DateTime);
        private readonly TableAdapterField m_TaxDate = new TableAdapterField(FieldsName.TaxDate, FieldsDescription.TaxDate, DbType.DateTime);
        private readonly TableAdapterField m_DocTime = new TableAdapterField(FieldsName.DocTime, FieldsDescription.DocTime, DbType.Int32);
        private readonly TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, 15);
        private readonly TableAdapterField m_CardName = new TableAdapterField(FieldsName.CardName, FieldsDescription.CardName, 100);
        private readonly TableAdapterField m_NumAtCard = new TableAdapterField(FieldsName.NumAtCard, FieldsDescription.NumAtCard, 100);
        /// <summary>
        /// The totals, the discount sum and the discount percentage are typed Decimal.
        /// </summary>
        private readonly TableAdapterField m_DocTotal = new TableAdapterField(FieldsName.DocTotal, FieldsDescription.DocTotal, DbType.Decimal);
        private readonly TableAdapterField m_NfeValue = new TableAdapterField(FieldsName.NfeValue, FieldsDescription.NfeValue, DbType.Decimal);
        private readonly TableAdapterField m_DiscSum = new TableAdapterField(FieldsName.DiscSum, FieldsDescription.DiscSum, DbType.Decimal);
        private readonly TableAdapterField m_DiscPrcnt = new TableAdapterField(FieldsName.DiscPrcnt, FieldsDescription.DiscPrcnt, DbType.Decimal);
        private readonly TableAdapterField m_Comments = new TableAdapterField(FieldsName.Comments, FieldsDescription.Comments, 254);
        private readonly TableAdapterField m_JrnlMemo = new TableAdapterField(FieldsName.JrnlMemo, FieldsDescription.JrnlMemo, 50);
        private readonly TableAdapterField m_GroupNum = new TableAdapterField(FieldsName.GroupNum, FieldsDescription.GroupNum, DbType.Int32);
        private readonly TableAdapterField m_PeyMethod = new TableAdapterField(FieldsName.PeyMethod, FieldsDescription.PeyMethod, 15);
        private readonly TableAdapterField m_Installmnt = new TableAdapterField(FieldsName.Installmnt, FieldsDescription.Installmnt, DbType.Int32);
        private readonly TableAdapterField m_SlpCode = new TableAdapterField(FieldsName.SlpCode, FieldsDescription.SlpCode, DbType.Int32);
        private readonly TableAdapterField m_OwnerCode = new TableAdapterField(FieldsName.OwnerCode, FieldsDescription.OwnerCode, DbType.Int32);
        private readonly TableAdapterField m_Project = new TableAdapterField(FieldsName.Project, FieldsDescription.Project, 20);
        private readonly TableAdapterField m_PayToCode = new TableAdapterField(FieldsName.PayToCode, FieldsDescription.PayToCode, 50);
        private readonly TableAdapterField m_ShipToCode = new TableAdapterField(FieldsName.ShipToCode, FieldsDescription.ShipToCode, 50);
        private readonly TableAdapterField m_Serial = new TableAdapterField(FieldsName.Serial, FieldsDescription.Serial, DbType.Int32);
        private readonly TableAdapterField m_SeriesStr = new TableAdapterField(FieldsName.SeriesStr, FieldsDescription.SeriesStr, 3);
        /// <summary>
        /// WeightUnit is the only Int16 field, and its property reads it with GetInt16 to match.
        /// </summary>
        private readonly TableAdapterField m_WeightUnit = new TableAdapterField(FieldsName.WeightUnit, FieldsDescription.WeightUnit, DbType.Int16);
        private readonly TableAdapterField m_SubStr = new TableAdapterField(FieldsName.SubStr, FieldsDescription.SubStr, 3);
        private readonly TableAdapterField m_Model = new TableAdapterField(FieldsName.Model, FieldsDescription.Model, DbType.Int32);
        private readonly TableAdapterField m_SeqCode = new TableAdapterField(FieldsName.SeqCode, FieldsDescription.SeqCode, DbType.Int32);
        private readonly TableAdapterField m_BPLId = new TableAdapterField(FieldsName.BPLId, FieldsDescription.BPLId, DbType.Int32);
        private readonly TableAdapterField m_isIns = new TableAdapterField(FieldsName.isIns, FieldsDescription.isIns, 1);
        /// <summary>
        /// Header and Footer are the longest text fields, at 4000 characters each.
        /// </summary>
        private readonly TableAdapterField m_Header = new TableAdapterField(FieldsName.Header, FieldsDescription.Header, 4000);
        private readonly TableAdapterField m_Footer = new TableAdapterField(FieldsName.Footer, FieldsDescription.Footer, 4000);
        private readonly TableAdapterField m_BPChCode = new TableAdapterField(FieldsName.BPChCode, FieldsDescription.BPChCode, 15);
        private readonly TableAdapterField m_BPChCntc = new TableAdapterField(FieldsName.BPChCntc, FieldsDescription.BPChCntc, DbType.Int32);

        /// <summary>
        /// Cache behind TaxExtension; it stays null until the getter, FillTaxExtension or the
        /// setter fills it.
        /// </summary>
        private DocumentTaxExtension m_TaxExtension;

        /// <summary>
        /// Binds OINV and leaves ObjType unset, so TableObjType then returns whatever ObjType holds
        /// after a read or an assignment.
        /// </summary>
        public Document() : base("OINV")
        { }

        /// <summary>
        /// The table name is "O" followed by the suffix DocumentObjectType returns for pObjType, so
        /// the adapter works on that type's header table in database pDBName.
        /// </summary>
        public Document(string pDBName, eDocumentObjectType pObjType) : base(pDBName, "O" + DocumentObjectType.GetTableNameSufix(pObjType))
        {
            // Also stores the type in the ObjType column, so TableObjType and the child adapters
            // built from it match the chosen table.
            ObjType = pObjType;
        }

        public Document(Document pDocument) : this()
        {
            // CopyBy runs while the adapter is still bound to OINV by this().
            CopyBy(pDocument);
            // Taking the source's table name afterwards keeps a copy of an ODRF header on ODRF, so
            // its TableObjType and its children resolve the same way as the source's.
            TableName = pDocument.TableName;
        }

        /// <summary>
        /// Child lists start empty rather than null, so callers can iterate before any Fill call;
        /// each Fill method assigns a fresh list in place of the current one.
        /// </summary>
        public List<Line> Lines { get; set; } = new List<Line>();
        public List<Installment> Installments { get; set; } = new List<Installment>();
        public List<DocumentAdditionalExpenses> Expenses { get; set; } = new List<DocumentAdditionalExpenses>();
        public List<DocumentDownPaymentsToDraw> DownPaymentsToDraw { get; set; } = new List<DocumentDownPaymentsToDraw>();
        public List<DocumentReferenceInformation> DocumentRefenceList { get; set; } = new List<DocumentReferenceInformation>();

        // a extensão fiscal (INV12) de um documento lido do banco é lida no primeiro uso
        public DocumentTaxExtension TaxExtension
        {
            // There are three cases: a cached value is returned as is; a new, unsaved header gets
            // a fresh extension without a database read; otherwise FillTaxExtension reads it once
            // and caches it.
            get
            {
                // For a new record the extension copies DocEntry at this moment, and a later
                // change to DocEntry does not reach the cached extension.
                if (m_TaxExtension == null && StateRecord == eState.New)
                    m_TaxExtension = new DocumentTaxExtension(DBName, TableObjType) { DocEntry = DocEntry };
                else if (m_TaxExtension == null)
                    FillTaxExtension();
                return m_TaxExtension;
            }
            // Assigning replaces the cache; assigning null makes the next get build or read the
            // extension again.
            set { m_TaxExtension = value; }
        }

        /// <summary>
        /// When the header sits on ODRF, child adapters are built for oDrafts whatever ObjType
        /// holds; on any other table ObjType itself decides, so on the OINV default the result
        /// depends on the ObjType value that was read or set.
        /// </summary>
        internal eDocumentObjectType TableObjType => TableName == "ODRF" ? eDocumentObjectType.oDrafts : ObjType;

        // lê as linhas do documento; pFillLineDetails também lê os impostos, impostos retidos e despesas de cada linha
        public void FillLines(bool pFillLineDetails = false)
        {
            // Built with this header's DBName and TableObjType and looked up through the line's
            // DocEntry column, so DocEntry must already be set; the list is replaced before any
            // details are read.
            Lines = B1Helper.GetChildren(new Line(DBName, TableObjType), Line.FieldsName.DocEntry, DocEntry, Line.FieldsName.LineNum);
            // FillDetails is called on each line in turn, after the new list is in place.
            if (pFillLineDetails)
                Lines.ForEach(c => c.FillDetails());
        }

        /// <summary>
        /// Assigns DocEntry and then returns the result of the parameterless GetByKey; the Fill
        /// methods and TaxExtension later use the same DocEntry.
        /// </summary>
        public bool GetByKey(Int32 pDocEntry)
        {
            DocEntry = pDocEntry;
            return GetByKey();
        }

        public void FillInstallments()
        {
            // Installments are looked up by DocEntry through an adapter built for TableObjType, so
            // the installment table follows the header's table type, oDrafts included.
            Installments = B1Helper.GetChildren<Installment>(new Installment(DBName, TableObjType), Installment.FieldsName.DocEntry, DocEntry, Installment.FieldsName.InstlmntID);
        }

        public void FillExpenses()
        {
            // Follows the same pattern as FillInstallments, for the header's additional expenses.
            Expenses = B1Helper.GetChildren<DocumentAdditionalExpenses>(new DocumentAdditionalExpenses(DBName, TableObjType), DocumentAdditionalExpenses.FieldsName.DocEntry, DocEntry, DocumentAdditionalExpenses.FieldsName.LineNum);
        }

        public void FillTaxExtension()
        {
            // The extension is built for TableObjType and given this header's DocEntry before the
            // read.
            var extension = new DocumentTaxExtension(DBName, TableObjType) { DocEntry = DocEntry };
            // When no row exists, DocEntry is assigned again so the returned extension still
            // carries this header's DocEntry.
            if (!extension.GetByKey())
                extension.DocEntry = DocEntry;
            // The result is cached whether or not the read found a row, so a missing extension
            // does not cause a new read on every TaxExtension access.
            m_TaxExtension = extension;
        }

        public void FillDocumentReferenceList()
        {
            // Uses the same lookup pattern as the other Fill methods and replaces
            // DocumentRefenceList with the reference rows for this DocEntry.
            DocumentRefenceList = B1Helper.GetChildren<DocumentReferenceInformation>(new DocumentReferenceInformation(DBName, TableObjType), DocumentReferenceInformation.FieldsName.DocEntry, DocEntry, DocumentReferenceInformation.FieldsName.LineNum);
        }

        /// <summary>
        /// Every property forwards to its field: getters convert with the matching Get method and
        /// setters assign Value.
        /// </summary>
        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 DocNum { get => m_DocNum.GetInt32(); set => m_DocNum.Value = value; }
        public String CANCELED { get => m_CANCELED.GetString(); set => m_CANCELED.Value = value; }
        public eDocStatus DocStatus { get => m_DocStatus.GetString().ToeDocStatus(); set => m_DocStatus.Value = value.ToCode(); }
        /// <summary>
        /// The enum's numeric value is written as decimal text, so a member whose value is n is
        /// stored as the text of n, and it is read back with GetInt32 and cast; a number that no
        /// member defines still casts without error.
        /// </summary>
        public eDocumentObjectType ObjType { get => (eDocumentObjectType)m_ObjType.GetInt32(); set => m_ObjType.Value = ((Int32)value).ToString(); }
        public DateTime DocDate { get => m_DocDate.GetDateTime(); set => m_DocDate.Value = value; }
        public DateTime DocDueDate { get => m_DocDueDate.GetDateTime(); set => m_DocDueDate.Value = value; }
        public DateTime TaxDate { get => m_TaxDate.GetDateTime(); set => m_TaxDate.Value = value; }
        public Int32 DocTime { get => m_DocTime.GetInt32(); set => m_DocTime.Value = value; }
        public String CardCode { get => m_CardCode.GetString(); set => m_CardCode.Value = value; }
        public String CardName { get => m_CardName.GetString(); set => m_CardName.Value = value; }
        public String NumAtCard { get => m_NumAtCard.GetString(); set => m_NumAtCard.Value = value; }
        public Decimal DocTotal { get => m_DocTotal.GetDecimal(); set => m_DocTotal.Value = value; }
        public Decimal NfeValue { get => m_NfeValue.GetDecimal(); set => m_NfeValue.Value = value; }
        public Decimal DiscSum { get => m_DiscSum.GetDecimal(); set => m_DiscSum.Value = value; }
        public Decimal DiscPrcnt { get => m_DiscPrcnt.GetDecimal(); set => m_DiscPrcnt.Value = value; }
        public String Comments { get => m_Comments.GetString(); set => m_Comments.Value = value; }
        public String JrnlMemo { get => m_JrnlMemo.GetString(); set => m_JrnlMemo.Value = value; }
        public Int32 GroupNum { get => m_GroupNum.GetInt32(); set => m_GroupNum.Value = value; }
        public String PeyMethod { get => m_PeyMethod.GetString(); set => m_PeyMethod.Value = value; }
        public Int32 Installmnt { get => m_Installmnt.GetInt32(); set => m_Installmnt.Value = value; }
        public Int32 SlpCode { get => m_SlpCode.GetInt32(); set => m_SlpCode.Value = value; }
        public Int32 OwnerCode { get => m_OwnerCode.GetInt32(); set => m_OwnerCode.Value = value; }
        public String Project { get => m_Project.GetString(); set => m_Project.Value = value; }
        public String PayToCode { get => m_PayToCode.GetString(); set => m_PayToCode.Value = value; }
        public String ShipToCode { get => m_ShipToCode.GetString(); set => m_ShipToCode.Value = value; }
        public Int32 Serial { get => m_Serial.GetInt32(); set => m_Serial.Value = value; }
        public String SeriesStr { get => m_SeriesStr.GetString(); set => m_SeriesStr.Value = value; }
        public short WeightUnit { get => m_WeightUnit.GetInt16(); set => m_WeightUnit.Value = value; }
        public String SubStr { get => m_SubStr.GetString(); set => m_SubStr.Value = value; }
        /// <summary>
        /// Model is stored as the enum's Int32 value and cast back on read, unlike ObjType, which
        /// goes through text.
        /// </summary>
        public eDocumentModelID Model { get => (eDocumentModelID)m_Model.GetInt32(); set => m_Model.Value = (Int32)value; }
        public Int32 SeqCode { get => m_SeqCode.GetInt32(); set => m_SeqCode.Value = value; }
        public Int32 BPLId { get => m_BPLId.GetInt32(); set => m_BPLId.Value = value; }
        /// <summary>
        /// isIns uses the same yes/no conversion as BusinessPartnerContact.Active.
        /// </summary>
        public eYesNo isIns { get => m_isIns.GetString().ToYesNo(); set => m_isIns.Value = value.ToYesNoString(); }
        public String Header { get => m_Header.GetString(); set => m_Header.Value = value; }
        public String Footer { get => m_Footer.GetString(); set => m_Footer.Value = value; }
        public String BPChCode { get => m_BPChCode.GetString(); set => m_BPChCode.Value = value; }
        public Int32 BPChCntc { get => m_BPChCntc.GetInt32(); set => m_BPChCntc.Value = value; }
    }
}
