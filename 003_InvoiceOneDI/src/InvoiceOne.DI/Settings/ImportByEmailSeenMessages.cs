/*
 * Wraps rows of the ImportByEmailSeenMessages table, which has two string columns, a UId and an
 * e-mail address. Each column is exposed as a property over a TableAdapterField built from the
 * nested name and description constants.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Settings
{
    public class ImportByEmailSeenMessages : TableAdapter
    {
        #region Fields

        /// <summary>
        /// Neither field is marked as primary key. Both are strings, with sizes 500 and 400, and no
        /// DbType is passed to either.
        /// </summary>
        readonly TableAdapterField m_UId = new TableAdapterField(FieldsName.UId, FieldsDescription.UId, size: 500);
        readonly TableAdapterField m_EmailAddress = new TableAdapterField(FieldsName.EmailAddress, FieldsDescription.EmailAddress, size: 400);

        #endregion

        /// <summary>
        /// There is no copy constructor, so copies have to be made through the base class members.
        /// </summary>
        public ImportByEmailSeenMessages() : base(Definition.TableName, false) { }

        /// <summary>
        /// Campo Id. Necessário para identificação do registro.
        /// </summary>
        public string UId
        {
            get => m_UId.GetString();
            set => m_UId.Value = value;
        }

        public string EmailAddress
        {
            get => m_EmailAddress.GetString();
            set => m_EmailAddress.Value = value;
        }

        public struct Definition
        {
            public static readonly string TableName = "ImportByEmailSeenMessages";
        }

        public struct FieldsName
        {
            public static readonly string UId = "UId";
            public static readonly string EmailAddress = "EmailAddress";
        }

        public struct FieldsDescription
        {
            public static readonly string UId = "UId";
            public static readonly string EmailAddress = "E-mail";
        }
    }
}
