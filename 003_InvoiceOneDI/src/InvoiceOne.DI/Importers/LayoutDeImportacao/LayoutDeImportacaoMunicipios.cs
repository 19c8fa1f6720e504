/*
 * Maps rows of the LayoutDeImportacaoMunicipios table onto typed properties: each row pairs an
 * integer Ibge code with a Descricao text under a LayoutId, plus its own Id. It follows the same
 * pattern as the other layout adapters. Names and labels come from the nested structs, one
 * TableAdapterField is declared per column, and the properties convert through GetInt64, GetInt32
 * or GetString when read.
 */
using Nampula.DI;
using System;
using System.Data;


namespace InvoiceOne.DI.Importers.LayoutDeImportacao
{
    public class LayoutDeImportacaoMunicipios : TableAdapter
    {
        #region Constructors

        public LayoutDeImportacaoMunicipios()
            : base(LayoutDeImportacaoMunicipios.Definition.TableName, false)
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first so the table name reaches the base, then
        /// applies CopyBy to the given instance.
        /// </summary>
        public LayoutDeImportacaoMunicipios(LayoutDeImportacaoMunicipios pIntegracaoXmlMunicipios)
            : this()
        {
            CopyBy(pIntegracaoXmlMunicipios);
        }

        #endregion // Constructors

        #region Struct

        public struct Definition
        {
            public static readonly string TableName = "LayoutDeImportacaoMunicipios";
        }

        /// <summary>
        /// These strings are the names handed to each TableAdapterField; keep them in step with the
        /// field declarations below.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string LayoutId = "LayoutId";
            public static readonly string Ibge = "Ibge";
            public static readonly string Descricao = "Descricao";
        }

        /// <summary>
        /// Labels shown alongside each name; private because only the field declarations here
        /// reference them.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string LayoutId = "Código do Layout";
            public static readonly string Ibge = "Código IBGE";
            public static readonly string Descricao = "Município";
        }

        #endregion // Struct

        #region Fields

        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int64, 11, 0, true, true);
        TableAdapterField m_LayoutId = new TableAdapterField(FieldsName.LayoutId, FieldsDescription.LayoutId, DbType.Int64);
        /// <summary>
        /// Ibge is the only Int32 column among these adapters, so its property reads it with
        /// GetInt32 rather than GetInt64.
        /// </summary>
        TableAdapterField m_Ibge = new TableAdapterField(FieldsName.Ibge, FieldsDescription.Ibge, DbType.Int32);
        /// <summary>
        /// Descricao uses the overload taking an integer, here 100, in place of a DbType.
        /// </summary>
        TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, FieldsDescription.Descricao, 100);

        #endregion // Fields

        #region Properties

        public long Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }


        public Int64 LayoutId {
            get { return m_LayoutId.GetInt64(); }
            set { m_LayoutId.Value = value; }
        }


        /// <summary>
        /// Reading goes through GetInt32, and writing stores the int directly in Value.
        /// </summary>
        public int Ibge {
            get { return m_Ibge.GetInt32(); }
            set { m_Ibge.Value = value; }
        }


        public String Descricao {
            get { return m_Descricao.GetString(); }
            set { m_Descricao.Value = value; }
        }

        #endregion // Properties
    }
}
