/*
 * Reads a warehouse row from the OWHS table by its code and tells whether its DropShip flag is
 * "Y". Add, Update and Remove are overridden with empty bodies, so this adapter only reads.
 * EhExpedicaoDireta creates an instance for a company database, looks up the code and checks the
 * flag in a single call.
 */
using System.Data;

namespace InvoiceOne.DI.Scripts
{
    public class DepositoDefinicaoMapper : Nampula.DI.TableAdapter
    {
        /// <summary>
        /// GetByKey writes the requested code into this field before the base lookup runs.
        /// </summary>
        private readonly Nampula.DI.TableAdapterField m_WhsCode = new Nampula.DI.TableAdapterField(FieldsName.WhsCode, Description.WhsCode, DbType.String, 8, null, true, false);
        private readonly Nampula.DI.TableAdapterField m_WhsName = new Nampula.DI.TableAdapterField(FieldsName.WhsName, Description.WhsName, 100);
        private readonly Nampula.DI.TableAdapterField m_DropShip = new Nampula.DI.TableAdapterField(FieldsName.DropShip, Description.DropShip, 1);

        public DepositoDefinicaoMapper() : base(Definition.TableName, false) { }
        /// <summary>
        /// Sets DBName so that the lookup runs against the given company database.
        /// </summary>
        public DepositoDefinicaoMapper(string companyDb) : this() { this.DBName = companyDb; }

        public string WhsCode { get => m_WhsCode.GetString(); set => m_WhsCode.Value = value; }
        public string WhsName { get => m_WhsName.GetString(); set => m_WhsName.Value = value; }
        public string DropShipRaw { get => m_DropShip.GetString(); set => m_DropShip.Value = value; }
        
        /// <summary>
        /// The comparison ignores case: "Y" or "y" gives true, while "N", empty or null give false.
        /// </summary>
        public bool ExpedicaoDireta =>
            string.Equals(DropShipRaw, "Y", System.StringComparison.OrdinalIgnoreCase);

        public bool GetByKey(string whsCode)
        {
            this.WhsCode = whsCode;
            return base.GetByKey();
        }

        /// <summary>
        /// Returns false both when no warehouse has that code and when its flag is not "Y". The
        /// flag is checked only after a successful lookup.
        /// </summary>
        public static bool EhExpedicaoDireta(string companyDb, string whsCode)
        {
            var dep = new DepositoDefinicaoMapper(companyDb);
            return dep.GetByKey(whsCode) && dep.ExpedicaoDireta;
        }

        /// <summary>
        /// Empty overrides: a call to write through this class does nothing and reports no error.
        /// </summary>
        public override void Add() { /* Não gravar na OWHS */ }
        public override void Update() { /* Não gravar na OWHS */ }
        public override void Remove() { /* Não gravar na OWHS */ }

        public struct Definition
        {
            public static readonly string TableName = "OWHS";
        }

        public struct FieldsName
        {
            public static readonly string WhsCode = "WhsCode";
            public static readonly string WhsName = "WhsName";
            public static readonly string DropShip = "DropShip";
        }

        public struct Description
        {
            public static readonly string WhsCode = "Código do depósito";
            public static readonly string WhsName = "Nome do depósito";
            public static readonly string DropShip = "Expedição direta";
        }
    }
}
