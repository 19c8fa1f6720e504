/*
 * Maps rows of the DeclaracaoExportacaoItensChave table onto typed properties. Each column has a
 * name in FieldsName and a TableAdapterField built from that name, a label and a type or text
 * length. Each property reads through the field's typed getter and writes the field's Value.
 * DeclaracaoExportacaoItensId holds the Int32 of the declaration item a row is tied to. ChaveNfe,
 * nDraw, nRE and Quantidade carry that row's export data.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class DeclaracaoExportacaoItensChave : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "DeclaracaoExportacaoItensChave";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String DeclaracaoExportacaoItensId = "DeclaracaoExportacaoItensId";
            public static readonly String ChaveNfe = "ChaveNfe";
            public static readonly String nDraw = "nDraw";
            public static readonly String nRE = "nRE";
            public static readonly String Quantidade = "Quantidade";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_DeclaracaoExportacaoItensId = new TableAdapterField(FieldsName.DeclaracaoExportacaoItensId, "Item da Declaração", DbType.Int32);
        /// <summary>
        /// Holds 44 characters, exactly the length of an NF-e access key, so a key fits only
        /// without spaces or separators.
        /// </summary>
        private TableAdapterField m_ChaveNfe = new TableAdapterField(FieldsName.ChaveNfe, "Chave da NF-e", 44);
        private TableAdapterField m_nDraw = new TableAdapterField(FieldsName.nDraw, "Ato Concessório de Drawback", 20);
        private TableAdapterField m_nRE = new TableAdapterField(FieldsName.nRE, "Registro de Exportação", 20);
        /// <summary>
        /// A Decimal sized 19 and 6, the same sizing as CreditoEstimuloAliqFatorReducao in
        /// Entidade.
        /// </summary>
        private TableAdapterField m_Quantidade = new TableAdapterField(FieldsName.Quantidade, "Quantidade Exportada", DbType.Decimal, 19, 6);

        public DeclaracaoExportacaoItensChave() : base(Definition.TableName, false)
        {
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public Int32 DeclaracaoExportacaoItensId { get => m_DeclaracaoExportacaoItensId.GetInt32(); set => m_DeclaracaoExportacaoItensId.Value = value; }
        public String ChaveNfe { get => m_ChaveNfe.GetString(); set => m_ChaveNfe.Value = value; }
        public String nDraw { get => m_nDraw.GetString(); set => m_nDraw.Value = value; }
        public String nRE { get => m_nRE.GetString(); set => m_nRE.Value = value; }
        public Decimal Quantidade { get => m_Quantidade.GetDecimal(); set => m_Quantidade.Value = value; }
    }
}
