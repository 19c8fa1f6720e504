/*
 * Maps one row that links a CompanyId to a SeqCode, with an Id of its own and the SeqEstorno flag.
 * Each property reads its TableAdapterField through GetInt32 or GetBoolean and writes by assigning
 * Value, and FieldsName supplies the column names used in queries.
 */
using System.Data;
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    // As sequências de documentos do SAP (numeração de NF-e / NFC-e, NFN1.SeqCode) que pertencem a uma empresa: um documento incluído
    // com uma delas vira um Process dessa empresa (TransNoticeNfe); SeqEstorno marca a sequência de estorno.
    public class SettingCompanySeqCode : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "SettingCompanySeqCode";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string SeqCode = "SeqCode";
            public static readonly string SeqEstorno = "SeqEstorno";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Nº";
            public static readonly string CompanyId = "Empresa";
            public static readonly string SeqCode = "Sequência";
            public static readonly string SeqEstorno = "Sequência de Estorno";
        }

        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        private readonly TableAdapterField m_SeqCode = new TableAdapterField(FieldsName.SeqCode, FieldsDescription.SeqCode, DbType.Int32);
        private readonly TableAdapterField m_SeqEstorno = new TableAdapterField(FieldsName.SeqEstorno, FieldsDescription.SeqEstorno, DbType.Boolean);

        /// <summary>
        /// Passes false as the second base argument, as SettingPattern does, while
        /// NotaFiscalSequence uses the one-argument form.
        /// </summary>
        public SettingCompanySeqCode()
            : base(Definition.TableName, false) { }

        /// <summary>
        /// Chains to the parameterless constructor first, so the base adapter gets the table name
        /// before CopyBy reads the values of pSettingCompanySeqCode.
        /// </summary>
        public SettingCompanySeqCode(SettingCompanySeqCode pSettingCompanySeqCode)
            : this()
        {
            CopyBy(pSettingCompanySeqCode);
        }

        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        /// <summary>
        /// Holds the same value as NotaFiscalSequence.SeqCode, so a lookup by it there gives the
        /// sequence's name and model.
        /// </summary>
        public int SeqCode
        {
            get { return m_SeqCode.GetInt32(); }
            set { m_SeqCode.Value = value; }
        }

        public bool SeqEstorno
        {
            get { return m_SeqEstorno.GetBoolean(); }
            set { m_SeqEstorno.Value = value; }
        }
    }
}
