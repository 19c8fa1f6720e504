/*
 * Maps one row of the "TipoMaterial" table: a material type code and description tied to an entity
 * through EntityId, with a Selecionado flag. Each property reads and writes the TableAdapterField
 * declared beside it. Those fields take their column names and captions from the nested FieldsName
 * and FieldsDescription structs, so changing a column name means changing those strings.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Importers
{
    public class TipoMaterial : TableAdapter
    {
        public TipoMaterial() : base(Definition.TableName) { }
        /// <summary>
        /// Copy constructor. The default constructor binds the table name first, then CopyBy brings
        /// over the given instance's values.
        /// </summary>
        public TipoMaterial(TipoMaterial tipoMaterial) : this()
        {
            base.CopyBy(tipoMaterial);
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        public int Id
        {
            set { m_Id.Value = value; }
            get { return m_Id.GetInt32(); }
        }

        private TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, FieldsDescription.EntityId, System.Data.DbType.Int32);
        public int EntityId
        {
            set { m_EntityId.Value = value; }
            get { return m_EntityId.GetInt32(); }
        }

        /// <summary>
        /// Codigo is the material type's own integer code, separate from the row key Id.
        /// </summary>
        private TableAdapterField m_Codigo = new TableAdapterField(FieldsName.Codigo, FieldsDescription.Codigo, System.Data.DbType.Int32);
        public int Codigo
        {
            set { m_Codigo.Value = value; }
            get { return m_Codigo.GetInt32(); }
        }

        /// <summary>
        /// Descricao holds up to 200 characters.
        /// </summary>
        private TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao,  200);
        public string Descricao
        {
            set { m_Descricao.Value = value; }
            get { return m_Descricao.GetString(); }
        }

        /// <summary>
        /// Selecionado is stored as a boolean column alongside the entity and the code.
        /// </summary>
        private TableAdapterField m_Selecionado = new TableAdapterField(FieldsName.Selecionado, FieldsDescription.Selecionado, System.Data.DbType.Boolean);
        public bool Selecionado
        {
            set { m_Selecionado.Value = value; }
            get { return m_Selecionado.GetBool(); }
        }
    
        public struct Definition
        {
            public static readonly string TableName = "TipoMaterial";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "EntityId";
            public static readonly string Codigo = "Codigo";
            public static readonly string Descricao = "Descricao";
            public static readonly string Selecionado = "Selecionado";
        }
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string EntityId = "Entidade ID";
            public static readonly string Codigo = "Código";
            public static readonly string Descricao = "Descrição";
            public static readonly string Selecionado = "Selecionado";
        }
    }
}
