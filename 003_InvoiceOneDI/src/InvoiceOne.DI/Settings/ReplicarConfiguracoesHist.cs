/*
 * Wraps rows of the ReplicarConfiguracoesHist table: a company id, a company name, a Licenciado
 * string and a Hist text. Each is a property over a TableAdapterField. Create is overridden with
 * an empty body, so calling Create on this adapter does nothing and never reaches the base
 * implementation.
 */
using System.Data;

using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    public class ReplicarConfiguracoesHist : TableAdapter
    {
        /// <summary>
        /// No field is marked as primary key. CompanyId is the only field given a DbType.
        /// </summary>
        readonly TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, DbType.Int32);
        /// <summary>
        /// The string fields take a single numeric argument and no DbType: 200, 20 and 4000.
        /// </summary>
        readonly TableAdapterField m_CompanyName = new TableAdapterField(FieldsName.CompanyName, FieldsDescription.CompanyName, 200);
        readonly TableAdapterField m_Licenciado = new TableAdapterField(FieldsName.Licenciado, FieldsDescription.Licenciado, 20);
        readonly TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 4000);

        public ReplicarConfiguracoesHist() : base(Definition.TableName, false) { }

        /// <summary>
        /// The override is empty and does not call base.Create.
        /// </summary>
        public override void Create()
        {
        }

        public int CompanyId
        {
            get => m_CompanyId.GetInt32();
            set => m_CompanyId.Value = value;
        }

        public string CompanyName
        {
            get => m_CompanyName.GetString();
            set => m_CompanyName.Value = value;
        }

        public string Licenciado
        {
            get => m_Licenciado.GetString();
            set => m_Licenciado.Value = value;
        }

        public string Hist
        {
            get => m_Hist.GetString();
            set => m_Hist.Value = value;
        }

        public struct Definition
        {
            public static readonly string TableName = "ReplicarConfiguracoesHist";
        }

        public struct FieldsName
        {
            public static readonly string CompanyId = "CompanyId";
            public static readonly string CompanyName = "CompanyName";
            public static readonly string Licenciado = "Licenciado";
            public static readonly string Hist = "Hist";
        }

        public struct FieldsDescription
        {
            /// <summary>
            /// These are Portuguese display labels; FieldsName holds the column names themselves.
            /// </summary>
            public static readonly string CompanyId = "Empresa";
            public static readonly string CompanyName = "Nome da Empresa";
            public static readonly string Licenciado = "Licenciado";
            public static readonly string Hist = "Hist";
        }
    }
}
