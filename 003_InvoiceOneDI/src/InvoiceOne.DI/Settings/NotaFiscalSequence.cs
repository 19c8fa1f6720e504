/*
 * Maps rows of the sequence table to typed properties. Each property reads its TableAdapterField
 * through GetInt32 or GetString and writes by assigning Value, and the FieldsName constants give
 * the column names for queries.
 */
using System;
using System.Data;
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    // As sequências de Nota Fiscal da empresa SAP (NFN1): SeqCode, seu nome e o modelo fiscal (ONFM) que ela numera.
    public class NotaFiscalSequence : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "NFN1";
        }

        public struct FieldsName
        {
            public static readonly String SeqCode = "SeqCode";
            public static readonly String SeqName = "SeqName";
            public static readonly String Model = "Model";
        }

        /// <summary>
        /// FieldsDescription is private here, so these labels are used only in the field
        /// definitions below.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String SeqCode = "Sequência";
            public static readonly String SeqName = "Nome da Sequência";
            public static readonly String Model = "Modelo";
        }

        private readonly TableAdapterField m_SeqCode = new TableAdapterField(FieldsName.SeqCode, FieldsDescription.SeqCode, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_SeqName = new TableAdapterField(FieldsName.SeqName, FieldsDescription.SeqName, 100);
        private readonly TableAdapterField m_Model = new TableAdapterField(FieldsName.Model, FieldsDescription.Model, DbType.Int32);

        public NotaFiscalSequence() : base(Definition.TableName)
        {
        }

        /// <summary>
        /// Passes pDBName to the base adapter along with the table name, whereas the parameterless
        /// constructor gives only the table name.
        /// </summary>
        public NotaFiscalSequence(string pDBName) : base(pDBName, Definition.TableName)
        {
        }

        public Int32 SeqCode { get => m_SeqCode.GetInt32(); set => m_SeqCode.Value = value; }
        public String SeqName { get => m_SeqName.GetString(); set => m_SeqName.Value = value; }
        public Int32 Model { get => m_Model.GetInt32(); set => m_Model.Value = value; }
    }
}
