/*
 * Maps the StatusDoResumo table to a domain object with five columns: an integer Id, CompanyId and
 * StatusId, a text Descricao and a boolean DestacarNfe. Each column is a private TableAdapterField
 * built from a name in FieldsName and a label in FieldsDescription. Each public property reads its
 * field through a typed getter and writes to the field's Value. The default constructor hands the
 * table name to the TableAdapter base. The copy constructor runs the default constructor first and
 * then calls CopyBy, so the fields exist before values are copied in.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Classe de domínio ao qual representa a tabela: StatusDoResumo
    /// </summary>
    public class StatusDoResumo : TableAdapter
    {
        #region CONSTRUTORES
        /// <summary>
        /// Construtor da Classe de dominio
        /// </summary>
        public StatusDoResumo() : base(Definition.TableName, true) { }

        /// <summary>
        /// Construtor da Classe de dominio atraves da Classe StatusDoResumo
        /// </summary>
        /// <param name="pStatusDoResumo">Classe de dominio StatusDoResumo</param>
        public StatusDoResumo(StatusDoResumo pStatusDoResumo) : this() { CopyBy(pStatusDoResumo); }

        #endregion

        #region MAPEAMENTO DOS CAMPOS
        #region DEFINITION > 
        public struct Definition
        {
            /// <summary>
            /// The default constructor passes this to the base constructor, so it names the table
            /// that every instance works against.
            /// </summary>
            public static readonly string TableName = "StatusDoResumo";
        }
        #endregion

        #region FIELDSNAME >
        /// <summary>
        /// Column names; changing one here changes the column that the matching TableAdapterField
        /// is bound to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string StatusId = "StatusId";
            public static readonly string Descricao = "Descricao";
            public static readonly string DestacarNfe = "DestacarNfe";
        }
        #endregion

        #region FIELDSDESCRIPTION > 
        /// <summary>
        /// Labels that pair by member name with FieldsName and are passed as each field's second
        /// argument.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "ID";
            public static readonly string CompanyId = "Empresa";
            public static readonly string StatusId = "Código";
            public static readonly string Descricao = "Descrição";
            public static readonly string DestacarNfe = "Destacar NF-e";
        }
        #endregion

        #region FIELDS > 
        /// <summary>
        /// Id is the only field given extra arguments after its type.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        private TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        /// <summary>
        /// Descricao is the only field built without a DbType; it passes 100 in that position
        /// instead.
        /// </summary>
        private TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 100);
        private TableAdapterField m_DestacarNfe = new TableAdapterField(FieldsName.DestacarNfe, FieldsDescription.DestacarNfe, DbType.Boolean);
        #endregion

        #region REFERENCES > 
        #endregion

        #region GETTERS & SETTERS >
        /// <summary>
        /// Gets and Sets Id
        /// </summary>
        public int Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        /// <summary>
        /// Gets and Sets CompanyId
        /// </summary>
        public int CompanyId { get => m_CompanyId.GetInt32(); set => m_CompanyId.Value = value; }
        /// <summary>
        /// Gets and Sets StatusId
        /// </summary>
        public int StatusId { get => m_StatusId.GetInt32(); set => m_StatusId.Value = value; }
        /// <summary>
        /// Gets and Sets Descricao
        /// </summary>
        public string Descricao { get => m_Descricao.GetString(); set => m_Descricao.Value = value; }
        /// <summary>
        /// Gets and Sets DestacarNfe
        /// </summary>
        public bool DestacarNfe { get => m_DestacarNfe.GetBoolean(); set => m_DestacarNfe.Value = value; }
        #endregion
        #endregion
    }
}
