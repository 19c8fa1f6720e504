/*
 * Builds the invoice's free-text complementary information and its taxpayer, referenced-process
 * and fiscal observation fields. PreencheObservacoes first sets the base texts from the source
 * document through CommService and helpers of this partial class. It then appends one labelled
 * total for each enabled company or entity setting, summing tax values already mapped onto
 * _notaFiscal.Linhas, followed by the installments and the approximate-tax sentence. The lines,
 * installments and IBPT totals must therefore be filled before it runs. GetObsFisco supplies the
 * fiscal observation pair from the usage configured for the company.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Scripts;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.Documents;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using File = System.IO.File;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Order matters here: the base text is assigned first and every later block only appends
        /// to it, so each block's output follows the one before it in the order written.
        /// </summary>
        private void PreencheObservacoes()
        {
            CarregarTextoLegal();

            _notaFiscal.InformacoesComplementares    = CommService.GetComment(_doc);
            _notaFiscal.ObsContribuinte              = CommService.GetContObs(_doc);
            _notaFiscal.ProcRefContribuinte          = ObterProcessoReferenciado();
            _notaFiscal.InfoAdicionaisObsFisco       = GetObsFisco();

            // Charge-back invoices take their fiscal text from the batch being processed instead
            // of the document's tax comment. In both branches line breaks become spaces and the
            // result is trimmed, so the fiscal text ends up on one line.
            if (_notaFiscal.Opcoes.IsChargeBack)
            {
                _notaFiscal.InfoAdcionaisFisco = GetChargeBack(_process.BatchId).Replace(Environment.NewLine, " ").Trim();
            }
            else
            {
                // CRLF pairs are removed first and any lone carriage return afterwards, so
                // "A\r\nB\rC" becomes "A B C".
                _notaFiscal.InfoAdcionaisFisco = CommService.GetCommentTax(_doc).Replace(Environment.NewLine, " ").Replace("\r", " ").Trim();
            }

            // Gives every line an interstate ICMS object so that the FCP and destination/origin
            // sums below can read its values without a null check.
            foreach (NotaFiscalLinha linha in _notaFiscal.Linhas)
            {
                if (linha.IcmsOperacoesInterstaduais == null)
                {
                    linha.IcmsOperacoesInterstaduais = new NotaFiscalImpostoIcmsOperacoesInterestaduais();
                }
            }

            // The "\n" appended here and below is the two characters backslash and n, not a
            // newline character, and it marks a break inside the complementary text.
            if (_settingCompany.ConsiderarObservacoesDoImposto && DeveConsiderarObservacoesDoImpostoParaDocumentoDeMarketing() &&
                !string.IsNullOrEmpty(_notaFiscal.TextoPreDefinidoDoImposto))
            {
                _notaFiscal.InformacoesComplementares += "\\n" + _notaFiscal.TextoPreDefinidoDoImposto;
            }

            // Each block follows one pattern: when its setting is on and the value summed across
            // all lines is above zero, a label and the total formatted by ParseToString(2) are
            // appended. A zero or negative total appends nothing.
            if (_settingCompany.InfVlIcmsFcpDestino)
            {
                if (_notaFiscal.Linhas.Sum(c => c.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor do ICMS FCP da UF de Destino....R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza)
                        .ParseToString(2);
                }
            }

            if (_settingCompany.InfVlIcmsDestino)
            {
                if (_notaFiscal.Linhas.Sum(c => c.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor do ICMS para a UF de Destino....R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario)
                        .ParseToString(2);
                }
            }

            if (_settingCompany.InfVlIcmsUfRemetente)
            {
                if (_notaFiscal.Linhas.Sum(c => c.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor do ICMS para a UF do Remetente..R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente)
                        .ParseToString(2);
                }
            }

            if (_settingCompany.InfVlIcmsFcp)
            {
                if (_notaFiscal.Linhas.Sum(c => c.ICMSFCombatePobreza.ValorImposto) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor do ICMS Relativo ao FCP..R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.ICMSFCombatePobreza.ValorImposto)
                        .ParseToString(2);
                }
            }

            // The customized FCP-ST text takes precedence over the plain FCP-ST total, so only one
            // of the two is written. Base and value are summed over the lines, but the rate is the
            // highest line rate: lines with bases 100 and 200 at rates 2 and 1 give base 300 and
            // rate 2.
            if (_settingCompany.DescCustomizadaFcpStRetido)
            {
                if (_notaFiscal.Linhas.Sum(c => c.ICMSFCombatePobrezaSt.ValorImposto) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nBase de cálculo do FCP-ST: R$ " + _notaFiscal.Linhas
                        .Sum(c => c.ICMSFCombatePobrezaSt.BaseCalculo)
                        .ParseToString(2) +
                        " - Aliquota do FCP-ST: R$ " + _notaFiscal.Linhas
                        .Max(c => c.ICMSFCombatePobrezaSt.Aliquota)
                        .ParseToString(2) +
                        "% - Valor do FCP-ST: R$ " + _notaFiscal.Linhas
                        .Sum(c => c.ICMSFCombatePobrezaSt.ValorImposto)
                        .ParseToString(2);
                }
            }
            else if (_settingCompany.InfVlIcmsFcpSt)
            {
                if (_notaFiscal.Linhas.Sum(c => c.ICMSFCombatePobrezaSt.ValorImposto) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor do FCP retido por Substituição Tributária..R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.ICMSFCombatePobrezaSt.ValorImposto)
                        .ParseToString(2);
                }
            }

            if (_settingCompany.InfVlIcmsDesonerado)
            {
                if (_notaFiscal.Linhas.Sum(c => c.Icms.ValorDesoneracao) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor ICMS Desonerado..R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.Icms.ValorDesoneracao)
                        .ParseToString(2);
                }
            }

            if (_settingCompany.InfVlIcmsDesoneradoSt)
            {
                if (_notaFiscal.Linhas.Sum(c => c.IcmsSt.ValorDesoneracaoSt) > 0)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor ICMS ST Desonerado..R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.IcmsSt.ValorDesoneracaoSt)
                        .ParseToString(2);
                }
            }

            if (_settingCompany.InfVlIcmsDiferimento)
            {
                // Unlike the neighbouring checks, this one tests whether any single line has a
                // positive deferred value rather than testing the sum, and then appends the sum.
                if (_notaFiscal.Linhas.Any(c => c.Icms.ValorDiferimento > 0))
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor ICMS Diferimento..R$ = " + _notaFiscal.Linhas
                        .Sum(c => c.Icms.ValorDiferimento)
                        .ParseToString(2);
                }
            }

            // From here on each total is computed before its setting is tested, so the sum runs
            // even when the setting is off.
            var ipiDevol = _notaFiscal.Linhas.Sum(c => c.ValIpiDevol);
            if (_settingCompany.InfVlIpiDevolucao && ipiDevol > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor do IPI Devolvido..R$ = " + ipiDevol.ParseToString(2);
            }

            var icmsStRetido = _notaFiscal.Linhas.Sum(c => c.IcmsRetidoSt.ValorImposto);
            if (_settingCompany.InfIcmsStRetido && icmsStRetido > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor ICMS ST Retido..R$ = " + icmsStRetido.ParseToString(2);
            }

            var baseIcmsStRetido = _notaFiscal.Linhas.Sum(c => c.IcmsRetidoSt.BaseCalculo);
            if (_settingCompany.InfBcIcmsStRetido && baseIcmsStRetido > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor da Base de Cálculo do ICMS ST Retido..R$ = " + baseIcmsStRetido.ParseToString(2);
            }

            var icmsSubstituido = _notaFiscal.Linhas.Sum(c => c.ValorIcmsSubstituido);
            if (_settingCompany.InfVlIcmsSubstituido && icmsSubstituido > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor ICMS Substituto..R$ = " + icmsSubstituido.ParseToString(2);
            }

            var vlFcpDif = _notaFiscal.Linhas.Sum(c => c.ICMSFCombatePobreza.ValorFcpDif);
            if (_settingCompany.InfVlFcpDiferido && vlFcpDif > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor FCP Diferido..R$ = " + vlFcpDif.ParseToString(2);
            }

            var vlFcpEfetivo = _notaFiscal.Linhas.Sum(c => c.ICMSFCombatePobreza.ValorFcpEfetivo);
            if (_settingCompany.InfVlFcpEfetivo && vlFcpEfetivo > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor FCP Efetivo..R$ = " + vlFcpEfetivo.ParseToString(2);
            }

            // These four monophasic ICMS totals are gated by the entity's flag rather than by a
            // company setting, and each one is written separately when it is positive.
            var icmsMono = _notaFiscal.Linhas.Sum(c => c.IcmsMonofasico.ValorImposto);
            if (_entidade.ConsiderarIcmsMonofasico && icmsMono > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor ICMS Monofásico Próprio..R$ = " + icmsMono.ParseToString(2);
            }

            var icmsMonoReten = _notaFiscal.Linhas.Sum(c => c.IcmsMonofasicoReten.ValorImposto);
            if (_entidade.ConsiderarIcmsMonofasico && icmsMonoReten > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor ICMS Monofásico Próprio Retido..R$ = " + icmsMonoReten.ParseToString(2);
            }

            var icmsMonoDif = _notaFiscal.Linhas.Sum(c => c.IcmsMonofasicoDif.ValorImposto);
            if (_entidade.ConsiderarIcmsMonofasico && icmsMonoDif > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor ICMS Monofásico Com Recolhimento diferido..R$ = " + icmsMonoDif.ParseToString(2);
            }

            var icmsMonoRet = _notaFiscal.Linhas.Sum(c => c.IcmsMonofasicoRet.ValorImposto);
            if (_entidade.ConsiderarIcmsMonofasico && icmsMonoRet > 0)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor ICMS Monofásico Cobrado Anteriormente..R$ = " + icmsMonoRet.ParseToString(2);
            }

            // Reads _notaFiscal.Parcelas, which PreencheParcelas fills, so the amounts shown are
            // the net amounts after any withheld-tax deduction made there. Installments after the
            // first get a "-- " prefix, giving " Duplicata: 1 - Valor: ... -- Duplicata: 2 - ...",
            // with the due date as dd/MM/yy. These pieces are joined with a space, not the \n
            // marker.
            if (_settingCompany.GerarCobrInfDoc)
            {
                _notaFiscal.Parcelas.ForEach(parcela =>
                {
                    var espac = parcela.NumParcela > 1 ? "-- " : string.Empty;

                    _notaFiscal.InformacoesComplementares +=
                        string.Format(" {0}Duplicata: {1} - Valor: {2} - Venc: {3:dd/MM/yy}", espac, parcela.NumParcela,
                                      parcela.ValorParcela.ParseToString(2), parcela.DataVencimento);
                });
            }

            // The IBPT approximate-tax sentence needs the company setting, the transparency
            // option, and the vTotTrib tag not suppressed. It is then shown to every customer when
            // HighlightTaxForAllCustomers is set; otherwise it appears only when the recipient's
            // fiscal ids count as a consumer. The three totals and the key come from fields filled
            // elsewhere in this class.
            if (_settingCompany.ConsiderarValorTribIbpt && _notaFiscal.Opcoes.IsLeiTransparencia && !_notaFiscal.Opcoes.NaoGerarTagvTotTrib)
            {
                if (_notaFiscal.Opcoes.HighlightTaxForAllCustomers || _notaFiscal.Destinatario.FiscalIds.IsConsumidor())
                {
                    _notaFiscal.InformacoesComplementares += "\\nTrib aprox. R$" + _totalTribFedIbpt.ParseToString(2) + " Fed, " +
                        _totalTribEstIbpt.ParseToString(2) + " Est e " +
                        _totalTribMunIbpt.ParseToString(2) + " Mun Fonte: IBPT " + _chaveIbpt;
                }
            }

            var vlrIS = _notaFiscal.Linhas.Sum(c => c.IS.ValorImposto);
            if (_settingCompany.ConsiderarValorDoIS && vlrIS > decimal.Zero)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor IS R$ = " + _notaFiscal.Linhas.Sum(c => c.IS.ValorImposto).ParseToString(2);
            }

            // Lines whose CBS classification, cut by MaxLength(3), equals "410" are excluded from
            // the CBS total and from both IBS totals below. The IS total above still uses every
            // line.
            var linhasSemIsencaoCBS = _notaFiscal.Linhas.Where(c => c.CBS.CclassTrib.MaxLength(3) != "410").ToList();

            var vlrCBS = linhasSemIsencaoCBS.Sum(c => c.CBS.ValorImposto);
            if (_settingCompany.ConsiderarValorDoCBS && vlrCBS > decimal.Zero)
            {
                _notaFiscal.InformacoesComplementares += "\\nValor CBS R$ = " + vlrCBS.ParseToString(2);
            }

            // The UF and municipal IBS parts are checked and appended independently under one
            // setting, so either can appear without the other.
            if (_settingCompany.ConsiderarValorDoIBS)
            {
                var vlrIBSUF = linhasSemIsencaoCBS.Sum(c => c.IBSUF.ValorImposto);
                if (vlrIBSUF > decimal.Zero)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor IBS UF R$ = " + vlrIBSUF.ParseToString(2);
                }

                var vlrIBSMUN = linhasSemIsencaoCBS.Sum(c => c.IBSMUN.ValorImposto);
                if (vlrIBSMUN > decimal.Zero)
                {
                    _notaFiscal.InformacoesComplementares += "\\nValor IBS Mun R$ = " + vlrIBSMUN.ParseToString(2);
                }
            }
            // Reached only after every append above, so it runs with the finished complementary
            // text in place.
            SalvarInfoFisco();
        }


        /// <summary>
        /// Looks up the process usage configured for the company whose usage id matches the first
        /// document line's usage, and returns it as a single (field, text) pair; the usages of
        /// other lines are not considered. An unmatched usage, or one with an empty field or text,
        /// yields an empty list rather than null. The document must have at least one line, because
        /// First() throws otherwise.
        /// </summary>
        private List<Tuple<string, string>> GetObsFisco()
        {

            var listaUtilizacao = DBTaxOne.GetAll<UtilizacaoProcesso>( new KeyValuePair<string, object>( UtilizacaoProcesso.FieldsName.EntidadeId, _settingCompany.CompanyId ) );

            var usageId = _doc.Lines.First().Usage;

            var utilizacao = listaUtilizacao.Where( c => c.UsageId == usageId ).FirstOrDefault() ?? new UtilizacaoProcesso
            {
                CampoFisco = string.Empty, TextoFisco = string.Empty
            };

            if ( String.IsNullOrEmpty( utilizacao.CampoFisco ) || String.IsNullOrEmpty( utilizacao.TextoFisco ) )
                return new List<Tuple<string, string>>();

            return new List<Tuple<string, string>>() { new Tuple<string, string>( utilizacao.CampoFisco, utilizacao.TextoFisco ) };

        }

    }
}
