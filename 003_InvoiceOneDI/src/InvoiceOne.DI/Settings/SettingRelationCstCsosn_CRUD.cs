using Nampula.DI;
using TaxOne.Tipos;
using System;
using System.Data;
using System.Text;

namespace InvoiceOne.DI.Settings
{
    public class SettingRelationCstCsosn : TableAdapter
    {
        #region Variaveis

        /// <summary>
        /// Representa o campo Id da tabela SettingRelationCstCsosn.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(
            SettingRelationCstCsosn.FieldsName.Id,
            SettingRelationCstCsosn.FieldsDescription.Id,
            System.Data.DbType.Int32,
            11,
            0,
            true,
            true);

        /// <summary>
        /// Representa o campo CstSuffix da tabela SettingRelationCstCsosn.
        /// </summary>
        private readonly TableAdapterField m_CstSuffix = new TableAdapterField(
            SettingRelationCstCsosn.FieldsName.CstSuffix,
            SettingRelationCstCsosn.FieldsDescription.CstSuffix,
            DbType.String,
            4,
            null,
            false,
            false);

        /// <summary>
        /// Representa o campo SourceId da tabela SettingRelationCstCsosn.
        /// </summary>
        private readonly TableAdapterField m_SourceId = new TableAdapterField(
            SettingRelationCstCsosn.FieldsName.SourceId,
            SettingRelationCstCsosn.FieldsDescription.SourceId,
            DbType.Int32,
            2,
            0,
            false,
            false);

        /// <summary>
        /// Representa o campo CsosnSuffix da tabela SettingRelationCstCsosn.
        /// </summary>
        private readonly TableAdapterField m_CsosnSuffix = new TableAdapterField(
            SettingRelationCstCsosn.FieldsName.CsosnSuffix,
            SettingRelationCstCsosn.FieldsDescription.CsosnSuffix,
            4);

        /// <summary>
        /// Representa o campo CsonCfop da tabela SettingRelationCstCsosn.
        /// </summary>
        private readonly TableAdapterField m_CsonCfop = new TableAdapterField(
            SettingRelationCstCsosn.FieldsName.CsonCfop,
            SettingRelationCstCsosn.FieldsDescription.CsonCfop,
            10);

        #endregion Variaveis

        /// <summary>
        /// Construtor padrão da classe inicializa a tabela no ORM.
        /// </summary>
        public SettingRelationCstCsosn() : base(Definition.TableName, usingLoadPath: false)
        {
            OnBeforeAdd += SettingRelationCstCsosn_OnBeforeSave;
            OnBeforeUpdate += SettingRelationCstCsosn_OnBeforeSave;
        }

        private void SettingRelationCstCsosn_OnBeforeSave(object sender, TableAdapterEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(CstSuffix))
                throw new Exception("O Código da Situação Tributária não pode ser vazio.");

            if (SourceId < 0)
                throw new Exception("A origem é obrigatória.");

            if (string.IsNullOrWhiteSpace(CsosnSuffix))
                throw new Exception("O Código da Situação da Operação no Simples Nacional não pode ser vazio.");
        }

        #region Get e Set

        /// <summary>
        /// Representa o campo Id (PK) da tabela SettingRelationCstCsosn.
        /// <para>Tipo: Nampula.DI.TableAdapterField</para>
        /// </summary>
        public int Id { get { return m_Id.GetInt32(); } set { m_Id.Value = value; } }

        /// <summary>
        /// Representa o campo SourceId da tabela SettingRelationCstCsosn.
        /// <para>Tipo: Nampula.DI.TableAdapterField</para>
        /// </summary>
        public int SourceId { get { return m_SourceId.GetInt32(); } set { m_SourceId.Value = value; } }
        public CstCsosnSourceEnum SourceEnum { get { return (CstCsosnSourceEnum)SourceId; } set { SourceId = value.To<int>(); } }

        /// <summary>
        /// Representa o campo CstSuffix da tabela SettingRelationCstCsosn.
        /// <para>Tipo: Nampula.DI.TableAdapterField</para>
        /// </summary>
        public string CstSuffix { get { return m_CstSuffix.GetString(); } set { m_CstSuffix.Value = value; } }

        /// <summary>
        /// Representa o campo CsosnSuffix da tabela SettingRelationCstCsosn.
        /// <para>Tipo: Nampula.DI.TableAdapterField</para>
        /// </summary>
        public string CsosnSuffix { get { return m_CsosnSuffix.GetString(); } set { m_CsosnSuffix.Value = value; } }

        /// <summary>
        /// Representa o campo CsonCfop da tabela SettingRelationCstCsosn.
        /// <para>Tipo: Nampula.DI.TableAdapterField</para>
        /// </summary>
        public string CsonCfop { get { return m_CsonCfop.GetString(); } set { m_CsonCfop.Value = value; } }

        #endregion Get e Set

        #region Metadados da Tabela

        /// <summary>
        /// Estrutura com informações da TABELA no Banco de Dados.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Nome da Tabela no Banco de Dados (SettingRelationCstCsosn).
            /// </summary>
            public static readonly string TableName = "SettingRelationCstCsosn";
        }

        /// <summary>
        /// Estrutura com informações dos CAMPOS da tabela no Banco de Dados.
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// Id (PK)
            /// </summary>
            public static readonly string Id = "Id";
            /// <summary>
            /// SourceId
            /// </summary>
            public static readonly string SourceId = "SourceId";
            /// <summary>
            /// CstSuffix
            /// </summary>
            public static readonly string CstSuffix = "CstSuffix";
            /// <summary>
            /// CsosnSuffix
            /// </summary>
            public static readonly string CsosnSuffix = "CsosnSuffix";
            /// <summary>
            /// CsonCfop
            /// </summary>
            public static readonly string CsonCfop = "CsonCfop";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string SourceId = "Origem da Nota";
            public static readonly string CstSuffix = "Código da Situação Tributária";
            public static readonly string CsosnSuffix = "Código da Situação da Operação no Simples Nacional";
            public static readonly string CsonCfop = "CFOP";
        }

        #endregion Metadados da Tabela
    }
}
