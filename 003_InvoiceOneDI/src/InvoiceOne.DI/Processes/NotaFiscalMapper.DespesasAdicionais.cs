/*
 * Loads the document's additional expenses and related lookups into mapper fields. Line-level and
 * document-level expenses are read by joining the document's expense rows to the expense master on
 * ExpnsCode, attaching the master's ExpnsType to each row as an extra column. Tax authority types
 * are read for every tax id in _taxCategories, and agricultural product data only when technical
 * note 2024.003 is enabled.
 */
#region References

using InvoiceOne.DI.Models;
using InvoiceOne.DI.Scripts;
using InvoiceOne.DI.Settings;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Data;
using System.Linq;
using Nampula.DI;
using Nampula.DI.Extentiosn;
using Nampula.DI.B1.AdditionalExpenses;
using Nampula.DI.B1.SalesTaxCode;
using Nampula.DI.SqlDialects;
using TaxOne.Tipos;
using Document = Nampula.DI.B1.Documents.Document;
using LineFreightRow = Nampula.DI.B1.Documents.LineFreightRow;
using Nampula.DI.B1.Documents;
using TaxOne.DI.Impostos;
using System.Diagnostics.Eventing.Reader;

#endregion

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Line-level query: freight rows T0 with all their columns, joined to expense master T1 on
        /// ExpnsCode and filtered by the document's DocEntry, with T1 contributing only ExpnsType.
        /// </summary>
        private void CarregarDespesasAdicionaosLinha()
        {
            var freightRow = new LineFreightRow(_doc.DBName, _doc.ObjType);
            var exp = new AdditionalExpense(_doc.DBName);
            var query = new TableQuery(freightRow, true, "T0");
            var queryAditionalExpense = new TableQuery(exp, false, "T1");
            query.Fields.Add(new TableAdapterField(exp.Collumns[AdditionalExpense.FieldsName.ExpnsType]));
            query.Joins.Add(new Join(queryAditionalExpense,
                new WhereCollection(new QueryParam(freightRow.Collumns[LineFreightRow.FieldsName.ExpnsCode])
                {
                    Value1Column = new QueryParam(exp.Collumns[AdditionalExpense.FieldsName.ExpnsCode])
                })));
            query.Where.Add(new QueryParam(freightRow.Collumns[LineFreightRow.FieldsName.DocEntry], _doc.DocEntry));

            // The callback runs once per row read and adds ExpnsType as a new column on that row
            // object; the result is materialized into a list.
            _lineAdditionalExpenseses = freightRow.FillCollection<LineFreightRow>(query, (reader, expenses) =>
            {
                var field = new TableAdapterField(exp.Collumns[AdditionalExpense.FieldsName.ExpnsType])
                {
                    Value = reader.Field<int>(AdditionalExpense.FieldsName.ExpnsType)
                };
                expenses.Collumns.Add(field);
            }).ToList();
        }

        private void CarregarDespesasAdicionaosDocumento()
        {
            var docAdditionalExpenseses = new DocumentAdditionalExpenses(_doc.DBName, _doc.ObjType);
            var exp = new AdditionalExpense(_doc.DBName);
            var query = new TableQuery(docAdditionalExpenseses, true, "T0");
            var queryAditionalExpense = new TableQuery(exp, false, "T1");
            query.Fields.Add(new TableAdapterField(exp.Collumns[AdditionalExpense.FieldsName.ExpnsType]));
            query.Joins.Add(new Join(queryAditionalExpense,
                new WhereCollection(
                    new QueryParam(docAdditionalExpenseses.Collumns[DocumentAdditionalExpenses.FieldsName.ExpnsCode])
                    {
                        Value1Column = new QueryParam(exp.Collumns[AdditionalExpense.FieldsName.ExpnsCode])
                    })));
            query.Where.Add(new QueryParam(docAdditionalExpenseses.Collumns[DocumentAdditionalExpenses.FieldsName.DocEntry], _doc.DocEntry));

            // Fills _docAdditionalExpenseses with the document-level rows, each carrying the
            // master's ExpnsType added by the callback.
            _docAdditionalExpenseses = docAdditionalExpenseses.FillCollection<DocumentAdditionalExpenses>(query, (reader, expenses) =>
            {
                var field = new TableAdapterField(exp.Collumns[AdditionalExpense.FieldsName.ExpnsType])
                {
                    Value = reader.Field<int>(AdditionalExpense.FieldsName.ExpnsType)
                };
                expenses.Collumns.Add(field);
            });
        }

        /// <summary>
        /// Runs only when ConsiderarNotaTecnica2024003 is set. Failures are rethrown with the
        /// original as inner exception, so here, unlike the lookups that swallow errors, an error
        /// stops the mapping.
        /// </summary>
        private void CarregarProdutosAgropecuario()
        {
            if (!_settingCompany.ConsiderarNotaTecnica2024003)
                return;

            try
            {
                _notaFiscal.NotaFiscalAgropecuario = CommService.GetProdAgro(_doc);
            }
            catch (Exception e)
            {
                var error = "Erro ao executar proceduare [GetProdAgro]. Verifique as configurações. Erro: " + e.Message;
                throw new Exception(error, e);
            }
        }

        private void CarregarTaxAuthorithiesType()
        {
            var taxAuthoritiesType = new TaxAuthoritiesType(_doc.DBName);
            TableQuery query = new TableQuery(taxAuthoritiesType, true, "T0");

            // The tax ids of every category are flattened into one list; an empty list gets 0, so
            // the query still has a WHERE condition.
            var taxes = _taxCategories.SelectMany(c => c.Value).ToList();

            if (taxes.IsEmpty())
                taxes.Add(0);

            foreach (var taxId in taxes)
            {
                query.Where.Add(new QueryParam(taxAuthoritiesType.Collumns[TaxAuthoritiesType.FieldsName.NfTaxId], taxId));
                // Each id condition is set to Or, so the ids are combined as alternatives rather
                // than all being required.
                query.Where.Last().Relationship = eRelationship.Or;
            }

            SqlDialectFactory.Generator.GetSelectStatment(query);

            _taxAutorithies = taxAuthoritiesType.FillCollection<TaxAuthoritiesType>(query);
        }
    }
}
