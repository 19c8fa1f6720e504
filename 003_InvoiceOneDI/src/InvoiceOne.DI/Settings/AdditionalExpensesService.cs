/*
 * Adds up the freight and expense amounts tied to one document line, for one expense type, in the
 * company database named by companyDb. GetAdditionalFreight runs two queries that are built the
 * same way and sums what they return. GetExpensesDoc reads DocumentAdditionalExpenses rows and
 * GetExpensesDocLine reads LineFreightRow rows. Each query joins to AdditionalExpense on
 * ExpnsCode, filters by the line's DocEntry and LineNum and by the requested ExpnsType, and
 * selects only LineTotal. GetAllByCompanyDb is separate from this path and lists the expense
 * definitions for the given database.
 */
using Nampula.DI;
using Nampula.DI.B1.AdditionalExpenses;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    public static class AdditionalExpensesService
    {
        /// <summary>
        /// Lista todos os Despesas configuradas no SAP por EmpresaDB do SAP Business One.
        /// </summary>
        /// <param name="companyDb">EmpresaDB?</param>
        public static List<AdditionalExpense> GetAllByCompanyDb(string companyDb)
        {
            // Hands the work straight to B1Helper.GetAll with the same database name and returns
            // its list unfiltered.
            return B1Helper.GetAll<AdditionalExpense>(companyDb);
        }

        /// <summary>
        /// Busca o valor total dos Fretes e dos Despesas
        /// por linha, ambos os valores foram somados. De acordo com o tipo informado.
        /// (Cabeçalho = Header, Linha = Rows).

        /// Frete = ExpensesFreightTypeEnum.Freight
        /// Fretes = ExpensesFreightTypeEnum.AdditionalFreight
        /// </summary>
        /// <param name="pLine">Linha com as informações ja preenchidas.</param>
        /// <param name="pExp">Tipo do Despesas ou Frete</param>
        /// <param name="companyDb">EmpresaDB</param>
        public static decimal GetAdditionalFreight(Line pLine, ExpensesFreightTypeEnum pExp, string companyDb)
        {
            // Header
            DataTable dtHDExpenses = AdditionalExpensesService.GetExpensesDoc(pLine, pExp, companyDb);
            // An empty result sums to 0. Field<decimal> throws InvalidCastException for a DBNull
            // LineTotal, because decimal cannot hold null.
            decimal vHDExpensesTotal = dtHDExpenses.AsEnumerable().Sum(row => row.Field<decimal>(DocumentAdditionalExpenses.FieldsName.LineTotal));

            // Line
            DataTable dtRWExpenses = AdditionalExpensesService.GetExpensesDocLine(pLine, pExp, companyDb);
            // This reads the column name from LineFreightRow.FieldsName, not from
            // DocumentAdditionalExpenses, to match the table that GetExpensesDocLine selects from.
            decimal vRWExpensesTotal = dtRWExpenses.AsEnumerable().Sum(row => row.Field<decimal>(LineFreightRow.FieldsName.LineTotal));

            // Example: header rows of 10.00 and 5.50 and one line row of 2.25 give 15.50 + 2.25 =
            // 17.75.
            return vHDExpensesTotal + vRWExpensesTotal;
        }

        /// <summary>
        /// Builds a query on DocumentAdditionalExpenses (alias T0) for the document object type in
        /// pLine.ObjType, joined to AdditionalExpense (alias T1). Its result holds one LineTotal
        /// column per matching row.
        /// </summary>
        private static DataTable GetExpensesDoc(Line pLine, ExpensesFreightTypeEnum pExp, string companyDb)
        {
            DocumentAdditionalExpenses docExpenses = new DocumentAdditionalExpenses(companyDb, pLine.ObjType);
            AdditionalExpense addexpense = new AdditionalExpense(companyDb);
            TableQuery frt = new TableQuery(docExpenses, false, "T0");
            TableQuery addexp = new TableQuery(addexpense, false, "T1");
            frt.Fields.Add(new TableAdapterField(docExpenses.Collumns[DocumentAdditionalExpenses.FieldsName.LineTotal]));
            // The join condition is T0.ExpnsCode = T1.ExpnsCode, set through Value1Column. Without
            // it, the ExpnsType filter on T1 could not reach the T0 rows.
            frt.Joins.Add(new Join(addexp, new WhereCollection(new QueryParam(docExpenses.Collumns[DocumentAdditionalExpenses.FieldsName.ExpnsCode])
            {
                Value1Column = new QueryParam(addexpense.Collumns[AdditionalExpense.FieldsName.ExpnsCode])
            })));
            frt.Where.Add(new QueryParam(docExpenses.Collumns[DocumentAdditionalExpenses.FieldsName.DocEntry], pLine.DocEntry));
            // Header-level rows are filtered by the same LineNum as line-level rows, so only rows
            // carrying this line's number are counted.
            frt.Where.Add(new QueryParam(docExpenses.Collumns[DocumentAdditionalExpenses.FieldsName.LineNum], pLine.LineNum));
            // The enum is turned into an int to compare it with the numeric ExpnsType column.
            frt.Where.Add(new QueryParam(addexpense.Collumns[AdditionalExpense.FieldsName.ExpnsType], pExp.To<int>()));
            return docExpenses.GetData(frt);
        }

        /// <summary>
        /// Mirrors GetExpensesDoc step for step and differs only in reading LineFreightRow. A
        /// change to one query's filters or join should be made in the other as well.
        /// </summary>
        private static DataTable GetExpensesDocLine(Line pLine, ExpensesFreightTypeEnum pExp, string companyDb)
        {
            LineFreightRow docExpenses = new LineFreightRow(companyDb, pLine.ObjType);
            AdditionalExpense addexpense = new AdditionalExpense(companyDb);
            TableQuery frt = new TableQuery(docExpenses, false, "T0");
            TableQuery addexp = new TableQuery(addexpense, false, "T1");
            frt.Fields.Add(new TableAdapterField(docExpenses.Collumns[LineFreightRow.FieldsName.LineTotal]));
            frt.Joins.Add(new Join(addexp, new WhereCollection(new QueryParam(docExpenses.Collumns[LineFreightRow.FieldsName.ExpnsCode])
            {
                Value1Column = new QueryParam(addexpense.Collumns[AdditionalExpense.FieldsName.ExpnsCode])
            })));
            frt.Where.Add(new QueryParam(docExpenses.Collumns[LineFreightRow.FieldsName.DocEntry], pLine.DocEntry));
            frt.Where.Add(new QueryParam(docExpenses.Collumns[LineFreightRow.FieldsName.LineNum], pLine.LineNum));
            frt.Where.Add(new QueryParam(addexpense.Collumns[AdditionalExpense.FieldsName.ExpnsType], pExp.To<int>()));
            return docExpenses.GetData(frt);
        }
    }
}
