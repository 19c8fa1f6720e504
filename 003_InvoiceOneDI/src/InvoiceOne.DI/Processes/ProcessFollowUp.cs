/*
 * Builds a follow-up listing of fiscal document processes spread over one or more company
 * databases, plus a separate history lookup per batch. GetDocs picks the company settings that
 * apply, then for each distinct company database and each document object type asks GetDocQuery
 * for a subquery. Each subquery joins the process record (T0) to the document (T1), the tax entity
 * (T2), the customer (T5), the tax extension (T6) and the carrier partner (T7), and adds the
 * filters requested in ParametrosDaNfe. GetCollumns supplies the selected columns under those same
 * aliases, so aliases in the two methods must stay in step. GetDocHist reads a batch's history
 * rows newest first.
 */
using System.Data;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.SqlDialects;
using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Settings;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;
using System;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Has no fields; every call builds its own adapters and queries, so the public methods can be
    /// called in any order.
    /// </summary>
    public class ProcessFollowUpService
    {
        /// <summary>
        /// Gathers the per-database subqueries into one outer query aliased T_AL, then filters that
        /// query by company id and state. Returns null when no company setting applies.
        /// </summary>
        public DataTable GetDocs(ParametrosDaNfe parametros)
        {
            var query = new TableQuery();

            var docObjTypes = DBInvOne.GetAll<DocObjType>();
            // A CompanyId of 0 keeps every stored setting; any other value keeps only that
            // company. The list is then passed to SettingCompanyHelper together with the company
            // database and user name.
            var settings = SettingCompanyHelper.GetSettingCompanies(DBInvOne.GetAll<SettingCompany>().Where(c => parametros.CompanyId == 0 || c.CompanyId == parametros.CompanyId).ToList(), parametros.CompanyDb, parametros.UserName);

            query.Fields.AllFields = true;
            query.Alias = "T_AL";

            // Callers get null here, not an empty table, and must check for it.
            if (!settings.Any())
            {
                return null;
            }

            // Grouping by database builds the subqueries once per database even when several
            // company ids share it. For example, ids 1 and 3 both stored in one database form one
            // group with Ids [1,3], so four document types give four subqueries instead of eight.
            var companies = settings.GroupBy(x => x.CompanyDb).Select(x => new { CompanyDb = x.Key, Ids = x.Select(d => d.CompanyId).ToArray() }).ToList();

            foreach (var item in companies)
            {
                foreach (var docObjType in docObjTypes)
                {
                    query.InternalQuery.Add(GetDocQuery(item.CompanyDb, docObjType, parametros));
                }
            }

            // All ids from every group are flattened into one array for the IN filter on the outer
            // query.
            var companyIds = companies.SelectMany(x => x.Ids).ToArray();

            // Built without a database or type only to supply the State column reference for the
            // outer filter.
            var docTax = new DocumentTaxExtension();

            // Used only for its CompanyId column reference in the outer where.
            var table = DBTaxOne.CreateObject<Process>();
            query.Where.Add(new QueryParam(table.Collumns[Process.FieldsName.CompanyId], eCondition.In, companyIds));

            // Uf is a comma-separated list. Empty entries are dropped and the rest trimmed, so
            // "SP,,RJ " gives SP and RJ.
            var estados = parametros.Uf.Split(',').Where(x => !string.IsNullOrEmpty(x)).Select(c => c.SafeTrim()).ToList();

            // With no states listed, no state condition is added and all states are returned.
            if (estados.Any())
            {
                query.Where.Add(new QueryParam(docTax.Collumns[DocumentTaxExtension.FieldsName.State], eCondition.In, estados.ToArray()));
            }

            // The generator's result has two parts, and both are handed together to
            // SqlServerQuery.
            var strSelect = SqlDialectFactory.Generator.GetSelectStatment(query);
            return Connection.Instance.SqlServerQuery(strSelect.Item1, strSelect.Item2);
        }

        /// <summary>
        /// Builds the subquery for one company database and one document object type, with all
        /// optional filters from parametros.
        /// </summary>
        private TableQuery GetDocQuery(string pCompanyDb, DocObjType pObjTpe, ParametrosDaNfe parametros)
        {
            // Document and DocumentTaxExtension are built for this database and object type.
            // GetCollumns uses parameterless instances and relies only on matching aliases.
            Document document = new Document(pCompanyDb, pObjTpe.IdEnum);
            BusinessPartner cliente = new BusinessPartner(pCompanyDb);
            Process processOne = DBInvOne.CreateObject<Process>();
            Entidade tx = DBTaxOne.CreateObject<Entidade>();
            var docTax = new DocumentTaxExtension(pCompanyDb, pObjTpe.IdEnum);

            processOne.WithoutNotLock = true;

            var queryProcess = new TableQuery((TableAdapter)processOne, false, "T0");

            var queryDocTax = new TableQuery(docTax, false, "T6");

            // forQuery is true, so besides the listed columns every remaining Process column is
            // selected as well.
            queryProcess.Fields = GetCollumns(pCompanyDb, true);

            // The document must match the process on both DocEntry and object type (ObjType =
            // DocType), because entry numbers are only distinct within one type.
            queryProcess.Joins.Add(
                new Join(
                    new TableQuery(document, false, "T1"),
                    new WhereCollection
                        {
                            new QueryParam(document.Collumns[Document.FieldsName.DocEntry]) { Value1Column = new QueryParam(processOne.Collumns[Process.FieldsName.DocEntry]) },
                            new QueryParam(document.Collumns[Document.FieldsName.ObjType]) { Value1Column = new QueryParam(processOne.Collumns[Process.FieldsName.DocType]) },
                        }));

            // The entity matches on ID = CompanyId and is also limited to this database, so an id
            // reused in another database does not join.
            queryProcess.Joins.Add(
                new Join(
                    new TableQuery(tx, false, "T2"),
                    new WhereCollection
                        {
                            new QueryParam(tx.Collumns[Entidade.FieldsName.ID]) { Value1Column = new QueryParam(processOne.Collumns[Process.FieldsName.CompanyId]) },
                            new QueryParam(tx.Collumns[Entidade.FieldsName.CompanyDb], pCompanyDb),
                        }));

            queryProcess.Joins.Add(
                new Join(
                    new TableQuery(cliente, false, "T5"),
                    new WhereCollection
                        {
                            new QueryParam(cliente.Collumns[BusinessPartner.FieldsName.CardCode]) { Value1Column = new QueryParam(document.Collumns[Document.FieldsName.CardCode]) }
                        }));

            // Last() has to follow the Add directly so the Left relationship lands on the customer
            // join. Documents whose CardCode has no partner row still appear.
            queryProcess.Joins.Last().RelationShip = eJoinRelationShip.Left;

            queryProcess.Joins.Add(
                new Join(
                    queryDocTax,
                    new WhereCollection { new QueryParam(docTax.Collumns[DocumentTaxExtension.FieldsName.DocEntry]) { Value1Column = new QueryParam(document.Collumns[Document.FieldsName.DocEntry]) } }));

            // The same partner adapter is joined a second time as T7, looked up by the Carrier
            // code of the tax extension. The CarrierName column in GetCollumns reads T7.
            queryProcess.Joins.Add(
                new Join(
                    new TableQuery(cliente, false, "T7"),
                    new WhereCollection { new QueryParam(cliente.Collumns[BusinessPartner.FieldsName.CardCode]) { Value1Column = new QueryParam(docTax.Collumns[DocumentTaxExtension.FieldsName.Carrier]) } }));

            // Left as well, so documents without a carrier are kept.
            queryProcess.Joins.Last().RelationShip = eJoinRelationShip.Left;

            queryProcess.Where.Add(new QueryParam(tx.Collumns[Entidade.FieldsName.CompanyDb], pCompanyDb));

            if (!string.IsNullOrEmpty(parametros.CardCode))
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.CardCode], parametros.CardCode));
            }

            // The date range is applied only when NaoFiltrarPorData is false and at least one
            // bound is set. A null bound counts as MinValue for this check but is passed as given,
            // so a range can have only an end or only a start.
            if (!parametros.NaoFiltrarPorData && ((parametros.DateStart ?? DateTime.MinValue) > DateTime.MinValue || (parametros.DateEnd ?? DateTime.MinValue) > DateTime.MinValue))
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.DocDate], parametros.DateStart, parametros.DateEnd));
            }

            // For DocSerial, SerieStr, BatchId and Status, a value of 0 means no filter.
            if (parametros.DocSerial != 0)
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.Serial], parametros.DocSerial));
            }

            if (parametros.SerieStr != 0)
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.SeriesStr], parametros.SerieStr));
            }

            if (parametros.CodigoTitular > 0)
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.OwnerCode], parametros.CodigoTitular));
            }

            if (parametros.BatchId != 0)
            {
                queryProcess.Where.Add(new QueryParam(processOne.Collumns[Process.FieldsName.BatchId], parametros.BatchId));
            }

            if (parametros.Status != 0)
            {
                // The status is compared with 0, then converted with To<int>() to match the
                // StatusId column.
                queryProcess.Where.Add(new QueryParam(processOne.Collumns[Process.FieldsName.StatusId], parametros.Status.To<int>()));
            }

            if (parametros.ExigeNfeImpressa)
            {
                queryProcess.Where.Add(new QueryParam(processOne.Collumns[Process.FieldsName.ExigeImpressao], true));
            }

            if (!string.IsNullOrEmpty(parametros.Rota))
            {
                queryProcess.Where.Add(new QueryParam(processOne.Collumns[Process.FieldsName.NumeroDaRota], parametros.Rota));
            }

            if (parametros.CodigoTitular > 0)
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.OwnerCode], parametros.CodigoTitular));
            }

            if (!string.IsNullOrEmpty(parametros.ChaveAcesso))
            {
                queryProcess.Where.Add(new QueryParam(processOne.Collumns[Process.FieldsName.KeyNfe], parametros.ChaveAcesso));
            }

            // Both bounds are passed as soon as either is positive. For example, Min 100 with Max
            // 0 still sends 0 as the upper value.
            if (parametros.ValorTotalMin > 0.0M || parametros.ValorTotalMax > 0.0M)
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.DocTotal], parametros.ValorTotalMin, parametros.ValorTotalMax));
            }

            if (!parametros.DocEntry.IsZeroOrNull())
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.DocEntry], parametros.DocEntry));
            }

            if (!parametros.TipoDocumento.IsZeroOrNull())
            {
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.ObjType], parametros.TipoDocumento));
            }

            if (!string.IsNullOrEmpty(parametros.CardName))
            {
                // The name is passed unchanged to the Like condition.
                queryProcess.Where.Add(new QueryParam(document.Collumns[Document.FieldsName.CardName], eCondition.Like, parametros.CardName));
            }

            // Credit and debit note types share one rule, set out in AdicionarFiltroDeTipoDeNota.
            AdicionarFiltroDeTipoDeNota(queryProcess, processOne.Collumns[Process.FieldsName.TipoDeNotaDeCredito], parametros.TipoDeNotaDeCredito);
            AdicionarFiltroDeTipoDeNota(queryProcess, processOne.Collumns[Process.FieldsName.TipoDeNotaDeDebito], parametros.TipoDeNotaDeDebito);

            if (!string.IsNullOrEmpty(parametros.CpfCnpj))
            {
                // The cleaned text is used only to choose the column; the filter value is the
                // CpfCnpj as the caller typed it.
                var texto_descontaminado = parametros.CpfCnpj.NoAccents().NoSimbols();
                var isNumeroGrande = texto_descontaminado.Length > 11;
                // If the text after NoAccents and NoSimbols is longer than 11 characters, TaxId0
                // is searched. Otherwise TaxId4 is searched, so a 14-character result goes to
                // TaxId0 and an 11-character one to TaxId4.
                queryProcess.Where.Add(new QueryParam(isNumeroGrande ? docTax.Collumns[DocumentTaxExtension.FieldsName.TaxId0] : docTax.Collumns[DocumentTaxExtension.FieldsName.TaxId4], parametros.CpfCnpj));
            }

            return queryProcess;
        }

        /// <summary>
        /// A null or empty type adds nothing. "*" matches any row where the field is not null, and
        /// any other text must match exactly.
        /// </summary>
        private static void AdicionarFiltroDeTipoDeNota(TableQuery query, TableAdapterField campo, string tipoDeNota)
        {
            if (string.IsNullOrEmpty(tipoDeNota))
                return;

            query.Where.Add(
                tipoDeNota == "*"
                ? new QueryParam(campo, eCondition.NotNull)
                : new QueryParam(campo, tipoDeNota));
        }

        /// <summary>
        /// Reads the history rows of one batch, ordered by DateAdd descending so the latest entry
        /// comes first. It runs through the adapter's GetData, not the dialect generator used by
        /// GetDocs.
        /// </summary>
        public DataTable GetDocHist(long pBatchID)
        {
            var table = DBInvOne.CreateObject<ProcessHist>();
            var query = new TableQuery(table, false);
            query.Where.Add(new QueryParam(table.Collumns[ProcessHist.FieldsName.BatchId], pBatchID));
            query.OrderBy.Add(new OrderBy(new QueryParam(table.Collumns[ProcessHist.FieldsName.DateAdd]), eOrder.Desc));
            return table.GetData(query);
        }

        /// <summary>
        /// Each adapter is wrapped with the alias GetDocQuery gives the same table, so fields come
        /// out qualified as T0, T1, T2, T5, T6 and T7. Entries are added in display order.
        /// </summary>
        public TableAdapterFieldCollection GetCollumns(string companyDb, bool forQuery = false)
        {
            var table1 = new TableQuery((TableAdapter)new Process(), true, "T0");
            var table2 = new TableQuery((TableAdapter)new Document(), true, "T1");
            var table4 = new TableQuery((TableAdapter)DBTaxOne.CreateObject<Entidade>(), true, "T2");
            var table5 = new TableQuery((TableAdapter)new BusinessPartner(), true, "T5");
            var table6 = new TableQuery((TableAdapter)new DocumentTaxExtension(), true, "T6");
            var table7 = new TableQuery((TableAdapter)new BusinessPartner(), true, "T7");
            var collumns = new TableAdapterFieldCollection();

            collumns.Add(table1.Fields[Process.FieldsName.BatchId]);
            collumns.Add(table1.Fields[Process.FieldsName.ExigeImpressao]);
            collumns.Add(table2.Fields[Document.FieldsName.DocTotal]);
            collumns.Add(table2.Fields[Document.FieldsName.NfeValue]);
            collumns.Add(table1.Fields[Process.FieldsName.StatusId]);
            collumns.Add(table1.Fields[Process.FieldsName.CompanyId]);
            collumns.Add(table4.Fields[Entidade.FieldsName.NomeFantasia]);
            collumns.Add(table4.Fields[Entidade.FieldsName.CNPJ]);
            collumns.Add(table1.Fields[Process.FieldsName.DocType]);
            collumns.Add(table1.Fields[Process.FieldsName.KeyNfe]);
            collumns.Add(table1.Fields[Process.FieldsName.CreateDate]);
            collumns.Add(table1.Fields[Process.FieldsName.ModelId]);
            collumns.Add(table1.Fields[Process.FieldsName.LayoutVersion]);
            collumns.Add(table2.Fields[Process.FieldsName.DocEntry]);
            collumns.Add(table2.Fields[Document.FieldsName.DocNum]);
            collumns.Add(table2.Fields[Document.FieldsName.Serial]);
            collumns.Add(table2.Fields[Document.FieldsName.SeriesStr]);
            collumns.Add(table2.Fields[Document.FieldsName.DocDate]);
            collumns.Add(table2.Fields[Document.FieldsName.CardCode]);
            collumns.Add(table2.Fields[Document.FieldsName.CardName]);
            collumns.Add(table2.Fields[Document.FieldsName.PeyMethod]);
            collumns.Add(table5.Fields[BusinessPartner.FieldsName.CardFName]);
            collumns.Add(table1.Fields[Process.FieldsName.ProtocolNumber]);
            collumns.Add(table1.Fields[Process.FieldsName.DataDeAutorizacao]);
            collumns.Add(table1.Fields[Process.FieldsName.ProvedorSefazId]);
            collumns.Add(table1.Fields[Process.FieldsName.TipoDeEmissaoId]);
            collumns.Add(table1.Fields[Process.FieldsName.EmailStatusId]);
            collumns.Add(table1.Fields[Process.FieldsName.StatusEpecId]);
            collumns.Add(table1.Fields[Process.FieldsName.StatusWebClientId]);
            collumns.Add(table1.Fields[Process.FieldsName.StatusImpressao]);
            collumns.Add(table2.Fields[Document.FieldsName.CANCELED]);
            collumns.Add(table2.Fields[Document.FieldsName.DocStatus]);
            collumns.Add(table1.Fields[Process.FieldsName.NumeroDaRota]);
            collumns.Add(table1.Fields[Process.FieldsName.TipoDeNotaDeCredito]);
            collumns.Add(table1.Fields[Process.FieldsName.TipoDeNotaDeDebito]);
            collumns.Add(table6.Fields[DocumentTaxExtension.FieldsName.Carrier]);
            collumns.Add(table6.Fields[DocumentTaxExtension.FieldsName.State]);
            collumns.Add(table6.Fields[DocumentTaxExtension.FieldsName.TaxId0]);
            collumns.Add(table6.Fields[DocumentTaxExtension.FieldsName.TaxId4]);

            // A raw SQL column taken from the carrier join. It is valid only inside a query that
            // defines the T7 alias, as GetDocQuery does.
            var fieldCarrierName = new TableAdapterField()
            {
                Value = "(T7.[CardName])".ConvertSql(),
                FieldType = eFieldType.SQL,
                Name = "CarrierName",
                Description = "Nome Transportadora",
            };

            collumns.Add(fieldCarrierName);
            // With forQuery set, every Process column not already listed is appended. The name
            // check ignores case, so fields such as BatchId are not selected twice.
            if (forQuery)
                foreach (var field in table1.Fields)
                    if (!collumns.Any(c => string.Equals(c.Name, field.Name, StringComparison.InvariantCultureIgnoreCase)))
                        collumns.Add(field);
            return collumns;
        }
    }
}
