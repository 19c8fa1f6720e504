/*
 * Maps the OSLP table through TableAdapter with one typed column, SlpCode. Both constructors pass
 * the table name to the base, and the second also passes a database name. The property reads and
 * writes the backing TableAdapterField.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.SalesPersons
{
    // vendedores (OSLP); -1 é o "nenhum vendedor" do SAP
    public class SalesPerson : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OSLP";
        }

        public struct FieldsName
        {
            public static readonly String SlpCode = "SlpCode";
        }

        private struct FieldsDescription
        {
            public static readonly String SlpCode = "Código";
        }

        private readonly TableAdapterField m_SlpCode = new TableAdapterField(FieldsName.SlpCode, FieldsDescription.SlpCode, DbType.Int32, 11, 0, true);

        public SalesPerson() : base(Definition.TableName)
        { }

        public SalesPerson(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public static class DefaultSeller
        {
            /// <summary>
            /// Use this constant, not a literal -1, wherever a document needs the no-seller code.
            /// </summary>
            public const Int32 SlpCode = -1;
        }

        public Int32 SlpCode { get => m_SlpCode.GetInt32(); set => m_SlpCode.Value = value; }
    }
}
