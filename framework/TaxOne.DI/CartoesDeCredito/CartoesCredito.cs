/*
 * Row of the CartoesCredito table: an Id, six integer reference columns and a CNPJ text column.
 * Each property reads or writes its own TableAdapterField, and rows are read and saved through the
 * generic DBTaxOne helpers.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.CartoesDeCredito
{
    public class CartoesCredito : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "CartoesCredito";
        }

        /// <summary>
        /// These strings are the column names; DBTaxOne.GetAll and GetData look up filter columns
        /// by them in Collumns, so filters should pass these constants.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String CreditCardId = "CreditCardId";
            public static readonly String BandeiraOperadoraId = "BandeiraOperadoraId";
            public static readonly String ModalidadeId = "ModalidadeId";
            public static readonly String TipoOperacaoId = "TipoOperacaoId";
            public static readonly String TipoIntegracaoId = "TipoIntegracaoId";
            public static readonly String Cnpj = "Cnpj";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// EntidadeId, CreditCardId, BandeiraOperadoraId, TipoOperacaoId and TipoIntegracaoId are
        /// plain Int32 values; nothing in this class checks them against another table.
        /// </summary>
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        private TableAdapterField m_CreditCardId = new TableAdapterField(FieldsName.CreditCardId, "Cartão de Crédito", DbType.Int32);
        private TableAdapterField m_BandeiraOperadoraId = new TableAdapterField(FieldsName.BandeiraOperadoraId, "Bandeira da Operadora", DbType.Int32);
        /// <summary>
        /// ModalidadeId holds a CartoesCreditoModalidadeEnum value: 1 for Credito, 2 for Debito.
        /// </summary>
        private TableAdapterField m_ModalidadeId = new TableAdapterField(FieldsName.ModalidadeId, "Modalidade", DbType.Int32);
        private TableAdapterField m_TipoOperacaoId = new TableAdapterField(FieldsName.TipoOperacaoId, "Tipo da Operação", DbType.Int32);
        private TableAdapterField m_TipoIntegracaoId = new TableAdapterField(FieldsName.TipoIntegracaoId, "Tipo de Integração", DbType.Int32);
        /// <summary>
        /// Cnpj is declared as text of length 20.
        /// </summary>
        private TableAdapterField m_Cnpj = new TableAdapterField(FieldsName.Cnpj, "CNPJ da Credenciadora", 20);

        public CartoesCredito() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Each property passes straight through: the getter converts the stored field value and
        /// the setter assigns the value unchanged, with no range or format checks.
        /// </summary>
        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public Int32 CreditCardId { get => m_CreditCardId.GetInt32(); set => m_CreditCardId.Value = value; }
        public Int32 BandeiraOperadoraId { get => m_BandeiraOperadoraId.GetInt32(); set => m_BandeiraOperadoraId.Value = value; }
        public Int32 ModalidadeId { get => m_ModalidadeId.GetInt32(); set => m_ModalidadeId.Value = value; }
        public Int32 TipoOperacaoId { get => m_TipoOperacaoId.GetInt32(); set => m_TipoOperacaoId.Value = value; }
        public Int32 TipoIntegracaoId { get => m_TipoIntegracaoId.GetInt32(); set => m_TipoIntegracaoId.Value = value; }
        public String Cnpj { get => m_Cnpj.GetString(); set => m_Cnpj.Value = value; }
    }
}
