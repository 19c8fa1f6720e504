/*
 * Looks up FCI (Ficha de Conteúdo de Importação) codes, as the code's own error message names
 * them, and keeps them on document lines. The lookups join an FCI file header table (alias T0) to
 * its item rows (alias T1) by header id and filter by entity and item code. GetLastFci and
 * GetLastArquivoFciItem sort by creation date, newest first, and take one row. GetArquivoFciItem
 * returns every match as a DataTable with the columns chosen by GetCollumns. SetOrUpdateCodeFci,
 * ExisteCampoFci and GetCodigoFci work on a company database line table and first check that the
 * FCI column exists there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.SqlDialects;
using TaxOne.DI;
using TaxOne.DI.FCI;
using TaxOne.Tipos;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Processes
{
    public class FciServiceData
    {
        /// <summary>
        /// Set only by the three-argument constructor. The parameterless constructor leaves the
        /// item code null, the entity id 0 and the date at its default, and GetLastFci,
        /// GetLastArquivoFciItem and GetArquivoFciItem all read these fields.
        /// </summary>
        private readonly string _itemCode;
        private readonly int _entidadeId;
        private readonly DateTime _dataDocumento;

        /// <summary>
        /// The column name as queried and updated in the line table. fieldFci is the same name
        /// without the "U_" prefix and is used only in an error message.
        /// </summary>
        private const string collumFci = "U_TX_CodFci";
        private const string fieldFci = "TX_CodFci";

        public FciServiceData(int pEntidadeId, string pItemCode, DateTime pDataDocumento)
        {
            _entidadeId = pEntidadeId;
            _itemCode = pItemCode;
            _dataDocumento = pDataDocumento;
        }

        public FciServiceData()
        {

        }

        //Recupera código FCI pelo Item e data
        public string GetLastFci()
        {
            #region Query

            // The selected fields are the item table's columns, so FillCollection can map each row
            // onto an ArquivoFciItem even though the FROM table is the header.
            var tableQueryFci = DBTaxOne.CreateObject<ArquivoFci>();
            var queryTableFci = new TableQuery(tableQueryFci, false, "T0");

            var tableQueryFciItem = DBTaxOne.CreateObject<ArquivoFciItem>();
            var queryTableFciItem = new TableQuery(tableQueryFciItem, false, "T1");

            queryTableFci.Top = 1;
            queryTableFci.Fields.AddRange(tableQueryFciItem.Collumns);

            var whereCollectionJoin = new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.Id])
            {
                Value1Column = new QueryParam(tableQueryFciItem.Collumns[ArquivoFciItem.FieldsName.ArquivoFciId])
            };

            queryTableFci.Joins.Add(new Join(queryTableFciItem, new WhereCollection(whereCollectionJoin)));

            queryTableFci.Where.Add(new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.EntidadeId],
                _entidadeId));

            // Keeps only files created on or before LastHour() of the document date, so a later
            // file cannot supply the code for an older document.
            queryTableFci.Where.Add(new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.DataCriacao],
                eCondition.LessThanOrEqual,
                _dataDocumento.LastHour()));

            queryTableFci.Where.Add(new QueryParam(tableQueryFciItem.Collumns[ArquivoFciItem.FieldsName.CodigoMercadoria],
                _itemCode));

            // With Top = 1, the descending sort on creation date makes the single row the newest
            // qualifying file.
            queryTableFci.OrderBy.Add(new OrderBy(new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.DataCriacao]), eOrder.Descending));
            #endregion

            var list = tableQueryFciItem.FillCollection<ArquivoFciItem>(queryTableFci);

            // When nothing matches, the CodigoFci of a freshly built ArquivoFciItem is returned
            // instead of throwing.
            return (list.FirstOrDefault() ?? new ArquivoFciItem()).CodigoFci;
        }
        

        /// <summary>
        /// Same query as GetLastFci, but with no date limit, and the item code comes from the
        /// argument. The entity still comes from _entidadeId, which is 0 after the parameterless
        /// constructor.
        /// </summary>
        public ArquivoFciItem GetLastArquivoFciItem(SettingCompany company, string itemCode)
        {
            #region Query

            var tableQueryFci = DBTaxOne.CreateObject<ArquivoFci>();
            var queryTableFci = new TableQuery(tableQueryFci, false, "T0");

            var tableQueryFciItem = DBTaxOne.CreateObject<ArquivoFciItem>();
            var queryTableFciItem = new TableQuery(tableQueryFciItem, false, "T1");

            queryTableFci.Top = 1;
            queryTableFci.Fields.AddRange(tableQueryFciItem.Collumns);

            var whereCollectionJoin = new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.Id])
            {
                Value1Column = new QueryParam(tableQueryFciItem.Collumns[ArquivoFciItem.FieldsName.ArquivoFciId])
            };

            queryTableFci.Joins.Add(new Join(queryTableFciItem, new WhereCollection(whereCollectionJoin)));

            queryTableFci.Where.Add(new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.EntidadeId],
                _entidadeId));

            queryTableFci.Where.Add(new QueryParam(tableQueryFciItem.Collumns[ArquivoFciItem.FieldsName.CodigoMercadoria],
                itemCode));

            queryTableFci.OrderBy.Add(new OrderBy(new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.DataCriacao]), eOrder.Descending));
            #endregion

            var list = tableQueryFciItem.FillCollection<ArquivoFciItem>(queryTableFci);

            // An empty result is an error here, and the message shows the company id, company name
            // and item code.
            if(list.FirstOrDefault() == null)
                throw new Exception("Não existe Ficha de Conteúdo de Importação (FCI) cadastrado para a empresa [{0}] - [{1}] e Item [{2}]."
                                        .Fmt(company.CompanyId, company.CompanyName, itemCode));

            return list.FirstOrDefault();
        }

        /// <summary>
        /// Unlike the two methods above, this has no Top and no ORDER BY, so it returns every file
        /// row for the item and entity.
        /// </summary>
        public System.Data.DataTable GetArquivoFciItem()
        {
            #region Query

            var tableQueryFciItem = DBTaxOne.CreateObject<ArquivoFciItem>();
            var tableQueryFci = DBTaxOne.CreateObject<ArquivoFci>();

            var queryTableFci = new TableQuery(tableQueryFci, false, "T0")
            {
                Fields = GetCollumns()
            };

            queryTableFci.Joins.Add(new Join(new TableQuery(tableQueryFciItem, false, "T1"),
                new WhereCollection
                {
                    new QueryParam(tableQueryFciItem.Collumns[ArquivoFciItem.FieldsName.ArquivoFciId]) {Value1Column = new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.Id])}
                }));

            queryTableFci.Where.Add(new QueryParam(tableQueryFciItem.Collumns[ArquivoFciItem.FieldsName.CodigoMercadoria],
                _itemCode));

            queryTableFci.Where.Add(new QueryParam(tableQueryFci.Collumns[ArquivoFci.FieldsName.EntidadeId],
                _entidadeId));

            #endregion

            // The dialect generator builds the SELECT. Item1 and Item2 of its result are passed
            // straight to SqlServerQuery.
            var tuple = SqlDialectFactory.Generator.GetSelectStatment(queryTableFci);

            return Connection.Instance.SqlServerQuery(tuple.Item1, tuple.Item2);
        }

        /// <summary>
        /// Aliases T0 and T1 must match the aliases used in GetArquivoFciItem's FROM and JOIN, or
        /// the selected fields would point at the wrong table.
        /// </summary>
        public TableAdapterFieldCollection GetCollumns()
        {
            var tableFci = new TableQuery(new ArquivoFci(), true, "T0");
            var tableFciItem = new TableQuery(new ArquivoFciItem(), true, "T1");

            var collumns = new TableAdapterFieldCollection();

            collumns.Add(tableFciItem.Fields[ArquivoFciItem.FieldsName.CodigoMercadoria]);
            collumns.Add(tableFciItem.Fields[ArquivoFciItem.FieldsName.DescricaoItem]);
            collumns.Add(tableFciItem.Fields[ArquivoFciItem.FieldsName.CodigoFci]);
            collumns.Add(tableFciItem.Fields[ArquivoFciItem.FieldsName.ConteudoImportacao]);
            collumns.Add(tableFci.Fields[ArquivoFci.FieldsName.DataCriacao]);

            return collumns;
        }

        public void SetOrUpdateCodeFci(Line line, SettingCompany company, string codFci)  
        {
            // Throws before any load or update when the line's table has no FCI column in the
            // company database.
            if (!ExisteCampo(line, collumFci, company))
                throw new Exception("Campo [{0}] não encontrado na tabela [{1}]"
                    .Fmt(fieldFci, line.TableName));

            var fciField = new TableAdapterField(collumFci, collumFci, DbType.String);

            // Reloads the line from the company database by object type, DocEntry and LineNum,
            // instead of using the caller's instance as it stands.
            var newLine = B1Helper.GetLine(line.ObjType, line.DocEntry, line.LineNum, company.CompanyDb);
               
            var updateNotaFiscalEntrada = new Line(newLine);

            // Cuts the column set down to the two keys and the FCI field before Update. The FCI
            // field must be added before its value can be set by name.
            updateNotaFiscalEntrada.Collumns.Clear();
            updateNotaFiscalEntrada.Collumns.Add(newLine.Collumns[Line.FieldsName.DocEntry]);
            updateNotaFiscalEntrada.Collumns.Add(newLine.Collumns[Line.FieldsName.LineNum]);
            updateNotaFiscalEntrada.Collumns.Add(fciField);
            updateNotaFiscalEntrada.Collumns[collumFci].Value = codFci;

            updateNotaFiscalEntrada.Update();
        }


        /// <summary>
        /// Same existence check as SetOrUpdateCodeFci, but the message tells the user how to create
        /// the field through the entity registration screen.
        /// </summary>
        public void ExisteCampoFci(Line line, SettingCompany company)
        {
            if (!ExisteCampo(line, collumFci, company))
                throw new Exception("Campo [TX_CodFci] não encontrado na tabela [" + line.TableName + "]. Acesse o Cadastro de Entidades e clique em Criar Campos.");
        }

        internal bool ExisteCampo(Line line, string coluna, SettingCompany company)
        {
            return Connection.Instance.ExistsColumn(company.CompanyDb, line.TableName, coluna);
        }

        /// <summary>
        /// Returns an empty string when the column is absent. Otherwise it builds the SELECT by
        /// hand, with dialect quoting and the table name qualified by the company database.
        /// </summary>
        internal string GetCodigoFci(Line line, string coluna, SettingCompany company)
        {
            if (!ExisteCampo(line, coluna, company))
                return string.Empty;

            var querySqlDialect = SqlDialectFactory.Generator;
            var fullTableName = querySqlDialect.MakeFullTableName(company.CompanyDb, line.TableName);

            // DocEntry and LineNum are put into the SQL text as quoted literals rather than passed
            // as parameters.
            var query = @"Select " + querySqlDialect.SetQuote(collumFci) + " From " + fullTableName + " "
                          + @"Where {0} = '{1}' ".Fmt(querySqlDialect.SetQuote("DocEntry"), line.DocEntry)
                          + @"And {0} = '{1}'".Fmt(querySqlDialect.SetQuote("LineNum"), line.LineNum);
                      
            return Connection.Instance.SqlExecuteScalar<string>(query, null);
        }
    }
}
