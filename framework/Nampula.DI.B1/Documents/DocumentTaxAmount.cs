/*
 * Maps one row of the tax-amount table, named from the document type's suffix plus "4", to typed
 * properties backed by private TableAdapterField objects. Each row holds one tax of a document
 * line: its codes, rate, base and amount, flags kept as single text values, and five decimal
 * columns with U_ names. Besides the empty and type-based constructors, a copy constructor builds
 * a fresh adapter and hands the source to CopyBy.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Documents
{
    // impostos de uma linha de documento (INV4, ...: sufixo + "4")
    public class DocumentTaxAmount : DocumentTableAdapter
    {
        /// <summary>
        /// FieldsName is public, and its strings are the column names given to each field;
        /// FieldsDescription is private and supplies only the label argument.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String DocEntry = "DocEntry";
            public static readonly String LineNum = "LineNum";
            /// <summary>
            /// The column name starts with a lower-case letter, and the property below keeps that
            /// spelling.
            /// </summary>
            public static readonly String staType = "staType";
            public static readonly String RelateType = "RelateType";
            public static readonly String StaCode = "StaCode";
            public static readonly String StcCode = "StcCode";
            public static readonly String TaxRate = "TaxRate";
            public static readonly String TaxSum = "TaxSum";
            public static readonly String BaseSum = "BaseSum";
            public static readonly String NonDdctPrc = "NonDdctPrc";
            public static readonly String TaxInPrice = "TaxInPrice";
            public static readonly String Exempt = "Exempt";
            public static readonly String U_Base = "U_Base";
            public static readonly String U_Lucro = "U_Lucro";
            public static readonly String U_Reducao1 = "U_Reducao1";
            public static readonly String U_ReduICMS = "U_ReduICMS";
            public static readonly String U_PrecoMin = "U_PrecoMin";
        }

        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String LineNum = "Nº da Linha";
            public static readonly String staType = "Tipo de Imposto";
            public static readonly String RelateType = "Relacionado a";
            public static readonly String StaCode = "Código do Imposto";
            public static readonly String StcCode = "Código de Imposto";
            public static readonly String TaxRate = "Alíquota";
            public static readonly String TaxSum = "Valor do Imposto";
            public static readonly String BaseSum = "Base de Cálculo";
            public static readonly String NonDdctPrc = "% Não Dedutível";
            public static readonly String TaxInPrice = "Incluído no Preço";
            public static readonly String Exempt = "Isento";
            public static readonly String U_Base = "Base do ICMS ST";
            public static readonly String U_Lucro = "MVA do ICMS ST";
            public static readonly String U_Reducao1 = "Redução da Base do ICMS ST";
            public static readonly String U_ReduICMS = "Redução da Base do ICMS";
            public static readonly String U_PrecoMin = "Pauta (Preço Mínimo)";
        }

        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_LineNum = new TableAdapterField(FieldsName.LineNum, FieldsDescription.LineNum, DbType.Int32, 11, 0, true);
        /// <summary>
        /// staType gets the extra arguments 11, 0 and true alongside DocEntry and LineNum. That
        /// makes a third field built this way, which no other adapter here has.
        /// </summary>
        private readonly TableAdapterField m_staType = new TableAdapterField(FieldsName.staType, FieldsDescription.staType, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_RelateType = new TableAdapterField(FieldsName.RelateType, FieldsDescription.RelateType, DbType.Int32);
        private readonly TableAdapterField m_StaCode = new TableAdapterField(FieldsName.StaCode, FieldsDescription.StaCode, 8);
        private readonly TableAdapterField m_StcCode = new TableAdapterField(FieldsName.StcCode, FieldsDescription.StcCode, 8);
        /// <summary>
        /// This class does not compute TaxSum from BaseSum and TaxRate; each decimal is stored
        /// exactly as given.
        /// </summary>
        private readonly TableAdapterField m_TaxRate = new TableAdapterField(FieldsName.TaxRate, FieldsDescription.TaxRate, DbType.Decimal);
        private readonly TableAdapterField m_TaxSum = new TableAdapterField(FieldsName.TaxSum, FieldsDescription.TaxSum, DbType.Decimal);
        private readonly TableAdapterField m_BaseSum = new TableAdapterField(FieldsName.BaseSum, FieldsDescription.BaseSum, DbType.Decimal);
        private readonly TableAdapterField m_NonDdctPrc = new TableAdapterField(FieldsName.NonDdctPrc, FieldsDescription.NonDdctPrc, DbType.Decimal);
        /// <summary>
        /// TaxInPrice and Exempt are one-character text values read with GetString. No conversion
        /// to a boolean happens here, so callers compare the text.
        /// </summary>
        private readonly TableAdapterField m_TaxInPrice = new TableAdapterField(FieldsName.TaxInPrice, FieldsDescription.TaxInPrice, 1);
        private readonly TableAdapterField m_Exempt = new TableAdapterField(FieldsName.Exempt, FieldsDescription.Exempt, 1);
        /// <summary>
        /// The U_ columns are read and written as decimals just like the standard ones; the adapter
        /// gives them no special handling.
        /// </summary>
        private readonly TableAdapterField m_U_Base = new TableAdapterField(FieldsName.U_Base, FieldsDescription.U_Base, DbType.Decimal);
        private readonly TableAdapterField m_U_Lucro = new TableAdapterField(FieldsName.U_Lucro, FieldsDescription.U_Lucro, DbType.Decimal);
        private readonly TableAdapterField m_U_Reducao1 = new TableAdapterField(FieldsName.U_Reducao1, FieldsDescription.U_Reducao1, DbType.Decimal);
        private readonly TableAdapterField m_U_ReduICMS = new TableAdapterField(FieldsName.U_ReduICMS, FieldsDescription.U_ReduICMS, DbType.Decimal);
        private readonly TableAdapterField m_U_PrecoMin = new TableAdapterField(FieldsName.U_PrecoMin, FieldsDescription.U_PrecoMin, DbType.Decimal);

        /// <summary>
        /// The parameterless form points at the fixed name "INV4".
        /// </summary>
        public DocumentTaxAmount() : base("INV4")
        { }

        /// <summary>
        /// The base class builds the name as suffix plus "4", for example "PCH4" for a
        /// purchase-invoice type, or "4" alone for an unmapped type.
        /// </summary>
        public DocumentTaxAmount(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "4")
        { }

        /// <summary>
        /// Runs the parameterless constructor first, so every field object exists and the name is
        /// "INV4" before CopyBy receives pSource.
        /// </summary>
        public DocumentTaxAmount(DocumentTaxAmount pSource) : this()
        {
            CopyBy(pSource);
        }

        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public Int32 LineNum { get => m_LineNum.GetInt32(); set => m_LineNum.Value = value; }
        public Int32 staType { get => m_staType.GetInt32(); set => m_staType.Value = value; }
        /// <summary>
        /// RelateType is stored as its Int32 value; the getter casts back without checking the
        /// number against RelationTypeEnum's members.
        /// </summary>
        public RelationTypeEnum RelateType { get => (RelationTypeEnum)m_RelateType.GetInt32(); set => m_RelateType.Value = (Int32)value; }
        public String StaCode { get => m_StaCode.GetString(); set => m_StaCode.Value = value; }
        public String StcCode { get => m_StcCode.GetString(); set => m_StcCode.Value = value; }
        public Decimal TaxRate { get => m_TaxRate.GetDecimal(); set => m_TaxRate.Value = value; }
        public Decimal TaxSum { get => m_TaxSum.GetDecimal(); set => m_TaxSum.Value = value; }
        public Decimal BaseSum { get => m_BaseSum.GetDecimal(); set => m_BaseSum.Value = value; }
        public Decimal NonDdctPrc { get => m_NonDdctPrc.GetDecimal(); set => m_NonDdctPrc.Value = value; }
        public String TaxInPrice { get => m_TaxInPrice.GetString(); set => m_TaxInPrice.Value = value; }
        public String Exempt { get => m_Exempt.GetString(); set => m_Exempt.Value = value; }
        public Decimal U_Base { get => m_U_Base.GetDecimal(); set => m_U_Base.Value = value; }
        public Decimal U_Lucro { get => m_U_Lucro.GetDecimal(); set => m_U_Lucro.Value = value; }
        public Decimal U_Reducao1 { get => m_U_Reducao1.GetDecimal(); set => m_U_Reducao1.Value = value; }
        /// <summary>
        /// U_ReduICMS and U_Reducao1 are separate columns: the first is labelled for the ICMS base,
        /// the second for the ICMS ST base.
        /// </summary>
        public Decimal U_ReduICMS { get => m_U_ReduICMS.GetDecimal(); set => m_U_ReduICMS.Value = value; }
        public Decimal U_PrecoMin { get => m_U_PrecoMin.GetDecimal(); set => m_U_PrecoMin.Value = value; }
    }
}
