/*
 * Turns the source document's installments, payment data and down payments into the invoice's
 * installment, payment and advance lists, and decides two totals rules used elsewhere in the
 * mapper. PreencheParcelas copies the positive installments, optionally deducting each one's share
 * of withheld tax as computed by GetWtSum. PreenchePagamentos first tries per-installment card and
 * payment-form data read directly from the document's installment table. If that produces nothing,
 * it falls back to the document's main payment method and to the payment totals from
 * ObterPagamentos, scaled down to the amount applied. PreencherAdiantamentos loads the down
 * payments that are not fully drawn and, for outgoing documents, resolves each one's payment
 * method from its base document.
 */
namespace InvoiceOne.DI.Processes
{
    using InvoiceOne.DI.Models;
    using InvoiceOne.DI.Settings;
    using Nampula.DI;
    using Nampula.DI.Extentiosn;
    using Nampula.DI.B1;
    using Nampula.DI.B1.Documents;
    using Nampula.DI.B1.PaymentMethods;
    using Nampula.DI.SqlDialects;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using TaxOne.DI;
    using TaxOne.DI.CartoesDeCredito;
    using TaxOne.Tipos;

    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Decides whether ICMS relief is deducted. Without relief by tax code it is never
        /// deducted. When either the technical-note setting or the relief-indicator field is
        /// missing, the answer is the inverse of NaoDestacarDescontoDeRodape. Otherwise it follows
        /// the relief indicator of the first line that has relief by tax code, deducting only when
        /// that indicator is 1. If no line qualifies, the null-propagated result is not 1, so false
        /// is returned.
        /// </summary>
        private bool DeveAbaterDesoneracao()
        {
            if (!_temDesoneracaoPorCodigoDeImposto)
            {
                return false;
            }

            if (!(_settingCompany.ConsiderarNotaTecnica2023004
                && _temCampoIndicadorDeson))
            {
                return !_notaFiscal.NaoDestacarDescontoDeRodape;
            }

            var firstLineDeson = _notaFiscal.Linhas.FirstOrDefault(c => c.Icms.TemDesoneracao && c.Icms.TemDesoneracaoCodigoDeImposto)?.Icms?.IndicadorIcmsDesonerado.To<int>();
            return firstLineDeson == 1;
        }

        /// <summary>
        /// Somar o vNF ao valor da linha em documentos de importação.
        /// </summary>
        /// <param name="setting">Configurações atribuídas a empresa</param>
        /// <returns>Se vai somar ou não o vNF ao preço da linha.</returns>
        private bool DeveSomarTotal(SettingCompany setting)
        {
            // True for a purchase invoice when IsExportation holds. A purchase delivery note
            // qualifies only when IsExportation holds and SomarVNfEmRecebimentoSeImportacao is
            // enabled. Because && binds tighter than ||, the two halves are separate cases.
            return _doc.ObjType == eDocumentObjectType.oPurchaseInvoices && _notaFiscal.IsExportation()
                   || (_notaFiscal.IsExportation()
                        && eDocumentObjectType.oPurchaseDeliveryNotes == _doc.ObjType
                        && setting.SomarVNfEmRecebimentoSeImportacao);
        }

        /// <summary>
        /// Obtém a sumatória dos impostos retidos associados a uma parcela específica de um documento financeiro. Este método é usado para calcular a soma dos impostos retidos que devem ser aplicados a uma parcela de pagamento em um documento. O cálculo considera a proporção da parcela em relação ao total do documento e a alíquota dos impostos retidos.
        ///     Parâmetros:
        ///       - doc: O documento financeiro ao qual a parcela de pagamento está associada. É essencial para acessar informações sobre o total do documento e os impostos retidos.
        ///       - installment: A parcela de pagamento específica para a qual se deseja calcular a sumatória dos impostos retidos aplicáveis. Esta parcela será usada para determinar a fração do total do documento que representa.
        ///     Retorno:
        ///       - Um decimal que representa a sumatória dos impostos retidos aplicáveis à parcela de pagamento especificada. Se não houver impostos retidos ou se a parcela não for afetada por impostos retidos, o retorno será 0.
        /// </summary>
        /// <param name="doc">Documento financeiro que contém a parcela de pagamento e os impostos retidos associados.</param>
        /// <param name="installment">Parcela de pagamento para a qual se deseja calcular a sumatória dos impostos.</param>
        /// <returns>Sumatória dos impostos retidos associados à parcela especificada.</returns>
        public decimal GetWtSum(Nampula.DI.B1.Documents.Document doc, Installment installment)
        {
            // Loads only the withholding rows of the default category for the installment's
            // DocEntry. An empty result returns 0 before any division takes place.
            var whtDefaultAdapter = new DocumentWithholdingTax(doc.DBName, doc.ObjType);
            var whtDefaultQuery = new TableQuery(whtDefaultAdapter, false);
            whtDefaultQuery.Where.Add(new QueryParam(whtDefaultAdapter.Collumns[DocumentWithholdingTax.FieldsName.AbsEntry], installment.DocEntry));
            whtDefaultQuery.Where.Add(new QueryParam(whtDefaultAdapter.Collumns[DocumentWithholdingTax.FieldsName.Category], WTCategory.ToCatString(WTCategoryEnum.wtificDefault)));
            var defaultWht = whtDefaultAdapter.FillCollection<DocumentWithholdingTax>(whtDefaultQuery);
            var sum = 0M;

            if (defaultWht.IsEmpty())
            {
                return sum;
            }

            // Falls back to the sum of line totals when DocTotal is zero, and to 1 when that sum
            // is also zero, so the division below never divides by zero.
            var docTotal = doc.DocTotal == decimal.Zero ? doc.Lines.Sum(v => v.LineTotal) : doc.DocTotal;
            docTotal = docTotal == decimal.Zero ? decimal.One : docTotal;
            // Example: DocTotal 1000, an installment of 250 and withheld amounts summing to 40
            // give fraction 25, and 40 * 25 / 100 = 10.00, rounded to two places.
            var fraction = installment.InsTotal * 100 / docTotal;
            sum = defaultWht.Sum(c => c.WTAmnt) * fraction / 100;
            return Math.Round(sum, 2);
        }

        /// <summary>
        /// Preenche as parcelas da nota fiscal.
        /// </summary>
        private void PreencheParcelas()
        {
            var parcelas = new List<NotaFiscalParcela>();
            var totalParcGeral = 0M;

            // Installments with a zero or negative total are skipped, and the rest are processed
            // in InstlmntID order.
            var parcelasDoDocumento = _doc.Installments.Where(v => v.InsTotal > decimal.Zero);

            //verifica se o emissor calcula o rateio dos impostos retidos e se no documento contém impostos retidos
            foreach (var parcela in parcelasDoDocumento.OrderBy(pC => pC.InstlmntID))
            {
                // totalParcGeral starts at 0 and keeps its last value across iterations. When the
                // setting is off, or no line is withholding-liable, it stays 0 and so does
                // ValorDesconto.
                if (_settingCompany.CalcApportionmentTaxWithheld)
                {
                    if (_doc.Lines.Any(c => c.WtLiable == eYesNo.yYes))
                    {
                        //calcula a proporcionalidade dos impostos retidos na parcela
                        totalParcGeral = GetWtSum(_doc, parcela);
                        // The reduced amount is written back onto the document's own installment
                        // object, so later reads of _doc.Installments see the net value: 250 - 10
                        // = 240.
                        parcela.InsTotal = parcela.InsTotal - totalParcGeral;
                    }
                }

                // Both ValorParcela and ValorDuplicata take the net amount. With NF-e 4.00
                // parameters the duplicate number is the installment id padded to three digits, so
                // 1 becomes "001". Otherwise it is the document serial, a dash and the id, so
                // serial 55 and id 1 give "55-1".
                var novaParcela = new NotaFiscalParcela()
                {
                    NumParcela = parcela.InstlmntID,
                    DataVencimento = parcela.DueDate,
                    NumeroDuplicata = _deveGerarParametrosNfe400
                            ? $"{parcela.InstlmntID}".PadLeft(3, '0')
                            : $"{_doc.Serial}-{parcela.InstlmntID}",
                    ValorParcela = parcela.InsTotal,
                    ValorDuplicata = parcela.InsTotal,
                    ValorDesconto = totalParcGeral
                };

                parcelas.Add(novaParcela);
            }

            _notaFiscal.Parcelas = parcelas;
        }

        /// <summary>
        /// Loads the payment method whose code matches, adding the two user fields to the select
        /// only when their flags are on. The row callback always adds both columns to the result
        /// and leaves a value unset when its flag is off, so callers can index
        /// Collumns["U_TX_MeioPgt"] and Collumns["U_TX_DescPag"] without meeting a missing column.
        /// Returns null when no method has that code.
        /// </summary>
        private PaymentMethod ObterMeioDePagamento(string peyMethod)
        {
            var paymentMethod = new PaymentMethod(_doc.DBName);
            var query = new TableQuery(paymentMethod, false);
            var fieldPagamento = new TableAdapterField("U_TX_MeioPgt", "U_TX_MeioPgt", DbType.String);
            var fieldDescPagamento = new TableAdapterField("U_TX_DescPag", "U_TX_DescPag", DbType.String);

            if (_considerarMeioDePagamento)
            {
                query.Fields.Add(fieldPagamento);
            }

            if (_considerarDescDePagamento)
            {
                query.Fields.Add(fieldDescPagamento);
            }

            query.Where.Add(new QueryParam(paymentMethod.Collumns[PaymentMethod.FieldsName.PayMethCod], peyMethod));
            return paymentMethod.FillCollection<PaymentMethod>(query, (reader, payment) =>
            {
                var fPagamento = new TableAdapterField(fieldPagamento);
                var fDescPagamento = new TableAdapterField(fieldDescPagamento);

                if (_considerarMeioDePagamento)
                {
                    fPagamento.Value = reader.Field<string>("U_TX_MeioPgt");
                }

                if (_considerarDescDePagamento)
                {
                    fDescPagamento.Value = reader.Field<string>("U_TX_DescPag");
                }

                payment.Collumns.Add(fPagamento);
                payment.Collumns.Add(fDescPagamento);
            }).FirstOrDefault();
        }

        /// <summary>
        /// Preenche os itens de pagamentos por parcela.
        /// </summary>
        private void ObterPagamentosPorParcela(out bool temPagamento)
        {
            var financeiroPagamentos = new NotaFiscalPagamento();
            // temPagamento stays false on every early return and on any exception, which tells
            // PreenchePagamentos to use the document-level payment path instead.
            temPagamento = false;

            if (!_settingCompany.ConsiderarInfoCartaoDasParcelas)
            {
                return;
            }

            try
            {
                DataTable dataTable = ObterParcelas();
                if (dataTable.Rows.Count <= 0)
                {
                    return;
                }

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow linha = dataTable.Rows[i];
                    string meioDePagamento = linha["U_IB_FormaPgto"].To<string>();

                    // A single row with no payment form, or whose form has no payment method,
                    // abandons the whole list: nothing is assigned to _notaFiscal.Pagamentos, not
                    // even the rows already read.
                    if (string.IsNullOrEmpty(meioDePagamento))
                    {
                        return;
                    }

                    PaymentMethod paymentMethod = ObterMeioDePagamento(meioDePagamento);
                    if (paymentMethod == null)
                    {
                        return;
                    }

                    // The column is always present because ObterMeioDePagamento adds it, but its
                    // value is filled only when _considerarMeioDePagamento is on.
                    string codMeioDePagamento = paymentMethod.Collumns["U_TX_MeioPgt"].GetString();

                    PagamentosPorParcela pagamentosPorParcela = new PagamentosPorParcela()
                    {
                        TotalPagamento = linha["InsTotal"].To<decimal>(),
                        CodigoPagamento = codMeioDePagamento,
                        BandeiraDoCartao = linha["U_TX_tBand"].To<string>(),
                        CodigoAutenticacao = linha["U_TX_cAut"].To<string>(),
                    };

                    // These columns exist in the result only when ObterParcelas added them under
                    // the same setting, so both checks must stay in step.
                    if (_settingCompany.ConsiderarNotaTecnica2023004)
                    {
                        pagamentosPorParcela.CnpjRecebimento = linha["U_TX_CNPJReceb"].To<string>();
                        pagamentosPorParcela.IdetificadorPagamento = linha["U_TX_idTermPag"].To<string>();
                        pagamentosPorParcela.DataPagamento = linha["U_TX_dPag"].To<DateTime>().ToString("yyyy-MM-dd");
                        pagamentosPorParcela.UFPagamento = linha["U_TX_UFPag"].To<string>();
                        pagamentosPorParcela.CnpjPagamento = linha["U_TX_CNPJPag"].To<string>();
                    }

                    if (pagamentosPorParcela.TemCartao())
                    {
                        // The brand code is converted to int and cast to BandeiraCartaoEnum. The
                        // same number selects the company's credit-card registration, which, when
                        // found, supplies the operation type, the integration type and the
                        // acquirer CNPJ.
                        var cartaoDaParcela = new CartaoDaParcela
                        {
                            BandeiraCartao = (BandeiraCartaoEnum)pagamentosPorParcela.BandeiraDoCartao.To<int>(),
                            NumeroAutorizacaoOperacaoCartao = pagamentosPorParcela.CodigoAutenticacao,
                        };

                        var cartoesDeCredito = DBTaxOne.GetAll<CartoesCredito>(
                            new KeyValuePair<string, object>(CartoesCredito.FieldsName.EntidadeId, _companySource.Id),
                            new KeyValuePair<string, object>(CartoesCredito.FieldsName.BandeiraOperadoraId, pagamentosPorParcela.BandeiraDoCartao.To<int>())
                        ).FirstOrDefault();

                        if (cartoesDeCredito != null)
                        {
                            cartaoDaParcela.TipoDeOperacao = (TipoDaOperacaoEnum)cartoesDeCredito.TipoOperacaoId;
                            cartaoDaParcela.TipoIntegracao = (TipoIntegracaoEnum)cartoesDeCredito.TipoIntegracaoId;
                            cartaoDaParcela.CnpjCredenciadora = cartoesDeCredito.Cnpj;
                        }

                        pagamentosPorParcela.Cartao = cartaoDaParcela;
                    }

                    financeiroPagamentos.PagamentosPorParcela.Add(pagamentosPorParcela);
                }

                // Reached only after every row has been turned into an entry.
                _notaFiscal.Pagamentos = financeiroPagamentos;
                temPagamento = true;
            }
            catch (Exception ex)
            {
                temPagamento = false;
                LOG.Debug("Erro ao obter pagamentos por parcela: " + ex.Message);
            }
        }

        /// <summary>
        /// Selects this document's installment rows from the table named by the document type's
        /// suffix plus "6". The extra payment columns are appended only under the technical-note
        /// setting, and the query runs through Connection.Instance.
        /// </summary>
        private DataTable ObterParcelas()
        {
            string tableApend = DocumentObjectType.GetTableNameSufix(_doc.ObjType);
            ISqlQueryGenerator generator = SqlDialectFactory.Generator;
            string inst = generator.MakeFullTableName(_doc.DBName, tableApend + "6");
            string sql =
                "Select " + generator.SetQuote("InsTotal") + ", " +
                generator.SetQuote("U_IB_FormaPgto") + ", " +
                generator.SetQuote("U_TX_tBand") + ", " +
                generator.SetQuote("U_TX_cAut") + " ";

            if (_settingCompany.ConsiderarNotaTecnica2023004)
            {
                sql += "," +
                       generator.SetQuote("U_TX_idTermPag") + "," +
                       generator.SetQuote("U_TX_CNPJReceb") + "," +
                       generator.SetQuote("U_TX_dPag") + "," +
                       generator.SetQuote("U_TX_UFPag") + "," +
                       generator.SetQuote("U_TX_CNPJPag");
            }
                
            sql += "From " + inst +
                   string.Format("Where {0} = '{1}'",
                                generator.SetQuote("DocEntry"),
                                _doc.DocEntry);

            return Connection.Instance.SqlServerQuery(sql);
        }

        /// <summary>
        /// Per-installment payments take priority. Only when they were not produced does the
        /// document's main payment method fill in the method code, description and transfer kind on
        /// the totals from ObterPagamentos. With no matching method, those three stay as
        /// ObterPagamentos left them.
        /// </summary>
        private void PreenchePagamentos()
        {
            bool temPagamentoPorParcela;
            ObterPagamentosPorParcela(out temPagamentoPorParcela);

            if (temPagamentoPorParcela)
            {
                return;
            }

            PaymentMethod meioDePagamentoPrincipal = ObterMeioDePagamento(_doc.PeyMethod);

            NotaFiscalPagamento pagamento = ObterPagamentos();

            if (meioDePagamentoPrincipal != null)
            {
                pagamento.MeioDePagamento = meioDePagamentoPrincipal.Collumns["U_TX_MeioPgt"].GetString();
                pagamento.DescMeioDePagamento = meioDePagamentoPrincipal.Collumns["U_TX_DescPag"].GetString();
                pagamento.MetodoDePagamento = (MetodoDePagamentoEnum)meioDePagamentoPrincipal.BankTransf.To<int>();
            }

            _notaFiscal.Pagamentos = pagamento;
        }

        private void PreencherAdiantamentos()
        {
            // Down payments are read from the company database of _companySource, and rows with
            // IsAllDrawn equal to "Y" are excluded.
            DrawnDpmDetailDocuments adiantamento = new DrawnDpmDetailDocuments(_companySource.CompanyDb, _doc.ObjType);
            TableQuery query = new TableQuery(adiantamento, true, "T0");
            query.Where.Add(new QueryParam(adiantamento.Collumns[DrawnDpmDetailDocuments.FieldsName.DocEntry], _doc.DocEntry));
            query.Where.Add(new QueryParam(adiantamento.Collumns[DrawnDpmDetailDocuments.FieldsName.IsAllDrawn], eCondition.Different, "Y"));
            List<DrawnDpmDetailDocuments> adiantamentos = adiantamento.FillCollection<DrawnDpmDetailDocuments>(query);
            
            ObterAdiantamentos(adiantamentos);
        }

        private void ObterAdiantamentos(List<DrawnDpmDetailDocuments> adiantamentos)
        {
            foreach (var itemAdiantamento in adiantamentos)
            {
                var novoAdiantamento = new NotaFiscalAdiantamento()
                {
                    TotalAdiantamento = itemAdiantamento.LineTotal,
                };

                // For incoming documents, or when the company lacks ConsiderarMeioPagAdiantamento,
                // only the advance total is recorded, with no payment details.
                if (!TypeDocumentIsOut() || !_settingCompany.ConsiderarMeioPagAdiantamento)
                {
                    _notaFiscal.Adiantamentos.Add(novoAdiantamento);
                    continue;
                }

                PaymentMethod meioDePagamentoAdiantamento = ObterMeioDePagamentoAdiantamento(itemAdiantamento);
                // Payment data are loaded from the down payment's base document, identified by
                // BaseAbs and BaseType, not from the current document.
                NotaFiscalPagamento pagamento = ObterEntradaDePagamento(itemAdiantamento.BaseAbs, itemAdiantamento.BaseType.To<int>());
                
                if (meioDePagamentoAdiantamento != null)
                {
                    pagamento.MeioDePagamento = meioDePagamentoAdiantamento.Collumns["U_TX_MeioPgt"].GetString();
                    pagamento.DescMeioDePagamento = meioDePagamentoAdiantamento.Collumns["U_TX_DescPag"].GetString();
                    pagamento.MetodoDePagamento = (MetodoDePagamentoEnum)meioDePagamentoAdiantamento.BankTransf.To<int>();
                }
                
                novoAdiantamento.Pagamentos = pagamento;
                _notaFiscal.Adiantamentos.Add(novoAdiantamento);
            }
        }

        /// <summary>
        /// Same lookup as ObterMeioDePagamento, but run against the advance's database, with the
        /// code taken from its base document's header through ObterPeyMethod. A missing method
        /// gives null, and the payment then keeps its loaded values.
        /// </summary>
        private PaymentMethod ObterMeioDePagamentoAdiantamento(DrawnDpmDetailDocuments itemAdiantamento)
        {
            var recurso = new PaymentMethod(itemAdiantamento.DBName);
            TableQuery query = new TableQuery(recurso, false);
            var fieldPagamento = new TableAdapterField("U_TX_MeioPgt", "U_TX_MeioPgt", DbType.String);
            var fieldDescPagamento = new TableAdapterField("U_TX_DescPag", "U_TX_DescPag", DbType.String);

            if (_considerarMeioDePagamento)
            {
                query.Fields.Add(fieldPagamento);
            }

            if (_considerarDescDePagamento)
            {
                query.Fields.Add(fieldDescPagamento);
            }

            string peyMethod = ObterPeyMethod(itemAdiantamento);

            query.Where.Add(new QueryParam(recurso.Collumns[PaymentMethod.FieldsName.PayMethCod], peyMethod));
            return recurso.FillCollection<PaymentMethod>(query, (reader, payment) =>
            {
                var fPagamento = new TableAdapterField(fieldPagamento);
                var fDescPagamento = new TableAdapterField(fieldDescPagamento);

                if (_considerarMeioDePagamento)
                {
                    fPagamento.Value = reader.Field<string>("U_TX_MeioPgt");
                }

                if (_considerarDescDePagamento)
                {
                    fDescPagamento.Value = reader.Field<string>("U_TX_DescPag");
                }

                payment.Collumns.Add(fPagamento);
                payment.Collumns.Add(fDescPagamento);
            }).FirstOrDefault();
        }

        private string ObterPeyMethod(DrawnDpmDetailDocuments itemAdiantamento)
        {
            // Builds the header table name as "O" plus the base type's suffix and returns the
            // PeyMethod of the row whose DocEntry equals BaseAbs.
            string tableApend = DocumentObjectType.GetTableNameSufix(itemAdiantamento.BaseType);
            ISqlQueryGenerator generator = SqlDialectFactory.Generator;
            string tabela = generator.MakeFullTableName(itemAdiantamento.DBName, "O" + tableApend);
            string sql =
                "Select " + generator.SetQuote("PeyMethod") +
                " From " + tabela + " " +
                string.Format("Where {0} = '{1}' ",
                             generator.SetQuote("DocEntry"),
                             itemAdiantamento.BaseAbs);

            return Connection.Instance.SqlExecuteScalar<string>(sql);
        }

        private NotaFiscalPagamento ObterPagamentos()
        {
            // With NaoGerarTagDePagamentoNfe set, an empty payment object is returned and no
            // payment query runs.
            if (_settingCompany.NaoGerarTagDePagamentoNfe)
            {
                return new NotaFiscalPagamento();
            }

            // When TypeDocumentIsOut is true, ObterEntradaDePagamento is called with this
            // document's entry and type; otherwise ObterSaidaDePagamento is used.
            NotaFiscalPagamento pagamentos = TypeDocumentIsOut()
                ? ObterEntradaDePagamento(_doc.DocEntry, _doc.ObjType.To<int>())
                : ObterSaidaDePagamento();

            // Payments that do not exceed the applied amount are returned unchanged; only an
            // overpayment is scaled down.
            if (pagamentos.TotalPagamentos <= pagamentos.TotalAplicado)
            {
                return pagamentos;
            }

            // The original total is kept in a local so that every bucket is scaled by the same
            // ratio, even as the buckets are overwritten. Example: payments 150, applied 100 and
            // cash 60 give cash 100 * 60 / 150 = 40.00.
            decimal totalDePagamentos = pagamentos.TotalPagamentos;

            if (pagamentos.TotalDinheiro > decimal.Zero)
            {
                pagamentos.TotalDinheiro = Math.Round((pagamentos.TotalAplicado * pagamentos.TotalDinheiro) / totalDePagamentos, 2);
            }

            if (pagamentos.TotalCartaoDeCredito > decimal.Zero)
            {
                foreach (NotaFiscalCartoesDoPagamento cartoes in pagamentos.CartoesDoPagamento)
                {
                    cartoes.TotalDePagamento = Math.Round(pagamentos.TotalAplicado * cartoes.TotalDePagamento / totalDePagamentos, 2);
                }

                // The card total is rebuilt from the rounded per-card amounts, so it matches their
                // sum exactly.
                pagamentos.TotalCartaoDeCredito = pagamentos.CartoesDoPagamento.Sum(c => c.TotalDePagamento);
            }

            if (pagamentos.TotalCheque > decimal.Zero)
            {
                pagamentos.TotalCheque = Math.Round(pagamentos.TotalAplicado * pagamentos.TotalCheque / totalDePagamentos, 2);
            }

            if (pagamentos.TotalTransferencia > decimal.Zero)
            {
                pagamentos.TotalTransferencia = Math.Round(pagamentos.TotalAplicado * pagamentos.TotalTransferencia / totalDePagamentos, 2);
            }

            if (pagamentos.TotalBoleto > decimal.Zero)
            {
                pagamentos.TotalBoleto = Math.Round(pagamentos.TotalAplicado * pagamentos.TotalBoleto / totalDePagamentos, 2);
            }

            // Any difference remaining between TotalPagamentos, as read after the scaling, and
            // TotalAplicado is passed to CalcularRateio. A zero difference skips the call.
            decimal totalRateio = pagamentos.TotalPagamentos - pagamentos.TotalAplicado;

            if (totalRateio != decimal.Zero)
            {
                pagamentos.CalcularRateio(totalRateio);
            }

            return pagamentos;
        }
    }
}
