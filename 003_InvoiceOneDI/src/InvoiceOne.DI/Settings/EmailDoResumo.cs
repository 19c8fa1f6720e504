/*
 * Maps rows of the EmailDoResumo table to typed properties: an Id, the CompanyId the address
 * belongs to, and the Email address itself. Each property reads and writes its own
 * TableAdapterField, so the object holds no state beyond those fields. No save handlers are
 * registered, so any value, including an empty address or a zero company, goes to the base class
 * as is.
 */
using Nampula.DI;
using System;
using System.Text;


namespace InvoiceOne.DI.Settings
{
    public class EmailDoResumo : TableAdapter
    {
        #region Struct

        public struct Definition
        {
            public readonly static string TableName = "EmailDoResumo";
        }

        public struct FieldsName
        {
            public readonly static string Id = "Id";
            public readonly static string CompanyId = "CompanyId";
            public readonly static string Email = "Email";
        }

        public struct FieldsDescription
        {
            public readonly static string Id = "Código";
            public readonly static string CompanyId = "Empresa";
            public readonly static string Email = "E-mail";
        }

        #endregion

        #region Fields

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32);
        private TableAdapterField m_Email = new TableAdapterField(FieldsName.Email, FieldsDescription.Email, 200);
        #endregion

        #region Constutors

        /// <summary>
        /// Passes true as the base flag, where the other table adapters here pass false.
        /// </summary>
        public EmailDoResumo() : base(Definition.TableName, true)
        {}
        /// <summary>
        /// Chaining to this() first lets the base setup run before CopyBy copies the values from
        /// the given row.
        /// </summary>
        public EmailDoResumo(EmailDoResumo pEmailResumo) : this()
        {
            CopyBy(pEmailResumo);
        }
        #endregion

        #region Propertys

        public int Id
        {
            get
            {
                return m_Id.GetInt32();
            }
            set
            {
               m_Id.Value = value;

            }
        }
        public int CompanyId
        {
            get
            {
                return m_CompanyId.GetInt32();
            }
            set
            {
               m_CompanyId.Value = value;

            }
        }
        public string Email
        {
            get
            {
                return m_Email.GetString();
            }
            set
            {
               m_Email.Value = value;

            }
        }

        #endregion
    }
}
