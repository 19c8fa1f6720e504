/*
 * Maps the MessageReturn table to typed properties, giving its table name, column names and column
 * captions as static values. Id and Message pass straight through to their columns, while StatusId
 * is stored as an int and read back as a ProcessStatusEnum.
 */
#region using

using System.Text;

using Nampula.DI;
using TaxOne.Tipos;

#endregion

namespace InvoiceOne.DI.Processes
{
    #region MessageReturn
    public partial class MessageReturn : TableAdapter
    {
        #region Campos
        #endregion
        #region Construtores

        /// <summary>
        /// Copy constructor: it runs the parameterless constructor first so the column objects
        /// exist, then copies the source's values into them.
        /// </summary>
        public MessageReturn(MessageReturn pMessageReturn)
            : this()
        {
            CopyBy(pMessageReturn);
        }
        #endregion
        public struct Definition
        {
            static public readonly string TableName = "MessageReturn";
        }
        /// <summary>
        /// Column names used in queries and filters; FieldsDescription holds the matching captions.
        /// </summary>
        public struct FieldsName
        {
            static public readonly string Id = "Id";
            static public readonly string Message = "Message";
            static public readonly string StatusId = "StatusId";
        }
        public struct FieldsDescription
        {
            static public readonly string Id = "Código";
            static public readonly string Message = "Message";
            static public readonly string StatusId = "StatusId";
        }
        #region Propriedades
        public int Id
        {
            set
            {
                m_Id.Value = value;
            }
            get
            {
                return m_Id.GetInt32();
            }
        }

        public string Message
        {
            set
            {
                m_Message.Value = value;
            }
            get
            {
                return m_Message.GetString();
            }
        }

        /// <summary>
        /// The enum is stored through To&lt;int&gt;() and rebuilt by a cast, so an int in the
        /// column with no matching member comes back as an unnamed enum value.
        /// </summary>
        public ProcessStatusEnum StatusId
        {
            set
            {
                m_StatusId.Value = value.To<int>();
            }
            get
            {
                return (ProcessStatusEnum)m_StatusId.GetInt32();
            }
        }
        #endregion
    }
    #endregion
}
