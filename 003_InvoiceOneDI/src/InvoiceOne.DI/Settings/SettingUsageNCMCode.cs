/*
 * Maps one row of the SettingUsageNCMCode table, which links a company and a usage to an NCM code,
 * on top of the TableAdapter base. Each column is held in a TableAdapterField and read or written
 * through a typed property. FieldsName and FieldsDescription supply the column names and display
 * labels those fields are built from. Before an add or an update, one handler checks that the
 * usage, the NCM code and the company are filled in, and throws if any is not.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Classe de domínio ao qual representa a tabela: SettingUsageNCMCode
    /// </summary>
    public class SettingUsageNCMCode : TableAdapter
    {
        #region CONSTRUTORES
        /// <summary>
        /// Construtor da Classe de dominio
        /// </summary>
        public SettingUsageNCMCode() : base(Definition.TableName, false)
        {
            // Inserts and updates share the same validation handler, so an update is held to the
            // same rules as an insert.
            OnBeforeAdd += SettingUsageNCMCode_OnBeforeSave;
            OnBeforeUpdate += SettingUsageNCMCode_OnBeforeSave;
        }

        /// <summary>
        /// Checks run in the order usage, NCM code, company. When several values are missing, the
        /// caller sees only the message for the first one found, as a plain Exception with a
        /// Portuguese text.
        /// </summary>
        private void SettingUsageNCMCode_OnBeforeSave(object Sender, TableAdapterEventArgs e)
        {
            // An unset int column reads back as 0, so 0 is treated as missing and a UsageId of 0
            // is never accepted here.
            if (UsageId == 0)
                throw new Exception("O código da utilização não pode ser vazio.");
            // UsageName is not checked, so it may be saved empty while NcmCode may not.
            if (string.IsNullOrEmpty(NcmCode))
                throw new Exception("O código do NCM não pode ser vazio.");
            // CompanyId uses the same zero-means-missing rule as UsageId.
            if (CompanyId == 0)
                throw new Exception("O código da empresa não pode ser vazio.");
        }

        /// <summary>
        /// Construtor da Classe de dominio atraves da Classe SettingUsageNCMCode
        /// </summary>
        /// <param name="pSettingUsageNcmCode">Classe de dominio SettingUsageNCMCode</param>
        public SettingUsageNCMCode(SettingUsageNCMCode pSettingUsageNcmCode) : this() { CopyBy(pSettingUsageNcmCode); }

        #endregion

        #region MAPEAMENTO DOS CAMPOS
        #region DEFINITION > 
        public struct Definition
        {
            public static readonly string TableName = "SettingUsageNCMCode";
        }
        #endregion

        #region FIELDSNAME >
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string UsageId = "UsageId";
            public static readonly string UsageName = "UsageName";
            public static readonly string NcmCode = "NcmCode";
        }
        #endregion

        #region FIELDSDESCRIPTION > 
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string CompanyId = "Empresa";
            public static readonly string UsageId = "Utilização";
            public static readonly string UsageName = "Nome da Utilização";
            public static readonly string NcmCode = "Código NCM";
        }
        #endregion

        #region FIELDS > 
        /// <summary>
        /// Only Id passes the extra size and flag arguments. The save handler does not check Id, so
        /// it need not be set before Add.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        private TableAdapterField m_UsageId = new TableAdapterField(FieldsName.UsageId, FieldsDescription.UsageId, DbType.Int32);
        /// <summary>
        /// UsageName and NcmCode use the string-length constructor, with sizes 200 and 20.
        /// </summary>
        private TableAdapterField m_UsageName = new TableAdapterField(FieldsName.UsageName, FieldsDescription.UsageName, 200);
        private TableAdapterField m_NcmCode = new TableAdapterField(FieldsName.NcmCode, FieldsDescription.NcmCode, 20);
        #endregion

        #region REFERENCES > 
        #endregion

        #region GETTERS & SETTERS >
        /// <summary>
        /// Gets and Sets Id
        /// </summary>
        public int Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        /// <summary>
        /// Gets And Sets CompanyId.
        /// </summary>
        public int CompanyId { get => m_CompanyId.GetInt32(); set => m_CompanyId.Value = value; }
        /// <summary>
        /// Gets And Sets UsageId.
        /// </summary>
        public int UsageId { get => m_UsageId.GetInt32(); set => m_UsageId.Value = value; }
        /// <summary>
        /// Gets And Sets UsageName.
        /// </summary>
        public string UsageName { get => m_UsageName.GetString(); set => m_UsageName.Value = value; }
        /// <summary>
        /// Gets And Sets NcmCode.
        /// </summary>
        public string NcmCode { get => m_NcmCode.GetString(); set => m_NcmCode.Value = value; }
        #endregion
        #endregion
    }
}
