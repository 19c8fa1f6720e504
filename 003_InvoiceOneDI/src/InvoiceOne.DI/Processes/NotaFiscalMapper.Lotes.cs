/*
 * Builds the lot (batch) lists attached to each invoice line, the firearm data drawn from serial
 * numbers, and a query for optional line-level user fields. ObterLotesDe takes batch transactions
 * from the lot service and enriches each one with a consumer maximum price (PMC), an aggregation
 * code and a batch attribute, read from the database when company settings ask for them; it then
 * converts quantities and can merge lots. ObterLotesPorSerie and FillTpArma read the shared
 * _notaFiscalItemSerie list, which FillTpArma fills through GerarInformacoesLotePorSerie when it
 * is empty. The Fill methods append their results to linha.Lotes.
 */
using Nampula.DI;
using Nampula.DI.B1.BatchNumbers;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.SqlDialects;
using InvoiceOne.DI.Models;
using TaxOne.Tipos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Selects from the document's line table (table suffix plus "1") for the current DocEntry.
        /// ItemCode, DocEntry and LineNum are always selected, and each optional group is added
        /// only when its existence flag is set, so the query names only columns those flags vouch
        /// for.
        /// </summary>
        private string GetUserFieldsLine()
        {
            string tableName = DocumentObjectType.GetTableNameSufix(_doc.ObjType);

            var gen = Nampula.DI.SqlDialects.SqlDialectFactory.Generator;
            string fullTableName = gen.MakeFullTableName(_doc.DBName, tableName + "1");
            // Both functions take the same two arguments, so the column expressions below differ
            // only in this name.
            string isNullFunction = Connection.Instance.IsHana ? "IfNull" : "IsNull";

            List<string> columns = new List<string>
            {
                gen.SetQuote("ItemCode"),
                gen.SetQuote("DocEntry"),
                gen.SetQuote("LineNum")
            };

            if (this._existeConfiguracaoNt)
            {
                columns.Add(gen.SetQuote("U_TX_xCampo"));
                columns.Add(gen.SetQuote("U_TX_xTexto"));
            }

            if (this._existeFatorTribNaLinha)
            {
                columns.Add(gen.SetQuote("U_TX_UTrib"));
                // The factor defaults to 0, while the text fields below default to ''. The alias
                // keeps the original column name on the result.
                columns.Add(isNullFunction + "(" + gen.SetQuote("U_TX_FatorTrib") + ", 0) AS " + gen.SetQuote("U_TX_FatorTrib"));
            }

            if (this._ExisteConfiguracaoCreditoPresumido)
            {
                columns.Add(isNullFunction + "(" + gen.SetQuote("U_TX_cCredPresumido") + ", '') AS " + gen.SetQuote("U_TX_cCredPresumido"));
                columns.Add(isNullFunction + "(" + gen.SetQuote("U_TX_cBenefRBC") + ", '') AS " + gen.SetQuote("U_TX_cBenefRBC"));
            }

            if (this._existeCampoCredPresRTC)
            {
                columns.Add(isNullFunction + "(" + gen.SetQuote("U_TX_cCredPresRTC") + ", '') AS " + gen.SetQuote("U_TX_cCredPresRTC"));
            }

            if (this._existeCampoIndDoacao)
            {
                columns.Add(isNullFunction + "(" + gen.SetQuote("U_TX_IndDoacao") + ", '') AS " + gen.SetQuote("U_TX_IndDoacao"));
            }

            // DocEntry is inlined as a number: for DocEntry 150 the query ends in WHERE "DocEntry"
            // = 150, with quoting supplied by the generator.
            return string.Format("SELECT {0} FROM {1} WHERE {2} = {3}",
                string.Join(", ", columns),
                fullTableName,
                gen.SetQuote("DocEntry"),
                _doc.DocEntry);
        }

        /// <summary>
        /// Returns an empty list when the serial list is null or has no entry for this ItemCode and
        /// LineNum. Otherwise each matching serial entry becomes one lot, with its quantity cast to
        /// decimal and no grouping.
        /// </summary>
        private List<NotaFiscalLinhaLote> ObterLotesPorSerie(Line line)
        {
            var lotesDaLinha = new List<NotaFiscalLinhaLote>();
            if (_notaFiscalItemSerie == null)
                return lotesDaLinha;

            var seriesDaLinha = _notaFiscalItemSerie
                .Where(c => c.ItemCode == line.ItemCode && c.Linha == line.LineNum)
                .ToList();

            if (!seriesDaLinha.Any())
                return lotesDaLinha;

            foreach (var serie in seriesDaLinha)
            {
                lotesDaLinha.Add(new NotaFiscalLinhaLote
                {
                    NumeroLote = serie.NumeroLote,
                    DataFabricacao = serie.DataFabricacao,
                    DataValidade = serie.DataValidade,
                    Quantidade = (decimal)serie.Quantidade
                });
            }

            return lotesDaLinha;
        }

        private List<NotaFiscalLinhaLote> ObterLotesDe(NotaFiscalLinha linha, Line line)
        {
            var lotes = new List<NotaFiscalLinhaLote>();
            var refLine = line.ObjType;
            var refDocEntry = line.DocEntry;
            var refLineNum = line.LineNum;

            // For an invoice line copied from a sales delivery, or a purchase invoice line copied
            // from a purchase delivery, batches are looked up by the base line's type, entry and
            // line number instead of the line's own.
            if ((line.BaseType == eDocumentObjectType.oDeliveryNotes && line.ObjType == eDocumentObjectType.oInvoices) ||
                    (line.BaseType == eDocumentObjectType.oPurchaseDeliveryNotes && line.ObjType == eDocumentObjectType.oPurchaseInvoices))
            {
                refLine = line.BaseType;
                refDocEntry = line.BaseEntry;
                refLineNum = line.BaseLine;
            }

            var considerarLoteNotaFutura = _settingCompany.ConsiderarLoteNotaFutura;

            var batchTransList = _sevicoDosLotesDaNotaFiscal.GetBatchNumbers(line.DBName,
                line.ItemCode, line.WhsCode, refDocEntry, refLineNum, refLine, considerarLoteNotaFutura, true);

            // Transactions with zero or negative quantity produce no lot.
            foreach (BatchNumberTrans batchTrans in batchTransList.Where(x => x.Quantity > 0))
            {
                var strCdAgregacao = string.Empty;

                string valorAtributoLote = string.Empty;

                var valorPmc = 0M;
                var valorPcm = string.Empty;
                string valuePcm;

                // PMC is chosen in this order: a positive value from the line field; an explicit
                // zero when the field text converts to zero and the setting allows it; otherwise
                // the item's price in PriceListPmc. When _existeCampoPcm is false the text stays
                // empty, so the price list is used. The chosen value goes both to the line and to
                // every lot it produces.
                if (_settingCompany.CreateBatchTag)
                {
                    if (_existeCampoPcm)
                    {
                        valorPmc = ObterValorPmc(line, out valuePcm);
                        valorPcm = valuePcm;
                    }

                    if (valorPmc > 0)
                    {
                        linha.PrecoMaximoConsumidor = valorPmc;
                    }
                    else if (!string.IsNullOrEmpty(valorPcm) && EhValorPmcZero(linha, valorPcm))
                    {
                        linha.PrecoMaximoConsumidor = 0;
                    }
                    else
                    {
                        //define com o preço de venda
                        valorPmc = B1Helper.GetItemPrice(line.ItemCode, _entidade.PriceListPmc, line.DBName).Price;
                        linha.PrecoMaximoConsumidor = valorPmc;
                    }
                }

                if (_settingCompany.CreateBatchTagProd)
                {
                    LOG.Debug("Obtendo Código de Agregação [" + batchTrans.BatchNum + "]");

                    // Literal values are escaped by doubling single quotes before being
                    // concatenated into the query.
                    var querySql = "Select " + Consts.CampoCodigoAgregacao.Quote() +
                                   " From " + _settingCompany.CompanyDb.TblFullName("OBTN") + " " +
                                    "Where " + "ItemCode".Quote() + " = '" + EscapeSqlLiteral(batchTrans.ItemCode) + "' " +
                                    "And " + "DistNumber".Quote() + " = '" + EscapeSqlLiteral(batchTrans.BatchNum) + "'";

                    strCdAgregacao = Connection.Instance.SqlExecuteScalar<string>(querySql);

                    LOG.Debug("Finalizado Código de Agregação [" + batchTrans.BatchNum + "]");
                }

                if (_settingCompany.ConsiderarAtributoDoLote)
                {
                    var querySql = "Select " + Consts.AtributoDoLote1.Quote() +
                                   " From " + _settingCompany.CompanyDb.TblFullName("OBTN") + " " +
                                    "Where " + "ItemCode".Quote() + " = '" + EscapeSqlLiteral(batchTrans.ItemCode) + "' " +
                                    "And " + "DistNumber".Quote() + " = '" + EscapeSqlLiteral(batchTrans.BatchNum) + "'";

                    valorAtributoLote = Connection.Instance.SqlExecuteScalar<string>(querySql);

                    // An empty batch attribute aborts mapping of the whole line with an exception.
                    if (string.IsNullOrEmpty(valorAtributoLote))
                    {
                        throw new Exception("Não encontrado código do lote no campo Atributo do lote 1.");
                    }
                }

                // Converts to the line's unit of measure: a batch quantity of 24 with NumPerMsr 12
                // gives 2. A NumPerMsr of 0 or less leaves 24 unchanged.
                var quantity = line.NumPerMsr > 0 ? batchTrans.Quantity / line.NumPerMsr : batchTrans.Quantity;
                var numeroLote = _settingCompany.ConsiderarAtributoDoLote && !string.IsNullOrWhiteSpace(valorAtributoLote) ? valorAtributoLote : batchTrans.BatchNum;
                
                var notaLinhaLote = new NotaFiscalLinhaLote
                {
                    NumeroLote = numeroLote,
                    Quantidade = quantity,
                    DataFabricacao = batchTrans.MnfDate,
                    DataValidade = batchTrans.ExpDate,
                    PrecoMaximoConsumidor = valorPmc,
                    CdAgregacao = strCdAgregacao
                };

                lotes.Add(notaLinhaLote);
            }

            // Lots that share number, dates and aggregation code are merged: their quantities are
            // summed, the highest PMC is kept, and the result is sorted by number. Two
            // transactions whose batches carry attribute "A" with quantities 2 and 3 become one
            // lot of 5.
            if (_settingCompany.ConsiderarAtributoDoLote)
            {
                //Agrupar os lotes pelo número do lote
                return lotes
                    .GroupBy(c => new { c.NumeroLote, c.DataFabricacao, c.DataValidade, c.CdAgregacao })
                    .Select(d => new NotaFiscalLinhaLote
                    {
                        NumeroLote = d.Key.NumeroLote,
                        Quantidade = d.Sum(x => x.Quantidade),
                        DataFabricacao = d.Key.DataFabricacao,
                        DataValidade = d.Key.DataValidade,
                        PrecoMaximoConsumidor = d.Max(x => x.PrecoMaximoConsumidor),
                        CdAgregacao = d.Key.CdAgregacao
                    })
                    .OrderBy(c => c.NumeroLote)
                    .ToList();
            }
            return lotes;
        }

        /// <summary>
        /// Null passes through unchanged, and every single quote becomes two.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// True only when the text converts to zero and the company setting to accept a zero PMC is
        /// on.
        /// </summary>
        private bool EhValorPmcZero(NotaFiscalLinha linha, string valuePmc)
        {
            return valuePmc.To<decimal>() == 0 && _settingCompany.ConsiderarValorZeroValorPmc;
        }

        /// <summary>
        /// Runs the same query twice: once as a decimal for the return value, and once as a row
        /// whose U_TX_Pmc column comes back as raw text. The text lets the caller tell an empty
        /// field from a stored zero.
        /// </summary>
        private decimal ObterValorPmc(Line line, out string pvalorPmc)
        {
            var tableNameSufix = DocumentObjectType.GetTableNameSufix(line.ObjType);

            string querySql = "Select " + Consts.ValorDoPmc.Quote() +
                              " From " + _companySource.CompanyDb.TblFullName(tableNameSufix + "1") + " " +
                                string.Format("Where {0} = {1} ", "DocEntry".Quote(), line.DocEntry) +
                              string.Format("And {0} = {1} ", "LineNum".Quote(), line.LineNum);

            var valorPmc = Connection.Instance.SqlExecuteScalar<decimal>(querySql);

            var values = Connection.Instance.SqlServerQuery(querySql)
                .AsEnumerable()
                .FirstOrDefault();

            pvalorPmc = values["U_TX_Pmc"].To<string>();

            return valorPmc;
        }

        /// <summary>
        /// Appends to any lots already on the line and does not replace them.
        /// </summary>
        private void FillLotesPorSerie(NotaFiscalLinha linha, Line line)
        {
            List<NotaFiscalLinhaLote> lotesPorSerie = ObterLotesPorSerie(line);

            linha.Lotes.AddRange(lotesPorSerie);
        }

        /// <summary>
        /// Appends to any lots already on the line, like FillLotesPorSerie.
        /// </summary>
        private void FillLotes(NotaFiscalLinha linha, Line line)
        {
            var lotes = ObterLotesDe(linha, line);

            linha.Lotes.AddRange(lotes);
        }

        /// <summary>
        /// Resets TiposArma on each call. It builds one entry per serial of this line, with the
        /// weapon type and description taken from the item's user-field columns and the serial and
        /// barrel numbers taken from the serial entry.
        /// </summary>
        private void FillTpArma(NotaFiscalLinha linha, Line line)
        {
            linha.TiposArma = new List<NotaFiscalTipoArma>();

            if (_notaFiscalItemSerie.IsEmpty())
            {
                GerarInformacoesLotePorSerie();
            }

            var seriesDaLinha = _notaFiscalItemSerie.Where(serial => serial.ItemCode == line.ItemCode && serial.Linha == line.LineNum);
            var item = _items.FirstOrDefault(x => x.ItemCode == line.ItemCode);

            foreach (var serie in seriesDaLinha)
            {
                linha.TiposArma.Add(new NotaFiscalTipoArma
                {
                    TipoArma = item.Collumns[_fieldArmaDeFogo.Name].Value.ToString(),
                    DescricaoArma = item.Collumns[_fieldDescrArmaFogo.Name].Value.ToString(),
                    NumeroSerieArma = serie.IntrSerial,
                    NumeroSerieCano = serie.NCano
                });
            }
        }

        /// <summary>
        /// DateTime.MinValue is the default of an unset DateTime, so this rejects dates that were
        /// never filled.
        /// </summary>
        private void CheckDateValid(DateTime prdDate, string message)
        {
            if (prdDate == DateTime.MinValue)
            {
                throw new Exception(message);
            }
        }
    }
}
