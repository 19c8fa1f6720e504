/*
 * Builds the per-line product data for a fiscal note: the total indicator, customs expense,
 * import-sheet (FCI) code, relevance indicator, barcode, taxable unit/quantity/value, export
 * detail items, and the flags that decide which optional line groups are emitted. These methods
 * read state held in fields of the partial class (settings, the note being built, the loaded
 * import sheet, user-field descriptors and existence flags). CarregarFci fills _fichaDeImportacao,
 * so it must run before ObterFci. Barcode, free-charge, taxable-unit and NCM lookups build SQL
 * with SqlDialectFactory.Generator, which quotes identifiers for the active dialect, and run it
 * through Connection.Instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Scripts;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using Nampula.DI.SqlDialects;
using TaxOne.DI;
using TaxOne.DI.DeclaracaoExportacoes;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Document = Nampula.DI.B1.Documents.Document;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        private IndTotEnum ObterIndTot(Line line)
        {
            if (_notaFiscalIndTotalLinha == null || !_notaFiscalIndTotalLinha.Any())
            {
                return IndTotEnum.CompõeValorTotal;
            }

            var notaFiscalIndTotalLinha = _notaFiscalIndTotalLinha.Where(c => c.LineNum == line.LineNum)
                .FirstOrDefault();

            if (notaFiscalIndTotalLinha == null)
            {
                notaFiscalIndTotalLinha = new IndTotalLinha {IndTotal = "Y"};
            }

            return notaFiscalIndTotalLinha.IndTotal == "N"
                ? IndTotEnum.NãoCompõeValorTotal
                : IndTotEnum.CompõeValorTotal;
        }

        /// <summary>
        /// Reads the customs expense for the line from the same per-line list used by ObterIndTot,
        /// matched by LineNum. It returns 0 when the list is null or empty, or when the line has no
        /// entry.
        /// </summary>
        private decimal ObterDespAduaneira(Line line)
        {
            if (_notaFiscalIndTotalLinha == null || !_notaFiscalIndTotalLinha.Any())
            {
                return 0;
            }

            var notaFiscalIndTotalLinha = _notaFiscalIndTotalLinha.Where(c => c.LineNum == line.LineNum)
                .FirstOrDefault();

            if (notaFiscalIndTotalLinha == null)
            {
                notaFiscalIndTotalLinha = new IndTotalLinha {ValorDespAduaneira = 0};
            }

            return notaFiscalIndTotalLinha.ValorDespAduaneira;
        }

        /// <summary>
        /// All four conditions must hold: model "55", a fuel line, CST suffix "60", and the ANP
        /// code, after NoSimbols, present in Consts.CodigosAnp.
        /// </summary>
        private bool ConsideraIcmsStComb(NotaFiscalLinha linha)
        {
            return _notaFiscal.ModeloFiscal == "55" &&
                   linha.TemCombustivel &&
                   linha.CstSuffix == "60" &&
                   Consts.CodigosAnp.Contains(linha.CodigoProdANP.NoSimbols());
        }

        /// <summary>
        /// Has two lookup modes chosen by ImpPorCampoDeUsuario, and returns an empty string
        /// whenever nothing matches. It depends on CarregarFci having filled _fichaDeImportacao.
        /// </summary>
        private string ObterFci(Line line)
        {
            if (!_fichaDeImportacao.TemValor)
            {
                return string.Empty;
            }

            var fciItens = new List<FciItem>();
            var fciItem = new FciItem();
            // In user-field mode, matching uses both ItemCode and LineNum. The first non-empty
            // CodigoFci wins; otherwise the UltimoFci of the first match is used, which may itself
            // be empty.
            if (_fichaDeImportacao.ImpPorCampoDeUsuario)
            {
                fciItens = _fichaDeImportacao.FciItens.Where(c => c.ItemCode == line.ItemCode && c.LineNum == line.LineNum).ToList();
                var listaDeFci = fciItens.Where(c => !string.IsNullOrEmpty(c.CodigoFci)).ToList();
                if (listaDeFci.Any())
                {
                    return listaDeFci.First().CodigoFci;
                }

                if ((fciItem = fciItens.FirstOrDefault()) == null)
                {
                    fciItem = new FciItem {UltimoFci = string.Empty};
                }
                return fciItem.UltimoFci;
            }

            // Outside user-field mode, LineNum is ignored: the first entry for the item that has a
            // non-empty UltimoFci is used, so every line with the same item gets the same code.
            fciItens = _fichaDeImportacao.FciItens.Where(c => c.ItemCode == line.ItemCode && !string.IsNullOrEmpty(c.UltimoFci)).ToList();
            if ((fciItem = fciItens.FirstOrDefault()) == null)
            {
                fciItem = new FciItem {UltimoFci = string.Empty};
            }

            return fciItem.UltimoFci;
        }

        private void CarregarFci()
        {
            // Replaces the whole import sheet for the current company settings and document. Later
            // ObterFci calls read the result.
            _fichaDeImportacao = _servicoDoFci.CarregarFci(_settingCompany, _doc);
        }

        /// <summary>
        /// An empty CEST is rejected only when the line's relevance indicator marks the production
        /// scale as relevant (EscalaRelevante == 1). Any non-empty CEST passes without further
        /// checks.
        /// </summary>
        private void ValidarCodigoCest(NotaFiscalLinha linha, Line line)
        {
            if (!string.IsNullOrEmpty(linha.Cest))
            {
                return;
            }

            if (linha.IndicadorDeRelevanciaItem.EscalaRelevante == 1)
            {
                throw new Exception("Quando informado Indicador de Produção em Escala Relevante, " +
                                    $"Código CEST deve ser informado. Linha: {line.LineNum}");
            }
        }

        /// <summary>
        /// Returns null when no relevance items are configured, but returns an empty
        /// SettingRelevanceIndicator when items exist and none match the line. Callers therefore
        /// see different results for these two cases.
        /// </summary>
        private SettingRelevanceIndicator GetIndRelevancia(Line line, string ncm)
        {
            if (!_relevanciaItems.Any())
            {
                return null;
            }

            // Candidates are collected in OrderId order. Each is kept only if the relevance
            // service returns a match for this line and NCM.
            var relevanciaOrdenada = _relevanciaItems.OrderBy(c => c.OrderId).ToList();
            var escalas =  new List<SettingRelevanceIndicator>();

            foreach (var relevancia in relevanciaOrdenada)
            {
                var escala = _servicoDoIndicadorDaEscalaRelevante.ObterEscalaItem(relevancia, line, ncm);
                if (escala != null)
                {
                    escalas.Add(escala);
                }
            }

            if (escalas.Any())
            {
                // The most specific match wins: the highest count of filled criteria, with the
                // lowest OrderId as tie-break. Example: A has 3 criteria and OrderId 5, B has 3
                // criteria and OrderId 2, C has 2 criteria; B is chosen.
                var indicadorDaEscalaRelevanteComMaisCampos = escalas.OrderByDescending(ObterQuantidadeDeCriteriosPreenchidos)
                                                                     .ThenBy(c => c.OrderId).First();
                return indicadorDaEscalaRelevanteComMaisCampos;
            }

            return new SettingRelevanceIndicator();
        }

        /// <summary>
        /// Counts how many of the seven criteria an indicator restricts, from 0 to 7. Non-empty
        /// strings count, and Utilizacao counts only when above zero. Example: ItemCode and NcmCode
        /// set, Utilizacao 0, everything else empty gives 2.
        /// </summary>
        private int ObterQuantidadeDeCriteriosPreenchidos(SettingRelevanceIndicator escala)
        {
            var qtd = 0;

            if (!string.IsNullOrEmpty(escala.ItemCode))
            {
                qtd++;
            }

            if (!string.IsNullOrEmpty(escala.IndCst))
            {
                qtd++;
            }

            if (!string.IsNullOrEmpty(escala.CodigoCfop))
            {
                qtd++;
            }

            if (escala.Utilizacao > 0)
            {
                qtd++;
            }

            if (!string.IsNullOrEmpty(escala.NcmCode))
            {
                qtd++;
            }
            
            if (!string.IsNullOrEmpty(escala.CodImposto))
            {
                qtd++;
            }

            if (!string.IsNullOrEmpty(escala.ProductFont))
            {
                qtd++;
            }
            return qtd;
        }

        /// <summary>
        /// Looks up the default barcode of the item for the unit row with UomType 'S' whose UomCode
        /// equals the line's unitMsr, joining OUOM, OBCD and ITM12 in the line's database. Single
        /// quotes in the item code and unit are doubled before they go into the literal.
        /// </summary>
        private string GetCodigoEan(Line line)
        {
            var query = SqlDialectFactory.Generator;

            var ouom = query.MakeFullTableName(line.DBName, "OUOM");
            var obcd = query.MakeFullTableName(line.DBName, "OBCD");
            var itm12 = query.MakeFullTableName(line.DBName, "ITM12");
            var sql = "Select T1." + query.SetQuote("BcdCode") +
                      " From " + ouom + " T0" +
                      " Inner Join " + obcd + " T1" +
                      " On T0." + query.SetQuote("UomEntry") + " = " +
                      "T1." + query.SetQuote("UomEntry") +
                      " Inner Join " + itm12 + " T2" +
                      " On T0." + query.SetQuote("UomEntry") + " = " +
                      "T2." + query.SetQuote("UomEntry") +
                      " Where T2." + query.SetQuote("ItemCode") + " = " +
                      $"'{line.ItemCode?.Replace("'", "''")}'" +
                      " And T1." + query.SetQuote("BcdEntry") + " = " +
                      "T2." + query.SetQuote("BcdEntDft") +
                      " And T2." + query.SetQuote("UomType") + " = 'S'" +
                      " And T0." + query.SetQuote("UomCode") + " = " +
                      $"'{line.unitMsr?.Replace("'", "''")}'";
            var codEan = Connection.Instance.SqlExecuteScalar<String>(sql);
            // A null or empty scalar is passed on as an empty string, so GetCodeBars always
            // receives a non-null value.
            return GetCodeBars(String.IsNullOrEmpty(codEan) ? String.Empty : codEan);
        }

        /// <summary>
        /// Reads FreeChrgBP for this exact document line from the line's own table. It returns
        /// false when the field does not exist, and true only for the value "Y".
        /// </summary>
        private bool GetGratuidade(Line line)
        {
            if (!_existeFieldFreeChrgBp)
            {
                return false;
            }

            var query = SqlDialectFactory.Generator;
            string table = query.MakeFullTableName(line.DBName, line.TableName);
            string sql = "Select " + query.SetQuote("FreeChrgBP") +
                          $" From {table} " +
                          $"Where {query.SetQuote("DocEntry")} = '{line.DocEntry}' " +
                          $"And {query.SetQuote("LineNum")} = '{line.LineNum}'";

            var codEan = Connection.Instance.SqlExecuteScalar<String>(sql);
            return codEan == "Y";
        }

        /// <summary>
        /// Three gates apply in order: the NCM must start with one of the listed prefixes; the line
        /// needs a maximum consumer price above zero or an Anvisa code; and the item must be
        /// managed by serial or batch with CreateBatchTag enabled.
        /// </summary>
        private bool DevePreencherTagMed(NotaFiscalLinha linha)
        {
            if (!linha.Ncm.To<string>().InicieCom("3001", "3002", "3003", "3004", "3005", "3006"))
            {
                return false;
            }

            if (linha.PrecoMaximoConsumidor <= 0.00m &&
                string.IsNullOrEmpty(linha.CodigoAnvisa))
            {
                return false;
            }

            var isManageItem = linha.Item.ManSerNum == eYesNo.tYES || linha.Item.ManBtchNum == eYesNo.tYES;
            return _settingCompany.CreateBatchTag && isManageItem;
        }

        /// <summary>
        /// Serial-based lot data requires a serial-managed item, CreateBatchTagProd on, and
        /// NaoGerarRastreabilidadePorSerie off.
        /// </summary>
        private bool DeveriaPreencherLotePorSerie(NotaFiscalLinha linha)
        {
            return linha.Item.ManSerNum == eYesNo.tYES && _settingCompany.CreateBatchTagProd &&
                   !_settingCompany.NaoGerarRastreabilidadePorSerie;
        }

        /// <summary>
        /// Reads linha.DevePreencherTagMed, so that flag must already be set on the line before
        /// this is called. Any one of the three switches is enough, but only for batch-managed
        /// items.
        /// </summary>
        private bool DeveriaPreencherLote(NotaFiscalLinha linha)
        {
            var generate = _settingCompany.CreateBatchTagProd || _settingCompany.SetCommentBatch || linha.DevePreencherTagMed;
            return linha.Item.ManBtchNum == eYesNo.tYES && generate;
        }

        /// <summary>
        /// Besides returning the answer, this stores it on linha.DeveInformarTipoArma. The item's
        /// firearm user field counts only when it is non-empty and not -1.
        /// </summary>
        private bool DeveriaPreencherTipoArma(NotaFiscalLinha linha)
        {
            if (!_temTipoArma)
            {
                return false;
            }

            // To<int> runs only after the empty check, because of the short-circuit on the next
            // line.
            var armaDeFogo = linha.Item.Collumns[_fieldArmaDeFogo.Name].Value.To<string>();
            linha.DeveInformarTipoArma = !string.IsNullOrEmpty(armaDeFogo) && armaDeFogo.To<int>() != -1;
            return linha.DeveInformarTipoArma;
        }

        /// <summary>
        /// Resolves taxable quantity, unit, unit value and taxable EAN by trying sources in
        /// priority order. For foreign operations: the observation override, then the item's
        /// exterior factor. Then the observation override with the domestic EAN, the item's GTIN
        /// configuration, and the exterior-factor fallback. Last come plain line values, or the NCM
        /// table factor for foreign operations. The first source that yields a positive factor and
        /// a non-empty unit returns.
        /// </summary>
        private NotaFiscalLinhaTributacao GetTributacaoGtin(NotaFiscalLinha linha, Line line)
        {
            // An operation counts as foreign if the recipient's fiscal ids say so or if the line
            // CFOP, stripped of symbols, is one of the export CFOPs.
            var heDocumentoExterior = _notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior() || Consts.CfopsDeExportacao.Contains(line.CFOPCode.NoSimbols());
            var query = SqlDialectFactory.Generator;
            var fator = 0.00m;
            var unidade = string.Empty;
            var gtin = string.Empty;
            var deveConsiderarFatorDoItemEx = _deveConsiderarFatorDoItem && heDocumentoExterior;
            if (_temFatorExterior && heDocumentoExterior)
            {
                var fatorEx = linha.Item.Collumns[_fieldFatorTribEx.Name].GetDecimal();
                // With ConsiderarItensPorUnidadeLinhaEx, the line's NumPerMsr replaces the item's
                // exterior factor, while the unit and EAN still come from the item.
                var fatorFinalEx = _settingCompany.ConsiderarItensPorUnidadeLinhaEx ? line.NumPerMsr : fatorEx;
                var unidadeEx = linha.Item.Collumns[_fieldUnTribEx.Name].GetString().NoSpaces();
                var gtinEx = linha.Item.Collumns[_fieldCodEanTribEx.Name].GetString().NoSpaces();
                // A positive FatorTrib on the line observations with a non-empty UnTrib overrides
                // the item factor and unit. The EAN stays the item's exterior EAN.
                if (linha != null && linha.Observacoes?.FatorTrib is not null and > 0)
                {
                    if (!string.IsNullOrEmpty(linha?.Observacoes?.UnTrib))
                    {
                        fatorFinalEx = linha.Observacoes.FatorTrib;
                        unidadeEx = linha.Observacoes.UnTrib;
                        gtinEx = linha.Item.Collumns[_fieldCodEanTribEx.Name].GetString().NoSpaces();
                        // Quantity is rounded to 4 places before dividing. Example: 10 units with
                        // factor 12 give 120 taxable units, and a LineTotal of 600 gives 5 per
                        // taxable unit. The division runs before the zero-total check, so the
                        // quantity must be nonzero here.
                        var quantidadeFinalEx = line.Quantity * fatorFinalEx;
                        quantidadeFinalEx = Math.Round(quantidadeFinalEx, 4);
                        var valorUnidadeFinalEx = line.LineTotal / quantidadeFinalEx;
                        // When the line total is zero, the unit value is rebuilt from Quantity
                        // times Price. Example: 10 at 30 over 120 taxable units gives 2.5.
                        if (line.LineTotal == decimal.Zero && quantidadeFinalEx > decimal.Zero)
                        {
                            valorUnidadeFinalEx = (line.Quantity * line.Price) / quantidadeFinalEx;
                        }

                        var gtinFormatado = GetCodeBars(gtinEx);
                        return new NotaFiscalLinhaTributacao
                        {
                            QuantidadeTributada      = quantidadeFinalEx,
                            UnidadeTributacao        = unidadeEx,
                            ValorUnidadeTributada    = valorUnidadeFinalEx,
                            CodigoEanTributavel      = !string.IsNullOrEmpty(gtinFormatado) ? gtinFormatado : "SEM GTIN",
                            PermitirUnidadeTributavel = true,
                            TemGtin = !string.IsNullOrEmpty(gtinFormatado)
                        };
                    }
                }

                if (fatorFinalEx > 0.00m && !string.IsNullOrEmpty(unidadeEx))
                {
                    var quantidadeFinalEx = line.Quantity * fatorFinalEx;
                    quantidadeFinalEx = Math.Round(quantidadeFinalEx, 4);
                    var valorUnidadeFinalEx = line.LineTotal / quantidadeFinalEx;
                    if (line.LineTotal == decimal.Zero && quantidadeFinalEx > decimal.Zero)
                    {
                        valorUnidadeFinalEx = (line.Quantity * line.Price) / quantidadeFinalEx;
                    }
                    
                    var gtinFormatado = GetCodeBars(gtinEx);
                    return new NotaFiscalLinhaTributacao
                    {
                        QuantidadeTributada      = quantidadeFinalEx,
                        UnidadeTributacao        = unidadeEx,
                        ValorUnidadeTributada    = valorUnidadeFinalEx,
                        CodigoEanTributavel      = !string.IsNullOrEmpty(gtinFormatado) ? gtinFormatado : "SEM GTIN",
                        PermitirUnidadeTributavel = true,
                        TemGtin = !string.IsNullOrEmpty(gtinFormatado)
                    };
                }
            }

            // The GTIN configuration is read only when its user fields exist. NumPerMsr replaces
            // the item factor only when the setting is on and the item factor is zero or negative.
            if (_existeConfiguracaoGtin)
            {
                var fatorTrib = linha.Item.Collumns[_fieldFatorTrib.Name].GetDecimal();
                var considerarItensPorUnidadeLinha = _settingCompany.ConsiderarItensPorUnidadeLinha && fatorTrib <= decimal.Zero;
                // This assignment writes the shared field _deveConsiderarGtin, which the branch
                // below reads. It happens only inside this block.
                _deveConsiderarGtin = linha.Item.Collumns[_fieldPermiteUnTrib.Name].GetString().NoSpaces() == "Y";
                fator = considerarItensPorUnidadeLinha ? line.NumPerMsr : fatorTrib;
                unidade = linha.Item.Collumns[_fieldUnTrib.Name].GetString().NoSpaces();
                gtin = linha.Item.Collumns[_fieldCodEanTrib.Name].GetString().NoSpaces();
            }

            // Same observation override as the foreign branch above, but applied to every
            // operation and using the domestic taxable EAN field.
            if (linha != null && linha.Observacoes?.FatorTrib is not null and > 0)
            {
                if (!string.IsNullOrEmpty(linha?.Observacoes?.UnTrib))
                {
                    fator = linha.Observacoes.FatorTrib;
                    unidade = linha.Observacoes.UnTrib;
                    gtin = linha.Item.Collumns[_fieldCodEanTrib.Name].GetString().NoSpaces();
                    var quantidadeTributada = line.Quantity * fator;
                    quantidadeTributada = Math.Round(quantidadeTributada, 4);
                    var valorUnidadeTributada = line.LineTotal / quantidadeTributada;
                    if (line.LineTotal == decimal.Zero && quantidadeTributada > decimal.Zero)
                    {
                        valorUnidadeTributada = (line.Quantity * line.Price) / quantidadeTributada;
                    }

                    var gtinFormatado = GetCodeBars(gtin);
                    return new NotaFiscalLinhaTributacao
                    {
                        QuantidadeTributada      = quantidadeTributada,
                        UnidadeTributacao        = unidade,
                        ValorUnidadeTributada    = valorUnidadeTributada,
                        CodigoEanTributavel      = !string.IsNullOrEmpty(gtinFormatado) ? gtinFormatado : "SEM GTIN",
                        PermitirUnidadeTributavel = true,
                        TemGtin = !string.IsNullOrEmpty(gtinFormatado)
                    };
                }
            }

            if (_deveConsiderarGtin || deveConsiderarFatorDoItemEx)
            {
                // The domestic GTIN result requires the item's permit flag "Y", a positive factor
                // and a non-empty unit.
                if (_deveConsiderarGtin && fator > 0.00m && !string.IsNullOrEmpty(unidade))
                {
                    var quantidadeTributada = line.Quantity * fator;
                    quantidadeTributada = Math.Round(quantidadeTributada, 4);
                    var valorUnidadeTributada = line.LineTotal / quantidadeTributada;
                    if (line.LineTotal == decimal.Zero && quantidadeTributada > decimal.Zero)
                    {
                        valorUnidadeTributada = (line.Quantity * line.Price) / quantidadeTributada;
                    }
                    
                    var gtinFormatado = GetCodeBars(gtin);
                    return new NotaFiscalLinhaTributacao
                    {
                        QuantidadeTributada      = quantidadeTributada,
                        UnidadeTributacao        = unidade,
                        ValorUnidadeTributada    = valorUnidadeTributada,
                        CodigoEanTributavel      = !string.IsNullOrEmpty(gtinFormatado) ? gtinFormatado : "SEM GTIN",
                        PermitirUnidadeTributavel = true,
                        TemGtin = !string.IsNullOrEmpty(gtinFormatado)
                    };
                }

                // Reached when the GTIN path did not return. It yields no EAN, does not set
                // PermitirUnidadeTributavel, and leaves the quantity unrounded.
                if (deveConsiderarFatorDoItemEx && fator > 0.00m && !string.IsNullOrEmpty(unidade))
                {
                    var quantidadeTributada = line.Quantity * fator;
                    var valorUnidadeTributada = line.LineTotal / quantidadeTributada;
                    if (line.LineTotal == decimal.Zero && quantidadeTributada > decimal.Zero)
                    {
                        valorUnidadeTributada = (line.Quantity * line.Price) / quantidadeTributada;
                    }
                    
                    return new NotaFiscalLinhaTributacao
                    {
                        QuantidadeTributada = quantidadeTributada,
                        UnidadeTributacao = unidade,
                        ValorUnidadeTributada = valorUnidadeTributada,
                        CodigoEanTributavel = string.Empty
                    };
                }
            }

            // Without both NCM user fields, or for domestic operations, the line is taxed in its
            // own unit, quantity and price.
            if (!_existeFieldUnNcm || !_existeFieldFatorNcm || !heDocumentoExterior)
            {
                return new NotaFiscalLinhaTributacao
                {
                    QuantidadeTributada   = line.Quantity,
                    UnidadeTributacao     = GetUnidadeMedida(linha, line, heDocumentoExterior),
                    ValorUnidadeTributada = line.Price,
                    CodigoEanTributavel   = string.Empty
                };
            }
            // For foreign operations, the factor and unit are looked up in ONCM by the item's
            // NCMCode. When there are no rows, the values gathered earlier are kept.
            var tabelaTributacao = query.MakeFullTableName(_companySource.CompanyDb, "ONCM");
            var sql = "Select " + query.SetQuote("U_TX_FatorTrib") + ", " +
                      query.SetQuote("U_TX_UTrib") + " From " + tabelaTributacao +
                      $"Where {query.SetQuote("AbsEntry")} = '{linha.Item.NCMCode}'";
            var dataTable = Connection.Instance.SqlServerQuery(sql);
            if (dataTable.Rows.Count > 0)
            {
                var row = dataTable.Rows[0];
                fator = row["U_TX_FatorTrib"].To<decimal>();
                unidade = row["U_TX_UTrib"].To<string>();
            }
            // A missing factor or unit falls back to the line's quantity and price. The unit comes
            // from GetUnidadeMedida, forced to the foreign path.
            if (fator <= 0.00m || string.IsNullOrEmpty(unidade))
            {
                return new NotaFiscalLinhaTributacao
                {
                    QuantidadeTributada   = line.Quantity,
                    UnidadeTributacao     = GetUnidadeMedida(linha, line, true),
                    ValorUnidadeTributada = line.Price,
                    CodigoEanTributavel   = string.Empty
                };
            }

            // The NCM-derived value divides the line total by the scaled quantity, with no
            // rounding and no zero-total fallback.
            var quantidadeTributadaNcm = line.Quantity * fator;
            var valorUnidadeTributadaNcm = line.LineTotal / quantidadeTributadaNcm;
            return new NotaFiscalLinhaTributacao
            {
                QuantidadeTributada   = quantidadeTributadaNcm,
                UnidadeTributacao     = unidade,
                ValorUnidadeTributada = valorUnidadeTributadaNcm,
                CodigoEanTributavel   = string.Empty
            };
        }

        /// <summary>
        /// Returns the line's unitMsr unless the NCM unit field exists, the operation is foreign,
        /// the item has a positive NCMCode, and ONCM holds a non-empty U_TX_UTrib for it.
        /// </summary>
        private string GetUnidadeMedida(NotaFiscalLinha linha, Line line, bool heDocumentoExterior)
        {
            if (!_existeFieldUnNcm || !heDocumentoExterior)
            {
                return line.unitMsr;
            }

            if (linha.Item.NCMCode <= 0)
            {
                return line.unitMsr;
            }
            var query = SqlDialectFactory.Generator;
            var tabelaTributacao = query.MakeFullTableName(_companySource.CompanyDb, "ONCM");
            var queryLinha = string.Format("Select {0} From {1} Where {2} = '{3}'",
                                           query.SetQuote("U_TX_UTrib"),
                                           tabelaTributacao,
                                           query.SetQuote("AbsEntry"),
                                           linha.Item.NCMCode);
            var unidadeTributacaoNcm = Connection.Instance.SqlExecuteScalar<string>(queryLinha);
            if (string.IsNullOrEmpty(unidadeTributacaoNcm))
            {
                return line.unitMsr;
            }

            return unidadeTributacaoNcm;
        }

        /// <summary>
        /// Collects export detail items for the line from the export declaration items that match
        /// DocEntry, ObjType, LineNum and ItemCode.
        /// </summary>
        private List<NotaFiscalLinhaExportacaoItem> GetDetExportItem(Line line)
        {
            var detExportacaoItens               = new List<NotaFiscalLinhaExportacaoItem>();
            var listDeclaracaoExportacaoItens = DBTaxOne.GetAll<DeclaracaoExportacaoItens>(
                new KeyValuePair<string, object>(DeclaracaoExportacaoItens.FieldsName.DocEntry, line.DocEntry),
                new KeyValuePair<string, object>(DeclaracaoExportacaoItens.FieldsName.ObjType, line.ObjType),
                new KeyValuePair<string, object>(DeclaracaoExportacaoItens.FieldsName.LineNum, line.LineNum),
                new KeyValuePair<string, object>(DeclaracaoExportacaoItens.FieldsName.ItemCode, line.ItemCode));

            if (!listDeclaracaoExportacaoItens.Any())
            {
                // When nothing is registered and DestinoOperacao is 3, a blank
                // DeclaracaoExportacao is run through ValidarCampos. The result is an empty list
                // either way.
                if (_notaFiscal.DestinoOperacao == 3)
                {
                    var declaracaoExportacaoServico = new DeclaracaoExportacaoServico();
                    var vazio = DBTaxOne.CreateObject<DeclaracaoExportacao>();
                    declaracaoExportacaoServico.ValidarCampos(vazio, _entidade);
                }

                return detExportacaoItens;
            }

            foreach (var declaracaoExportacaoItens in listDeclaracaoExportacaoItens)
            {
                // Each item is reloaded by key and its declaration header fetched. Only
                // declarations whose EntidadeId equals the current process company contribute
                // items.
                declaracaoExportacaoItens.GetByKey();
                var declaracaoExportacao =
                    DBTaxOne.GetByKey<DeclaracaoExportacao>(declaracaoExportacaoItens.DeclaracaoExportacaoId, "DeclaracaoExportacao");

                if (declaracaoExportacao.EntidadeId == _process.CompanyId)
                {
                    var declaracaoExportacaoServico = new DeclaracaoExportacaoServico();
                    declaracaoExportacaoServico.ValidarCampos(declaracaoExportacao, _entidade);
                    // One item is produced for the declaration row itself, plus one for each entry
                    // in ItensDeChaves.
                    detExportacaoItens.Add(new NotaFiscalLinhaExportacaoItem
                    {
                        ChaveNfe = declaracaoExportacaoItens.chNFe,
                        nDraw = declaracaoExportacaoItens.nDraw,
                        DeveInformarnDraw = !string.IsNullOrEmpty(declaracaoExportacaoItens.nDraw),
                        nRE = declaracaoExportacaoItens.nRE,
                        QuantidadeExportada = declaracaoExportacaoItens.qExport,
                        DeveInformarExportInd = !string.IsNullOrEmpty(declaracaoExportacaoItens.chNFe) ||
                                                !string.IsNullOrEmpty(declaracaoExportacaoItens.nRE)
                    });

                    foreach (var itens in declaracaoExportacaoItens.ItensDeChaves)
                    {
                        detExportacaoItens.Add(new NotaFiscalLinhaExportacaoItem
                        {
                            ChaveNfe = itens.ChaveNfe,
                            nDraw = itens.nDraw,
                            DeveInformarnDraw = !string.IsNullOrEmpty(itens.nDraw),
                            QuantidadeExportada = itens.Quantidade,
                            nRE = itens.nRE,
                            DeveInformarExportInd = !string.IsNullOrEmpty(itens.ChaveNfe) ||
                                                    !string.IsNullOrEmpty(itens.nRE)
                        });
                    }
                }
            }

            // Items with neither a key/nRE nor an nDraw are dropped, so the result can be empty
            // even when declarations exist.
            return detExportacaoItens.Where(c => c.DeveInformarExportInd || c.DeveInformarnDraw).ToList();
        }

        /// <summary>
        /// A line needs FCI when the part of CstCode returned by BeforeOrEmpty(".") is "3", "5" or
        /// "8", and never when CstCode is empty.
        /// </summary>
        private bool DeveConsiderarFci(NotaFiscalLinha linha)
        {
            try
            {
                if (string.IsNullOrEmpty(linha.CstCode))
                {
                    return false;
                }

                var cstDeveInformarFci = new List<string>();
                cstDeveInformarFci.Add("3");
                cstDeveInformarFci.Add("5");
                cstDeveInformarFci.Add("8");

                var cst = linha.CstCode.BeforeOrEmpty(".");
                return cstDeveInformarFci.Contains(cst);
            }
            catch (Exception e)
            {
                // Any exception during the check is logged at debug level and treated as requiring
                // FCI.
                LOG.Debug("Erro ao validar FCI. Erro: " + e.Message);
                return true;
            }
        }

        /// <summary>
        /// CEST is omitted only for an empty CST, or when CST equals CST_ICMS_NACIONAL_ISENTA and
        /// DestinoOperacao is 2 and the recipient is a non-contributor. Every other line informs
        /// it.
        /// </summary>
        private bool DeveInormarCodigoCestParaLinha(NotaFiscalLinha linha)
        {
            if (string.IsNullOrEmpty(linha.CstCode))
            {
                return false;
            }

            var cst           = linha.CstCode;
            var destinoOp     = _notaFiscal.DestinoOperacao;
            var indicadorIeDest = _notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum;
            
            return !(cst.Equals(CST_ICMS_NACIONAL_ISENTA) && 
                     destinoOp == 2 && 
                     indicadorIeDest == IndicadorIeEnum.NaoContribuiente);
        }

        /// <summary>
        /// Before testing, DestinoOperacao is treated as 2 when the recipient state is set, the
        /// issuing entity's UF is not "EX", and the two states differ. Example: entity "SP",
        /// recipient "RJ", DestinoOperacao 1 gives 2. The group then needs a positive own-operation
        /// percentage, destination 2, a consumer recipient and a delivery-location state.
        /// </summary>
        private bool DeveInformaGrupoIcmsPart(NotaFiscalLinha linha)
        {
            var destinoOp = _notaFiscal.DestinoOperacao;
            if(destinoOp != 2)
            {
                if (!string.IsNullOrEmpty(_notaFiscal?.Destinatario?.Endereco?.State))
                {
                    if (_entidade?.UF != "EX")
                    {
                        if (_entidade?.UF != _notaFiscal?.Destinatario?.Endereco?.State)
                        {
                            destinoOp = 2;
                        }
                    }
                }
            }
            
            var percOpProprIcmsInter = linha.Icms.PercentualOpPropria > decimal.Zero;
            var destinoOperInter     = destinoOp == 2 ;
            var destinoOperFinal     = _notaFiscal.Destinatario.FiscalIds.IsConsumidor();
            var ufDest               = !string.IsNullOrEmpty(_notaFiscal?.LocalEntrega?.Endereco?.State);
            
            return percOpProprIcmsInter && destinoOperInter && destinoOperFinal && ufDest;
        }

        /// <summary>
        /// New-vehicle data is cleared for direct-expedition warehouses. Otherwise the vehicle
        /// serial is looked up via the base delivery document, for sales or purchase delivery
        /// bases, or via the line's own document keys.
        /// </summary>
        private void FillDadosVeiculosNovos(NotaFiscalLinha linha, Line line)
        {
            var whsExpedicao = line.WhsCode;
            if (DepositoDefinicaoMapper.EhExpedicaoDireta(_doc.DBName, whsExpedicao))
            {
                linha.VeiculoNovo = null;
                return;
            }

            var baseType  = line.BaseType;
            var baseEntry = line.BaseEntry;
            var baseLine  = line.BaseLine;
            if (line.BaseType != eDocumentObjectType.oDeliveryNotes &&
                line.BaseType != eDocumentObjectType.oPurchaseDeliveryNotes)
            {
                baseType  = line.ObjType;
                baseEntry = line.DocEntry;
                baseLine  = line.LineNum;
            }

            var service     = new VeiculosNovosService(_doc.DBName);
            var sysNumber = service.GetSysNumber(_doc.DBName, baseType.To<int>(),baseEntry, baseLine);
            // Finding a vehicle line switches on the note-level InformarVendasVeiculosNovos
            // option. It is set before GetBy runs, whatever that lookup returns.
            _notaFiscal.Opcoes.InformarVendasVeiculosNovos = true;
            linha.VeiculoNovo = service.GetBy(sysNumber, line.ItemCode);
        }
    }
}
