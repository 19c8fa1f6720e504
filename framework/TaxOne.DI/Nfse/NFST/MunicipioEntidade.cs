/*
 * Holds, for one entity and one municipality, the IBGE code, name and UF, how the provider is
 * identified and informed, whether a login is needed with its user and password, the municipal
 * registration and the IsInvent flag. Each property reads its TableAdapterField through the typed
 * getter and writes by assigning Value, so the fields are the only state.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Nfse.NFST
{
    public class MunicipioEntidade : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "MunicipioEntidade";
        }

        public struct FieldsName
        {
            /// <summary>
            /// These strings are the column names given to the fields, and callers can use them as
            /// keys to filter rows, as ECF.FieldsName.Entidade is used with DBTaxOne.GetAll.
            /// </summary>
            public static readonly String Id = "Id";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String CodigoIbge = "CodigoIbge";
            public static readonly String Municipio = "Municipio";
            public static readonly String UF = "UF";
            public static readonly String IdFiscal = "IdFiscal";
            public static readonly String InfPrestadorEnum = "InfPrestadorEnum";
            public static readonly String Login = "Login";
            public static readonly String Usuario = "Usuario";
            public static readonly String Senha = "Senha";
            public static readonly String Im = "Im";
            public static readonly String IsInvent = "IsInvent";
        }

        /// <summary>
        /// Id is the only field built with the extra size and flag arguments; each of the others
        /// takes a caption and either a type or a text length.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        /// <summary>
        /// The IBGE code is stored as an integer, unlike the text columns below.
        /// </summary>
        private TableAdapterField m_CodigoIbge = new TableAdapterField(FieldsName.CodigoIbge, "Código IBGE", DbType.Int32);
        private TableAdapterField m_Municipio = new TableAdapterField(FieldsName.Municipio, "Município", 100);
        /// <summary>
        /// UF allows two characters.
        /// </summary>
        private TableAdapterField m_UF = new TableAdapterField(FieldsName.UF, "UF", 2);
        /// <summary>
        /// IdFiscal and InfPrestadorEnum are plain integers here; nothing in this class converts
        /// them to an enum or checks them against one, so callers must cast and validate.
        /// </summary>
        private TableAdapterField m_IdFiscal = new TableAdapterField(FieldsName.IdFiscal, "Identificação do Prestador", DbType.Int32);
        private TableAdapterField m_InfPrestadorEnum = new TableAdapterField(FieldsName.InfPrestadorEnum, "Informar Prestador", DbType.Int32);
        /// <summary>
        /// Login is a flag; Usuario and Senha hold up to 100 characters each.
        /// </summary>
        private TableAdapterField m_Login = new TableAdapterField(FieldsName.Login, "Login na Prefeitura", DbType.Boolean);
        private TableAdapterField m_Usuario = new TableAdapterField(FieldsName.Usuario, "Usuário", 100);
        private TableAdapterField m_Senha = new TableAdapterField(FieldsName.Senha, "Senha", 100);
        /// <summary>
        /// The municipal registration is text of up to 30 characters, so leading zeros and
        /// punctuation are kept as entered.
        /// </summary>
        private TableAdapterField m_Im = new TableAdapterField(FieldsName.Im, "Inscrição Municipal", 30);
        private TableAdapterField m_IsInvent = new TableAdapterField(FieldsName.IsInvent, "Invent", DbType.Boolean);

        /// <summary>
        /// Only the table name is passed; unlike ModeloFiscalReferencia, no initial rows are
        /// declared.
        /// </summary>
        public MunicipioEntidade() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public Int32 CodigoIbge { get => m_CodigoIbge.GetInt32(); set => m_CodigoIbge.Value = value; }
        public String Municipio { get => m_Municipio.GetString(); set => m_Municipio.Value = value; }
        public String UF { get => m_UF.GetString(); set => m_UF.Value = value; }
        public Int32 IdFiscal { get => m_IdFiscal.GetInt32(); set => m_IdFiscal.Value = value; }
        public Int32 InfPrestadorEnum { get => m_InfPrestadorEnum.GetInt32(); set => m_InfPrestadorEnum.Value = value; }
        public Boolean Login { get => m_Login.GetBoolean(); set => m_Login.Value = value; }
        public String Usuario { get => m_Usuario.GetString(); set => m_Usuario.Value = value; }
        public String Senha { get => m_Senha.GetString(); set => m_Senha.Value = value; }
        public String Im { get => m_Im.GetString(); set => m_Im.Value = value; }
        public Boolean IsInvent { get => m_IsInvent.GetBoolean(); set => m_IsInvent.Value = value; }
    }
}
