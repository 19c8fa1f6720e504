/*
 * Maps one row of UtilizacaoProcesso to typed properties: the entity id, UsageId, the process
 * number StatusId with its enum view, and the texts CampoFisco and TextoFisco. Each property reads
 * its TableAdapterField, writes by assigning Value, and takes its column name from FieldsName.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    public class UtilizacaoProcesso : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "UtilizacaoProcesso";
        }

        /// <summary>
        /// Column names passed to the fields below; the enum property has no column of its own and
        /// only reinterprets StatusId.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String UsageId = "UsageId";
            public static readonly String StatusId = "StatusId";
            public static readonly String CampoFisco = "CampoFisco";
            public static readonly String TextoFisco = "TextoFisco";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        private TableAdapterField m_UsageId = new TableAdapterField(FieldsName.UsageId, "Utilização", DbType.Int32);
        private TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, "Processo", DbType.Int32);
        private TableAdapterField m_CampoFisco = new TableAdapterField(FieldsName.CampoFisco, "Campo do Fisco", 100);
        private TableAdapterField m_TextoFisco = new TableAdapterField(FieldsName.TextoFisco, "Texto do Fisco", 254);

        public UtilizacaoProcesso() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Unchecked cast over StatusId in both directions. For example, 12 reads as
        /// UsageNFeRemessaTransferenciaMercadoria, and a number outside 1 to 15, such as 0, reads
        /// as an unnamed enum value instead of throwing.
        /// </summary>
        public UtilizacaoProcessoStatusEnum UtilizacaoProcessoStatusEnum
        {
            get { return (UtilizacaoProcessoStatusEnum)StatusId; }
            set { StatusId = (int)value; }
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public Int32 UsageId { get => m_UsageId.GetInt32(); set => m_UsageId.Value = value; }
        public Int32 StatusId { get => m_StatusId.GetInt32(); set => m_StatusId.Value = value; }
        public String CampoFisco { get => m_CampoFisco.GetString(); set => m_CampoFisco.Value = value; }
        public String TextoFisco { get => m_TextoFisco.GetString(); set => m_TextoFisco.Value = value; }
    }
}
