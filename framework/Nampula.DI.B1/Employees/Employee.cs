/*
 * Exposes rows of the employee master table as typed properties, each backed by one private
 * TableAdapterField built from a column name, a display caption and a type or size. Getters
 * convert the stored value with GetInt32 or GetString, and setters assign Value directly, so the
 * same object serves both as the query template and as the result row. The FieldsName strings are
 * the keys used to look columns up in Collumns, as B1Helper.GetAll does when it builds filters.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Employees
{
    // employees (OHEM)
    public class Employee : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "OHEM";
        }

        /// <summary>
        /// Public so callers can pass these names as filter keys. FieldsDescription stays private
        /// because only the field constructors below use it.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String empID = "empID";
            public static readonly String firstName = "firstName";
            public static readonly String lastName = "lastName";
            public static readonly String salesPrson = "salesPrson";
            public static readonly String email = "email";
            public static readonly String CPF = "CPF";
        }

        private struct FieldsDescription
        {
            public static readonly String empID = "Código";
            public static readonly String firstName = "Nome";
            public static readonly String lastName = "Sobrenome";
            public static readonly String salesPrson = "Vendedor";
            public static readonly String email = "E-mail";
            public static readonly String CPF = "CPF";
        }

        private readonly TableAdapterField m_empID = new TableAdapterField(FieldsName.empID, FieldsDescription.empID, DbType.Int32, 11, 0, true);
        private readonly TableAdapterField m_firstName = new TableAdapterField(FieldsName.firstName, FieldsDescription.firstName, 50);
        private readonly TableAdapterField m_lastName = new TableAdapterField(FieldsName.lastName, FieldsDescription.lastName, 50);
        private readonly TableAdapterField m_salesPrson = new TableAdapterField(FieldsName.salesPrson, FieldsDescription.salesPrson, DbType.Int32);
        private readonly TableAdapterField m_email = new TableAdapterField(FieldsName.email, FieldsDescription.email, 100);
        private readonly TableAdapterField m_CPF = new TableAdapterField(FieldsName.CPF, FieldsDescription.CPF, 20);

        /// <summary>
        /// The parameterless constructor satisfies the new() constraint of B1Helper.GetAll and
        /// GetByKey, which set DBName after creating the instance.
        /// </summary>
        public Employee() : base(Definition.TableName)
        { }

        public Employee(string pDBName) : base(pDBName, Definition.TableName)
        { }

        public Int32 empID { get => m_empID.GetInt32(); set => m_empID.Value = value; }
        public String firstName { get => m_firstName.GetString(); set => m_firstName.Value = value; }
        public String lastName { get => m_lastName.GetString(); set => m_lastName.Value = value; }
        public Int32 salesPrson { get => m_salesPrson.GetInt32(); set => m_salesPrson.Value = value; }
        public String email { get => m_email.GetString(); set => m_email.Value = value; }
        public String CPF { get => m_CPF.GetString(); set => m_CPF.Value = value; }
    }
}
