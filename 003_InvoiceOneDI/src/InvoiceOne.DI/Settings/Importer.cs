/*
 * Maps an import record and its addition rows onto two tables through the TableAdapter base.
 * Importer holds header values with columns for company, object type, document entry and line, and
 * ImporterAddition holds the addition lines, which point back to the header through ImporterId.
 * The Importer constructor attaches base-class events so the children follow the header. After a
 * select, Additions is reloaded from the child table by the header's Id. After an add or update,
 * each child gets that Id and is saved through SaveLines, and before a remove, each child is
 * marked for removal and saved first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Header row of the Importer table; Additions is not a column but is kept in step with the
    /// ImporterAddition table by the event handlers at the end of the class.
    /// </summary>
    public class Importer : TableAdapter
    {
        /// <summary>
        /// Table name passed to the base constructor.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "Importer";
        }

        /// <summary>
        /// Column names, each handed as the first argument when the matching field below is built,
        /// so changing one changes the name that field maps to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ObjType = "ObjType";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string LineNum = "LineNum";
            public static readonly string DocNum = "DocNum";
            public static readonly string DateRecord = "DateRecord";
            public static readonly string Place = "Place";
            public static readonly string PlaceState = "PlaceState";
            public static readonly string DateClearance = "DateClearance";
            public static readonly string ExporterCode = "ExporterCode";
            public static readonly string IofValue = "IofValue";
            public static readonly string TransportVia = "TransportVia";
            public static readonly string AfrmmValue = "AfrmmValue";
            public static readonly string IntermediationType = "IntermediationType";
            public static readonly string CnpjBuyer = "CnpjBuyer";
            public static readonly string StateBuyer = "StateBuyer";
            public static readonly string TipoImportacao = "TipoImportacao";
            public static readonly string PossuiDire = "PossuiDire";
            public static readonly string EntradaDfe = "EntradaDfe";
        }

        /// <summary>
        /// Portuguese captions paired with each column name when the fields are built.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string CompanyId = "Empresa";
            public static readonly string ObjType = "Tipo de Objeto";
            public static readonly string DocEntry = "N° do Documento";
            public static readonly string LineNum = "Linha do Documento";
            public static readonly string DocNum = "N° da DI";
            public static readonly string DateRecord = "Data da DI";
            public static readonly string Place = "Local do Desembaraço";
            public static readonly string PlaceState = "Estado do Desembaraço";
            public static readonly string DateClearance = "Data do Desembaraço Aduaneiro";
            public static readonly string ExporterCode = "Código do Exportador";
            public static readonly string IofValue = "Valor de IOF";
            public static readonly string TransportVia = "Via de Transporte";
            public static readonly string AfrmmValue = "Valor da AFRMM";
            public static readonly string IntermediationType = "Tipo de Intermédio";
            public static readonly string CnpjBuyer = "CNPJ do adquirente";
            public static readonly string StateBuyer = "UF do adquirente";
            public static readonly string TipoImportacao = "Documento de Importação";
            public static readonly string PossuiDire = "Declaração de Importação de Remessa Expressa";
            public static readonly string EntradaDfe = "Entrada via DF-e";
        }

        /// <summary>
        /// Id is the only field in this class built with the extra numeric and boolean arguments;
        /// its value is what the select and save handlers use to link the addition rows.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11,
            0, true, true);

        private TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId,
            DbType.Int32);

        private TableAdapterField m_ObjType = new TableAdapterField(FieldsName.ObjType, FieldsDescription.ObjType,
            DbType.Int32);

        private TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry,
            DbType.Int32);

        private TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum,
            DbType.Int32);

        /// <summary>
        /// String columns such as this one are built with a number in place of a DbType, and their
        /// properties read them back with GetString.
        /// </summary>
        private TableAdapterField m_DocNum =
            new TableAdapterField(FieldsName.DocNum, FieldsDescription.DocNum, 20);

        private TableAdapterField m_DateRecord = new TableAdapterField(FieldsName.DateRecord,
            FieldsDescription.DateRecord,
            DbType.DateTime);

        private TableAdapterField m_Place = new TableAdapterField(FieldsName.Place, FieldsDescription.Place, 60);

        private TableAdapterField m_PlaceState =
            new TableAdapterField(FieldsName.PlaceState, FieldsDescription.PlaceState, 2);

        private TableAdapterField m_DateClearance = new TableAdapterField(FieldsName.DateClearance,
            FieldsDescription.DateClearance,
            DbType.DateTime);

        private TableAdapterField m_ExporterCode = new TableAdapterField(FieldsName.ExporterCode,
            FieldsDescription.ExporterCode,
            60);

        private TableAdapterField m_IofValue =
            new TableAdapterField(FieldsName.IofValue, FieldsDescription.IofValue, DbType.Decimal);

        private TableAdapterField m_TransportVia = new TableAdapterField(FieldsName.TransportVia,
            FieldsDescription.TransportVia,
            DbType.Int32);

        private TableAdapterField m_AfrmmValue =
            new TableAdapterField(FieldsName.AfrmmValue, FieldsDescription.AfrmmValue, DbType.Decimal);

        private TableAdapterField m_IntermediationType = new TableAdapterField(FieldsName.IntermediationType,
            FieldsDescription.IntermediationType, DbType.Int32);

        private TableAdapterField m_CnpjBuyer =
            new TableAdapterField(FieldsName.CnpjBuyer, FieldsDescription.CnpjBuyer, 18);

        private TableAdapterField m_StateBuyer = new TableAdapterField(FieldsName.StateBuyer,
            FieldsDescription.StateBuyer,
            2);

        private TableAdapterField m_TipoImportacao = new TableAdapterField(FieldsName.TipoImportacao,
            FieldsDescription.TipoImportacao, DbType.Int32);

        private TableAdapterField m_PossuiDire =
            new TableAdapterField(FieldsName.PossuiDire, FieldsDescription.PossuiDire, DbType.Int32);

        /// <summary>
        /// EntradaDfe is the only Boolean column in this class and is read back with GetBool.
        /// </summary>
        private TableAdapterField m_EntradaDfe = new TableAdapterField(FieldsName.EntradaDfe,
            FieldsDescription.EntradaDfe,
            DbType.Boolean);

        /// <summary>
        /// Creates an empty header with an empty Additions list and attaches the handlers; the same
        /// handler serves both add and update, so both paths save the children the same way.
        /// </summary>
        public Importer() : base(Definition.TableName, false)
        {
            Additions = new List<ImporterAddition>();
            OnAfterAdd += Importer_OnAfterSave;
            OnAfterUpdate += Importer_OnAfterSave;
            OnAfterSelect += Importer_OnAfterSelect;
            OnBeforeRemove += Importer_OnBeforeRemove;
        }

        /// <summary>
        /// Copies the header values with CopyBy, then builds a new ImporterAddition for each source
        /// addition, so the copy's list and its items are separate objects from the source's; the
        /// source's Additions must not be null.
        /// </summary>
        public Importer(Importer pInvoiceImport) : this()
        {
            CopyBy(pInvoiceImport);
            pInvoiceImport.Additions.ForEach(c => Additions.Add(new ImporterAddition(c)));
        }

        /// <summary>
        /// Key the handlers read to fill ImporterId on the additions and to filter them on select.
        /// </summary>
        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int CompanyId
        {
            get => m_CompanyId.GetInt32();
            set => m_CompanyId.Value = value;
        }

        public int ObjType
        {
            get => m_ObjType.GetInt32();
            set => m_ObjType.Value = value;
        }

        /// <summary>
        /// Enum view of ObjType; both directions go through conversion helpers and change the same
        /// stored integer as ObjType.
        /// </summary>
        public eDocumentObjectType ObjTypeEnum
        {
            get => ObjType.ToDocumentObjectTypeEnum();
            set => ObjType = value.To<int>();
        }

        public int DocEntry
        {
            get => m_DocEntry.GetInt32();
            set => m_DocEntry.Value = value;
        }

        public int LineNum
        {
            get => m_LineNum.GetInt32();
            set => m_LineNum.Value = value;
        }

        public string DocNum
        {
            get => m_DocNum.GetString();
            set => m_DocNum.Value = value;
        }

        public DateTime DateRecord
        {
            get => m_DateRecord.GetDateTime();
            set => m_DateRecord.Value = value;
        }

        public string Place
        {
            get => m_Place.GetString();
            set => m_Place.Value = value;
        }

        public string PlaceState
        {
            get => m_PlaceState.GetString();
            set => m_PlaceState.Value = value;
        }

        public DateTime DateClearance
        {
            get => m_DateClearance.GetDateTime();
            set => m_DateClearance.Value = value;
        }

        public string ExporterCode
        {
            get => m_ExporterCode.GetString();
            set => m_ExporterCode.Value = value;
        }

        public decimal IofValue
        {
            get => m_IofValue.GetDecimal();
            set => m_IofValue.Value = value;
        }

        public int TransportVia
        {
            get => m_TransportVia.GetInt32();
            set => m_TransportVia.Value = value;
        }

        /// <summary>
        /// Plain cast of the stored integer: a value with no named ViaDeTransporteEnum member comes
        /// back as an unnamed enum value rather than failing.
        /// </summary>
        public ViaDeTransporteEnum TransportViaEnum
        {
            get => (ViaDeTransporteEnum) TransportVia;
            set => TransportVia = value.To<int>();
        }

        public decimal AfrmmValue
        {
            get => m_AfrmmValue.GetDecimal();
            set => m_AfrmmValue.Value = value;
        }

        public int IntermediationType
        {
            get => m_IntermediationType.GetInt32();
            set => m_IntermediationType.Value = value;
        }

        /// <summary>
        /// Same cast pattern as TransportViaEnum, over the IntermediationType column.
        /// </summary>
        public TipoDeIntermedioEnum IntermediationTypeEnum
        {
            get => (TipoDeIntermedioEnum) IntermediationType;
            set => IntermediationType = value.To<int>();
        }

        public string CnpjBuyer
        {
            get => m_CnpjBuyer.GetString();
            set => m_CnpjBuyer.Value = value;
        }

        public string StateBuyer
        {
            get => m_StateBuyer.GetString();
            set => m_StateBuyer.Value = value;
        }

        public int TipoImportacao
        {
            get => m_TipoImportacao.GetInt32();
            set => m_TipoImportacao.Value = value;
        }

        /// <summary>
        /// Enum view of the TipoImportacao column; the property name differs from the column it
        /// maps to.
        /// </summary>
        public TipoDocumentoImportacaoEnum TipoDocumentoImportacaoEnum
        {
            get => (TipoDocumentoImportacaoEnum) TipoImportacao;
            set => TipoImportacao = value.To<int>();
        }

        public int PossuiDire
        {
            get => m_PossuiDire.GetInt32();
            set => m_PossuiDire.Value = value;
        }

        /// <summary>
        /// Enum view of the PossuiDire column, which is stored as an integer, not as a boolean.
        /// </summary>
        public TipoDireEnum TipoDireEnum
        {
            get => (TipoDireEnum) PossuiDire;
            set => PossuiDire = value.To<int>();
        }

        public bool EntradaDfe
        {
            get => m_EntradaDfe.GetBool();
            set => m_EntradaDfe.Value = value;
        }

        /// <summary>
        /// Child rows, starting empty and replaced wholesale on every select; the save handler
        /// calls ForEach on this list, so it must not be set to null.
        /// </summary>
        public List<ImporterAddition> Additions { get; set; }

        /// <summary>
        /// Runs before the header row is removed: every addition is marked with eState.Remove and
        /// passed to SaveLines, so the child rows are processed ahead of the header their
        /// ImporterId refers to.
        /// </summary>
        private void Importer_OnBeforeRemove(object Sender, TableAdapterEventArgs e)
        {
            Additions.SetState(eState.Remove);

            SaveLines(Additions);
        }

        /// <summary>
        /// Reloads the children after a select by matching ImporterId to this header's Id. For
        /// example, Id 7 loads every ImporterAddition row whose ImporterId is 7, and any additions
        /// held in memory before the select are dropped.
        /// </summary>
        private void Importer_OnAfterSelect(object Sender, TableAdapterEventArgs e)
        {
            Additions = DBInvOne.GetAll<ImporterAddition>(
                new KeyValuePair<string, object>(ImporterAddition.FieldsName.ImporterId, Id));
        }

        /// <summary>
        /// Runs after the header is added or updated, so Id holds the header's value at that point.
        /// Each addition gets that Id, for example 42, before SaveLines writes them, which keeps
        /// new children linked to the header they were added to.
        /// </summary>
        private void Importer_OnAfterSave(object Sender, TableAdapterEventArgs e)
        {
            Additions.ForEach(c => c.ImporterId = Id);

            SaveLines(Additions);
        }
    }

    /// <summary>
    /// One addition line belonging to an Importer header through ImporterId; it has no handlers of
    /// its own and is loaded, saved and removed by the header's handlers.
    /// </summary>
    public class ImporterAddition : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "ImporterAddition";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string ImporterId = "ImporterId";
            public static readonly string Number = "Number";
            public static readonly string NumberSeq = "NumberSeq";
            public static readonly string SuppCode = "SuppCode";
            public static readonly string Discount = "Discount";
            public static readonly string PurchaseId = "PurchaseId";
            public static readonly string ItemId = "ItemId";
            public static readonly string nDraw = "nDraw";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string ImporterId = "Id da Importação";
            public static readonly string Number = "N° da Adição";
            public static readonly string NumberSeq = "N° Seq. Item da Adição";
            public static readonly string SuppCode = "Código do Fabricante";
            public static readonly string Discount = "Desconto do Fabricante";
            public static readonly string PurchaseId = "N° do Pedido de Compra";
            public static readonly string ItemId = "N° do Item do Pedido de Compra";
            public static readonly string nDraw = "Número do ato concessório de Drawback";
        }

        /// <summary>
        /// Own key of the addition row, built with the same arguments as the header's Id field.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11,
            0, true, true);

        /// <summary>
        /// Link to Importer.Id; the header overwrites it on each add or update, so a value set here
        /// by hand is replaced.
        /// </summary>
        private TableAdapterField m_ImporterId = new TableAdapterField(FieldsName.ImporterId,
            FieldsDescription.ImporterId,
            DbType.Int32);

        private TableAdapterField m_Number = new TableAdapterField(FieldsName.Number, FieldsDescription.Number,
            DbType.Int32);

        private TableAdapterField m_NumberSeq = new TableAdapterField(FieldsName.NumberSeq,
            FieldsDescription.NumberSeq,
            DbType.Int32);

        private TableAdapterField m_SuppCode =
            new TableAdapterField(FieldsName.SuppCode, FieldsDescription.SuppCode, 60);

        private TableAdapterField m_Discount = new TableAdapterField(FieldsName.Discount, FieldsDescription.Discount,
            DbType.Decimal);

        private TableAdapterField m_PurchaseId =
            new TableAdapterField(FieldsName.PurchaseId, FieldsDescription.PurchaseId, 15);

        /// <summary>
        /// PurchaseId and ItemId are string columns read with GetString, unlike the integer Number
        /// and NumberSeq.
        /// </summary>
        private TableAdapterField m_ItemId = new TableAdapterField(FieldsName.ItemId, FieldsDescription.ItemId, 6);

        private TableAdapterField m_nDraw = new TableAdapterField(FieldsName.nDraw, FieldsDescription.nDraw, 20);

        public ImporterAddition() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Copies another addition's field values through CopyBy; the Importer copy constructor
        /// calls this for each item in its source list.
        /// </summary>
        public ImporterAddition(ImporterAddition pInvoiceImportAddition) : this()
        {
            CopyBy(pInvoiceImportAddition);
        }

        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int ImporterId
        {
            get => m_ImporterId.GetInt32();
            set => m_ImporterId.Value = value;
        }

        public int Number
        {
            get => m_Number.GetInt32();
            set => m_Number.Value = value;
        }

        public int NumberSeq
        {
            get => m_NumberSeq.GetInt32();
            set => m_NumberSeq.Value = value;
        }

        public string SuppCode
        {
            get => m_SuppCode.GetString();
            set => m_SuppCode.Value = value;
        }

        public decimal Discount
        {
            get => m_Discount.GetDecimal();
            set => m_Discount.Value = value;
        }

        public string PurchaseId
        {
            get => m_PurchaseId.GetString();
            set => m_PurchaseId.Value = value;
        }

        public string ItemId
        {
            get => m_ItemId.GetString();
            set => m_ItemId.Value = value;
        }

        public string nDraw
        {
            get => m_nDraw.GetString();
            set => m_nDraw.Value = value;
        }
    }
}
