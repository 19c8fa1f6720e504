/*
 * Builds a FichaDeImportacao of FCI codes for a document's items from the FCI files stored in the
 * TaxOne database. CarregarFci checks whether the company's document-line table has the
 * U_TX_CodFci user column and picks one of two query paths. With the column, each stored document
 * line keeps its own code and is paired with the newest file code for its item. Without it, only
 * the file rows matching the document's item codes are returned. The column lists come from the
 * ObterColunas helpers, whose table aliases must match the aliases used in each query's join.
 */
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.FCI;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public class ServicoDoFci
    {
        /// <summary>
        /// Name of the user column on document lines, used both for the existence check and as the
        /// DataRow column read in ObterFciDoDocumento.
        /// </summary>
        private const string CODIGO_FCI = "U_TX_CodFci";
        /// <summary>
        /// Selectable field for that same column with size 36; it is added only to the line query,
        /// which runs only after the column is known to exist.
        /// </summary>
        private readonly TableAdapterField _campoCodigoFci = new TableAdapterField("U_TX_CodFci", "Código da FCI", 36);

        /// <summary>
        /// Overwritten on every CarregarFci call and not read anywhere else in this class.
        /// </summary>
        private bool _existeCampoFci;

        public FichaDeImportacao CarregarFci(SettingCompany company, Document document)
        {
            var lines = document.Lines;
            // First() throws on a document with no lines, so callers must pass at least one; only
            // the first line's table is checked for the column.
            _existeCampoFci = ExisteCampo(lines.First(), CODIGO_FCI, company);
            if (!_existeCampoFci)
            {
                return ObterQuerySemCampo(company, document);
            }
            return ObterQueryComCampo(company, document);
        }

        /// <summary>
        /// Pairs every stored line of the document with the latest FCI file code for its item,
        /// taking only files created by the end of the document date.
        /// </summary>
        private FichaDeImportacao ObterQueryComCampo(SettingCompany company, Document document)
        {
            // The document's own lines, read from the company database together with their
            // user-column code.
            List<FciItem> ctFciTaxOne = ObterFciDoDocumento(company, document).FciItens.ToList();

            ArquivoFciItem arquivoFciItem = DBTaxOne.CreateObject<ArquivoFciItem>();
            ArquivoFci arquivoFci = DBTaxOne.CreateObject<ArquivoFci>();

            TableQuery arquivoFciItemQuery = new TableQuery(arquivoFciItem, false, "T0")
            {
                Fields = ObterColunas(),
            };

            // Inner join on file Id = item's ArquivoFciId; the date condition in the join drops
            // files created after the document date's LastHour value.
            arquivoFciItemQuery.Joins.Add(new Join(new TableQuery(arquivoFci, false, "T1"), new WhereCollection() 
            {
                new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.Id])
                {
                    Value1Column = new QueryParam(arquivoFciItem.Collumns[ArquivoFciItem.FieldsName.ArquivoFciId])
                },
                new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.DataCriacao],eCondition.LessOrEqual)
                {
                    Value1 = document.DocDate.LastHour()
                }

            })
            {
                RelationShip = eJoinRelationShip.Inner
            });

            arquivoFciItemQuery.Where.Add(new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.EntidadeId], company.CompanyId));
            // Newest file first; the match at the FirstOrDefault below depends on this order.
            arquivoFciItemQuery.OrderBy.Add(new OrderBy(new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.DataCriacao]), eOrder.Desc));
            var generator = Nampula.DI.SqlDialects.SqlDialectFactory.Generator.GetSelectStatment(arquivoFciItemQuery);
            DataTable ctFciPortal = Connection.Instance.SqlServerQuery(generator.Item1, generator.Item2);
            // With no file rows, the document lines are returned as read, and TemValor is true
            // only if some line already has a non-empty code.
            if (ctFciPortal.Rows.Count <= 0)
            {
                return new FichaDeImportacao()
                {
                    ImpPorCampoDeUsuario = true,
                    FciItens = ctFciTaxOne,
                    TemValor = ctFciTaxOne.Any(c => !string.IsNullOrEmpty(c.CodigoFci))
                };
            }

            // This query has no item filter, so rows for every item of the entity are loaded and
            // matched in memory.
            List<FciItem> ctFci = ctFciPortal
                .AsEnumerable().Select(item => new FciItem()
                {
                    ItemCode = item.Field<string>("CodigoMercadoria"),
                    UltimoFci = item.Field<string>("CodigoFci")
                }).ToList();

            List<FciItem> mista = new List<FciItem>();
            foreach (var item in ctFciTaxOne)
            {
                // Example: if item A appears in files from two dates, the newer row comes first
                // and its code becomes UltimoFci. An item found in no file gets a blank FciItem,
                // so its UltimoFci stays at the type's default.
                FciItem result = ctFci.Where(c => c.ItemCode == item.ItemCode).FirstOrDefault() ?? new FciItem() { CodigoFci = string.Empty };

                mista.Add(new FciItem()
                {
                    ItemCode = item.ItemCode,
                    ObjType = item.ObjType,
                    DocEntry = item.DocEntry,
                    LineNum = item.LineNum,
                    CodigoFci = item.CodigoFci,
                    UltimoFci = result.UltimoFci
                });

            }

            // TemValor is true whenever the document has any line, even when neither code is
            // filled.
            return new FichaDeImportacao()
            {
                ImpPorCampoDeUsuario = true,
                FciItens = mista,
                TemValor = mista.Any()
            };
        }

        /// <summary>
        /// Reads ItemCode, ObjType, DocEntry, LineNum and the user column from the line table of
        /// the document's object type in the company database.
        /// </summary>
        private FichaDeImportacao ObterFciDoDocumento(SettingCompany company, Document document)
        {
            Line linesFci = new Line(company.CompanyDb, document.ObjType);
            TableQuery consulta = new TableQuery(linesFci)
            {
                Fields = ObterColunasLinha(),
            };
            consulta.Where.Add(new QueryParam(linesFci.Collumns[Line.FieldsName.DocEntry], document.DocEntry));
            var generator = Nampula.DI.SqlDialects.SqlDialectFactory.Generator.GetSelectStatment(consulta);
            DataTable linesCompact = Connection.Instance.SqlServerQuery(generator.Item1, generator.Item2);
            // No stored lines gives a default-constructed ficha.
            if (linesCompact.Rows.Count <= 0)
            {
                return new FichaDeImportacao();
            }

            // ObjType comes back as a string and is converted with To<int>; the user column is
            // read by the CODIGO_FCI name.
            List<FciItem> ctCompact = linesCompact
                .AsEnumerable().Select(item => new FciItem()
                {
                    ItemCode = item.Field<string>("ItemCode"),
                    ObjType = item.Field<string>("ObjType").To<int>(),
                    DocEntry = item.Field<int>("DocEntry"),
                    LineNum = item.Field<int>("LineNum"),
                    CodigoFci = item.Field<string>(CODIGO_FCI),
                }).ToList();
            return new FichaDeImportacao()
            {
                ImpPorCampoDeUsuario = true,
                FciItens = ctCompact,
                TemValor = ctCompact.Any()
            };
        }

        /// <summary>
        /// Fallback when the line table has no user column: returns only FCI file codes, marked
        /// with ImpPorCampoDeUsuario false.
        /// </summary>
        private FichaDeImportacao ObterQuerySemCampo(SettingCompany company, Document doc)
        {
            // Every line's item code goes into the IN filter, duplicates included.
            var skus = doc.Lines.Select(c => c.ItemCode).ToList();

            ArquivoFci arquivoFci = DBTaxOne.CreateObject<ArquivoFci>();
            ArquivoFciItem arquivoFciItem = DBTaxOne.CreateObject<ArquivoFciItem>();

            TableQuery arquivoFciItemQuery = new TableQuery(arquivoFci, false, "T0")
            {
                Fields = ObterColunasFci(),
            };

            // Alias T1 for the item table must match the alias ObterColunasFci gives its item
            // fields.
            arquivoFciItemQuery.Joins.Add(new Join(new TableQuery(arquivoFciItem, false, "T1"), new WhereCollection()
            {
                new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.Id])
                {
                    Value1Column = new QueryParam(arquivoFciItem.Collumns[ArquivoFciItem.FieldsName.ArquivoFciId])
                },
            })
            {
                RelationShip = eJoinRelationShip.Inner
            });

            arquivoFciItemQuery.Where.Add(new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.EntidadeId], company.CompanyId));
            // Unlike the other path, the date limit here sits in WHERE rather than in the join;
            // both keep files created up to LastHour of the document date.
            arquivoFciItemQuery.Where.Add(new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.DataCriacao], eCondition.LessOrEqual, doc.DocDate.LastHour()));
            arquivoFciItemQuery.Where.Add(new QueryParam(arquivoFciItem.Collumns[ArquivoFciItem.FieldsName.CodigoMercadoria], eCondition.In, skus.ToArray()));
            arquivoFciItemQuery.OrderBy.Add(new OrderBy(new QueryParam(arquivoFci.Collumns[ArquivoFci.FieldsName.DataCriacao]), eOrder.Desc));
            var generator = Nampula.DI.SqlDialects.SqlDialectFactory.Generator.GetSelectStatment(arquivoFciItemQuery);
            DataTable table = Connection.Instance.SqlServerQuery(generator.Item1, generator.Item2);
            if (table.Rows.Count <= 0)
            {
                return new FichaDeImportacao();
            }

            // One entry per file row, not per document line: an item present in several files
            // appears several times, newest first. LineNum is 0 and CodigoFci empty because no
            // line data is read.
            List<FciItem> tratado = table
                .AsEnumerable().Select(item => new FciItem()
                {
                    ItemCode = item.Field<string>("CodigoMercadoria"),
                    ObjType = doc.ObjType.To<int>(),
                    DocEntry = doc.DocEntry,
                    LineNum = 00,
                    CodigoFci = string.Empty,
                    UltimoFci = item.Field<string>("CodigoFci")
                }).ToList();
            return new FichaDeImportacao()
            {
                ImpPorCampoDeUsuario = false,
                FciItens = tratado,
                TemValor = tratado.Any()
            };
        }

        /// <summary>
        /// File fields unaliased (T0) and item fields under T1, matching the query built in
        /// ObterQuerySemCampo.
        /// </summary>
        private TableAdapterFieldCollection ObterColunasFci()
        {
            TableQuery arquivoFci = new TableQuery(DBTaxOne.CreateObject<ArquivoFci>(), true);
            TableQuery arquivoFciItem = new TableQuery(DBTaxOne.CreateObject<ArquivoFciItem>(), true, "T1");
            return new TableAdapterFieldCollection()
            {
                arquivoFci.Fields[ArquivoFci.FieldsName.Id],
                arquivoFci.Fields[ArquivoFci.FieldsName.EntidadeId],
                arquivoFci.Fields[ArquivoFci.FieldsName.DataCriacao],
                arquivoFciItem.Fields[ArquivoFciItem.FieldsName.ArquivoFciId],
                arquivoFciItem.Fields[ArquivoFciItem.FieldsName.CodigoMercadoria],
                arquivoFciItem.Fields[ArquivoFciItem.FieldsName.CodigoFci]
            };
        }

        /// <summary>
        /// Includes _campoCodigoFci, so it is only valid against a line table that has the user
        /// column.
        /// </summary>
        public Nampula.DI.TableAdapterFieldCollection ObterColunasLinha()
        {
            TableQuery linesQuery = new TableQuery(new Line(), true);
            return new TableAdapterFieldCollection()
            {
                linesQuery.Fields[Line.FieldsName.ItemCode],
                linesQuery.Fields[Line.FieldsName.ObjType],
                linesQuery.Fields[Line.FieldsName.DocEntry],
                linesQuery.Fields[Line.FieldsName.LineNum],
                _campoCodigoFci,
            };
        }

        /// <summary>
        /// Mirror of ObterColunasFci for the path with the column: item fields on the main table
        /// and file fields under T1, as in ObterQueryComCampo's join.
        /// </summary>
        public Nampula.DI.TableAdapterFieldCollection ObterColunas()
        {
            TableQuery arquivoFciItem = new TableQuery(DBTaxOne.CreateObject<ArquivoFciItem>(), true);
            TableQuery arquivoFci = new TableQuery(DBTaxOne.CreateObject<ArquivoFci>(), true, "T1");
            return new TableAdapterFieldCollection()
            {
                arquivoFciItem.Fields[ArquivoFciItem.FieldsName.ArquivoFciId],
                arquivoFciItem.Fields[ArquivoFciItem.FieldsName.CodigoMercadoria],
                arquivoFciItem.Fields[ArquivoFciItem.FieldsName.CodigoFci],
                arquivoFci.Fields[ArquivoFci.FieldsName.Id],
                arquivoFci.Fields[ArquivoFci.FieldsName.DataCriacao]
            };
        }

        /// <summary>
        /// Checks the column against the line's table in the company database; the answer decides
        /// which query path CarregarFci takes.
        /// </summary>
        internal bool ExisteCampo(Line line, string coluna, SettingCompany company)
        {
            return Connection.Instance.ExistsColumn(company.CompanyDb, line.TableName, coluna);
        }
    }
}
