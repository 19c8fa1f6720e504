/*
 * Maps the OSLP table with just SlpCode and Email, so one sales person's email can be loaded by
 * code. Column names and descriptions come from the nested FieldsName and Description structs, and
 * the copy constructor duplicates another instance through CopyBy.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Processes
{
    public class SalesPersonComEmail : TableAdapter
    {
        public SalesPersonComEmail() : base(@"OSLP", false) { }
        /// <summary>
        /// Runs the parameterless constructor first, then points the adapter at the given company
        /// database.
        /// </summary>
        public SalesPersonComEmail(string pCompanyDb) : this()
        {
            DBName = pCompanyDb;
        }
        public SalesPersonComEmail(SalesPersonComEmail source) : this()
        {
            CopyBy(source);
        }

        TableAdapterField m_SlpCode = new TableAdapterField(FieldsName.SlpCode, Description.SlpCode, DbType.Int32, 6, 0, true);
        public int SlpCode { get { return m_SlpCode.GetInt32(); } set { m_SlpCode.Value = value; } }

        TableAdapterField m_Email = new TableAdapterField(FieldsName.Email, Description.Email, 100);
        public string Email { get { return m_Email.GetString(); } set { m_Email.Value = value; } }


        /// <summary>
        /// Stores the code in the SlpCode field before calling the parameterless base GetByKey,
        /// which takes no key argument, and returns that call's result.
        /// </summary>
        public bool GetByKey(int pSlpCode)
        {
            SlpCode = pSlpCode;
            return GetByKey();
        }

        public struct FieldsName { public static readonly string SlpCode = "SlpCode", Email = "Email"; }
        public struct Description { public static readonly string SlpCode = "Código", Email = "Email"; }
    }
}
