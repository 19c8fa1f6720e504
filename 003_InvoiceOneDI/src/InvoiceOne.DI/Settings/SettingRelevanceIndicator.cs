/*
 * Persists per-company item settings in the SettingRelevanceIndicator table, using the same
 * TableAdapter field pattern, and adds validation that runs before a row is inserted or updated.
 * The constructor hooks one handler to both OnBeforeAdd and OnBeforeUpdate, so new and existing
 * rows follow the same rules, and a failing rule throws an exception out of the handler. Every
 * property reads and writes its own TableAdapterField. The validator therefore sees whatever
 * values were set before the save, including values brought in by the copying constructor.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    public class SettingRelevanceIndicator : TableAdapter
    {
        #region Table Definition
        public struct Definition
        {
            public static readonly string TableName = "SettingRelevanceIndicator";
        }
        #endregion

        #region Field Definitions
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ItemCode = "ItemCode";
            public static readonly string ItemName = "ItemName";
            public static readonly string EscalaRelevante = "EscalaRelevante";
            public static readonly string CardCode = "CardCode";
            public static readonly string CnpjFabricante = "CnpjFabricante";
            public static readonly string BeneficiarioFiscalCode = "BeneficiarioFiscalCode";
            public static readonly string IndCst = "IndCst";
            public static readonly string CodigoCfop = "CodigoCfop";
            public static readonly string Utilizacao = "Utilizacao";
            public static readonly string OrderId = "OrderId";
            public static readonly string NcmCode = "NcmCode";
            public static readonly string CodImposto = "CodImposto";
            public static readonly string ProductFont = "ProductFont";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string ItemCode = "Código do Item";
            public static readonly string ItemName = "Descrição";
            public static readonly string EscalaRelevante = "Escala Relevante";
            public static readonly string CardCode = "Código do Fabricante";
            public static readonly string CnpjFabricante = "CNPJ do Fabricante da Mercadoria";
            public static readonly string BeneficiarioFiscalCode = "Código de Benefício Fiscal na UF aplicada ao item";
            public static readonly string IndCst = "CST";
            public static readonly string CodigoCfop = "CFOP";
            public static readonly string Utilizacao = "Utilização";
            public static readonly string OrderId = "Ordem";
            public static readonly string NcmCode = "NCM";
            public static readonly string CodImposto = "Cód. Imposto";
            public static readonly string ProductFont = "Fonte do Produto";
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Attaches the validator to both the insert and the update event. Removing either line
        /// would let that kind of save skip the checks.
        /// </summary>
        public SettingRelevanceIndicator() : base(Definition.TableName, false)
        {
            OnBeforeAdd += SettingRelevanceIndicator_OnBeforeSave;
            OnBeforeUpdate += SettingRelevanceIndicator_OnBeforeSave;
        }

        /// <summary>
        /// Both checks read the instance's current property values. A thrown exception leaves the
        /// handler and reaches whatever raised the before-add or before-update event, carrying the
        /// Portuguese message.
        /// </summary>
        private void SettingRelevanceIndicator_OnBeforeSave(object Sender, TableAdapterEventArgs e)
        {
            // A CompanyId of 0 counts as empty and is rejected. Any other value, negative ones
            // included, passes.
            if (this.CompanyId == 0)
            {
                throw new System.Exception("O código da empresa não pode ser vazio.");
            }

            // The manufacturer CNPJ is required only when EscalaRelevante is exactly 2. For
            // example, EscalaRelevante 1 with an empty CNPJ saves, while 2 with null or "" throws.
            // IsNullOrEmpty lets a CNPJ made only of spaces through.
            if (this.EscalaRelevante == 2 &&
                string.IsNullOrEmpty(this.CnpjFabricante))
            {
                throw new System.Exception("O CNPJ do fabricante não pode ser vazio.");
            }

        }

        /// <summary>
        /// Chains to this() so the save hooks are attached before CopyBy fills the fields from
        /// pSettingUsageNcmCode.
        /// </summary>
        public SettingRelevanceIndicator(SettingUsageNCMCode pSettingUsageNcmCode) : this() { CopyBy(pSettingUsageNcmCode); }
        #endregion

        #region Table Fields
        TableAdapterField m_OrderId = new TableAdapterField(FieldsName.OrderId, FieldsDescription.OrderId, System.Data.DbType.Int32);
        /// <summary>
        /// Id alone gets the extra constructor arguments (11, 0, true, true), as in the other
        /// settings tables.
        /// </summary>
        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32);
        TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 50);
        TableAdapterField m_ItemName = new TableAdapterField(FieldsName.ItemName, FieldsDescription.ItemName, 200);
        /// <summary>
        /// An integer code; the save check compares it with 2 to decide whether the CNPJ is
        /// required.
        /// </summary>
        TableAdapterField m_EscalaRelevante = new TableAdapterField(FieldsName.EscalaRelevante, FieldsDescription.EscalaRelevante, System.Data.DbType.Int32);
        /// <summary>
        /// The save check tests this value only for null or empty, not for its length or format.
        /// </summary>
        TableAdapterField m_CnpjFabricante = new TableAdapterField(FieldsName.CnpjFabricante, FieldsDescription.CnpjFabricante, 20);
        TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, 50);
        TableAdapterField m_BeneficiarioFiscalCode = new TableAdapterField(FieldsName.BeneficiarioFiscalCode, FieldsDescription.BeneficiarioFiscalCode, 50);
        TableAdapterField m_IndCst = new TableAdapterField(FieldsName.IndCst, FieldsDescription.IndCst, 10);
        TableAdapterField m_CodigoCfop = new TableAdapterField(FieldsName.CodigoCfop, FieldsDescription.CodigoCfop, 10);
        TableAdapterField m_Utilizacao = new TableAdapterField(FieldsName.Utilizacao, FieldsDescription.Utilizacao, System.Data.DbType.Int32);
        TableAdapterField m_NcmCode = new TableAdapterField(FieldsName.NcmCode, FieldsDescription.NcmCode, 20);
        TableAdapterField m_CodImposto = new TableAdapterField(FieldsName.CodImposto, FieldsDescription.CodImposto, 50);
        /// <summary>
        /// The one-character column, read back as a string by the ProductFont property.
        /// </summary>
        TableAdapterField m_ProductFont = new TableAdapterField(FieldsName.ProductFont, FieldsDescription.ProductFont, 1);
        #endregion

        #region Properies
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        public string ItemCode
        {
            get { return m_ItemCode.GetString(); }
            set { m_ItemCode.Value = value; }
        }

        public string ItemName
        {
            get { return m_ItemName.GetString(); }
            set { m_ItemName.Value = value; }
        }

        /// <summary>
        /// Read through GetInt32 and compared against 2 in the save check. No other value of it
        /// carries a rule in this class.
        /// </summary>
        public int EscalaRelevante
        {
            get { return m_EscalaRelevante.GetInt32(); }
            set { m_EscalaRelevante.Value = value; }
        }

        public string CnpjFabricante
        {
            get { return m_CnpjFabricante.GetString(); }
            set { m_CnpjFabricante.Value = value; }
        }

        public string CardCode
        {
            get { return m_CardCode.GetString(); }
            set { m_CardCode.Value = value; }
        }

        public string BeneficiarioFiscalCode
        {
            get { return m_BeneficiarioFiscalCode.GetString(); }
            set { m_BeneficiarioFiscalCode.Value = value; }
        }

        public string IndCst
        {
            get { return m_IndCst.GetString(); }
            set { m_IndCst.Value = value; }
        }

        public string CodigoCfop
        {
            get { return m_CodigoCfop.GetString(); }
            set { m_CodigoCfop.Value = value; }
        }

        public int Utilizacao
        {
            get { return m_Utilizacao.GetInt32(); }
            set { m_Utilizacao.Value = value; }
        }

        public int OrderId
        {
            get { return m_OrderId.GetInt32(); }
            set { m_OrderId.Value = value; }
        }

        public string NcmCode
        {
            get { return m_NcmCode.GetString(); }
            set { m_NcmCode.Value = value; }
        }

        public string CodImposto
        {
            get { return m_CodImposto.GetString(); }
            set { m_CodImposto.Value = value; }
        }

        public string ProductFont
        {
            get { return m_ProductFont.GetString(); }
            set { m_ProductFont.Value = value; }
        }
        #endregion
    }
}
