/*
 * Maps one movement row of the IntegracaoNfst table onto typed properties. Each column is a
 * TableAdapterField declared once from the matching FieldsName and FieldsDescription keys. Each
 * property reads its field through a typed getter and writes by assigning the field's Value. The
 * constructor passes the table name to the base class and hooks the add and remove events. Before
 * a removal, every IntegracaoNfstHist row whose IntegracaoId equals this record's Id is loaded,
 * flagged Deleted and handed to SaveLines. The status and fiscal-id columns are stored as integers
 * and are also exposed as enums.
 */
namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    using Nampula.DI;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using TaxOne.DI.Nfse.NFST;
    using TaxOne.Tipos;

    public class IntegracaoNfst : TableAdapter
    {
        #region Construtores

        /// <summary>
        /// The handlers are attached per instance, so every IntegracaoNfst built through this
        /// constructor carries the history cascade on removal.
        /// </summary>
        public IntegracaoNfst() : base(Definition.TableName, false)
        {
            OnBeforeAdd += Process_OnBeforeAdd;
            OnBeforeRemove += Processes_OnBeforeRemove;
        }

        /// <summary>
        /// Runs before this record is removed. The only filter is IntegracaoId equal to this
        /// record's Id, so Id must already hold the key of the row being removed. While Id is still
        /// 0, the query matches history rows whose IntegracaoId is 0 instead.
        /// </summary>
        private void Processes_OnBeforeRemove(object sender, TableAdapterEventArgs e)
        {
            var lstHist = DBInvOne.GetAll<IntegracaoNfstHist>(
                new KeyValuePair<string, object>(IntegracaoNfstHist.FieldsName.IntegracaoId, Id)
            );

            // Each loaded history row is flagged Deleted before the whole list goes to SaveLines,
            // which is how the children are removed together with their parent. When no history
            // exists, the list is empty and SaveLines receives nothing to act on.
            lstHist.ForEach(c => c.StateRecord = Nampula.DI.eState.Deleted);
            SaveLines(lstHist);
        }

        private void Process_OnBeforeAdd(object sender, TableAdapterEventArgs e)
        {

        }

        #endregion

        #region Inner Class

        /// <summary>
        /// The struct only groups the table name under IntegracaoNfst.Definition. The same string
        /// is what the constructor passes to the base class.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Tabela de movimento dos acessos ao portal da prefeitura de BH.
            /// </summary>
            public static readonly string TableName = "IntegracaoNfst";
        }

        /// <summary>
        /// These are the column names of the table. IntegracaoNfstHist.FieldsName follows the same
        /// pattern, and its IntegracaoId column is the link used to find this record's history.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntidadeId = "EntidadeId";
            public static readonly string StatusId = "StatusId";
            public static readonly string PeriodoInicio = "PeriodoInicio";
            public static readonly string PeriodoFim = "PeriodoFim";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string CodigoIbge = "CodigoIbge";
            public static readonly string DescMunicipio = "DescMunicipio";
            public static readonly string UF = "UF";
            public static readonly string IdFiscal = "IdFiscal";
            public static readonly string CodigoPrestador = "CodigoPrestador";
            public static readonly string NomePrestador = "NomePrestador";
            public static readonly string CnpjPrestador = "CnpjPrestador";
            public static readonly string ImPrestador = "ImPrestador";
            public static readonly string Login = "Login";
            public static readonly string Usuario = "Usuario";
            public static readonly string Senha = "Senha";
            public static readonly string ImTomador = "ImTomador";
            public static readonly string IsInvent = "IsInvent";
        }

        /// <summary>
        /// These descriptions are keyed one-to-one with FieldsName, and each field below is built
        /// from the name and description sharing a key. Adding a column therefore means adding an
        /// entry to both structs and a field here.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string EntidadeId = "Entidade";
            public static readonly string StatusId = "Status";
            public static readonly string PeriodoInicio = "Inicío";
            public static readonly string PeriodoFim = "Fim";
            public static readonly string DateAdd = "Data de Criação";
            public static readonly string CodigoIbge = "IBGE";
            public static readonly string DescMunicipio = "Município";
            public static readonly string UF = "UF";
            public static readonly string IdFiscal = "Id Fiscal";
            public static readonly string CodigoPrestador = "Prestador";
            public static readonly string NomePrestador = "Nome";
            public static readonly string CnpjPrestador = "CNPJ";
            public static readonly string ImPrestador = "IM";
            public static readonly string Login = "Login";
            public static readonly string Usuario = "Usuário";
            public static readonly string Senha = "Senha";
            public static readonly string ImTomador = "C C M";
            public static readonly string IsInvent = "Por Invent";
        }

        #endregion

        #region Campos

        /// <summary>
        /// Id is the only field in this class built with the extra numeric and flag arguments. Its
        /// Int64 type matches IntegracaoNfstHist.IntegracaoId, which stores this value to tie
        /// history rows to this record.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        private readonly TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, FieldsDescription.EntidadeId, DbType.Int32);
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField m_PeriodoInicio = new TableAdapterField(FieldsName.PeriodoInicio, FieldsDescription.PeriodoInicio, DbType.DateTime);
        private readonly TableAdapterField m_PeriodoFim = new TableAdapterField(FieldsName.PeriodoFim, FieldsDescription.PeriodoFim, DbType.DateTime);
        private readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        private readonly TableAdapterField m_CodigoIbge = new TableAdapterField(FieldsName.CodigoIbge, FieldsDescription.CodigoIbge, DbType.Int32);
        /// <summary>
        /// The fields given a number instead of a DbType are the ones read back through GetString.
        /// The numbers vary per column, from 10 for UF to 200 for DescMunicipio and NomePrestador.
        /// </summary>
        private readonly TableAdapterField m_DescMunicipio = new TableAdapterField(FieldsName.DescMunicipio, FieldsDescription.DescMunicipio, 200);
        private readonly TableAdapterField m_UF = new TableAdapterField(FieldsName.UF, FieldsDescription.UF, 10);
        private readonly TableAdapterField m_IdFiscal = new TableAdapterField(FieldsName.IdFiscal, FieldsDescription.IdFiscal, DbType.Int32);
        private readonly TableAdapterField m_CodigoPrestador = new TableAdapterField(FieldsName.CodigoPrestador, FieldsDescription.CodigoPrestador, 100);
        private readonly TableAdapterField m_NomePrestador = new TableAdapterField(FieldsName.NomePrestador, FieldsDescription.NomePrestador, 200);
        private readonly TableAdapterField m_CnpjPrestador = new TableAdapterField(FieldsName.CnpjPrestador, FieldsDescription.CnpjPrestador, 30);
        private readonly TableAdapterField m_ImPrestador = new TableAdapterField(FieldsName.ImPrestador, FieldsDescription.ImPrestador, 30);
        private readonly TableAdapterField m_ImTomador = new TableAdapterField(FieldsName.ImTomador, FieldsDescription.ImTomador, 30);
        /// <summary>
        /// Login is a Boolean column read with GetBool. It is separate from the Usuario and Senha
        /// text columns that follow.
        /// </summary>
        private readonly TableAdapterField m_Login = new TableAdapterField(FieldsName.Login, FieldsDescription.Login, DbType.Boolean);
        private readonly TableAdapterField m_Usuario = new TableAdapterField(FieldsName.Usuario, FieldsDescription.Usuario, 100);
        private readonly TableAdapterField m_Senha = new TableAdapterField(FieldsName.Senha, FieldsDescription.Senha, 100);
        private readonly TableAdapterField m_IsInvent = new TableAdapterField(FieldsName.IsInvent, FieldsDescription.IsInvent, DbType.Boolean);

        #endregion

        #region Propriedades

        /// <summary>
        /// Every property below reads its field through the getter matching the DbType the field
        /// was declared with (GetInt64, GetInt32, GetDateTime, GetString or GetBool). It writes by
        /// assigning that field's Value, so the property and the stored column always go through
        /// one TableAdapterField.
        /// </summary>
        public long Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }

        public int EntidadeId
        {
            get { return m_EntidadeId.GetInt32(); }
            set { m_EntidadeId.Value = value; }
        }

        public int StatusId
        {
            get { return m_StatusId.GetInt32(); }
            set { m_StatusId.Value = value; }
        }

        /// <summary>
        /// Casts the stored integer straight to IntegracaoNfstStatusEnum. A C# enum cast does not
        /// check the value, so a StatusId with no matching member returns an unnamed enum value
        /// rather than throwing. The setter converts back with To&lt;int&gt;() into StatusId, so
        /// StatusId and StatusIdEnum share one column.
        /// </summary>
        public IntegracaoNfstStatusEnum StatusIdEnum
        {
            get { return (IntegracaoNfstStatusEnum)this.StatusId; }
            set { this.StatusId = value.To<int>(); }
        }

        /// <summary>
        /// PeriodoInicio and PeriodoFim are independent DateTime columns, and nothing in this class
        /// checks that the start comes before the end.
        /// </summary>
        public DateTime PeriodoInicio
        {
            get { return m_PeriodoInicio.GetDateTime(); }
            set { m_PeriodoInicio.Value = value; }
        }

        public DateTime PeriodoFim
        {
            get { return m_PeriodoFim.GetDateTime(); }
            set { m_PeriodoFim.Value = value; }
        }

        public DateTime DateAdd
        {
            get { return m_DateAdd.GetDateTime(); }
            set { m_DateAdd.Value = value; }
        }

        public int CodigoIbge
        {
            get { return m_CodigoIbge.GetInt32(); }
            set { m_CodigoIbge.Value = value; }
        }

        public string DescMunicipio
        {
            get { return m_DescMunicipio.GetString(); }
            set { m_DescMunicipio.Value = value; }
        }

        public string UF
        {
            get { return m_UF.GetString(); }
            set { m_UF.Value = value; }
        }

        public int IdFiscal
        {
            get { return m_IdFiscal.GetInt32(); }
            set { m_IdFiscal.Value = value; }
        }

        /// <summary>
        /// Follows the same pattern as StatusIdEnum: IdFiscal holds the integer, and this view
        /// casts it to IdFiscalPrestadorEnum without a range check, writing back through
        /// To&lt;int&gt;().
        /// </summary>
        public IdFiscalPrestadorEnum IdFiscalEnum
        {
            get { return (IdFiscalPrestadorEnum)this.IdFiscal; }
            set { this.IdFiscal = value.To<int>(); }
        }

        public string CodigoPrestador
        {
            get { return m_CodigoPrestador.GetString(); }
            set { m_CodigoPrestador.Value = value; }
        }

        public string NomePrestador
        {
            get { return m_NomePrestador.GetString(); }
            set { m_NomePrestador.Value = value; }
        }

        public string CnpjPrestador
        {
            get { return m_CnpjPrestador.GetString(); }
            set { m_CnpjPrestador.Value = value; }
        }

        public string ImPrestador
        {
            get { return m_ImPrestador.GetString(); }
            set { m_ImPrestador.Value = value; }
        }

        public string ImTomador
        {
            get { return m_ImTomador.GetString(); }
            set { m_ImTomador.Value = value; }
        }

        public bool Login
        {
            get { return m_Login.GetBool(); }
            set { m_Login.Value = value; }
        }

        public string Usuario
        {
            get { return m_Usuario.GetString(); }
            set { m_Usuario.Value = value; }
        }

        public string Senha
        {
            get { return m_Senha.GetString(); }
            set { m_Senha.Value = value; }
        }

        /// <summary>
        /// IsInvent is the last column; like Login, it is a Boolean read with GetBool.
        /// </summary>
        public bool IsInvent
        {
            get { return m_IsInvent.GetBool(); }
            set { m_IsInvent.Value = value; }
        }

        #endregion
    }
}
