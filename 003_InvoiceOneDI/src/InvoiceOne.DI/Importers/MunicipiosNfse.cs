/*
 * Defines the table mapping for NFS-e municipalities: an identity key, an IBGE code, a name, a
 * two-letter state and a flag that marks a row as the batch-import entry for its municipality. The
 * constructor wires two handlers. When the table is created, one inserts a fixed seed list. Before
 * values load, the other queries the table and adds the Bauru batch row and the Brasília row if
 * they are absent. One IBGE code can have two rows, a plain one and one suffixed "(Lote)" with the
 * flag set, so Id rather than IBGE identifies a row.
 */
using Nampula.DI;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Table adapter whose columns are the private TableAdapterField members below, named and
    /// labelled from the nested FieldsName and FieldsDescription structs; each public property
    /// reads and writes one of these fields.
    /// </summary>
    public class MunicipiosNfse : TableAdapter
    {
        /// <summary>
        /// Primary key, declared as an identity column, so the value is generated on insert and the
        /// seeding code never assigns it.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(
            FieldsName.Id,
            FieldsDescription.Id,
            DbType.Int32,
            size: 11,
            decimals: 0,
            isKey: true,
            identity: true);

        /// <summary>
        /// IBGE municipality code, not marked as a key and not unique: Campinas, for example, is
        /// seeded twice with the same code, once plain and once as "Campinas (Lote)".
        /// </summary>
        private readonly TableAdapterField m_Ibge = new TableAdapterField(
            FieldsName.Ibge,
            FieldsDescription.Ibge,
            DbType.Int32);

        /// <summary>
        /// Display name, up to 100 characters; batch entries carry a " (Lote)" suffix to tell them
        /// apart from the plain row of the same IBGE code.
        /// </summary>
        private readonly TableAdapterField m_Municipio = new TableAdapterField(
            FieldsName.Municipio,
            FieldsDescription.Municipio,
            size: 100);

        /// <summary>
        /// Two-character state abbreviation, as in the seeded values "SP" or "RJ".
        /// </summary>
        private readonly TableAdapterField m_Uf = new TableAdapterField(
            FieldsName.Uf,
            FieldsDescription.Uf,
            size: 2);

        /// <summary>
        /// Set to true only on the row that represents batch import for a municipality; plain rows
        /// store false.
        /// </summary>
        private readonly TableAdapterField m_ImportacaoLote = new TableAdapterField(
            FieldsName.ImportacaoLote,
            FieldsDescription.ImportacaoLote,
            DbType.Boolean);
        /// <summary>
        /// Binds to the table named in Definition and attaches both seeding handlers, so every
        /// instance built through this constructor (including the copy constructor) carries them.
        /// </summary>
        public MunicipiosNfse() : base(Definition.TableName, false)
        {
            // Runs the full seed list when the table is created.
            OnAfterCreate += MunicipioServico_OnAfterCreate;
            InicialValue = true;
            // Before values are loaded, makes sure the Bauru batch row and the Brasília row exist,
            // covering tables that were created before those rows were part of the seed.
            OnBeforeLoadValues += CreateRegisterIfNotExists;
        }
        /// <summary>
        /// Tops up the table with two rows. It fetches every row whose IBGE code is Bauru's or
        /// Brasília's in one query, then tests that in-memory list. The two tests differ: Bauru
        /// needs a row with ImportacaoLote true, because creation already seeds a plain Bauru row.
        /// Brasília is inserted only if no row has its code at all. Example after a fresh create:
        /// the query returns just the plain Bauru row, so both inserts run. On the next call it
        /// returns three rows, both tests pass and nothing is added.
        /// </summary>
        private void CreateRegisterIfNotExists(object sender, TableAdapterEventArgs e)
        {
            // A separate adapter instance serves as both query source and insert buffer, so the
            // handler does not touch the values of the instance being loaded.
            var importacaoManualMunicipio = DBInvOne.CreateObject<MunicipiosNfse>();

            // IBGE codes for the single IN query below, so both existence checks reuse one round
            // trip.
            var municipiosForSearchLote = new List<int>
            {
                MunicipioDfeEnum.MunicipioBauruSp.To<int>(),
                MunicipioDfeEnum.MunicipioBrasiliaDf.To<int>()
            };

            var queryBauru = new TableQuery(importacaoManualMunicipio, false);
            queryBauru.Where.Add(
                new QueryParam(importacaoManualMunicipio.Collumns[FieldsName.Ibge], eCondition.In, municipiosForSearchLote)
            );

            // The collection holds only the rows matching the IN filter, so an empty table yields
            // an empty list and both inserts run.
            var listMunicipios = importacaoManualMunicipio.FillCollection<MunicipiosNfse>(queryBauru);

            // Matches only a Bauru row flagged for batch import; the plain Bauru row from the seed
            // list does not satisfy this test.
            if (!listMunicipios.Any(c => c.Ibge == MunicipioDfeEnum.MunicipioBauruSp.To<int>() && c.ImportacaoLote))
            {
                // Every data field is assigned before each Add because the same instance is
                // reused, and a value left unset would carry over from the previous row.
                importacaoManualMunicipio.Ibge = MunicipioDfeEnum.MunicipioBauruSp.To<int>();
                importacaoManualMunicipio.Municipio = "Bauru";
                importacaoManualMunicipio.Uf = "SP";
                importacaoManualMunicipio.ImportacaoLote = true;
                importacaoManualMunicipio.Add();
            }

            // Any Brasília row counts, whatever its flag, so at most this one Brasília row is ever
            // added here.
            if (!listMunicipios.Any(c => c.Ibge == MunicipioDfeEnum.MunicipioBrasiliaDf.To<int>()))
            {
                // Inserted as a plain row with the batch flag off.
                importacaoManualMunicipio.Ibge = MunicipioDfeEnum.MunicipioBrasiliaDf.To<int>();
                importacaoManualMunicipio.Municipio = "Brasília";
                importacaoManualMunicipio.Uf = "DF";
                importacaoManualMunicipio.ImportacaoLote = false;
                importacaoManualMunicipio.Add();
            }
        }

        /// <summary>
        /// Seeds the newly created table by reusing one adapter instance. For each municipality it
        /// assigns IBGE code, name, state and batch flag, then calls Add. Campinas, Rio de Janeiro,
        /// Itajaí, São Luís, Campo Grande and Teresina each get two rows with the same IBGE code, a
        /// plain one and a "(Lote)" one with the flag true. Bauru gets only its plain row here, and
        /// Brasília none; CreateRegisterIfNotExists adds those.
        /// </summary>
        private void MunicipioServico_OnAfterCreate(object sender, TableAdapterEventArgs e)
        {
            var importacaoManualMunicipios = DBInvOne.CreateObject<MunicipiosNfse>();

            //INFORMAR TODOS OS MUNICÍPIOS QUE POSSUEM INTEGRAÇÃO OU LOTE
            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioParanaguaPr.To<int>();
            // Each block sets all four data fields before Add because the instance is shared, so a
            // new entry must overwrite every value of the previous one.
            importacaoManualMunicipios.Municipio = "Paranaguá";
            importacaoManualMunicipios.Uf = "PR";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioSaoPauloSp.To<int>();
            importacaoManualMunicipios.Municipio = "São Paulo";
            importacaoManualMunicipios.Uf = "SP";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioCampinasSp.To<int>();
            importacaoManualMunicipios.Municipio = "Campinas";
            importacaoManualMunicipios.Uf = "SP";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            // Second row for the same IBGE code as the block above; the suffixed name and the true
            // flag are what distinguish the batch entry.
            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioCampinasSp.To<int>();
            importacaoManualMunicipios.Municipio = "Campinas (Lote)";
            importacaoManualMunicipios.Uf = "SP";
            importacaoManualMunicipios.ImportacaoLote = true;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioRioDeJaneiroRj.To<int>();
            importacaoManualMunicipios.Municipio = "Rio de Janeiro";
            importacaoManualMunicipios.Uf = "RJ";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioRioDeJaneiroRj.To<int>();
            importacaoManualMunicipios.Municipio = "Rio de Janeiro (Lote)";
            importacaoManualMunicipios.Uf = "RJ";
            importacaoManualMunicipios.ImportacaoLote = true;
            importacaoManualMunicipios.Add();

            // Plain Bauru row only; the batch Bauru row is inserted by CreateRegisterIfNotExists,
            // which checks for the flag rather than for the code.
            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioBauruSp.To<int>();
            importacaoManualMunicipios.Municipio = "Bauru";
            importacaoManualMunicipios.Uf = "SP";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioNatalRn.To<int>();
            importacaoManualMunicipios.Municipio = "Natal";
            importacaoManualMunicipios.Uf = "RN";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();
            
            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioBelemPa.To<int>();
            importacaoManualMunicipios.Municipio = "Belém";
            importacaoManualMunicipios.Uf = "PA";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioAnanindeuaPa.To<int>();
            importacaoManualMunicipios.Municipio = "Ananindeua";
            importacaoManualMunicipios.Uf = "PA";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioBeloHorizonteMg.To<int>();
            importacaoManualMunicipios.Municipio = "Belo Horizonte";
            importacaoManualMunicipios.Uf = "MG";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioAcarauCe.To<int>();
            importacaoManualMunicipios.Municipio = "Acaraú";
            importacaoManualMunicipios.Uf = "CE";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioItaremaCe.To<int>();
            importacaoManualMunicipios.Municipio = "Itarema";
            importacaoManualMunicipios.Uf = "CE";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioAracatiCe.To<int>();
            importacaoManualMunicipios.Municipio = "Aracati";
            importacaoManualMunicipios.Uf = "CE";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioTianguaCe.To<int>();
            importacaoManualMunicipios.Municipio = "Tianguá";
            importacaoManualMunicipios.Uf = "CE";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioBomJardimDaSerraSc.To<int>();
            importacaoManualMunicipios.Municipio = "Bom Jardim da Serra";
            importacaoManualMunicipios.Uf = "SC";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioAguaDoceSc.To<int>();
            importacaoManualMunicipios.Municipio = "Água Doce";
            importacaoManualMunicipios.Uf = "SC";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioGoianiaGo.To<int>();
            importacaoManualMunicipios.Municipio = "Goiânia";
            importacaoManualMunicipios.Uf = "GO";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioItajaiSc.To<int>();
            importacaoManualMunicipios.Municipio = "Itajaí";
            importacaoManualMunicipios.Uf = "SC";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioItajaiSc.To<int>();
            importacaoManualMunicipios.Municipio = "Itajaí (Lote)";
            importacaoManualMunicipios.Uf = "SC";
            importacaoManualMunicipios.ImportacaoLote = true;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioPortoAlegreRs.To<int>();
            importacaoManualMunicipios.Municipio = "Porto Alegre";
            importacaoManualMunicipios.Uf = "RS";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioManausAm.To<int>();
            importacaoManualMunicipios.Municipio = "Manaus";
            importacaoManualMunicipios.Uf = "AM";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioFlorianopolisSc.To<int>();
            importacaoManualMunicipios.Municipio = "Florianópolis";
            importacaoManualMunicipios.Uf = "SC";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioSaoLuisMa.To<int>();
            importacaoManualMunicipios.Municipio = "São Luís";
            importacaoManualMunicipios.Uf = "MA";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioCampoGrandeMs.To<int>();
            importacaoManualMunicipios.Municipio = "Campo Grande";
            importacaoManualMunicipios.Uf = "MS";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioTeresina.To<int>();
            importacaoManualMunicipios.Municipio = "Teresina";
            importacaoManualMunicipios.Uf = "PI";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioFortalezaCe.To<int>();
            importacaoManualMunicipios.Municipio = "Fortaleza";
            importacaoManualMunicipios.Uf = "CE";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            // Batch entries for São Luís, Campo Grande and Teresina come after Fortaleza rather
            // than beside their plain rows, so insertion order does not group rows by
            // municipality.
            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioSaoLuisMa.To<int>();
            importacaoManualMunicipios.Municipio = "São Luís (Lote)";
            importacaoManualMunicipios.Uf = "MA";
            importacaoManualMunicipios.ImportacaoLote = true;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioCampoGrandeMs.To<int>();
            importacaoManualMunicipios.Municipio = "Campo Grande (Lote)";
            importacaoManualMunicipios.Uf = "MS";
            importacaoManualMunicipios.ImportacaoLote = true;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioTeresina.To<int>();
            importacaoManualMunicipios.Municipio = "Teresina (Lote)";
            importacaoManualMunicipios.Uf = "PI";
            importacaoManualMunicipios.ImportacaoLote = true;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioMaceioAl.To<int>();
            importacaoManualMunicipios.Municipio = "Maceió";
            importacaoManualMunicipios.Uf = "AL";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioAracajuSe.To<int>();
            importacaoManualMunicipios.Municipio = "Aracaju";
            importacaoManualMunicipios.Uf = "SE";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioPalmasTo.To<int>();
            importacaoManualMunicipios.Municipio = "Palmas";
            importacaoManualMunicipios.Uf = "TO";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioRecifePe.To<int>();
            importacaoManualMunicipios.Municipio = "Recife";
            importacaoManualMunicipios.Uf = "PE";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioCuritibaPr.To<int>();
            importacaoManualMunicipios.Municipio = "Curitiba";
            importacaoManualMunicipios.Uf = "PR";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioArujaSp.To<int>();
            importacaoManualMunicipios.Municipio = "Arujá";
            importacaoManualMunicipios.Uf = "SP";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioBarueriSp.To<int>();
            importacaoManualMunicipios.Municipio = "Barueri";
            importacaoManualMunicipios.Uf = "SP";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioDuqueDeCaxiasRj.To<int>();
            importacaoManualMunicipios.Municipio = "Duque de Caxias";
            importacaoManualMunicipios.Uf = "RJ";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();

            importacaoManualMunicipios.Ibge = MunicipioDfeEnum.MunicipioIbiporaPr.To<int>();
            importacaoManualMunicipios.Municipio = "Ibiporã";
            importacaoManualMunicipios.Uf = "PR";
            importacaoManualMunicipios.ImportacaoLote = false;
            importacaoManualMunicipios.Add();
        }

        /// <summary>
        /// Runs the parameterless constructor first so the fields exist and both handlers are
        /// attached, then copies the source instance's values into them.
        /// </summary>
        public MunicipiosNfse(MunicipiosNfse pImportacaoManualMunicipios) : this()
        {
            CopyBy(pImportacaoManualMunicipios);
        }

        /// <summary>
        /// Generated key; reading it before the row is inserted or loaded returns whatever GetInt32
        /// yields for an unset field.
        /// </summary>
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// Not unique, so a lookup by this code alone can return both the plain and the "(Lote)"
        /// row; combine it with ImportacaoLote to pick one.
        /// </summary>
        public int Ibge
        {
            get { return m_Ibge.GetInt32(); }
            set { m_Ibge.Value = value; }
        }
        public string Municipio
        {
            get { return m_Municipio.GetString(); }
            set { m_Municipio.Value = value; }
        }
        public string Uf
        {
            get { return m_Uf.GetString(); }
            set { m_Uf.Value = value; }
        }

        /// <summary>
        /// True selects the batch-import row of a municipality; CreateRegisterIfNotExists relies on
        /// this flag to tell the batch Bauru row from the plain one.
        /// </summary>
        public bool ImportacaoLote
        {
            get { return m_ImportacaoLote.GetBool(); }
            set { m_ImportacaoLote.Value = value; }
        }
        /// <summary>
        /// Declared with new, so it hides a member of the same name on TableAdapter; the
        /// constructor passes this TableName to the base class.
        /// </summary>
        public new struct Definition
        {
            public static readonly string TableName = "MunicipiosNfse";
        }

        /// <summary>
        /// Column names used both to build the fields and, through Collumns, to address columns in
        /// queries such as the IN filter on Ibge.
        /// </summary>
        public new struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string Ibge = "Ibge";
            public static readonly string Municipio = "Municipio";
            public static readonly string Uf = "Uf";
            public static readonly string ImportacaoLote = "ImportacaoLote";
        }

        /// <summary>
        /// Human-readable labels passed to each TableAdapterField alongside its column name.
        /// </summary>
        public new struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string Ibge = "IBGE";
            public static readonly string Municipio = "Município";
            public static readonly string Uf = "UF";
            public static readonly string ImportacaoLote = "Importar em Lote";
        }
    }
}
