/*
 * Maps rows of the item master table to typed properties. Each property is backed by a private
 * TableAdapterField built from a FieldsName column, a FieldsDescription caption, and either a
 * DbType or a number. Most getters pass the stored value through GetString, GetInt32 or
 * GetDecimal, while ItemClass, ManBtchNum and ManSerNum translate between a stored string code and
 * an enum through extension methods. B1Helper.GetItem sets ItemCode on a new instance and calls
 * GetByKey, returning the filled object or null, so ItemCode is what a lookup needs before
 * anything else is read.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Itens
{
    // cadastro de itens do SAP Business One (OITM)
    public class Item : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OITM";
        }

        /// <summary>
        /// These public names double as column keys for Collumns when building filters. For
        /// example, B1Helper.GetAll&lt;Item&gt;(db, new KeyValuePair&lt;string,
        /// object&gt;(Item.FieldsName.ItmsGrpCod, 100)) lists one item group.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String ItemCode = "ItemCode";
            public static readonly String ItemName = "ItemName";
            public static readonly String FrgnName = "FrgnName";
            public static readonly String ItmsGrpCod = "ItmsGrpCod";
            public static readonly String ItemClass = "ItemClass";
            public static readonly String CodeBars = "CodeBars";
            public static readonly String SuppCatNum = "SuppCatNum";
            public static readonly String ManBtchNum = "ManBtchNum";
            public static readonly String ManSerNum = "ManSerNum";
            public static readonly String NCMCode = "NCMCode";
            public static readonly String ProductSrc = "ProductSrc";
            public static readonly String MatType = "MatType";
            public static readonly String FuelCode = "FuelCode";
            public static readonly String AvgPrice = "AvgPrice";
            public static readonly String NumInBuy = "NumInBuy";
            public static readonly String NumInSale = "NumInSale";
            public static readonly String BuyUnitMsr = "BuyUnitMsr";
            public static readonly String UgpEntry = "UgpEntry";
            public static readonly String PUoMEntry = "PUoMEntry";
        }

        /// <summary>
        /// Private captions, used only by the field constructors below.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String ItemCode = "Código";
            public static readonly String ItemName = "Descrição";
            public static readonly String FrgnName = "Descrição em Língua Estrangeira";
            public static readonly String ItmsGrpCod = "Grupo de Itens";
            public static readonly String ItemClass = "Classe do Item";
            public static readonly String CodeBars = "Código de Barras";
            public static readonly String SuppCatNum = "Nº do Catálogo do Fornecedor";
            public static readonly String ManBtchNum = "Gerenciado por Lote";
            public static readonly String ManSerNum = "Gerenciado por Série";
            public static readonly String NCMCode = "NCM";
            public static readonly String ProductSrc = "Origem";
            public static readonly String MatType = "Tipo de Material";
            public static readonly String FuelCode = "Combustível";
            public static readonly String AvgPrice = "Preço Médio";
            public static readonly String NumInBuy = "Itens por Unidade de Compra";
            public static readonly String NumInSale = "Itens por Unidade de Venda";
            public static readonly String BuyUnitMsr = "Unidade de Compra";
            public static readonly String UgpEntry = "Grupo de Unidades de Medida";
            public static readonly String PUoMEntry = "Unidade de Compra (UoM)";
        }

        /// <summary>
        /// ItemCode alone uses the longer constructor ending in true, and it is the only property
        /// GetItem sets before GetByKey.
        /// </summary>
        private readonly TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, DbType.String, 50, 0, true);
        /// <summary>
        /// String fields pass a number where the other fields pass a DbType.
        /// </summary>
        private readonly TableAdapterField m_ItemName = new TableAdapterField(FieldsName.ItemName, FieldsDescription.ItemName, 200);
        private readonly TableAdapterField m_FrgnName = new TableAdapterField(FieldsName.FrgnName, FieldsDescription.FrgnName, 200);
        private readonly TableAdapterField m_ItmsGrpCod = new TableAdapterField(FieldsName.ItmsGrpCod, FieldsDescription.ItmsGrpCod, DbType.Int32);
        /// <summary>
        /// ItemClass, ManBtchNum and ManSerNum hold string codes in their fields; the public
        /// properties convert them to ItemClassType and eYesNo.
        /// </summary>
        private readonly TableAdapterField m_ItemClass = new TableAdapterField(FieldsName.ItemClass, FieldsDescription.ItemClass, 1);
        private readonly TableAdapterField m_CodeBars = new TableAdapterField(FieldsName.CodeBars, FieldsDescription.CodeBars, 254);
        private readonly TableAdapterField m_SuppCatNum = new TableAdapterField(FieldsName.SuppCatNum, FieldsDescription.SuppCatNum, 50);
        private readonly TableAdapterField m_ManBtchNum = new TableAdapterField(FieldsName.ManBtchNum, FieldsDescription.ManBtchNum, 1);
        private readonly TableAdapterField m_ManSerNum = new TableAdapterField(FieldsName.ManSerNum, FieldsDescription.ManSerNum, 1);
        /// <summary>
        /// NCMCode, ProductSrc, MatType and FuelCode are kept as plain Int32 values with no
        /// conversion.
        /// </summary>
        private readonly TableAdapterField m_NCMCode = new TableAdapterField(FieldsName.NCMCode, FieldsDescription.NCMCode, DbType.Int32);
        private readonly TableAdapterField m_ProductSrc = new TableAdapterField(FieldsName.ProductSrc, FieldsDescription.ProductSrc, DbType.Int32);
        private readonly TableAdapterField m_MatType = new TableAdapterField(FieldsName.MatType, FieldsDescription.MatType, DbType.Int32);
        private readonly TableAdapterField m_FuelCode = new TableAdapterField(FieldsName.FuelCode, FieldsDescription.FuelCode, DbType.Int32);
        private readonly TableAdapterField m_AvgPrice = new TableAdapterField(FieldsName.AvgPrice, FieldsDescription.AvgPrice, DbType.Decimal);
        /// <summary>
        /// NumInBuy and NumInSale are Decimal, matching the per-unit quantities named in their
        /// captions.
        /// </summary>
        private readonly TableAdapterField m_NumInBuy = new TableAdapterField(FieldsName.NumInBuy, FieldsDescription.NumInBuy, DbType.Decimal);
        private readonly TableAdapterField m_NumInSale = new TableAdapterField(FieldsName.NumInSale, FieldsDescription.NumInSale, DbType.Decimal);
        private readonly TableAdapterField m_BuyUnitMsr = new TableAdapterField(FieldsName.BuyUnitMsr, FieldsDescription.BuyUnitMsr, 100);
        /// <summary>
        /// UgpEntry and PUoMEntry are Int32 entries that sit alongside the text unit in BuyUnitMsr.
        /// The class keeps all three without checking that they agree.
        /// </summary>
        private readonly TableAdapterField m_UgpEntry = new TableAdapterField(FieldsName.UgpEntry, FieldsDescription.UgpEntry, DbType.Int32);
        private readonly TableAdapterField m_PUoMEntry = new TableAdapterField(FieldsName.PUoMEntry, FieldsDescription.PUoMEntry, DbType.Int32);

        /// <summary>
        /// The parameterless constructor lets generic helpers with a new() constraint, such as
        /// B1Helper.GetAll, create an Item and set DBName afterwards.
        /// </summary>
        public Item() : base(Definition.TableName)
        { }

        /// <summary>
        /// GetItem uses this constructor so that the lookup runs against the given company
        /// database.
        /// </summary>
        public Item(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public String ItemCode { get => m_ItemCode.GetString(); set => m_ItemCode.Value = value; }
        public String ItemName { get => m_ItemName.GetString(); set => m_ItemName.Value = value; }
        public String FrgnName { get => m_FrgnName.GetString(); set => m_FrgnName.Value = value; }
        public Int32 ItmsGrpCod { get => m_ItmsGrpCod.GetInt32(); set => m_ItmsGrpCod.Value = value; }
        /// <summary>
        /// The getter converts the stored code with ToItemClassType, and the setter stores
        /// value.ToCode(), so only the code form reaches the field.
        /// </summary>
        public ItemClassType ItemClass { get => m_ItemClass.GetString().ToItemClassType(); set => m_ItemClass.Value = value.ToCode(); }
        public String CodeBars { get => m_CodeBars.GetString(); set => m_CodeBars.Value = value; }
        public String SuppCatNum { get => m_SuppCatNum.GetString(); set => m_SuppCatNum.Value = value; }
        /// <summary>
        /// ManBtchNum and ManSerNum store the ToYesNoString form of an eYesNo and read it back with
        /// ToYesNo.
        /// </summary>
        public eYesNo ManBtchNum { get => m_ManBtchNum.GetString().ToYesNo(); set => m_ManBtchNum.Value = value.ToYesNoString(); }
        public eYesNo ManSerNum { get => m_ManSerNum.GetString().ToYesNo(); set => m_ManSerNum.Value = value.ToYesNoString(); }
        /// <summary>
        /// Read with GetInt32 and assigned directly; no lookup of the referenced record happens
        /// here.
        /// </summary>
        public Int32 NCMCode { get => m_NCMCode.GetInt32(); set => m_NCMCode.Value = value; }
        public Int32 ProductSrc { get => m_ProductSrc.GetInt32(); set => m_ProductSrc.Value = value; }
        public Int32 MatType { get => m_MatType.GetInt32(); set => m_MatType.Value = value; }
        public Int32 FuelCode { get => m_FuelCode.GetInt32(); set => m_FuelCode.Value = value; }
        /// <summary>
        /// AvgPrice is read as stored; the class never recomputes it.
        /// </summary>
        public Decimal AvgPrice { get => m_AvgPrice.GetDecimal(); set => m_AvgPrice.Value = value; }
        public Decimal NumInBuy { get => m_NumInBuy.GetDecimal(); set => m_NumInBuy.Value = value; }
        public Decimal NumInSale { get => m_NumInSale.GetDecimal(); set => m_NumInSale.Value = value; }
        public String BuyUnitMsr { get => m_BuyUnitMsr.GetString(); set => m_BuyUnitMsr.Value = value; }
        public Int32 UgpEntry { get => m_UgpEntry.GetInt32(); set => m_UgpEntry.Value = value; }
        public Int32 PUoMEntry { get => m_PUoMEntry.GetInt32(); set => m_PUoMEntry.Value = value; }
    }
}
