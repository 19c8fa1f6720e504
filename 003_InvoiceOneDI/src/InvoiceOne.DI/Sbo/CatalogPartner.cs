/*
 * Maps the rows of the OSCN table to typed properties. Each column has a private TableAdapterField
 * holding its name, description and type, and each public property reads or writes that field's
 * value. The constructors fix the table name first, then optionally the company database, and the
 * copy constructor then copies field values from another instance. The nested structs hold the
 * column names and descriptions the fields are built from, so the fields and other code can refer
 * to columns without repeating literal strings.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Sbo
{
    public class CatalogPartner : TableAdapter
    {
        /// <summary>
        /// The only field built with an explicit DbType.String plus extra arguments. The other text
        /// columns pass just a number after the description, and the numeric columns pass a DbType
        /// instead.
        /// </summary>
        private TableAdapterField m_ItemCode = new TableAdapterField(FieldsName.ItemCode, FieldsDescription.ItemCode, DbType.String, 50, null, true, false);
        private TableAdapterField m_CardCode = new TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, 15);
        private TableAdapterField m_Substitute = new TableAdapterField(FieldsName.Substitute, FieldsDescription.Substitute, 50);
        private TableAdapterField m_Transfered = new TableAdapterField(FieldsName.Transfered, FieldsDescription.Transfered, 1);
        private TableAdapterField m_DataSource = new TableAdapterField(FieldsName.DataSource, FieldsDescription.DataSource, 1);
        /// <summary>
        /// UserSign and UserSign2 are declared DbType.UInt16 while their properties are int; see
        /// the getters below.
        /// </summary>
        private TableAdapterField m_UserSign = new TableAdapterField(FieldsName.UserSign, FieldsDescription.UserSign, DbType.UInt16);
        private TableAdapterField m_UserSign2 = new TableAdapterField(FieldsName.UserSign2, FieldsDescription.UserSign2, DbType.UInt16);
        private TableAdapterField m_ShowSCN = new TableAdapterField(FieldsName.ShowSCN, FieldsDescription.ShowSCN, 1);
        private TableAdapterField m_IsDefault = new TableAdapterField(FieldsName.IsDefault, FieldsDescription.IsDefault, 1);
        private TableAdapterField m_Descriptio = new TableAdapterField(FieldsName.Descriptio, FieldsDescription.Descriptio, 200);
        /// <summary>
        /// DataVers is the one Int32 column here and is read back with GetInt32.
        /// </summary>
        private TableAdapterField m_DataVers = new TableAdapterField(FieldsName.DataVers, FieldsDescription.DataVers, DbType.Int32);

        /// <summary>
        /// The parameterless constructor hands Definition.TableName to the base, and the other
        /// constructors chain to it, so every instance is bound to OSCN.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Nome da tabela do catalogopartner. "OSCN"
            /// </summary>
            public static readonly string TableName = "OSCN";
        }

        public struct FieldsName
        {
            /// <summary>Nome do campo "ItemCode"</summary>
            public static readonly string ItemCode = "ItemCode";
            /// <summary>Nome do campo "CardCode"</summary>
            public static readonly string CardCode = "CardCode";
            /// <summary>Nome do campo "Substitute"</summary>
            public static readonly string Substitute = "Substitute";
            /// <summary>Nome do campo "Transfered"</summary>
            public static readonly string Transfered = "Transfered";
            /// <summary>Nome do campo "DataSource"</summary>
            public static readonly string DataSource = "DataSource";
            /// <summary>Nome do campo "UserSign"</summary>
            public static readonly string UserSign = "UserSign";
            /// <summary>Nome do campo "UserSign2"</summary>
            public static readonly string UserSign2 = "UserSign2";
            /// <summary>Nome do campo "ShowSCN"</summary>
            public static readonly string ShowSCN = "ShowSCN";
            /// <summary>Nome do campo "IsDefault"</summary>
            public static readonly string IsDefault = "IsDefault";
            /// <summary>Nome do campo "Descriptio"</summary>
            public static readonly string Descriptio = "Descriptio";
            /// <summary>Nome do campo "DataVers"</summary>
            public static readonly string DataVers = "DataVers";

        }

        /// <summary>
        /// Descriptions repeat the column names, except ItemCode, whose description is the
        /// Portuguese word for code.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string ItemCode = "Código";
            public static readonly string CardCode = "CardCode";
            public static readonly string Substitute = "Substitute";
            public static readonly string Transfered = "Transfered";
            public static readonly string DataSource = "DataSource";
            public static readonly string UserSign = "UserSign";
            public static readonly string UserSign2 = "UserSign2";
            public static readonly string ShowSCN = "ShowSCN";
            public static readonly string IsDefault = "IsDefault";
            public static readonly string Descriptio = "Descriptio";
            public static readonly string DataVers = "DataVers";
        }

        #region Constructors
        /// <summary>
        /// Inicializando o Adapter e definindo a tabela.
        /// </summary>
        public CatalogPartner() : base(Definition.TableName) { }

        /// <summary>
        /// Inicializando o Adapter e definindo a tabela e empresa.
        /// </summary>
        /// <param name="pCompanyDb">Nome do banco da empresa SAP.</param>
        public CatalogPartner(string pCompanyDb) : this()
        {
            // Runs after this() has set the table name, so DBName is assigned on an adapter
            // already bound to OSCN.
            this.DBName = pCompanyDb;
        }

        /// <summary>
        /// Criando uma cópia de um <see cref="CatalogPartner"/>.
        /// </summary>
        /// <param name="pCatalog">Instancia do objeto a ser copiado.</param>
        public CatalogPartner(CatalogPartner pCatalog) : this(pCatalog.DBName)
        {
            // this(pCatalog.DBName) runs first, so the copy targets the same database as the
            // source before CopyBy brings over its values. A null pCatalog throws a
            // NullReferenceException while DBName is being read, before any copying.
            this.CopyBy(pCatalog);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each property is a thin pass-through: the getter converts the stored value with the
        /// typed Get call, and the setter assigns Value directly, so any conversion or checking is
        /// left to TableAdapterField.
        /// </summary>
        public string ItemCode
        {
            get { return m_ItemCode.GetString(); }
            set { m_ItemCode.Value = value; }
        }

        public string CardCode
        {
            get { return m_CardCode.GetString(); }
            set { m_CardCode.Value = value; }
        }

        public string Substitute
        {
            get { return m_Substitute.GetString(); }
            set { m_Substitute.Value = value; }
        }

        public string Transfered
        {
            get { return m_Transfered.GetString(); }
            set { m_Transfered.Value = value; }
        }

        public string DataSource
        {
            get { return m_DataSource.GetString(); }
            set { m_DataSource.Value = value; }
        }

        public int UserSign
        {
            // Read through GetUInt16 to match the field's DbType.UInt16 declaration, then returned
            // as int. The setter accepts any int, so the range is not enforced in this class.
            get { return m_UserSign.GetUInt16(); }
            set { m_UserSign.Value = value; }
        }

        public int UserSign2
        {
            get { return m_UserSign2.GetUInt16(); }
            set { m_UserSign2.Value = value; }
        }

        public string ShowSCN
        {
            get { return m_ShowSCN.GetString(); }
            set { m_ShowSCN.Value = value; }
        }

        public string IsDefault
        {
            get { return m_IsDefault.GetString(); }
            set { m_IsDefault.Value = value; }
        }

        public string Descriptio
        {
            get { return m_Descriptio.GetString(); }
            set { m_Descriptio.Value = value; }
        }

        public int DataVers
        {
            // Read with GetInt32 to match the DbType.Int32 declaration on m_DataVers.
            get { return m_DataVers.GetInt32(); }
            set { m_DataVers.Value = value; }
        }



        #endregion
    }
}
