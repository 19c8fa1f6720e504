/*
 * Finds the ICMS relief (desoneração) amount and its reason for one document line from the
 * document's withholding tax records. The query joins those records (T0) to the withholding tax
 * definitions (T1) by WTCode and to the tax types (T2) by WTTypeId. It keeps only rows whose type
 * equals Consts.CodigoIcmsDesonerado. GetCollumns fixes the two selected columns, and the caller
 * reads them by position.
 */
using System;
using System.Data;
using InvoiceOne.DI.Models;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.WithholdingTaxes;
using Nampula.DI.SqlDialects;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class ImpostoRetidoNaFonteService
    {
        public Tuple<decimal, string> GetDesoneracaoPorImpostoRetido(Line linha, Entidade entidade)
        {
            // All three tables are bound to the entity's company database, and the document
            // withholding table is also bound to the line's object type.
            var documentWithholdingTax = new DocumentWithholdingTax(entidade.CompanyDb, linha.ObjType);
            var withholdingTax = new WithholdingTax(entidade.CompanyDb);
            var withholdingTaxType = new WithholdingTaxType(entidade.CompanyDb);

            var queryTable = new TableQuery(documentWithholdingTax, true, "T0")
            {
                Fields = GetCollumns()
            };

            queryTable.Joins.Add(
                new Join(new TableQuery(withholdingTax, false, "T1"), new WhereCollection
                {
                    new QueryParam(documentWithholdingTax.Collumns[DocumentWithholdingTax.FieldsName.WTCode])
                    {
                        Value1Column = new QueryParam(withholdingTax.Collumns[WithholdingTax.FieldsName.WTCode])
                    }
                }));

            queryTable.Joins.Add(
                new Join(new TableQuery(withholdingTaxType, false, "T2"), new WhereCollection
                {
                    new QueryParam(withholdingTax.Collumns[WithholdingTax.FieldsName.WTTypeId])
                    {
                        Value1Column = new QueryParam(withholdingTaxType.Collumns[WithholdingTaxType.FieldsName.WTTypeId])
                    }
                }));

            // AbsEntry and Doc1LineNo tie the withholding rows to this line's DocEntry and
            // LineNum.
            queryTable.Where.Add(new QueryParam(documentWithholdingTax.Collumns[DocumentWithholdingTax.FieldsName.AbsEntry], linha.DocEntry));

            queryTable.Where.Add(new QueryParam(documentWithholdingTax.Collumns[DocumentWithholdingTax.FieldsName.Doc1LineNo], linha.LineNum));

            queryTable.Where.Add(new QueryParam(withholdingTaxType.Collumns[WithholdingTaxType.FieldsName.WTType], Consts.CodigoIcmsDesonerado));

            var tuple = SqlDialectFactory.Generator.GetSelectStatment(queryTable);

            var table = Connection.Instance.SqlServerQuery(tuple.Item1, tuple.Item2);

            // Only the first row is read: column 0 is the amount and column 1 is the reason, in
            // the order GetCollumns adds them.
            if(table != null && table.Rows.Count > 0)
            {
                var valorDesoneracao = table.Rows[0][0].To<decimal>();
                var motivoDesoneracao = table.Rows[0][1].ToString();

                // Null covers three cases: no row, a zero amount, or an empty reason. For example,
                // a row of (150.00, "reason") gives (150.00, "reason"), while a row of (0,
                // "reason") gives null.
                if(valorDesoneracao == 0 || String.IsNullOrEmpty(motivoDesoneracao)) return null;

                return new Tuple<decimal, string>(valorDesoneracao, motivoDesoneracao);
            }

            return null;
        }

        public TableAdapterFieldCollection GetCollumns()
        {
            // The description is a user field that the standard tax type definition lacks, so it
            // is added to the table object before its field can be looked up by name.
            var tableDescricaoDesoneracao = new WithholdingTaxType();
            var fieldDescricaoDesoneracao = new TableAdapterField(Consts.CampoDescricaoDaDesoneracao, Consts.CampoDescricaoDaDesoneracao, DbType.String);
            tableDescricaoDesoneracao.Collumns.Add(fieldDescricaoDesoneracao);
            
            var tableQueryImpostoRetido = new TableQuery(new DocumentWithholdingTax(), true, "T0");
            var tableQueryDescricaoRetencao = new TableQuery(tableDescricaoDesoneracao, true, "T0");

            var collumns = new TableAdapterFieldCollection();

            // The order of these two additions sets the column positions that
            // GetDesoneracaoPorImpostoRetido reads.
            collumns.Add(tableQueryImpostoRetido.Fields[DocumentWithholdingTax.FieldsName.WTAmnt]);
            collumns.Add(tableQueryDescricaoRetencao.Fields[tableDescricaoDesoneracao.Collumns[Consts.CampoDescricaoDaDesoneracao].Name]);

            return collumns;
        }
    }
}
