/*
 * Loads the batch-number transactions for one document line by querying the ITL1, OITL and OBTN
 * tables of a company database directly. The query is written twice, for SQL Server and for HANA,
 * and the shared Connection instance picks the dialect. Two optional filters, on allocation type
 * and on stock effect, are spliced in from the caller's flags, and each result row becomes a
 * BatchNumberTrans for the same company.
 */
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.Data;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class SevicoDosLotesDaNotaFiscal
    {
        /// <summary>
        /// pDocType is sent as its int value to match ApplyType; ignoreStock defaults to false, so
        /// the stock-effect filter applies unless the caller turns it off.
        /// </summary>
        public List<BatchNumberTrans> GetBatchNumbers(string pCompanyb, string pItemCode, string pWhsCode, int pDocEntry, int pLineNum, eDocumentObjectType pDocType, bool desconsiderarMovEstoque, bool ignoreStock = false)
        {
            // Rows are grouped per item, batch system number, document, line, warehouse and stock
            // effect. Quantity is the absolute summed movement, or the summed allocation when
            // movements net to zero. Direction is 0 when the summed quantity is positive, 1 when
            // negative and 2 when zero. Placeholders: {0} database, {1} entry, {2} type, {3} line,
            // {4} item, {5} warehouse, {6} and {7} filters.
            string sqlServer = @"
                SELECT		
                        MIN(b.LogEntry)		as LogEntry,
		                MIN(b.ItemCode)		as [ItemCode],
		                MIN(c.DistNumber)	as [BatchNum],
		                MIN(b.LocCode)		as [WhsCode],
		                MIN(b.ItemName)		as [ItemName],
		                MIN(b.ApplyType)	as [BaseType],      
		                MIN(b.ApplyEntry)	as [BaseEntry],
		                MIN(b.AppDocNum)	as [BaseNum],
		                MIN(b.ApplyLine)	as [BaseLinNum],
		                MIN(b.DocDate)		as [DocDate],
                        MIN(b.AllocateTp)   as [AllocateTp],
		                (								 
			                CASE WHEN ABS(SUM(a.Quantity)) = 0 THEN SUM(a.AllocQty)
			                ELSE ABS(SUM(a.Quantity)) END
		                )					as [Quantity],
		                MIN(b.CardCode)		as [CardCode],
		                MIN(b.CardName)		as [CardName],
		                (
			                CASE WHEN  SUM(a.Quantity) > 0 THEN 0
			                WHEN SUM(a.Quantity) < 0 THEN 1
			                ELSE 2 END
		                )					as [Direction],
		                MIN(b.CreateDate)	as [CreateDate],
		                MIN(b.BaseType)		as [BsDocType],
		                MIN(b.BaseEntry)	as [BsDocEntry],
		                MIN(b.BaseLine)		as [BsDocLine],
		                'N'				as [DataSource],
		                NULL				as [UserSign],
                        Min(c.ExpDate)		AS ExpDate,
		                Min(c.MnfDate)		AS MnfDate
                FROM		[{0}]..ITL1 a
                INNER JOIN	[{0}]..OITL b ON a.LogEntry = b.LogEntry        
                INNER JOIN	[{0}]..OBTN c ON a.ItemCode = c.ItemCode and a.SysNumber = c.SysNumber
                Where b.ApplyEntry = {1} And b.ApplyType = {2} And b.ApplyLine = {3} And b.ItemCode = '{4}' And b.LocCode = '{5}' {6}
                  {7} -- Selecionar somente transacao que baixa do estoque, eliminando no caso, o pedido de venda
                GROUP BY	b.ItemCode, a.SysNumber, b.ApplyType, b.ApplyEntry, b.ApplyLine, b.LocCode, b.StockEff
                having		(SUM(b.DocQty) <> 0)		-- To exclude those document lines with batch numbers that have been totally deallocated.
                OR			(SUM(b.DefinedQty) <> 0)	-- For the case: batch is on release only and use complete operation to define batch.
                OR			(SUM(b.DocQty) = 0 and b.StockEff = 2 
                and		min(b.BaseType) <> 17 and min(b.BaseType) <> 13 ) -- for the case DLN/INV based on sales order with allocated batch.";

            // Same query in HANA syntax with quoted identifiers and schema-qualified tables; its
            // placeholders must keep the same meaning and order as the SQL Server text, because
            // one Format call fills either.
            string hana =
@"SELECT  MIN(b.""LogEntry"") as ""LogEntry"", MIN(b.""ItemCode"") as ""ItemCode"", MIN(c.""DistNumber"") as ""BatchNum"", MIN(b.""LocCode"") as ""WhsCode"", MIN(b.""ItemName"") as ""ItemName"", MIN(b.""ApplyType"") as ""BaseType"",   MIN(b.""ApplyEntry"") as ""BaseEntry"", MIN(b.""AppDocNum"") as ""BaseNum"", MIN(b.""ApplyLine"") as ""BaseLinNum"", MIN(b.""DocDate"") as ""DocDate"", MIN(b.""AllocateTp"") as ""AllocateTp"", (     CASE WHEN ABS(SUM(a.""Quantity"")) = 0 THEN SUM(a.""AllocQty"")     ELSE ABS(SUM(a.""Quantity"")) END )					as ""Quantity"", MIN(b.""CardCode"") as ""CardCode"", MIN(b.""CardName"") as ""CardName"", (     CASE WHEN SUM(a.""Quantity"") > 0 THEN 0     WHEN SUM(a.""Quantity"") < 0 THEN 1     ELSE 2 END )					as ""Direction"", MIN(b.""CreateDate"") as ""CreateDate"", MIN(b.""BaseType"") as ""BsDocType"", MIN(b.""BaseEntry"") as ""BsDocEntry"", MIN(b.""BaseLine"") as ""BsDocLine"", 'N' as ""DataSource"", NULL as ""UserSign"", MIN(c.""ExpDate"") as ""ExpDate"", MIN(c.""MnfDate"") as ""MnfDate""        FROM ""{0}"".ITL1 a        INNER JOIN ""{0}"".OITL b ON a.""LogEntry"" = b.""LogEntry""        INNER JOIN ""{0}"".OBTN c ON a.""ItemCode"" = c.""ItemCode"" and a.""SysNumber"" = c.""SysNumber""        Where b.""ApplyEntry"" = {1}    And b.""ApplyType"" = {2}    And b.""ApplyLine"" = {3}    And b.""ItemCode"" = '{4}' And b.""LocCode"" = '{5}' {6}     {7}         GROUP BY  b.""ItemCode"", a.""SysNumber"", b.""ApplyType"", b.""ApplyEntry"", b.""ApplyLine"", b.""LocCode"", b.""StockEff""         having(SUM(b.""DocQty"") <> 0)   OR(SUM(b.""DefinedQty"") <> 0)   OR(SUM(b.""DocQty"") = 0 and b.""StockEff"" = 2   and  min(b.""BaseType"") <> 17 and min(b.""BaseType"") <> 13) ";
            // This flag picks both the query text and the filter fragments below, which must be in
            // the same dialect.
            bool isHana = Connection.Instance.IsHana;

            // Fills {7} to keep only rows with StockEff = 1, unless ignoreStock is true.
            string txtStock = isHana ? @"  And b.""StockEff"" = 1 " : " And b.StockEff = 1 ";
            // Fills {6} to keep only rows with AllocateTp = -1, unless desconsiderarMovEstoque is
            // true.
            string txtBLTDN = isHana ? @" And b.""AllocateTp"" = -1 " : " And b.AllocateTp = - 1 ";
            
            // Item and warehouse codes have single quotes doubled so they stay inside their quoted
            // literals, and a null code gives an empty value in the text. For example, with both
            // flags false both filters are added, and with both true neither is.
            string sqlStatement = string.Format(isHana ? hana : sqlServer, pCompanyb, pDocEntry, pDocType.To<int>(), pLineNum, pItemCode?.Replace("'", "''"), pWhsCode?.Replace("'", "''"), desconsiderarMovEstoque ? "" : txtBLTDN, ignoreStock ? "" : txtStock);
            
            // The same SqlServerQuery call runs either dialect; a result with no rows gives an
            // empty list.
            DataTable dataTable = Connection.Instance.SqlServerQuery(sqlStatement);
            List<BatchNumberTrans> batchNumbers = new List<BatchNumberTrans>();

            foreach (DataRow row in dataTable.Rows)
            {
                // Each row gets its own BatchNumberTrans bound to the same company and is filled
                // from the row, so the column aliases in the select list are the names FillFields
                // receives.
                BatchNumberTrans batchNumber = new BatchNumberTrans(pCompanyb);
                batchNumber.FillFields(row, true);
                batchNumbers.Add(batchNumber);
            }

            return batchNumbers;
        }
    }
}
