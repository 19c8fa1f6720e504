/*
 * Reads an Excel workbook through ImportadorDeExcel and takes the table named LinhasDocumentos.
 * Each of its rows becomes an ImporterAdditionModel. Number, NumberSeq, Discount and nDraw are
 * then copied onto the matching rows of the caller's document-lines table. A row matches when both
 * ItemCode and LineNum are equal, and unmatched rows are left as they were.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Models;
using Nampula.DI.B1.Documents;
using TaxOne.DI.Excel;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    public class ImporterAdditionService
    {
        /// <summary>
        /// The method changes linhasDocumento in place and returns nothing. If the workbook has no
        /// LinhasDocumentos table, it returns without touching the table.
        /// </summary>
        public void ImpotarArquivoExcel(string diretorio, DataTable linhasDocumento)
        {
            var dadosExcel = new ImportadorDeExcel().LeituraDeArquivoExcel(diretorio);
            // FirstOrDefault keeps the first table with this name, so a second sheet with the same
            // name is ignored.
            var linhasAdicoes = dadosExcel.Where(c => c.TableName == "LinhasDocumentos")
                .FirstOrDefault();

            if (linhasAdicoes == null) return;

            // Sheet columns are looked up by their descriptions (Line.Description and
            // ImporterAddition.FieldsDescription), not by database field names. A column missing
            // from the sheet makes the DataRow indexer throw.
            var importerAdditionModel = linhasAdicoes.AsEnumerable().Select(linha
                => new ImporterAdditionModel
                {
                    ItemCode = linha[Line.Description.ItemCode].To<string>(),
                    Dscription = linha[Line.Description.Dscription].To<string>(),
                    Discount = linha[ImporterAddition.FieldsDescription.Discount].To<decimal>(),
                    LineNum = linha[Line.Description.LineNum].To<int>(),
                    nDraw = linha[ImporterAddition.FieldsDescription.nDraw].To<string>(),
                    Number = linha[ImporterAddition.FieldsDescription.Number].To<int>(),
                    NumberSeq = linha[ImporterAddition.FieldsDescription.NumberSeq].To<int>(),
                    SuppCode = linha[ImporterAddition.FieldsDescription.SuppCode].To<string>()
                }).ToList();

            AlterarInformacoes(linhasDocumento, importerAdditionModel);
        }

        private void AlterarInformacoes(DataTable linhasDocumento, List<ImporterAdditionModel> importerAdditionModel)
        {
            foreach (var row in linhasDocumento.Rows)
            {
                // The target table is read by the column names ItemCode and LineNum and written
                // through ImporterAddition.FieldsName, unlike the description-based keys used on
                // the sheet.
                var itemCode = ((DataRow)row).Field<string>("ItemCode");
                var lineNum = ((DataRow)row).Field<int>("LineNum");

                // If the sheet has two rows with the same key, only the first is applied. Example:
                // a document row with ItemCode A1 and LineNum 0 takes the first sheet row that has
                // A1 and 0.
                var imai = importerAdditionModel.Where(c => c.ItemCode == itemCode && c.LineNum == lineNum).FirstOrDefault();

                if (imai == null) continue;

                ((DataRow)row).SetField(ImporterAddition.FieldsName.Number, imai.Number);
                ((DataRow)row).SetField(ImporterAddition.FieldsName.NumberSeq, imai.NumberSeq);
                ((DataRow)row).SetField(ImporterAddition.FieldsName.Discount, imai.Discount);
                ((DataRow)row).SetField(ImporterAddition.FieldsName.nDraw, imai.nDraw);
            }
        }
    }
}
