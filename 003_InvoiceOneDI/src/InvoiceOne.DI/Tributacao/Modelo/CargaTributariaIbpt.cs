/*
 * Maps one row of the CargaTributariaIbpt table to typed properties: a UF, a numeric Codigo with
 * Ex and Tipo, a description, four decimal tax values, a validity date pair, and the Chave and
 * Versao strings. Each property reads from or writes to a private TableAdapterField built from the
 * column name in FieldsName and the label in FieldsDescription. Only the base constructor and
 * CopyBy are called, so the class adds no loading or validation of its own. It is declared in
 * namespace InvoiceOne.DI.Settings, and callers import it from there.
 */
using Nampula.DI;
using System;
using System.Data;
using System.Text;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Unlike TransferenciaDocItem, this class subscribes to no TableAdapter events, so loading a
    /// row fills only its own columns.
    /// </summary>
    public class CargaTributariaIbpt : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "CargaTributariaIbpt";
        }

        /// <summary>
        /// Column names used to build the fields below. Changing one changes the column the
        /// matching property maps to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String UF = "UF";
            public static readonly String Codigo = "Codigo";
            public static readonly String Ex = "Ex";
            public static readonly String Tipo = "Tipo";
            public static readonly String Descricao = "Descricao";
            public static readonly String TribFedNacionais = "TribFedNacionais";
            public static readonly String TribFedImportado = "TribFedImportado";
            public static readonly String TribEstadual = "TribEstadual";
            public static readonly String TribMunicipal = "TribMunicipal";
            public static readonly String VigenciaInicio = "VigenciaInicio";
            public static readonly String VigenciaFim = "VigenciaFim";
            public static readonly String Chave = "Chave";
            public static readonly String Versao = "Versao";
        }

        /// <summary>
        /// Display labels for the columns. Only Codigo's label mentions NCM, and most labels are
        /// the Portuguese form of the column name.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly String Id = "Id";
            public static readonly String UF = "UF";
            public static readonly String Codigo = "Código (NCM)";
            public static readonly String Ex = "Ex";
            public static readonly String Tipo = "Tipo";
            public static readonly String Descricao = "Descrição";
            public static readonly String TribFedNacionais = "Tributação Federal Nacionais";
            public static readonly String TribFedImportado = "Tributação Federal Importados";
            public static readonly String TribEstadual = "Tributação Estadual";
            public static readonly String TribMunicipal = "Tributação Municipal";
            public static readonly String VigenciaInicio = "Vigência Início";
            public static readonly String VigenciaFim = "Vigência Fim";
            public static readonly String Chave = "Chave";
            public static readonly String Versao = "Versão";
        }

        /// <summary>
        /// Id is Int32 here, not Int64 as in TransferenciaDocItem. Like that class's Id, it is the
        /// only field given the extra arguments 11, 0, true, true.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(CargaTributariaIbpt.FieldsName.Id, CargaTributariaIbpt.FieldsDescription.Id, DbType.Int32, 11, 0, true, true);

        /// <summary>
        /// UF is limited to 2 characters.
        /// </summary>
        private TableAdapterField m_Uf = new TableAdapterField(CargaTributariaIbpt.FieldsName.UF, CargaTributariaIbpt.FieldsDescription.UF, 2);

        /// <summary>
        /// Codigo is stored as Int32, so a code with leading zeros loses them. For example,
        /// 01012100 is held as 1012100.
        /// </summary>
        private TableAdapterField m_Codigo = new TableAdapterField(CargaTributariaIbpt.FieldsName.Codigo, CargaTributariaIbpt.FieldsDescription.Codigo, DbType.Int32);

        private TableAdapterField m_Ex = new TableAdapterField(CargaTributariaIbpt.FieldsName.Ex, CargaTributariaIbpt.FieldsDescription.Ex, DbType.Int32);

        private TableAdapterField m_Tipo = new TableAdapterField(CargaTributariaIbpt.FieldsName.Tipo, CargaTributariaIbpt.FieldsDescription.Tipo, DbType.Int32);

        /// <summary>
        /// Descricao allows up to 1000 characters, the longest string in this class.
        /// </summary>
        private TableAdapterField m_Descricao = new TableAdapterField(CargaTributariaIbpt.FieldsName.Descricao, CargaTributariaIbpt.FieldsDescription.Descricao, 1000);

        /// <summary>
        /// The four tax columns are Decimal and are read with GetDecimal. This class does no
        /// arithmetic on them.
        /// </summary>
        private TableAdapterField m_TribFedNacionais = new TableAdapterField(CargaTributariaIbpt.FieldsName.TribFedNacionais, CargaTributariaIbpt.FieldsDescription.TribFedNacionais, DbType.Decimal);

        private TableAdapterField m_TribFedImportado = new TableAdapterField(CargaTributariaIbpt.FieldsName.TribFedImportado, CargaTributariaIbpt.FieldsDescription.TribFedImportado, DbType.Decimal);

        private TableAdapterField m_TribEstadual = new TableAdapterField(CargaTributariaIbpt.FieldsName.TribEstadual, CargaTributariaIbpt.FieldsDescription.TribEstadual, DbType.Decimal);

        private TableAdapterField m_TribMunicipal = new TableAdapterField(CargaTributariaIbpt.FieldsName.TribMunicipal, CargaTributariaIbpt.FieldsDescription.TribMunicipal, DbType.Decimal);

        /// <summary>
        /// Both validity dates are DateTime. This class stores them as given and compares neither
        /// one with the other.
        /// </summary>
        private TableAdapterField m_VigenciaInicio = new TableAdapterField(CargaTributariaIbpt.FieldsName.VigenciaInicio, CargaTributariaIbpt.FieldsDescription.VigenciaInicio, DbType.DateTime);

        private TableAdapterField m_VigenciaFim = new TableAdapterField(CargaTributariaIbpt.FieldsName.VigenciaFim, CargaTributariaIbpt.FieldsDescription.VigenciaFim, DbType.DateTime);

        /// <summary>
        /// Chave and Versao are both strings of length 10.
        /// </summary>
        private TableAdapterField m_Chave = new TableAdapterField(CargaTributariaIbpt.FieldsName.Chave, CargaTributariaIbpt.FieldsDescription.Chave, 10);

        private TableAdapterField m_Versao = new TableAdapterField(CargaTributariaIbpt.FieldsName.Versao, CargaTributariaIbpt.FieldsDescription.Versao, 10);

        /// <summary>
        /// Passes the table name and false to the base constructor, the same pattern
        /// TransferenciaDocItem uses.
        /// </summary>
        public CargaTributariaIbpt()
            : base(CargaTributariaIbpt.Definition.TableName, false)
        {
        }

        /// <summary>
        /// Chains to this() first, so the fields exist, and then copies the values from
        /// pOcorrenciaDocumento through CopyBy.
        /// </summary>
        public CargaTributariaIbpt(CargaTributariaIbpt pOcorrenciaDocumento)
            : this()
        {
            base.CopyBy<CargaTributariaIbpt>(pOcorrenciaDocumento);
        }

        /// <summary>
        /// Each property below converts its field with the typed getter on read and stores the raw
        /// value on write. A property's type has to match its field's DbType.
        /// </summary>
        public int Id
        {
            get
            {
                return this.m_Id.GetInt32();
            }
            set
            {
                this.m_Id.Value = value;
            }
        }

        public string UF
        {
            get
            {
                return this.m_Uf.GetString();
            }
            set
            {
                this.m_Uf.Value = value;
            }
        }

        /// <summary>
        /// Returns the numeric code, so callers that compare it with text codes must convert first.
        /// </summary>
        public int Codigo
        {
            get
            {
                return this.m_Codigo.GetInt32();
            }
            set
            {
                this.m_Codigo.Value = value;
            }
        }

        public int Ex
        {
            get
            {
                return this.m_Ex.GetInt32();
            }
            set
            {
                this.m_Ex.Value = value;
            }
        }

        public int Tipo
        {
            get
            {
                return this.m_Tipo.GetInt32();
            }
            set
            {
                this.m_Tipo.Value = value;
            }
        }

        public string Descricao
        {
            get
            {
                return this.m_Descricao.GetString();
            }
            set
            {
                this.m_Descricao.Value = value;
            }
        }

        public decimal TribFedNacionais
        {
            get
            {
                return this.m_TribFedNacionais.GetDecimal();
            }
            set
            {
                this.m_TribFedNacionais.Value = value;
            }
        }

        public decimal TribFedImportado
        {
            get
            {
                return this.m_TribFedImportado.GetDecimal();
            }
            set
            {
                this.m_TribFedImportado.Value = value;
            }
        }

        public decimal TribEstadual
        {
            get
            {
                return this.m_TribEstadual.GetDecimal();
            }
            set
            {
                this.m_TribEstadual.Value = value;
            }
        }

        public decimal TribMunicipal
        {
            get
            {
                return this.m_TribMunicipal.GetDecimal();
            }
            set
            {
                this.m_TribMunicipal.Value = value;
            }
        }

        /// <summary>
        /// Read through GetDateTime, matching the field's DbType.DateTime.
        /// </summary>
        public DateTime VigenciaInicio
        {
            get
            {
                return this.m_VigenciaInicio.GetDateTime();
            }
            set
            {
                this.m_VigenciaInicio.Value = value;
            }
        }

        public DateTime VigenciaFim
        {
            get
            {
                return this.m_VigenciaFim.GetDateTime();
            }
            set
            {
                this.m_VigenciaFim.Value = value;
            }
        }

        public string Chave
        {
            get
            {
                return this.m_Chave.GetString();
            }
            set
            {
                this.m_Chave.Value = value;
            }
        }

        public string Versao
        {
            get
            {
                return this.m_Versao.GetString();
            }
            set
            {
                this.m_Versao.Value = value;
            }
        }
    }
}
