/*
 * Maps the UtilizacoesDaExportacaoIndireta code list: an Id key, an Int32 Codigo and a Descricao
 * of up to 100 characters. Each is reached through a property over its TableAdapterField.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class UtilizacoesDaExportacaoIndireta : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "UtilizacoesDaExportacaoIndireta";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String Codigo = "Codigo";
            public static readonly String Descricao = "Descricao";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Codigo is a separate Int32 column from the Id key, so the two values can differ, and a
        /// lookup by code has to use this column.
        /// </summary>
        private TableAdapterField m_Codigo = new TableAdapterField(FieldsName.Codigo, "Utilização", DbType.Int32);
        private TableAdapterField m_Descricao = new TableAdapterField(FieldsName.Descricao, "Descrição", 100);

        public UtilizacoesDaExportacaoIndireta() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 Codigo { get => m_Codigo.GetInt32(); set => m_Codigo.Value = value; }
        public String Descricao { get => m_Descricao.GetString(); set => m_Descricao.Value = value; }
    }
}
