/*
 * Maps one row of the DocReceivedHist table as a TableAdapter. Each column is held in a private
 * TableAdapterField, and each public property either reads that field through a typed getter or
 * writes its Value. Column names come from FieldsName and display captions from FieldsDescription,
 * so every column is keyed in two places that must stay in step. Status is stored as a plain
 * integer, with an enum view layered on top. The copy constructor builds an empty row first and
 * then copies another row into it.
 */
using Nampula.DI;
using System;
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers
{
    public class DocReceivedHist : TableAdapter
    {
        /// <summary>
        /// Only the Id field passes the extra arguments 11, 0, true, true. The other fields use
        /// shorter overloads, and the text fields pass a number where the others pass a DbType.
        /// </summary>
        private readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        private readonly TableAdapterField m_DocReceivedId = new TableAdapterField(FieldsName.DocReceivedId, FieldsDescription.DocReceivedId, DbType.Int32);
        private readonly TableAdapterField m_StatusId = new TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, DbType.Int32);
        private readonly TableAdapterField m_Hist = new TableAdapterField(FieldsName.Hist, FieldsDescription.Hist, 4000);
        private readonly TableAdapterField m_DateAdd = new TableAdapterField(FieldsName.DateAdd, FieldsDescription.DateAdd, DbType.DateTime);
        private readonly TableAdapterField m_UserName = new TableAdapterField(FieldsName.UserName, FieldsDescription.UserName, 200);
        private readonly TableAdapterField m_Machine = new TableAdapterField(FieldsName.Machine, FieldsDescription.Machine, 200);

        public DocReceivedHist() : base(Definition.TableName, false)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor so the table name is set before CopyBy fills the
        /// fields from the given row.
        /// </summary>
        public DocReceivedHist(DocReceivedHist pDocReceivedHist) : this()
        {
            CopyBy(pDocReceivedHist);
        }

        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public int DocReceivedId
        {
            get => m_DocReceivedId.GetInt32();
            set => m_DocReceivedId.Value = value;
        }

        public int StatusId
        {
            get => m_StatusId.GetInt32();
            set => m_StatusId.Value = value;
        }

        /// <summary>
        /// The getter casts the stored integer straight to the enum with no range check, so an
        /// integer with no matching member still yields a value. The setter converts back through
        /// To&lt;int&gt; and writes StatusId, so both views share one stored field.
        /// </summary>
        public DocReceivedStatusEnum StatusIdEnum
        {
            get => (DocReceivedStatusEnum)StatusId;
            set => StatusId = value.To<int>();
        }

        public string Hist
        {
            get => m_Hist.GetString();
            set => m_Hist.Value = value;
        }

        public DateTime DateAdd
        {
            get => m_DateAdd.GetDateTime();
            set => m_DateAdd.Value = value;
        }

        public string UserName
        {
            get => m_UserName.GetString();
            set => m_UserName.Value = value;
        }

        public string Machine
        {
            get => m_Machine.GetString();
            set => m_Machine.Value = value;
        }

        public struct Definition
        {
            public static readonly string TableName = "DocReceivedHist";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "DocReceivedId";
            public static readonly string StatusId = "StatusId";
            public static readonly string DateAdd = "DateAdd";
            public static readonly string Hist = "Hist";
            public static readonly string UserName = "UserName";
            public static readonly string Machine = "Machine";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string DocReceivedId = "Id Documento";
            public static readonly string StatusId = "Status";
            public static readonly string DateAdd = "Data de Inclusão";
            public static readonly string Hist = "Histórico";
            public static readonly string UserName = "Nome do Usuário";
            public static readonly string Machine = "Nome da Máquina";
        }
    }
}
