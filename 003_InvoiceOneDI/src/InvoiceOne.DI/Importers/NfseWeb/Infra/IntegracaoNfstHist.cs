/*
 * Maps one row of the IntegracaoNfstHist table onto typed properties; each row is a history entry
 * tied to an IntegracaoNfst record through IntegracaoId. Fields are declared from FieldsName and
 * FieldsDescription, and they are read or written through typed getters and Value in the same way
 * as IntegracaoNfst. When an IntegracaoNfst is removed, it loads these rows by IntegracaoId, flags
 * them Deleted and saves them, so history rows are deleted together with their parent.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    using Nampula.DI;
    using System;
    using System.Data;
    using TaxOne.Tipos;

    public class IntegracaoNfstHist : TableAdapter
    {
        #region Construtores

        /// <summary>
        /// Only the add event is hooked here. This class has no remove handler of its own, and
        /// removal of history is driven from IntegracaoNfst.
        /// </summary>
        public IntegracaoNfstHist() : base(Definition.TableName, false)
        {
            OnBeforeAdd += Process_OnBeforeAdd;
        }

        private void Process_OnBeforeAdd(object sender, TableAdapterEventArgs e)
        {

        }

        #endregion

        #region Inner Class

        public struct Definition
        {
            /// <summary>
            /// Tabela de Histórico de movimento dos acessos ao portal da prefeitura de BH.
            /// </summary>
            public static readonly string TableName = "IntegracaoNfstHist";
        }

        /// <summary>
        /// IntegracaoId is the column IntegracaoNfst filters on when it collects the history rows
        /// to delete. Renaming it here changes that lookup as well.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string IntegracaoId = "IntegracaoId";
            public static readonly string StatusId = "StatusId";
            public static readonly string Municipio = "Municipio";
            public static readonly string Quantidade = "Quantidade";
            public static readonly string Hist = "Hist";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string DataRetorno = "DataRetorno";
            public static readonly string Protocolo = "Protocolo";
            public static readonly string UserName = "UserName";
            public static readonly string Machine = "Machine";
        }

        /// <summary>
        /// These descriptions are keyed like FieldsName, and each field below takes the name and
        /// description sharing a key.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string IntegracaoId = "Movimento";
            public static readonly string StatusId = "Status";
            public static readonly string Municipio = "Município";
            public static readonly string Quantidade = "Notas";
            public static readonly string Hist = "Histórico";
            public static readonly string DateAdd = "Data";
            public static readonly string DataRetorno = "Data Retorno";
            public static readonly string Protocolo = "Protocolo";
            public static readonly string UserName = "Usuário";
            public static readonly string Machine = "Máquina";
        }

        #endregion

        #region Campos

        /// <summary>
        /// Id takes the same extra numeric and flag arguments as IntegracaoNfst's Id. IntegracaoId
        /// is a plain Int64 so that it can hold any parent Id.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        private readonly TableAdapterField m_IntegracaoId = new TableAdapterField(FieldsName.IntegracaoId, FieldsDescription.IntegracaoId, DbType.Int64);
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField m_Municipio = new TableAdapterField(FieldsName.Municipio, FieldsDescription.Municipio, 100);
        private readonly TableAdapterField m_Quantidade = new TableAdapterField(FieldsName.Quantidade, FieldsDescription.Quantidade, DbType.Int32);
        /// <summary>
        /// Hist is declared with 4000, the largest number among this table's text fields. The
        /// others are 100 for Municipio and Protocolo and 200 for UserName and Machine.
        /// </summary>
        private readonly TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 4000);
        private readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        private readonly TableAdapterField m_DataRetorno = new TableAdapterField(FieldsName.DataRetorno, FieldsDescription.DataRetorno, DbType.DateTime);
        private readonly TableAdapterField m_Protocolo = new TableAdapterField(FieldsName.Protocolo, FieldsDescription.Protocolo, 100);
        private readonly TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 200);
        private readonly TableAdapterField m_Machine = new TableAdapterField(FieldsName.Machine, FieldsDescription.Machine, 200);

        #endregion

        #region Propriedades

        public long Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// IntegracaoId links this entry to IntegracaoNfst.Id. Both are Int64, so copying the
        /// parent key here needs no narrowing.
        /// </summary>
        public long IntegracaoId
        {
            get { return m_IntegracaoId.GetInt64(); }
            set { m_IntegracaoId.Value = value; }
        }

        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }

        /// <summary>
        /// This uses the same IntegracaoNfstStatusEnum as the parent table, so status values mean
        /// the same thing in both tables. The cast is unchecked, and the setter writes back into
        /// StatusId through To&lt;int&gt;().
        /// </summary>
        public IntegracaoNfstStatusEnum StatusIdEnum
        {
            get { return (IntegracaoNfstStatusEnum)this.StatusId; }
            set { this.StatusId = value.To<int>(); }
        }

        public string Municipio
        {
            get { return m_Municipio.GetString(); }
            set { m_Municipio.Value = value; }
        }

        public int Quantidade
        {
            get { return m_Quantidade.GetInt32(); }
            set { m_Quantidade.Value = value; }
        }

        public string Hist
        {
            get { return m_Hist.GetString(); }
            set { m_Hist.Value = value; }
        }

        /// <summary>
        /// DateAdd and DataRetorno are two independent DateTime columns. This class fills neither
        /// one, so callers assign both.
        /// </summary>
        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        public DateTime DataRetorno
        {
            get { return m_DataRetorno.GetDateTime(); }
            set { m_DataRetorno.Value = value; }
        }

        public string Protocolo
        {
            get { return m_Protocolo.GetString(); }
            set { m_Protocolo.Value = value; }
        }

        /// <summary>
        /// UserName and Machine are text fields set by callers; this class derives neither value.
        /// </summary>
        public string UserName
        {
            get { return m_UserName.GetString(); }
            set { m_UserName.Value = value; }
        }

        public string Machine
        {
            get { return m_Machine.GetString(); }
            set { m_Machine.Value = value; }
        }
        #endregion
    }
}
