/*
 * Maps one row of the LayoutImpressao table onto a TableAdapter subclass. Each column has three
 * parts: a name constant in FieldsName, a display label in FieldsDescription, and a
 * TableAdapterField that holds its value. The public properties read through the field's typed
 * getter and write straight into the field's Value, so the object's state lives only in those
 * TableAdapterField instances. Loading, saving and the table binding belong to the Nampula.DI base
 * class, which receives the table name from Definition.
 */
using System.Data;
using Nampula.DI;
using System;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Settings
{
    /// <summary>
    /// Enumera os campos de identificação da tabela no banco de dados.
    /// </summary>
    public class LayoutImpressao : TableAdapter
    {
        #region Table Definition
        /// <summary>
        /// Define as informações da tabela no banco de dados.
        /// </summary>
        public struct Definition
        {
            /// <summary>
            /// Passed to the base constructor, so changing it points every instance of this class
            /// at a different table.
            /// </summary>
            public static readonly string TableName = "LayoutImpressao";
        }
        #endregion

        #region Field Definitions
        /// <summary>
        /// Column names as stored in the database. The fields below are bound to these exact
        /// strings, and column lookups by name go through the same strings (see the Collumns[...]
        /// use in SettingTypeOfEmission).
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EntidadeId = "EntidadeId";
            public static readonly string Nome = "Nome";
            public static readonly string NomeArquivo = "NomeArquivo";
            public static readonly string CaminhoArquivo = "CaminhoArquivo";
            public static readonly string Padrao = "Padrao";
            public static readonly string Arquivo = "Arquivo";
            public static readonly string Original = "Original";
            public static readonly string DataAdicao = "DataAdicao";
            public static readonly string Modelo = "Modelo";
        }

        /// <summary>
        /// Human-readable labels, paired one-to-one with FieldsName. In this class they reach the
        /// table only as the second constructor argument of each field.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string EntidadeId = "ID Entidade";
            public static readonly string Nome = "Nome";
            public static readonly string NomeArquivo = "Nome Arquivo";
            public static readonly string CaminhoArquivo = "CaminhoArquivo";
            public static readonly string Padrao = "Padrão";
            public static readonly string Arquivo = "Arquivo";
            public static readonly string Original = "Original";
            public static readonly string DataAdicao = "Data de Adição";
            public static readonly string Modelo = "Modelo";
        }
        #endregion

        #region Fields
        /// <summary>
        /// Id is the only field built with the extra arguments (11, 0, true, true). Every other
        /// field passes either a DbType or a number alone; the numbers are used for the text
        /// columns, for example 200 for Nome and 400 for CaminhoArquivo.
        /// </summary>
        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, FieldsDescription.EntidadeId, DbType.Int32);
        TableAdapterField m_Nome = new TableAdapterField(FieldsName.Nome, FieldsDescription.Nome, 200);
        TableAdapterField m_NomeArquivo = new TableAdapterField(FieldsName.NomeArquivo, FieldsDescription.NomeArquivo, 200);
        TableAdapterField m_CaminhoArquivo = new TableAdapterField(FieldsName.CaminhoArquivo, FieldsDescription.CaminhoArquivo, 400);
        TableAdapterField m_Padrao = new TableAdapterField(FieldsName.Padrao, FieldsDescription.Padrao, DbType.Boolean);
        /// <summary>
        /// Holds raw binary content, which the Arquivo property reads back as a byte array.
        /// </summary>
        TableAdapterField m_Arquivo = new TableAdapterField(FieldsName.Arquivo, FieldsDescription.Arquivo, DbType.Binary);
        TableAdapterField m_Original = new TableAdapterField(FieldsName.Original, FieldsDescription.Original, DbType.Boolean);
        TableAdapterField m_DataAdicao = new TableAdapterField(FieldsName.DataAdicao, FieldsDescription.DataAdicao, DbType.DateTime);
        TableAdapterField m_Modelo = new TableAdapterField(FieldsName.Modelo, FieldsDescription.Modelo, 10);
        #endregion

        #region Construtores
        public LayoutImpressao() : base(Definition.TableName, true) { }
        /// <summary>
        /// Chains to the parameterless constructor first, so the table name and all fields exist
        /// before CopyBy fills them from pLayoutDanfe.
        /// </summary>
        public LayoutImpressao(LayoutImpressao pLayoutDanfe) : this()
        {
            CopyBy(pLayoutDanfe);
        }
        #endregion

        #region Propriedades

        /// <summary>
        /// Identificado da ocorrencia.
        /// </summary>
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        /// <summary>
        /// Id da entidade.
        /// </summary>
        public int EntidadeId
        {
            get { return m_EntidadeId.GetInt32(); }
            set { m_EntidadeId.Value = value; }
        }

        /// <summary>
        /// Nome do Layout.
        /// </summary>
        public string Nome
        {
            get { return m_Nome.GetString(); }
            set { m_Nome.Value = value; }
        }

        /// <summary>
        /// Nome do Arquivo de Layout
        /// </summary>
        public string NomeArquivo
        {
            get { return m_NomeArquivo.GetString(); }
            set { m_NomeArquivo.Value = value; }
        }

        public string CaminhoArquivo
        {
            get { return m_CaminhoArquivo.GetString(); }
            set { m_CaminhoArquivo.Value = value; }
        }

        public bool Padrao
        {
            get { return m_Padrao.GetBoolean(); }
            set { m_Padrao.Value = value; }
        }

        /// <summary>
        /// Arquivo de Layout .repx
        /// </summary>
        public byte[] Arquivo
        {
            get
            {
                // Returns null when the field or its value is null, instead of casting. A non-null
                // Value that is not a byte[] makes the cast throw InvalidCastException.
                if (m_Arquivo != null && m_Arquivo.Value != null)
                    return (byte[])m_Arquivo.Value;
                return null;
            }
            set { m_Arquivo.Value = value; }
        }

        public bool Original
        {
            get { return m_Original.GetBoolean(); }
            set { m_Original.Value = value; }
        }

        public DateTime DataAdicao
        {
            // Read through GetDateTime, so how an empty column is turned into a DateTime is
            // decided by TableAdapterField, not here.
            get { return m_DataAdicao.GetDateTime(); }
            set { m_DataAdicao.Value = value; }
        }

        /// <summary>
        /// Tipo final de arquivo: DANFE | DACTE | BOLETO
        /// </summary>
        public string Modelo
        {
            get { return m_Modelo.GetString(); }
            set { m_Modelo.Value = value; }
        }
        #endregion
    }
}
