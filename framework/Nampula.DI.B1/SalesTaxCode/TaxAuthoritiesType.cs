/*
 * Maps OSTT through TableAdapter with two typed columns, AbsId and NfTaxId. The public FieldsName
 * struct exposes the column names to queries elsewhere, and FieldsDescription only supplies the
 * labels handed to each TableAdapterField.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.SalesTaxCode
{
    // tipos de imposto (OSTT); NfTaxId é o imposto fiscal (ICMS, IPI, PIS, ...)
    public class TaxAuthoritiesType : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OSTT";
        }

        public struct FieldsName
        {
            public static readonly String AbsId = "AbsId";
            public static readonly String NfTaxId = "NfTaxId";
        }

        private struct FieldsDescription
        {
            public static readonly String AbsId = "Código";
            public static readonly String NfTaxId = "Imposto da Nota Fiscal";
        }

        private readonly TableAdapterField m_AbsId = new TableAdapterField(FieldsName.AbsId, FieldsDescription.AbsId, DbType.Int32, 11, 0, true);
        /// <summary>
        /// NfTaxId uses the shorter constructor, with just a length of 20 and no DbType. The Int32
        /// code column above also gets the trailing true, and this one does not.
        /// </summary>
        private readonly TableAdapterField m_NfTaxId = new TableAdapterField(FieldsName.NfTaxId, FieldsDescription.NfTaxId, 20);

        public TaxAuthoritiesType() : base(Definition.TableName)
        { }

        public TaxAuthoritiesType(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 AbsId { get => m_AbsId.GetInt32(); set => m_AbsId.Value = value; }
        public String NfTaxId { get => m_NfTaxId.GetString(); set => m_NfTaxId.Value = value; }
    }
}
