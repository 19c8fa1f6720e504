/*
 * Maps one record of the "CompanySource" table onto a TableAdapter subclass. Each column is a
 * private TableAdapterField built from a matching pair of entries in the nested FieldsName and
 * FieldsDescription structs. Each typed public property reads its field through GetString or
 * GetInt32 and writes it through Value. The table name comes from Definition and is handed to the
 * base constructor, and the copy constructor chains to the parameterless one before copying. A few
 * settings such as UserName, Password and FoneDDD are plain auto-properties, while the members at
 * the end turn stored values into a validation check and two flags.
 */
using System;
namespace InvoiceOne.DI.Companies
{
	using Nampula.DI;
	using System.Data;

    public class CompanySource : TableAdapter
    {
        #region Constructors
        /// <summary>
        /// Passes the table name from Definition to the base together with the false flag; instance
        /// field initializers run before this base call, so every field below is already
        /// constructed when the body runs.
        /// </summary>
        public CompanySource() 
            :base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the new object already has its table
        /// name and its own fresh field instances before CopyBy is called with pCompanySource as
        /// the source.
        /// </summary>
        public CompanySource(CompanySource pCompanySource) : this()
        {
            CopyBy<CompanySource>(pCompanySource);
        }
        #endregion

        #region Campos

        /// <summary>
        /// Id is the only field created with isKey: true, so it is the key column; it is Int32 with
        /// size 11, while the other Int32 fields, CountyId and BPLId, are created without a size.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, 
                                                               FieldsDescription.Id, 
                                                               DbType.Int32, 
                                                               size: 11, 
                                                               isKey: true);

        /// <summary>
        /// Text fields omit the DbType argument and give only a size; Name and FiscalName allow
        /// 200, the widest in this class.
        /// </summary>
        private TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, 
                                                                 FieldsDescription.Name, 
                                                                 size: 200);

        private TableAdapterField m_FiscalName = new TableAdapterField(FieldsName.FiscalName, 
                                                                       FieldsDescription.FiscalName, 
                                                                       size: 200);

        private TableAdapterField m_TaxId1 = new TableAdapterField(FieldsName.TaxId1, 
                                                                   FieldsDescription.TaxId1, 
                                                                   size: 20);

        private TableAdapterField m_TaxId2 = new TableAdapterField(FieldsName.TaxId2, 
                                                                   FieldsDescription.TaxId2, 
                                                                   size: 20);

        private TableAdapterField m_TaxIdCpf = new TableAdapterField(FieldsName.TaxIdCpf, 
                                                                     FieldsDescription.TaxIdCpf, 
                                                                     size: 20);

        private TableAdapterField m_CompanyDb = new TableAdapterField(FieldsName.CompanyDb, 
                                                                      FieldsDescription.CompanyDb, 
                                                                      size: 128);

        private TableAdapterField m_CNAECode = new TableAdapterField(FieldsName.CNAECode,
                                                                     FieldsDescription.CNAECode,
                                                                     size: 9);

        private TableAdapterField m_ZipCode = new TableAdapterField(FieldsName.ZipCode, 
                                                                    FieldsDescription.ZipCode, 
                                                                    size: 20);

        /// <summary>
        /// State has size 2, the narrowest text field declared here; CNAECode at 9 and PrjCode at 8
        /// are the next narrowest.
        /// </summary>
        private TableAdapterField m_State = new TableAdapterField(FieldsName.State, 
                                                                  FieldsDescription.State, 
                                                                  size: 2);

        private TableAdapterField m_Fone = new TableAdapterField(FieldsName.Fone, 
                                                                 FieldsDescription.Fone, 
                                                                 size: 20);

        private TableAdapterField m_Street = new TableAdapterField(FieldsName.Street, 
                                                                   FieldsDescription.Street, 
                                                                   size: 100);

        private TableAdapterField m_StreetNo = new TableAdapterField(FieldsName.StreetNo, 
                                                                      FieldsDescription.StreetNo, 
                                                                      size: 100);

        private TableAdapterField m_Block = new TableAdapterField(FieldsName.Block, 
                                                                  FieldsDescription.Block, 
                                                                  size: 100);

        private TableAdapterField m_Building = new TableAdapterField(FieldsName.Building, 
                                                                     FieldsDescription.Building, 
                                                                     size: 100);

        /// <summary>
        /// CountyId is Int32 with no size given and is stored apart from CountyName, so setting one
        /// leaves the other unchanged.
        /// </summary>
        private TableAdapterField m_CountyId = new TableAdapterField(FieldsName.CountyId, 
                                                                     FieldsDescription.CountyId, 
                                                                     DbType.Int32);

        private TableAdapterField m_CountyName = new TableAdapterField(FieldsName.CountyName, 
                                                                       FieldsDescription.CountyName, 
                                                                       size: 100);

        private TableAdapterField m_PrjCode = new TableAdapterField(FieldsName.PrjCode,
                                                                    FieldsDescription.PrjCode, 
                                                                    size: 8);

        private TableAdapterField m_IbgeCode = new TableAdapterField(FieldsName.IbgeCode,
																	 FieldsDescription.IbgeCode, 
                                                                     size: 10);

        /// <summary>
        /// BPLId is declared with the other fields, but its property sits after the regions;
        /// IsBusinessPlaceEnabled reads it through that property.
        /// </summary>
        private TableAdapterField m_BPLId = new TableAdapterField(FieldsName.BPLId,
                                                                  FieldsDescription.BPLId,
                                                                  DbType.Int32);

        private TableAdapterField m_TaxIdIM = new TableAdapterField(FieldsName.TaxIdIM,
                                                                    FieldsDescription.TaxIdIM,
                                                                    size: 20);
        #endregion

        #region Coleções
        #endregion

        #region Definições

        /// <summary>
        /// Holds only the table name, which both constructors depend on through the base call.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "CompanySource";
        }

        /// <summary>
        /// Each entry is passed as the first argument of the matching field above, so renaming one
        /// changes the name that field is created with.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string Name = "Name";
            public static readonly string FiscalName = "FiscalName";
            public static readonly string TaxId1 = "TaxId1";
            public static readonly string TaxId2 = "TaxId2";
            public static readonly string TaxIdCpf = "TaxIdCpf";
            public static readonly string CompanyDb = "CompanyDb";
            public static readonly string CNAECode = "CNAECode";
            public static readonly string ZipCode = "ZipCode";
            public static readonly string State = "State";
            public static readonly string Fone = "Fone";
            public static readonly string StreetNo = "StreetNo";
            public static readonly string Block = "Block";
            public static readonly string Building = "Building";
            public static readonly string Street = "Street";
            public static readonly string CountyId = "CountyId";
            public static readonly string CountyName = "CountyName";
            public static readonly string PrjCode = "PrjCode";
			public static readonly string IbgeCode = "IbgeCode";
            public static readonly string BPLId = "BPLId";
            public static readonly string TaxIdIM = "TaxIdIM";
            public static readonly string NcmCode = "NcmCode";
        }

        /// <summary>
        /// Each entry pairs with the same-named FieldsName entry as the second argument of the
        /// field constructor; the texts are Portuguese labels.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
			public static readonly string Name = "Nome Fantasia";
            public static readonly string FiscalName = "Razão Social";
            public static readonly string TaxId1 = "CNPJ";
            public static readonly string TaxId2 = "I.E.";
            public static readonly string TaxIdCpf = "CPF";
            public static readonly string CompanyDb = "Banco de Dados";
            public static readonly string CNAECode = "CNAE";
            public static readonly string ZipCode = "CEP";
            public static readonly string State = "UF";
            public static readonly string Fone = "Telefone";
            public static readonly string Street = "Logradouro";
            public static readonly string StreetNo = "N°";
            public static readonly string Block = "Bairro";
            public static readonly string Building = "Complemento";
            public static readonly string CountyId = "Id do Município";
            public static readonly string CountyName = "Nome do Município";
            public static readonly string PrjCode = "Projeto";
			public static readonly string IbgeCode = "Código do Ibge";
            public static readonly string BPLId = "Id da Mult-Filial";
            public static readonly string TaxIdIM = "IM";
            public static readonly string NcmCode = "NCM";
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// The getter and setter go straight to m_Id, so the class keeps no separate copy of the
        /// value; every field-backed property below follows the same pattern with GetString or
        /// GetInt32.
        /// </summary>
        public int Id { get { return m_Id.GetInt32(); } set { m_Id.Value = value; } }

        public string Name { get { return m_Name.GetString(); } set { m_Name.Value = value; } }

        public string FiscalName { get { return m_FiscalName.GetString(); } set { m_FiscalName.Value = value; } }

        public string TaxId1 { get { return m_TaxId1.GetString(); } set { m_TaxId1.Value = value; } }

        public string TaxId2 { get { return m_TaxId2.GetString(); } set { m_TaxId2.Value = value; } }

        public string TaxIdCpf { get { return m_TaxIdCpf.GetString(); } set { m_TaxIdCpf.Value = value; } }

        public string CompanyDb { get { return m_CompanyDb.GetString(); } set { m_CompanyDb.Value = value; } }

        public string CNAECode { get { return m_CNAECode.GetString(); } set { m_CNAECode.Value = value; } }

        public string ZipCode { get { return m_ZipCode.GetString(); } set { m_ZipCode.Value = value; } }

        public string State { get { return m_State.GetString(); } set { m_State.Value = value; } }

        public string Fone { get { return m_Fone.GetString(); } set { m_Fone.Value = value; } }

        public string Street { get { return m_Street.GetString(); } set { m_Street.Value = value; } }

        public string StreetNo { get { return m_StreetNo.GetString(); } set { m_StreetNo.Value = value; } }

        public string Block { get { return m_Block.GetString(); } set { m_Block.Value = value; } }

        public string Building { get { return m_Building.GetString(); } set { m_Building.Value = value; } }

        public int CountyId { get { return m_CountyId.GetInt32(); } set { m_CountyId.Value = value; } }

        public string CountyName { get { return m_CountyName.GetString(); } set { m_CountyName.Value = value; } }

        /// <summary>
        /// Obtém ou define o Código do Projeto para filtro.
        /// </summary>
        public string PrjCode { get { return m_PrjCode.GetString(); } set { m_PrjCode.Value = value; } }

        public string IbgeCode { get { return m_IbgeCode.GetString(); } set { m_IbgeCode.Value = value; } }

        /// <summary>
        /// TaxIdIM sits beside TaxId1, TaxId2 and TaxIdCpf, but only TaxIdCpf feeds a derived
        /// member, PessoaFisica.
        /// </summary>
        public string TaxIdIM { get { return m_TaxIdIM.GetString(); } set { m_TaxIdIM.Value = value; } }

        #region Demais Campos

        public override void Create()
        {
        }

        /// <summary>
        /// From here on the properties are auto-properties with no TableAdapterField behind them,
        /// so they are not among the fields this class declares and live only on this instance.
        /// </summary>
        public string UserName { get; set; }

        public string Password { get; set; }

        public string EnderecoSemTipo { get; set; }

        public string FoneDDD { get; set; }

        /// <summary>
        /// These two switches stay false until a caller sets them; nothing in this class reads
        /// them.
        /// </summary>
        public bool DelSpecialCharFromItemCode { get; set; }

        public bool GerarTagsCombustivel { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Built the same way as the properties inside the region, reading m_BPLId with GetInt32
        /// and writing it through Value.
        /// </summary>
        public int BPLId { get { return m_BPLId.GetInt32(); } set { m_BPLId.Value = value; } }

        /// <summary>
        /// Validation for callers that are about to use the IBGE code; it returns normally when
        /// IbgeCode has at least one non-whitespace character and throws otherwise.
        /// </summary>
        public void CheckIbgeCodeIsEmpty()
        {
            // IsNullOrWhiteSpace treats null, "" and "   " alike, so all three raise the
            // exception, while a value such as "1234567" passes. The exception is a plain
            // Exception, so callers cannot catch it by a narrower type.
            if (String.IsNullOrWhiteSpace(IbgeCode))
                throw new Exception("Código IBGE não cadastrado para o município selecionado no cadastro de Entidade.");
        }

        /// <summary>
        /// True whenever BPLId is nonzero: a record with BPLId 0 reports false and one with BPLId 2
        /// reports true, and a negative value would also report true.
        /// </summary>
        public bool IsBusinessPlaceEnabled
        {
            get { return BPLId != 0; }
        }

        /// <summary>
        /// Depends on TaxIdCpf alone: "   " yields false and any text with a visible character
        /// yields true, whether or not TaxId1 is filled.
        /// </summary>
        public bool PessoaFisica
        {
            get { return !string.IsNullOrWhiteSpace(this.TaxIdCpf); }
        }
    }
}
