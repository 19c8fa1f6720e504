/*
 * Represents one item's price in one price list as typed properties over TableAdapter. Column
 * names come from FieldsName and labels from FieldsDescription, and each column's value is held in
 * its own TableAdapterField.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Itens
{
    // preços de um item por lista de preços (ITM1)
    public class ItemPrice : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ITM1";
        }

        public struct FieldsName
        {
            public static readonly String ItemCode = "ItemCode";
            public static readonly String PriceList = "PriceList";
            public static readonly String Price = "Price";
        }

        /// <summary>
        /// These labels are private, so they are reachable only inside the class, where each one is
        /// the second argument of its TableAdapterField.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String ItemCode = "Código do Item";
            public static readonly String PriceList = "Lista de Preço";
            public static readonly String Price = "Preço";
        }

        /// <summary>
        /// ItemCode and PriceList both pass true as the last argument. Price gets no size or scale
        /// arguments at all, only DbType.Decimal.
        /// </summary>
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, DbType.String, 50, 0, true);
        private readonly TableAdapterField m_PriceList = new TableAdapterField(FieldsName.PriceList, FieldsDescription.PriceList, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_Price = new TableAdapterField(FieldsName.Price, FieldsDescription.Price, DbType.Decimal);

        public ItemPrice() : base(Definition.TableName)
        { }

        public ItemPrice(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public Int32 PriceList { get => m_PriceList.GetInt32(); set => m_PriceList.Value = value; }
        /// <summary>
        /// The price is read through GetDecimal, so callers get a Decimal and not a floating-point
        /// type.
        /// </summary>
        public Decimal Price { get => m_Price.GetDecimal(); set => m_Price.Value = value; }
    }
}
