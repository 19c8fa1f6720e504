/*
 * Maps one row of the ItemByChaveAcesso table to typed properties. Each property reads and writes
 * its own TableAdapterField, whose name and label come from the FieldsName and FieldsDescription
 * structs. The default constructor binds the adapter to Definition.TableName. The copy constructor
 * runs that first and then calls CopyBy with the other instance.
 */
using Nampula.DI;
using System.Data;
namespace InvoiceOne.DI.Importers
{
    public class ItemByChaveAcesso : TableAdapter
    {
        /// <summary>
        /// Id is the only field given the extra arguments (11, 0, true, true). The others pass just
        /// a name, a description, and either a DbType or a length.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, DbType.Int32);
        /// <summary>
        /// The number after the description is the length: 44 here, 40 for the two item codes and
        /// 4000 for the description.
        /// </summary>
        private TableAdapterField m_ChaveNfe = new TableAdapterField(FieldsName.ChaveNfe, FieldsDescription.ChaveNfe, 44);
        private TableAdapterField m_CodigoDoItem = new TableAdapterField(FieldsName.CodigoDoItem, FieldsDescription.CodigoDoItem, 40);
        private TableAdapterField m_DescricaoDoItem = new TableAdapterField(FieldsName.DescricaoDoItem, FieldsDescription.DescricaoDoItem, 4000);
        private TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, 40);
        private TableAdapterField m_AgruparCusto = new TableAdapterField(FieldsName.AgruparCusto, FieldsDescription.AgruparCusto, DbType.Boolean);

        public ItemByChaveAcesso() : base(Definition.TableName, false)
        {

        }

        /// <summary>
        /// Chains to this() so the table binding exists before CopyBy copies the values from
        /// byChaveAcesso.
        /// </summary>
        public ItemByChaveAcesso(ItemByChaveAcesso byChaveAcesso) : this()
        {
            CopyBy(byChaveAcesso);
        }

        /// <summary>
        /// Each getter converts through the field's typed reader (GetInt32, GetString or
        /// GetBoolean), and each setter stores the value in the field.
        /// </summary>
        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int EntityId
        {
            get => m_EntityId.GetInt32();
            set => m_EntityId.Value = value;
        }

        public string ChaveNfe
        {
            get => m_ChaveNfe.GetString();
            set => m_ChaveNfe.Value = value;
        }

        public string CodigoDoItem
        {
            get => m_CodigoDoItem.GetString();
            set => m_CodigoDoItem.Value = value;
        }

        public string DescricaoDoItem
        {
            get => m_DescricaoDoItem.GetString();
            set => m_DescricaoDoItem.Value = value;
        }

        public string ItemCode
        {
            get => m_ItemCode.GetString();
            set => m_ItemCode.Value = value;
        }

        public bool AgruparCusto
        {
            get => m_AgruparCusto.GetBoolean();
            set => m_AgruparCusto.Value = value;
        }

        /// <summary>
        /// The table name passed to the base constructor; changing it points the adapter at a
        /// different table.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "ItemByChaveAcesso";
        }

        /// <summary>
        /// Names passed as the first argument of each field above.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string ChaveNfe = "ChaveNfe";
            public static readonly string CodigoDoItem = "CodigoDoItem";
            public static readonly string DescricaoDoItem = "DescricaoDoItem";
            public static readonly string ItemCode = "ItemCode";
            public static readonly string AgruparCusto = "AgruparCusto";
        }

        /// <summary>
        /// Labels passed as the second argument of each field. The item code and description labels
        /// cite the tags cProd and xProd.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string EntityId = "EntityId";
            public static readonly string ChaveNfe = "Chave Nfe";
            public static readonly string CodigoDoItem = "Código Do Item ( cProd )";
            public static readonly string DescricaoDoItem = "Descrição Do Item ( xProd )";
            public static readonly string ItemCode = "ItemCode";
            public static readonly string AgruparCusto = "Agrupar Custo";
        }
    }
}
