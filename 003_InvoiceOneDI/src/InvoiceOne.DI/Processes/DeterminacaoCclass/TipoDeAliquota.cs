/*
 * Maps the TipoDeAliquota table through the TableAdapter base, with Id and Descricao as its only
 * columns. The constructor subscribes to OnAfterCreate, and the handler inserts five fixed rows,
 * Ids 1 to 5, so the table starts out seeded. ServicoDeImportacaoExcel loops over these rows, so
 * every type here multiplies the number of records an import writes.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass
{
    public class TipoDeAliquota : TableAdapter
    {
        /// <summary>
        /// Unlike the Id of TributacaoCclass, this one is built without the two extra true
        /// arguments; the seeding handler assigns every Id explicitly.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0);
        private readonly TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 200);

        public struct Definition
        {
            /// <summary>
            /// Passed to the base constructor as the mapped table name.
            /// </summary>
            public static readonly string TableName = "TipoDeAliquota";
        }

        public struct FieldsName
        {
            /// <summary>
            /// Column keys, each passed as the first TableAdapterField argument above.
            /// </summary>
            public static readonly string Id = "Id";
            public static readonly string Descricao = "Descricao";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string Descricao = "Descricao";
        }


        public TipoDeAliquota()
            : base(Definition.TableName)
        {
            // Seeding lives in this handler, so the five rows exist only after OnAfterCreate is
            // raised.
            OnAfterCreate += new TableAdapterEventHandler(TipoAliquota_OnAfterCreate);

        }

        /// <summary>
        /// One object is reused for all five inserts: each Add writes the current Id and Descricao,
        /// then the next assignments overwrite them. Dropping or reordering an Add would skip or
        /// change a seeded row.
        /// </summary>
        private void TipoAliquota_OnAfterCreate(object sender, TableAdapterEventArgs e)
        {
            var tipoDeAliquota = DBInvOne.CreateObject<TipoDeAliquota>();
            tipoDeAliquota.Id = 1;
            tipoDeAliquota.Descricao = "Fixa";
            tipoDeAliquota.Add();

            tipoDeAliquota.Id = 2;
            tipoDeAliquota.Descricao = "Padrão";
            tipoDeAliquota.Add();

            tipoDeAliquota.Id = 3;
            tipoDeAliquota.Descricao = "Sem Alíquota";
            tipoDeAliquota.Add();

            tipoDeAliquota.Id = 4;
            tipoDeAliquota.Descricao = "Uniforme Nacional";
            tipoDeAliquota.Add();

            tipoDeAliquota.Id = 5;
            tipoDeAliquota.Descricao = "Uniforme Setorial";
            tipoDeAliquota.Add();
        }


       
        /// <summary>
        /// Typed wrappers over the field values; the fields are the only storage.
        /// </summary>
        public int Id { get { return m_Id.GetInt32(); } set { m_Id.Value = value; } }
        public string Descricao { get { return m_Descricao.GetString(); } set { m_Descricao.Value = value; } }

     

    }
}
