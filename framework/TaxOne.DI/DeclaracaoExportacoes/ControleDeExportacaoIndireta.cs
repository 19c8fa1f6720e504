/*
 * Row of the ControleDeExportacaoIndireta table that links an NF-e access key and an item code to
 * a decimal quantity, with each property reading or writing its own field.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class ControleDeExportacaoIndireta : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ControleDeExportacaoIndireta";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String ChaveNfe = "ChaveNfe";
            public static readonly String ItemCode = "ItemCode";
            public static readonly String Quantidade = "Quantidade";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Declared with length 44, the length of an NF-e access key, the same as chNFe in
        /// DeclaracaoExportacaoItens.
        /// </summary>
        private TableAdapterField m_ChaveNfe = new TableAdapterField(FieldsName.ChaveNfe, "Chave da NF-e de Remessa", 44);
        private TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, "Item", 50);
        /// <summary>
        /// Declared Decimal 19, 6, the same as qExport and LineTotal on the declaration items.
        /// </summary>
        private TableAdapterField m_Quantidade = new TableAdapterField(FieldsName.Quantidade, "Quantidade", DbType.Decimal, 19, 6);

        public ControleDeExportacaoIndireta() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public String ChaveNfe { get => m_ChaveNfe.GetString(); set => m_ChaveNfe.Value = value; }
        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public Decimal Quantidade { get => m_Quantidade.GetDecimal(); set => m_Quantidade.Value = value; }
    }
}
