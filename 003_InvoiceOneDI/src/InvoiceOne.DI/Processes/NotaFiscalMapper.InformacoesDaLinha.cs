/*
 * Builds the line-level pieces of the nota fiscal: import declarations with their additions, each
 * line's additional-information text, the service code of a service item, and lists of kit lines,
 * serial-based batches, per-line user fields and referenced processes. Most loaders build a raw
 * SQL string with SqlDialectFactory quoting and table naming, run it through
 * Connection.Instance.SqlServerQuery, and map the resulting DataTable into model objects. Those
 * objects are either returned or stored in mapper fields such as _notaFiscalItemKit,
 * _notaFiscalItemSerie and _notaFiscalCamposLinha. Serial-based batch data flows from
 * CarregarLotePorSerie to GerarInformacoesLotePorSerie to AtribuirLotePorSerie.
 */
namespace InvoiceOne.DI.Processes
{
    using InvoiceOne.DI.Companies;
    using InvoiceOne.DI.Models;
    using InvoiceOne.DI.Scripts;
    using InvoiceOne.DI.Settings;
    using Nampula.DI;
    using Nampula.DI.B1;
    using Nampula.DI.B1.Documents;
    using Nampula.DI.B1.Itens;
    using Nampula.DI.SqlDialects;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using TaxOne.DI;
    using TaxOne.DI.Entidades;
    using TaxOne.DI.Servicos;
    using TaxOne.Tipos;
    using TaxOne.Tipos.Log;

    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Returns the names from campos that are missing in tableName, joined with ", ", or an
        /// empty string when none is missing. The FCP destination base is never reported when
        /// _deveGerarParametrosNfe400 is off, because the tax query only selects that column when
        /// the flag is on. Example: campos [A, B, C] with only B missing gives "B"; with B and C
        /// missing it gives "B, C".
        /// </summary>
        private string GetNomeDosCamposInvalidos(List<string> campos, string tableName)
        {
            var camposNExistem = new List<string>();
            foreach (var nomeDoCampo in campos)
            {
                var existe = ExistColumnInSboTable(tableName, nomeDoCampo);
                var verificarNomeDosCamposEspecificos = !_deveGerarParametrosNfe400 &&
                                                        nomeDoCampo.Equals(
                                                            Consts.CamposIcmsOperacaoInterstadual
                                                                .BaseCalculoFundoCombatePobrezaDestinatario);
                if (existe || verificarNomeDosCamposEspecificos)
                {
                    continue;
                }

                camposNExistem.Add(nomeDoCampo);
            }

            if (camposNExistem.IsEmpty())
            {
                return string.Empty;
            }

            return string.Join(", ", camposNExistem.Select(v => v));
        }

        private List<NotaFiscalLinhaDi> GetDi(Line line)
        {
            var listaDi = new List<NotaFiscalLinhaDi>();
            // Each importer tied to the line is loaded by key before any of its properties are
            // read.
            foreach (var importer in GetImporters(line))
            {
                importer.GetByKey();
                // Overwritten for each importer, so after the loop it holds the table name of the
                // last one.
                _notaFiscal.Opcoes.ImporterTableName = importer.TableName;
                // A declaration with no additions, or with intermediation type 0, aborts the whole
                // mapping; the message includes the line number.
                if (importer.Additions.IsEmpty())
                {
                    throw new Exception("Não encontrada lista de adições [Tag de DI], linha [{0}]".Fmt(line.LineNum));
                }

                var notaFiscalLinhaDi = new NotaFiscalLinhaDi
                {
                    NumDi = importer.DocNum,
                    DataDi = importer.DateRecord,
                    LocalDesembaraco = importer.Place,
                    UfLocalDesembaraco = importer.PlaceState,
                    DataDesembaraco = importer.DateClearance,
                    ViaDeTransporte = importer.TransportViaEnum,
                    ValorAfrmm = importer.AfrmmValue
                };

                if (importer.IntermediationType == 0)
                {
                    throw new Exception("Não informado Tipo de Intermédio [Tag de DI], linha [{0}]".Fmt(line.LineNum));
                }

                notaFiscalLinhaDi.TipoDeIntermedio = importer.IntermediationTypeEnum;
                notaFiscalLinhaDi.CnpjCpfAdiquirente = importer.CnpjBuyer;
                notaFiscalLinhaDi.UfAdiquirente = importer.StateBuyer;
                notaFiscalLinhaDi.CodigoExportador = importer.ExporterCode;

                // Additions are emitted in ascending Number order, whatever order the importer
                // holds them in.
                foreach (var importerAddition in importer.Additions.OrderBy(c => c.Number))
                {
                    var notaDiAdicao = new NotaFiscalLinhaDiAdicao
                    {
                        NumeroAdicao = importerAddition.Number,
                        NumeroSequencialItem = importerAddition.NumberSeq,
                        CodigoFabricante = importerAddition.SuppCode,
                    };
                    // A zero discount leaves ValorDescontoDi at its default; only non-zero
                    // discounts are set.
                    if (importerAddition.Discount != 0)
                    {
                        notaDiAdicao.ValorDescontoDi = importerAddition.Discount;
                    }

                    notaDiAdicao.NumeroDrawback = importerAddition.nDraw;
                    notaFiscalLinhaDi.Adicoes.Add(notaDiAdicao);
                }

                listaDi.Add(notaFiscalLinhaDi);
            }

            return listaDi;
        }

        /// <summary>
        /// Builds one line's additional-information text. It starts with the line comment, then
        /// adds the FCP, FCP-ST and four monofásico blocks, and finally the batches and serial
        /// numbers. Each tax block is added only when its setting is on, its tax object is not null
        /// and its value is above zero. Line breaks are the two characters backslash and n, written
        /// as @"\n" in the verbatim literals and "\\n" in the regular ones, so both forms produce
        /// the same text.
        /// </summary>
        private string ObterInformacoesAdicionaisDaLinha(NotaFiscalLinha linha, Line line)
        {
#pragma warning disable CS0618
            // CS0618 is the obsolete-member warning, and it is suppressed around this one call
            // only.
            var infAdLinha = CommService.GetComment(line);
#pragma warning restore CS0618

            // The FCP and FCP-ST blocks depend on company settings, while the monofásico blocks
            // below depend on _entidade.ConsiderarIcmsMonofasico.
            if (_settingCompany.InfVlIcmsFcpLine
                && linha.ICMSFCombatePobreza != null
                && linha.ICMSFCombatePobreza.ValorImposto > 0)
            {
                var infoFcpIcms = @"\nBase de cálculo do FCP-ICMS: R$ " + linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2) +
                                  " - Alíquota do FCP-ICMS: R$ " + linha.ICMSFCombatePobreza.Aliquota.ParseToString(2) +
                                  "% - Valor do FCP-ICMS: R$ " + linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);

                if (!string.IsNullOrEmpty(infoFcpIcms))
                {
                    infAdLinha += infoFcpIcms;
                }
            }

            if (_settingCompany.InfVlIcmsFcpStLine
                && linha.ICMSFCombatePobrezaSt != null
                && linha.ICMSFCombatePobrezaSt.ValorImposto > 0)
            {
                var infoFcpStIcms =
                        @"\nBase de cálculo do FCP-ST: R$ " + linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2) +
                        " - Aliquota do FCP-ST: R$ " + linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2) +
                        "% - Valor do FCP-ST: R$ " + linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);

                if (!string.IsNullOrEmpty(infoFcpStIcms))
                {
                    infAdLinha += infoFcpStIcms;
                }
            }

            // In the monofásico blocks, base and rate go through ParseToString(4) and the value
            // through ParseToString(2), unlike the FCP blocks, which use 2 for all three.
            if (_entidade.ConsiderarIcmsMonofasico
                && linha.IcmsMonofasico != null
                && linha.IcmsMonofasico.ValorImposto > 0)
            {
                var infIcmsMonofasico = @"\nBC ICMS Monofásico: " + linha.IcmsMonofasico.BaseCalculo.ParseToString(4) +
                                        " - Alíquota ICMS Monofásico: R$ " + linha.IcmsMonofasico.Aliquota.ParseToString(4) +
                                        " - Valor ICMS Monofásico: R$ " + linha.IcmsMonofasico.ValorImposto.ParseToString(2);

                if (!string.IsNullOrEmpty(infIcmsMonofasico))
                {
                    infAdLinha += infIcmsMonofasico;
                }
            }

            if (_entidade.ConsiderarIcmsMonofasico
                && linha.IcmsMonofasicoReten != null
                && linha.IcmsMonofasicoReten.ValorImposto > 0)
            {
                var infIcmsMonofasicoReten =
                        @"\nBC ICMS Monofásico Sujeito a Retenção: " + linha.IcmsMonofasicoReten.BaseCalculo.ParseToString(4) +
                        " - Alíquota ICMS Monofásico Sujeito a Retenção: R$ " +
                        linha.IcmsMonofasicoReten.Aliquota.ParseToString(4) +
                        " - Valor do ICMS Monofásico Sujeito a Retenção: R$ " +
                        linha.IcmsMonofasicoReten.ValorImposto.ParseToString(2);

                if (!string.IsNullOrEmpty(infIcmsMonofasicoReten))
                {
                    infAdLinha += infIcmsMonofasicoReten;
                }
            }

            if (_entidade.ConsiderarIcmsMonofasico
                && linha.IcmsMonofasicoDif != null
                && linha.IcmsMonofasicoDif.ValorImposto > 0)
            {
                var infIcmsMonofasicoDif = @"\nBC do ICMS Monofásico Diferido: " + linha.IcmsMonofasicoDif.BaseCalculo.ParseToString(4) +
                                           " - Alíquota do ICMS Monofásico Diferido: R$ " + linha.IcmsMonofasicoDif.Aliquota.ParseToString(4) +
                                           " - Valor do ICMS Monofásico Diferido: R$ " + linha.IcmsMonofasicoDif.ValorImposto.ParseToString(2);

                if (!string.IsNullOrEmpty(infIcmsMonofasicoDif))
                {
                    infAdLinha += infIcmsMonofasicoDif;
                }
            }

            if (_entidade.ConsiderarIcmsMonofasico
                && linha.IcmsMonofasicoRet != null
                && linha.IcmsMonofasicoRet.ValorImposto > 0)
            {
                var infIcmsMonofasicoRet = @"\nBC do ICMS Monofásico Retido: " + linha.IcmsMonofasicoRet.BaseCalculo.ParseToString(4) +
                                           " - Alíquota do ICMS Monofásico Retido: R$ " + linha.IcmsMonofasicoRet.Aliquota.ParseToString(4) +
                                           " - Valor do ICMS Monofásico Retido: R$ " + linha.IcmsMonofasicoRet.ValorImposto.ParseToString(2);

                if (!string.IsNullOrEmpty(infIcmsMonofasicoRet))
                {
                    infAdLinha += infIcmsMonofasicoRet;
                }
            }

            // Each lot in linha.Lotes is turned into text by the formatter from ObterLinhaDoLote,
            // and the results are joined with ", ". A blank result adds nothing, not even the line
            // break.
            if (_settingCompany.SetCommentBatch)
            {
                var batchComment = linha.Lotes;
                var obterLoteEmUmaString = ObterLinhaDoLote(line);
                var obterStringLotes = string.Join(", ", batchComment.Select(obterLoteEmUmaString));
                if (!string.IsNullOrWhiteSpace(obterStringLotes))
                {
                    infAdLinha = infAdLinha + "\\n" + obterStringLotes;
                }
            }

            // When serials are not wanted, the text is returned here and line.SerialNumbers is
            // never filled.
            if (!_settingCompany.SetCommentSerial)
            {
                return infAdLinha;
            }

            // FillSerialNumbers loads the line's serials before they are read. Internal serial
            // numbers are joined with "/"; for example, S1 and S2 give "\nN.Series: S1/S2".
            line.FillSerialNumbers();
            var serializedComment = string.Join("/", line.SerialNumbers.Select(d => d.InternalSerialNumber));

            if (!string.IsNullOrWhiteSpace(serializedComment))
            {
                infAdLinha = infAdLinha + "\\nN.Series: " + serializedComment;
            }

            return infAdLinha;
        }

        /// <summary>
        /// Returns the per-lot formatter used for the batch part of the line text. The four parts
        /// are declared outside the lambda, so every call shares them. The settings are checked on
        /// each call, so a part whose setting is on is rewritten for each lot, and a part whose
        /// setting is off stays empty.
        /// </summary>
        private Func<NotaFiscalLinhaLote, string> ObterLinhaDoLote(Line line)
        {
            string numeroLote = string.Empty;
            string validadeLote = string.Empty;
            string quantidadeLote = string.Empty;
            string dataDeFabricacaoLote = string.Empty;
            return lote =>
            {

                if (!_settingCompany.NaoAtribuirNumeroDoLote)
                {
                    numeroLote = "\\nLT:" + lote.NumeroLote;
                }
                if (_settingCompany.AtribuirDataDeFabricacaoDoLote)
                {
                    // DateTime.MinValue marks a missing date and gives an empty part instead of a
                    // formatted date; the same rule applies to the expiry date below.
                    dataDeFabricacaoLote = lote.DataFabricacao == DateTime.MinValue
                        ? string.Empty
                        : string.Format("Fab:{0:dd/MM/yy}", lote.DataFabricacao);
                }
                if (!_settingCompany.NaoAtribuirValidadeDoLote)
                {
                    validadeLote = lote.DataValidade == DateTime.MinValue
                        ? string.Empty
                        : string.Format("Val:{0:dd/MM/yy}", lote.DataValidade);
                }
                if (!_settingCompany.NaoAtribuirQuantidadeDoLote)
                {
                    // The quantity uses the line's unit and at most three decimals: unit UN with
                    // quantity 2.5 gives "UN:2.5", and quantity 3 gives "UN:3".
                    quantidadeLote = string.Format("{0}:{1:0.###}", line.unitMsr, lote.Quantidade);
                }
                // The four parts are always separated by single spaces, so each empty part leaves
                // an extra space, and the text ends with a space. Example: lot A1 with only number
                // and quantity enabled gives "\nLT:A1   UN:2.5 ".
                return numeroLote + " " + dataDeFabricacaoLote + " " + validadeLote + " " + quantidadeLote + " ";
            };
        }

        /// <summary>
        /// Looks up the service code for the line's item in the source company's municipality,
        /// filtering by entity id, item code and county id. It throws, naming the county, company
        /// and item, when none is registered. When several codes match, the first one returned is
        /// used.
        /// </summary>
        private string GetServicoPrestado(Line line)
        {
            var codigoServico = new List<CodigoServico>();

            var table = DBTaxOne.CreateObject<CodigoServico>();
            var query = new TableQuery(table);
            query.Where.Add(new QueryParam(table.Collumns[CodigoServico.FieldsName.EntidadeId], _companySource.Id));
            query.Where.Add(new QueryParam(table.Collumns[CodigoServico.FieldsName.ItemCode], line.ItemCode));
            query.Where.Add(new QueryParam(table.Collumns[CodigoServico.FieldsName.CountyId], _companySource.CountyId));
            var countyCodigoServico = table.FillCollection<CodigoServico>(query);

            if (countyCodigoServico.IsEmpty())
            {
                throw new Exception("Não encontrado código de serviço para o município [{0}], na empresa [{1}-{2}] no item [{3}]\nAcesse o Cadastro de Código de Serviço para inseri-lo.".Fmt(_companySource.CountyName, _companySource.Id, _companySource.Name, line.ItemCode));
            }

            codigoServico.AddRange(countyCodigoServico);

            return codigoServico.First().NumeroCodigoServico;
        }

        /// <summary>
        /// Loads this document's kit lines into _notaFiscalItemKit, which is created empty first so
        /// it is never null afterwards. The line table name is the document's table suffix followed
        /// by "1". Only lines with FreeChrgBP = 'Y' and U_TX_ItemKit = '1' are returned, with nulls
        /// counting as 'N' and '0'.
        /// </summary>
        private void CarregarItemKit()
        {
            _notaFiscalItemKit = new List<NotaFiscalItemKit>();

            var sufix = DocumentObjectType.GetTableNameSufix(_doc.ObjType);

            var sqlQueryGenerator = SqlDialectFactory.Generator;

            var tableName = sqlQueryGenerator.MakeFullTableName(_doc.DBName, sufix + "1");

            // HANA calls the null-replacement function IfNull and SQL Server calls it IsNull;
            // Connection.Instance.IsHana decides which name is written into the query.
            var sqlFunctionForNull = "IfNull";

            if (!Connection.Instance.IsHana)
            {
                sqlFunctionForNull = "IsNull";
            }

            var query = "Select " +
                        sqlFunctionForNull + "(" + sqlQueryGenerator.SetQuote("ItemCode") + ", '') AS " + sqlQueryGenerator.SetQuote("ItemCode") + ", " +  // 0
                        sqlFunctionForNull + "(" + sqlQueryGenerator.SetQuote("LineNum") + ", 0) AS " + sqlQueryGenerator.SetQuote("LineNum") + " " + // 1
                        "From " + tableName + " " +
                        $"Where {sqlQueryGenerator.SetQuote("DocEntry")} = {_doc.DocEntry} " +
                        "And " + sqlFunctionForNull + "(" + sqlQueryGenerator.SetQuote("FreeChrgBP") + ", 'N') = 'Y' " +
                        "And " + sqlFunctionForNull + "(" + sqlQueryGenerator.SetQuote("U_TX_ItemKit") + ", '0') = '1'";

            var dataTable = new DataTable();
            // Unlike the other loaders here, a failing query is only logged together with its
            // text. dataTable then stays empty, and the method returns with no kit lines.
            try
            {
                dataTable = Nampula.DI.Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception e)
            {
                LOG.Info($"Erro: {e.Message} :: Query: {query}");
            }

            if (dataTable.Rows.Count <= 0)
            {
                return;
            }

            var rows = dataTable.AsEnumerable();
            // A null ItemCode becomes an empty string and a null LineNum becomes 0, the same
            // defaults the query already applies.
            _notaFiscalItemKit = rows.Select(item => new NotaFiscalItemKit
            {
                ItemCode = item.IsNull("ItemCode") ? string.Empty : item.Field<string>("ItemCode"),
                LineNum = item.IsNull("LineNum") ? 0 : item.Field<int>("LineNum")
            }).ToList();
        }

        private void CarregarLotePorSerie()
        {
            // Batch data from serials is built only when at least one item is serial-managed,
            // batch tags are enabled and serial traceability is not turned off. Otherwise
            // _notaFiscalItemSerie is left untouched.
            if (!(_items.Any(c => c.ManSerNum == eYesNo.tYES) && _settingCompany.CreateBatchTagProd && !_settingCompany.NaoGerarRastreabilidadePorSerie))
            {
                return;
            }

            GerarInformacoesLotePorSerie();
        }


        /// <summary>
        /// Reads the serial numbers moved under this document, or under its base delivery, and
        /// hands them to AtribuirLotePorSerie to be grouped into batches per line.
        /// _notaFiscalItemSerie is recreated first.
        /// </summary>
        private void GerarInformacoesLotePorSerie()
        {
            _notaFiscalItemSerie = new List<NotaFiscalItemSerie>();

            var tableTypeDoc = _doc.ObjType;
            var idDoc = _doc.DocEntry;

            // && binds tighter than ||, so this covers two cases: an invoice whose first line is
            // based on a delivery, and a purchase invoice whose first line is based on a purchase
            // delivery. In both cases the search uses the base document's type and entry, taken
            // from the first line only.
            if (_doc.Lines.First().BaseType == eDocumentObjectType.oDeliveryNotes &&
                _doc.ObjType == eDocumentObjectType.oInvoices ||
                _doc.Lines.First().BaseType == eDocumentObjectType.oPurchaseDeliveryNotes &&
                _doc.ObjType == eDocumentObjectType.oPurchaseInvoices)
            {
                tableTypeDoc = _doc.Lines.First().BaseType;
                idDoc = _doc.Lines.First().BaseEntry;
            }

            var queryGenerator = SqlDialectFactory.Generator;
            // Both serial tables are taken from the source company's database, not from
            // _doc.DBName.
            var tableNameLote = queryGenerator.MakeFullTableName(_companySource.CompanyDb, "OSRI");
            var tableNameLoteQtd = queryGenerator.MakeFullTableName(_companySource.CompanyDb, "SRI1");

            // SRI1 rows are joined to OSRI by item, warehouse and system serial, and filtered by
            // base type, base entry and Direction 0 or 1. Each row carries a constant Quantidade
            // of 1. When _temTipoArma is set, U_TX_nCano is inserted together with its own
            // trailing comma.
            var query = $" Select " +
                        $" b.{queryGenerator.SetQuote("BatchId")}, " +
                        $" b.{queryGenerator.SetQuote("PrdDate")}," +
                        $" b.{queryGenerator.SetQuote("IntrSerial")}, " +
                        $" b.{queryGenerator.SetQuote("ExpDate")}, " +
                        $" b.{queryGenerator.SetQuote("SysSerial")}, " +
                        $" b1.{queryGenerator.SetQuote("BaseLinNum")}, " +
                        $" {(_temTipoArma ? "b." + queryGenerator.SetQuote("U_TX_nCano") + "," : string.Empty)}" +
                        $" b1.{queryGenerator.SetQuote("ItemCode")}, " +
                        $" 1 as {queryGenerator.SetQuote("Quantidade")} " +
                        $" From {tableNameLoteQtd} b1 Inner Join {tableNameLote} b " +
                        $" on b.{queryGenerator.SetQuote("ItemCode")} = b1.{queryGenerator.SetQuote("ItemCode")} " +
                        $" And b.{queryGenerator.SetQuote("WhsCode")} = b1.{queryGenerator.SetQuote("WhsCode")}" +
                        $" And b.{queryGenerator.SetQuote("SysSerial")} = b1.{queryGenerator.SetQuote("SysSerial")} " +
                        $" Where b1.{queryGenerator.SetQuote("BaseType")} = {tableTypeDoc.To<int>()} " +
                        $" And b1.{queryGenerator.SetQuote("BaseEntry")} = {idDoc} " +
                        $" And b1.{queryGenerator.SetQuote("Direction")} in (0, 1) ";

            var dataTable = new DataTable();
            try
            {
                // A failing query is rethrown with the query text attached, which stops the
                // mapping.
                dataTable = Nampula.DI.Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception e)
            {
                throw new Exception($"Erro: {e.Message} :: Query: {query}");
            }

            if (dataTable.Rows.Count <= 0)
            {
                return;
            }

            var rows = dataTable.AsEnumerable();

            // This projection is lazy and only runs inside AtribuirLotePorSerie. Null production
            // and expiry dates become DateTime.MinValue, which the lot formatter treats as no
            // date.
            var listSerie = rows.Select(item => new NotaFiscalItemSerie
            {
                SysSerial = item.Field<int>("SysSerial"),
                Quantidade = item.Field<int>("Quantidade"),
                NumeroLote = item.Field<string>("BatchId"),
                DataFabricacao = item.IsNull("PrdDate") ? DateTime.MinValue : item.Field<DateTime>("PrdDate"),
                DataValidade = item.IsNull("ExpDate") ? DateTime.MinValue : item.Field<DateTime>("ExpDate"),
                Linha = item.Field<int>("BaseLinNum"),
                ItemCode = item.Field<string>("ItemCode"),
                IntrSerial = item.Field<string>("IntrSerial"),
                NCano = _temTipoArma ? item.Field<string>("U_TX_nCano") : string.Empty,
            });

            AtribuirLotePorSerie(listSerie);
        }

        public void AtribuirLotePorSerie(IEnumerable<NotaFiscalItemSerie> listSerie)
        {
            var listaInicialDeLintes = new List<NotaFiscalItemSerie>();

            var groupSerie = listSerie.GroupBy(item => new { item.Linha });
            foreach (var linhasSerie in groupSerie)
            {
                var groupItem = linhasSerie.GroupBy(item => new { item.SysSerial });
                foreach (var serie in groupItem)
                {
                    var itemLote = serie.FirstOrDefault();

                    listaInicialDeLintes.Add(new NotaFiscalItemSerie
                    {
                        DataFabricacao = itemLote.DataFabricacao,
                        DataValidade = itemLote.DataValidade,
                        ItemCode = itemLote.ItemCode,
                        Linha = itemLote.Linha,
                        NumeroLote = itemLote.NumeroLote,
                        NCano = itemLote.NCano,
                        IntrSerial = itemLote.IntrSerial,
                    });
                }
            }

            // The second pass groups by line, item and lot number. The group count becomes the
            // quantity, while dates, NCano and IntrSerial come from the group's first serial.
            var grupoPorLote = listaInicialDeLintes.GroupBy(x => new { x.Linha, x.ItemCode, x.NumeroLote });
            foreach (var loteDaNotaFiscal in grupoPorLote)
            {
                var firstOrDefault = loteDaNotaFiscal.FirstOrDefault();
                if (firstOrDefault != null)
                {
                    _notaFiscalItemSerie.Add(new NotaFiscalItemSerie
                    {
                        DataFabricacao = firstOrDefault.DataFabricacao,
                        DataValidade = firstOrDefault.DataValidade,
                        ItemCode = firstOrDefault.ItemCode,
                        Linha = firstOrDefault.Linha,
                        NumeroLote = firstOrDefault.NumeroLote,
                        Quantidade = loteDaNotaFiscal.Count(),
                        NCano = firstOrDefault.NCano,
                        IntrSerial = firstOrDefault.IntrSerial,
                    });

                }
            }
        }

        /// <summary>
        /// Loads per-line user fields into _notaFiscalCamposLinha, using the query from
        /// GetUserFieldsLine. The query runs only when at least one of the NT configuration,
        /// tax-factor, RTC presumed-credit or donation flags is set. Each U_TX column is read only
        /// under its own flag; otherwise the field gets an empty string or zero.
        /// </summary>
        private void CarregarInformacoesLinha()
        {
            _notaFiscalCamposLinha = new List<NotaFiscalCamposLinha>();

            if (!_existeConfiguracaoNt && !_existeFatorTribNaLinha && !_existeCampoCredPresRTC && !_existeCampoIndDoacao)
            {
                return;
            }

            var query = GetUserFieldsLine();

            var dataTable = new DataTable();
            try
            {
                // A failing query is rethrown with the query text; a result with no rows leaves
                // the empty list created above.
                dataTable = Nampula.DI.Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception e)
            {
                throw new Exception($"Erro: {e.Message} :: Query: {query}");
            }

            if (dataTable.Rows.Count <= 0)
            {
                return;
            }

            var rows = dataTable.AsEnumerable();
            _notaFiscalCamposLinha = rows.Select(item => new NotaFiscalCamposLinha
            {
                ItemCode = item.Field<string>("ItemCode"),
                DocEntry = item.Field<int>("DocEntry"),
                LineNum = item.Field<int>("LineNum"),
                XCampo = _existeConfiguracaoNt ? item.Field<string>("U_TX_xCampo") : string.Empty,
                XTexto = _existeConfiguracaoNt ? item.Field<string>("U_TX_xTexto") : string.Empty,
                UnTrib = _existeFatorTribNaLinha ? item.Field<string>("U_TX_UTrib") : string.Empty,
                FatorTrib = _existeFatorTribNaLinha ? item.Field<decimal>("U_TX_FatorTrib") : decimal.Zero,
                cCredPresumido = _ExisteConfiguracaoCreditoPresumido
                    ? item.Field<string>("U_TX_cCredPresumido")
                    : string.Empty,
                cBenefRBC = _ExisteConfiguracaoCreditoPresumido
                    ? item.Field<string>("U_TX_cBenefRBC")
                    : string.Empty,
                cCredPresRTC = _existeCampoCredPresRTC
                    ? item.Field<string>("U_TX_cCredPresRTC")
                    : string.Empty,
                IndDoacao = _existeCampoIndDoacao
                    ? item.Field<string>("U_TX_IndDoacao")
                    : string.Empty,
            }).ToList();
        }

        /// <summary>
        /// Reads the referenced-process fields of this document from its header table, which is
        /// named "O" plus the table suffix. Without the NT configuration, an empty list is returned
        /// and no query runs. A query error is rethrown with the query text.
        /// </summary>
        private List<NotaFiscalProcessoReferenciado> ObterProcessoReferenciado()
        {
            var listaProcessoReferenciado = new List<NotaFiscalProcessoReferenciado>();

            if (!_existeConfiguracaoNt)
            {
                return listaProcessoReferenciado;
            }

            var sufix = DocumentObjectType.GetTableNameSufix(_doc.ObjType);

            var sqlQueryGenerator = SqlDialectFactory.Generator;

            var tableName = sqlQueryGenerator.MakeFullTableName(_doc.DBName, "O" + sufix);

            var query = "Select " +
                        sqlQueryGenerator.SetQuote("DocNum") + ", " +
                        sqlQueryGenerator.SetQuote("DocEntry") + ", " +
                        sqlQueryGenerator.SetQuote("ObjType") + ", " +
                        sqlQueryGenerator.SetQuote("U_TX_nProc") + ", " +
                        sqlQueryGenerator.SetQuote("U_TX_indProc") + ", " +
                        sqlQueryGenerator.SetQuote("U_TX_tpAto") + " " +
                        "From " + tableName + " " +
                        $"Where {sqlQueryGenerator.SetQuote("DocEntry")} = {_doc.DocEntry} ";

            var dataTable = new DataTable();
            try
            {
                dataTable = Nampula.DI.Connection.Instance.SqlServerQuery(query);
            }
            catch (Exception e)
            {
                throw new Exception($"Erro: {e.Message} :: Query: {query}");
            }

            if (dataTable.Rows.Count <= 0)
            {
                return listaProcessoReferenciado;
            }

            var rows = dataTable.AsEnumerable();

            // Each header row yields one entry, and the three process fields are read as strings.
            listaProcessoReferenciado = rows.Select(item => new NotaFiscalProcessoReferenciado
            {
                DocNum = item.Field<int>("DocNum"),
                DocEntry = item.Field<int>("DocEntry"),
                NProc = item.Field<string>("U_TX_nProc"),
                IndProc = item.Field<string>("U_TX_indProc"),
                TpAto = item.Field<string>("U_TX_tpAto"),
            }).ToList();

            return listaProcessoReferenciado;
        }

    }
}
