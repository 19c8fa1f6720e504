/*
 * Reads the withholding tax rows of one document and folds them into a single summary record per
 * request. The constructor loads every tax row of the document once, tagging each with its
 * withholding type id taken from a join on the tax code. The first GetWtTaxAmount overload filters
 * that cached list by type, while the second queries the database again on each call, limited to
 * six fixed types. Both optionally narrow to one line and then sum amounts, taking the highest
 * rate and code. GetItemPrice separately reads an item's price for one price list from a given
 * table.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.WithholdingTaxes;
using Nampula.DI.Extentiosn;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    internal class TaxAmountStore
    {
        private readonly string _companyDb;
        private readonly int _docEntry;
        private readonly Nampula.DI.B1.Documents.eDocumentObjectType _objectType;
        private readonly bool _taxCompl;
        /// <summary>
        /// Filled only by CarregarImpostosDoDocumento from the constructor, so the type-based
        /// overload never sees tax rows added after construction.
        /// </summary>
        private List<DocumentWithholdingTax> _docWtTaxes;

        public TaxAmountStore(
            string companyDb, 
            int docEntry, 
            Nampula.DI.B1.Documents.eDocumentObjectType objectType, 
            bool taxCompl = false)
        {
            _companyDb = companyDb;
            _docEntry = docEntry;
            _objectType = objectType;
            _taxCompl = taxCompl;
            // Must stay after the field assignments, because the load reads _companyDb,
            // _objectType and _docEntry.
            CarregarImpostosDoDocumento();
        }

        private void CarregarImpostosDoDocumento()
        {
            DocumentWithholdingTax documentWtTax = new DocumentWithholdingTax(_companyDb, _objectType);
            WithholdingTax taxAutType = new WithholdingTax(_companyDb);
            var query = new TableQuery(documentWtTax, true, "T0");
            query.Fields.Add(taxAutType.Collumns[WithholdingTax.FieldsName.WTTypeId]);
            query.Joins.Add(new Join(new TableQuery(taxAutType, false, "T1"), new WhereCollection { new QueryParam(documentWtTax.Collumns[DocumentWithholdingTax.FieldsName.WTCode]) { Value1Column = new QueryParam(taxAutType.Collumns[WithholdingTax.FieldsName.WTCode]) } })); 
            query.Where.Add(new QueryParam(documentWtTax.Collumns[DocumentWithholdingTax.FieldsName.AbsEntry], _docEntry));
            // The type id is not a column of the document tax table, so the callback attaches it
            // to each row; the type-based overload filters on this added column.
            _docWtTaxes = documentWtTax.FillCollection<DocumentWithholdingTax>(query, (reader, tax) => 
            {
                var taxType = new TableAdapterField(taxAutType.Collumns[WithholdingTax.FieldsName.WTTypeId])
                {
                    Value = reader.Field<int>(WithholdingTax.FieldsName.WTTypeId)
                };
                tax.Collumns.Add(taxType);
            });
        }

        public DocumentWithholdingTax GetWtTaxAmount(WtTypeEnum taxType, int? lineNum = null)
        {
            var retTax = _docWtTaxes
                .Where(c => c.Collumns[WithholdingTax.FieldsName.WTTypeId].GetInt32() == taxType.To<int>())
                .ToList();

            if (lineNum.HasValue) 
                retTax = retTax.Where(c => c.Doc1LineNo == lineNum.Value).ToList();

            // Returned unchanged when nothing matches, so callers get an empty WTCode and the
            // remaining fields at their construction values.
            DocumentWithholdingTax documentWtTax = new DocumentWithholdingTax(_companyDb, _objectType)
            {
                WTCode = string.Empty,
            };

            if (!retTax.Any())
                return documentWtTax;

            // With _taxCompl the amount is reported as zero, but the taxable amount, rate and code
            // are still filled from the rows.
            documentWtTax.WTAmnt = _taxCompl
                ? 0.00m
                : retTax.Sum(c => c.WTAmnt);

            documentWtTax.AbsEntry = _docEntry;
            documentWtTax.LineNum = lineNum ?? -1;
            // Rate and WTCode are separate maxima and may come from different rows; WTCode is the
            // largest under the default string comparison.
            documentWtTax.Rate = retTax.Max(c => c.Rate);
            documentWtTax.TaxbleAmnt = retTax.Sum(c => c.TaxbleAmnt);
            documentWtTax.WTCode = retTax.Max(c => c.WTCode);
            // Category comes from the first matching row in list order.
            documentWtTax.CategoryEnum = retTax.First().CategoryEnum;
            return documentWtTax;
        }

        /// <summary>
        /// Line filtering happens in memory after the database query, so all rows of the six listed
        /// types are read first.
        /// </summary>
        public DocumentWithholdingTax GetWtTaxAmount(int? lineNum = null)
        {
            DocumentWithholdingTax documentWtTax = new DocumentWithholdingTax(_companyDb, _objectType)
            {
                WTCode = string.Empty,
            };

            DocumentWithholdingTax documentWtTaxQry = new DocumentWithholdingTax(_companyDb, _objectType);
            WithholdingTax taxAutType = new WithholdingTax(_companyDb);
            var query = new TableQuery(documentWtTaxQry, true, "T0");
            query.Joins.Add(new Join(new TableQuery(taxAutType, false, "T1"), new WhereCollection { new QueryParam(documentWtTaxQry.Collumns[DocumentWithholdingTax.FieldsName.WTCode]) { Value1Column = new QueryParam(taxAutType.Collumns[WithholdingTax.FieldsName.WTCode]) } })); 
            query.Where.Add(new QueryParam(documentWtTaxQry.Collumns[DocumentWithholdingTax.FieldsName.AbsEntry], _docEntry));

            query.Where.Add(new QueryParam(taxAutType.Collumns[WithholdingTax.FieldsName.WTTypeId], eCondition.In, new[] { WtTypeEnum.FederalTax, WtTypeEnum.StateTax,
                WtTypeEnum.CityTax, WtTypeEnum.RetailOperations, WtTypeEnum.Deferral, WtTypeEnum.FreightRetention }));
            // With no callback, these rows carry no type id column, unlike those in _docWtTaxes.
            var wTaxes = documentWtTaxQry.FillCollection<DocumentWithholdingTax>(query, null);

            if (lineNum.HasValue)
                wTaxes = wTaxes.Where(c => c.Doc1LineNo == lineNum.Value).ToList();

            if (wTaxes.IsEmpty())
                return documentWtTax;

            documentWtTax.WTAmnt = _taxCompl
                ? 0.00m
                : wTaxes.Sum(c => c.WTAmnt);

            documentWtTax.AbsEntry = _docEntry;
            documentWtTax.LineNum = lineNum ?? -1;
            documentWtTax.Rate = wTaxes.Max(c => c.Rate);
            documentWtTax.TaxbleAmnt = wTaxes.Sum(c => c.TaxbleAmnt);
            documentWtTax.WTCode = wTaxes.Max(c => c.WTCode);
            documentWtTax.CategoryEnum = wTaxes.First().CategoryEnum;

            return documentWtTax;
        }

        public ItemPrice GetItemPrice(Nampula.DI.B1.Documents.Line line, int pPriceList, string fullTableName)
        {
            // With no matching row, Price and PriceList keep the defaults of a new ItemPrice; with
            // several rows, the last one read wins.
            ItemPrice itemPrice = new ItemPrice(line.DBName);
            string query =
                    "Select " + "Price".Quote() +
                    " ," + "PriceList".Quote() + " from " + fullTableName +
                    "where " + "ItemCode".Quote() + " = '" + line.ItemCode?.Replace("'", "''") + "'" +
                    string.Format("And {0} = {1}", "PriceList".Quote(), pPriceList);

            foreach (var row in Nampula.DI.Connection.Instance.SqlServerQuery(query, null).AsEnumerable())
            {
                itemPrice.Price = row["Price"].To<decimal>();
                itemPrice.PriceList = row["PriceList"].To<int>();
            }
            return itemPrice;
        }
    }
}
