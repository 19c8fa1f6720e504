/*
 * Chooses the purpose code (finNFe) and the referenced-document list (NFref) of the NF-e header
 * from the invoice options and its reference list. SetFinNfe walks the options in a fixed
 * priority, and the first matching branch sets the purpose and usually the references. Three
 * overrides then run after the chain: entry complement, purpose by CFOP, and debit or credit
 * notes. The builders turn NotaReferenciaLista into CT-e and NF-e key references, producer-note,
 * model 1/1A and ECF tags. Two static post-passes can later narrow NFref or clear it, using
 * exclusions from the invoice and the reference keys on its lines.
 */
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Documents;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Exceptions;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes;
using Nfe_400_RTrib;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using TaxOne.Tipos;
using static InvoiceOne.DI.Models.NotaFiscalReferencia;
using Consts = InvoiceOne.DI.Models.Consts;
using CompanySource = InvoiceOne.DI.Companies.CompanySource;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Branch order is the priority: only the first matching option block runs. The code after
        /// the chain can still overwrite finNFe, except when the tax-transfer branch returns early.
        /// </summary>
        private void SetFinNfe(NotaFiscal notaFiscal, NotaFiscalCFOP cfop, TNFeInfNFeIde ide)
        {
            if (notaFiscal.Opcoes.IsNfeEstornoAvulso)
            {
                ide.finNFe = TFinNFe.Item3;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo1Ou1A && notaFiscal.Opcoes.IsReferenteProdutorRural)
            {
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;
                var modeloHeader = GetRefNfp(notaFiscal);
                var modelo = new TNFeInfNFeIdeNFref { ItemElementName = ItemChoiceType1.refNFP, Item = modeloHeader };
                ide.NFref = new TNFeInfNFeIdeNFref[] { modelo };
            }
            else if (notaFiscal.Opcoes.IsNfeComplemento && !notaFiscal.Opcoes.IsReferenteModelo1Ou1A)
            {
                ide.finNFe = TFinNFe.Item2;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsNfeAjuste ||
                     notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal ||
                     notaFiscal.Opcoes.IsNfeAjusteSimbolico)
            {
                ide.finNFe = TFinNFe.Item3;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                // For differential ICMS or tax transfers, the return leaves finNFe at Item3 with
                // no NFref. It also exits the whole method, so the CFOP, debit/credit and
                // advance-payment steps below are skipped.
                ide.finNFe = TFinNFe.Item3;

                if (notaFiscal.Opcoes.IsDiferencialIcms || notaFiscal.Opcoes.IsTaxTransf)
                    return;

                ide.finNFe = TFinNFe.Item2;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo4)
            {
                ide.NFref = ObterReferenciaModelo4(notaFiscal, ide);
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo1Ou1A)
            {
                // Set from the return flag first, then replaced by the complement code when the
                // invoice is also a complement.
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;

                if (notaFiscal.Opcoes.IsNfeComplemento)
                {
                    ide.finNFe = TFinNFe.Item2;
                }

                ide.NFref = GetRefNf(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferentEcf)
            {
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;

                var rNtfEcf = GetRefEcf(notaFiscal);
                var eCfRef = new TNFeInfNFeIdeNFref { ItemElementName = ItemChoiceType1.refECF, Item = rNtfEcf };
                ide.NFref = new TNFeInfNFeIdeNFref[] { eCfRef };
            }
            else if (notaFiscal.Opcoes.IsNfeTransferenciaCreditoAculumado)
            {
                ide.finNFe = TFinNFe.Item3;
            }
            else if (notaFiscal.Opcoes.IsNfDevolucao)
            {
                ide.finNFe = TFinNFe.Item4;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else
            {

                if (cfop.Code == "1604")
                {
                    ide.finNFe = TFinNFe.Item3;
                }

                if (notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
                {
                    ide.finNFe = TFinNFe.Item3;
                }

                if (notaFiscal.Opcoes.IsChargeBack)
                {
                    ide.finNFe = TFinNFe.Item3;
                }

                // Max over the keys is null for an empty list, so references are only built when
                // the largest key among them is non-blank.
                if (!string.IsNullOrWhiteSpace(notaFiscal.NotaReferenciaLista.Max(v => v.ChaveAcessoNfe)) ||
                    !string.IsNullOrWhiteSpace(notaFiscal.NotaReferenciaLista.Max(v => v.ChaveAcessoCte)))
                {
                    ide.NFref = GetNFrefList(notaFiscal);
                }

                // A chargeback always gets references here, even when the key test above failed.
                if (notaFiscal.Opcoes.IsChargeBack)
                {
                    ide.finNFe = TFinNFe.Item3;
                    ide.NFref = GetNFrefList(notaFiscal);
                }
            }

            // Runs after the whole chain, so an entry document (TipoNf 0) with this option is
            // always a complement, whichever branch ran above.
            if (notaFiscal.TipoNf == 0 && notaFiscal.Opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                ide.finNFe = TFinNFe.Item2;
            }

            // The CFOP-based purpose overrides everything above, and a debit or credit note then
            // overrides that in turn.
            if (notaFiscal.DeveInformarFinCfop)
            {
                ide.finNFe = notaFiscal.FinalidadePorCfop.ParseEnumItem<TFinNFe>("finNFE", notaFiscal.TableName, "FinCfop");
            }

            if (notaFiscal.EhDebitoOuCredito)
            {
                ide.finNFe = notaFiscal.FinalidadeNfe.ParseEnumItem<TFinNFe>("finNFE", notaFiscal.TableName, "finNFe");
                // The debit or credit type and its Specified flag are set only when the parsed
                // purpose matches: Item6 for debit, Item5 for credit.
                if (ide.finNFe == TFinNFe.Item6)
                {
                    ide.tpNFDebito = notaFiscal.TipoDebito;
                    ide.tpNFDebitoSpecified = true;
                }

                if (ide.finNFe == TFinNFe.Item5)
                {
                    ide.tpNFCredito = notaFiscal.TipoCredito;
                    ide.tpNFCreditoSpecified = true;
                }
            }

            if (notaFiscal.NotaReferenciaAntecipacaoLista.Any())//gPagAntecipado
            {
                ide.gPagAntecipado = notaFiscal.NotaReferenciaAntecipacaoLista.Select(c => c.ChaveAcessoNfe).ToArray();
            }
        }

        /// <summary>
        /// Does nothing when there are no references or no exclusions. Any tag that fails
        /// DeveReferenciarNoXml is dropped, and if none survive NFref becomes null instead of an
        /// empty array.
        /// </summary>
        private static void RemoverNFrefNaoReferenciadoNoXml(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (ide.NFref == null)
                return;

            if (!notaFiscal.ReferenciasNaoReferenciadasNoXml.Any())
                return;

            var referencias = ide.NFref.Where(c => DeveReferenciarNoXml(notaFiscal, c)).ToArray();

            ide.NFref = referencias.Any() ? referencias : null;
        }

        /// <summary>
        /// Dispatches on the runtime type of the reference. Plain strings are NF-e or CT-e keys,
        /// and ECF tags are checked using the ECF number and COO in place of series and number. Any
        /// other kind is kept.
        /// </summary>
        private static bool DeveReferenciarNoXml(NotaFiscal notaFiscal, TNFeInfNFeIdeNFref referencia)
        {
            switch (referencia.Item)
            {
                case string chaveXml:
                    return notaFiscal.DeveReferenciarChaveNoXml(chaveXml);

                case TNFeInfNFeIdeNFrefRefNF nf:
                    return notaFiscal.DeveReferenciarDocumentoNoXml(nf.serie, nf.nNF);

                case TNFeInfNFeIdeNFrefRefNFP nfp:
                    return notaFiscal.DeveReferenciarDocumentoNoXml(nfp.serie, nfp.nNF);

                case TNFeInfNFeIdeNFrefRefECF ecf:
                    return notaFiscal.DeveReferenciarDocumentoNoXml(ecf.nECF, ecf.nCOO);

                default:
                    return true;
            }
        }

        /// <summary>
        /// Automatic line references are cleared first, unless the purpose is a return. That way,
        /// in non-return invoices, only manually entered line keys can cause NFref to be removed in
        /// the next step.
        /// </summary>
        private static void AplicarRegraDFeReferenciado(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (ide.finNFe != TFinNFe.Item4)
            {
                LimparDFeReferenciadoAutomatico(notaFiscal);
            }

            RemoverNFrefQuandoInformadoDFeReferenciado(notaFiscal, ide);
        }

        private static void LimparDFeReferenciadoAutomatico(NotaFiscal notaFiscal)
        {
            foreach (var linha in notaFiscal.Linhas.Where(c => c.ChaveAcessoReferenciaAutomatica))
            {
                linha.ChaveAcessoReferencia = string.Empty;
                linha.ChaveAcessoReferenciaAutomatica = false;
            }
        }

        /// <summary>
        /// Once any line carries a referenced access key, the header reference list is dropped
        /// entirely.
        /// </summary>
        private static void RemoverNFrefQuandoInformadoDFeReferenciado(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (ide.NFref == null)
                return;

            if (notaFiscal.Linhas.Any(c => !string.IsNullOrEmpty(c.ChaveAcessoReferencia)))
            {
                ide.NFref = null;
            }
        }

        #region Métodos SetFinNfe internos

        /// <summary>
        /// Also sets finNFe as a side effect: return when the invoice is a return, otherwise
        /// normal.
        /// </summary>
        private TNFeInfNFeIdeNFref[] ObterReferenciaModelo4(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;
            return GetNFrefList(notaFiscal);
        }

        #endregion Métodos SetFinNfe internos

        /// <summary>
        /// Output order is CT-e, then NF-e, then producer notes. CT-e keys and NF-e keys are
        /// deduplicated with GroupBy, so two references with the same 44-character key give one
        /// refNFe. NF-e keys of any other length are dropped. Model "4" references are not
        /// deduplicated.
        /// </summary>
        private TNFeInfNFeIdeNFref[] GetNFrefList(NotaFiscal notaFiscal)
        {
            var arrayCte = notaFiscal.NotaReferenciaLista.
                                       Where(c => !c.ChaveAcessoCte.IsEmpty()).
                                       GroupBy(c => c.ChaveAcessoCte).
                                       Select(x => new TNFeInfNFeIdeNFref
                                       {
                                           ItemElementName = ItemChoiceType1.refCTe,
                                           Item = x.Key
                                       });

            var arrayNfe = notaFiscal.NotaReferenciaLista.
                                      Where(c => !c.ChaveAcessoNfe.IsEmpty()).
                                      Where(c => c.ChaveAcessoNfe.Length == 44).
                                      GroupBy(c => c.ChaveAcessoNfe).
                                      Select(x => new TNFeInfNFeIdeNFref
                                      {
                                          ItemElementName = ItemChoiceType1.refNFe,
                                          Item = x.Key
                                      });

            var arrayNfp = notaFiscal.NotaReferenciaLista.
                                      Where(x => x.ModeloFiscal == "4").
                                      Select(ObterTagNfpDaReferencia(notaFiscal));

            var result = arrayCte.Concat(arrayNfe).Concat(arrayNfp).ToArray();
            return result;
        }

        /// <summary>
        /// Returns a projection that captures the invoice. The CNPJ, or CPF when no CNPJ exists,
        /// and the IE all come from the recipient, not from the reference. A blank IE becomes
        /// "ISENTO".
        /// </summary>
        private Func<NotaFiscalReferencia, TNFeInfNFeIdeNFref> ObterTagNfpDaReferencia(NotaFiscal notaFiscal)
        {
            return referencia =>
            {
                var refNfp = new TNFeInfNFeIdeNFrefRefNFP
                {
                    AAMM = referencia.DataEmissao.ToString("yyMM"),
                };

                if (!string.IsNullOrEmpty(referencia.CodigoIbgeDaUfEmitente))
                {
                    // Unlike the other builders, this parses the whole IBGE code string instead of
                    // only its first two characters.
                    refNfp.cUF = referencia.CodigoIbgeDaUfEmitente.ParseEnumItem<TCodUfIBGE>("cUF", referencia.ObjType.GetTableNameMaster(), CompanySource.FieldsName.IbgeCode);
                }

                if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Cnpj))
                {
                    refNfp.ItemElementName = ItemChoiceType.CNPJ;
                    refNfp.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
                }
                else
                {
                    refNfp.ItemElementName = ItemChoiceType.CPF;
                    refNfp.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(14);
                }

                refNfp.IE = notaFiscal.Destinatario.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper().NoAccents().NoSpaces();

                if (string.IsNullOrEmpty(refNfp.IE))
                {
                    refNfp.IE = "ISENTO";
                }

                // Only model "4" references reach this projection through GetNFrefList, so mod
                // ends up Item04 there.
                refNfp.mod = referencia.ModeloFiscal == "1" ? TNFeInfNFeIdeNFrefRefNFPMod.Item01 : TNFeInfNFeIdeNFrefRefNFPMod.Item04;

                refNfp.serie = referencia.SerieDocumento.ToString();
                refNfp.nNF = referencia.NumeroDocumento.ToString();

                return new TNFeInfNFeIdeNFref()
                {
                    Item = refNfp,
                    ItemElementName = ItemChoiceType1.refNFP
                };
            };
        }

        /// <summary>
        /// Takes only the first reference whose model is "4" or appears in Consts.Modelo1NfeLista,
        /// and returns null when none matches.
        /// </summary>
        private static TNFeInfNFeIdeNFrefRefNFP GetRefNfp(NotaFiscal notaFiscal)
        {
            var notaReferencia = notaFiscal.NotaReferenciaLista.FirstOrDefault(x => x.ModeloFiscal == "4" || Consts.Modelo1NfeLista.Contains(x.ModeloFiscal));

            return ObterTagDaNotaFiscalDeProdutor(notaFiscal, notaReferencia);
        }

        private static TNFeInfNFeIdeNFrefRefNFP ObterTagDaNotaFiscalDeProdutor(NotaFiscal notaFiscal, NotaFiscalReferencia notaReferencia)
        {
            if (notaReferencia == null)
                return null;

            var refNfp = new TNFeInfNFeIdeNFrefRefNFP();

            if (!string.IsNullOrWhiteSpace(notaReferencia.CodigoIbgeDaUfEmitente))
            {
                // Only the first two characters of the IBGE code are parsed as the UF code.
                refNfp.cUF = notaReferencia.CodigoIbgeDaUfEmitente.Substring(0, 2)
                    .ParseEnumItem<TCodUfIBGE>("cUF", notaFiscal.TableName, CompanySource.FieldsName.IbgeCode);
            }

            refNfp.AAMM = notaReferencia.DataEmissao.ToString("yyMM");

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Cnpj))
            {
                refNfp.ItemElementName = ItemChoiceType.CNPJ;
                refNfp.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                refNfp.ItemElementName = ItemChoiceType.CPF;
                refNfp.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(14);
            }

            refNfp.IE = notaFiscal.Destinatario.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper().NoAccents().NoSpaces();

            if (string.IsNullOrEmpty(refNfp.IE))
            {
                refNfp.IE = "ISENTO";
            }

            refNfp.mod = notaReferencia.ModeloFiscal == "1" ? TNFeInfNFeIdeNFrefRefNFPMod.Item01 : TNFeInfNFeIdeNFrefRefNFPMod.Item04;

            refNfp.serie = notaReferencia.SerieDocumento.ToString();
            refNfp.nNF = notaReferencia.NumeroDocumento.ToString();

            return refNfp;
        }

        /// <summary>
        /// Uses only the first reference, and First throws InvalidOperationException when the list
        /// is empty. The series goes into nECF and the document number into nCOO, with the model
        /// fixed at Item2D.
        /// </summary>
        private static TNFeInfNFeIdeNFrefRefECF GetRefEcf(NotaFiscal notaFiscal)
        {
            var notaReferencia = notaFiscal.NotaReferenciaLista.First();
            var refEcf = new TNFeInfNFeIdeNFrefRefECF
            {
                mod = TNFeInfNFeIdeNFrefRefECFMod.Item2D,
                nECF = notaReferencia.SerieDocumento.ToString(),
                nCOO = notaReferencia.NumeroDocumento.ToString()
            };

            return refEcf;
        }

        /// <summary>
        /// NF-e keys are deduplicated here, but without the 44-character length filter that
        /// GetNFrefList applies. Model "1" and "1/A" references follow, one tag each, in list
        /// order.
        /// </summary>
        private static TNFeInfNFeIdeNFref[] GetRefNf(NotaFiscal notaFiscal)
        {
            var arrayNfe = notaFiscal.NotaReferenciaLista.
                                      Where(c => !c.ChaveAcessoNfe.IsEmpty()).
                                      GroupBy(c => c.ChaveAcessoNfe).
                                      Select(x => new TNFeInfNFeIdeNFref
                                      {
                                          ItemElementName = ItemChoiceType1.refNFe,
                                          Item = x.Key
                                      });

            var arrayNf = notaFiscal.NotaReferenciaLista.
                                      Where(x => x.ModeloFiscal == "1" || x.ModeloFiscal == "1/A").ToList().
                                      Select(modelo => GetRefNfModelo1Ou1A(modelo, notaFiscal));

            var result = arrayNfe.Concat(arrayNf).ToArray();
            return result;
        }

        /// <summary>
        /// When the reference has no issuer CNPJ, the recipient's CNPJ is used. The model is always
        /// written as Item01, including for "1/A" references.
        /// </summary>
        private static TNFeInfNFeIdeNFref GetRefNfModelo1Ou1A(NotaFiscalReferencia notaReferencia, NotaFiscal notaFiscal)
        {
            var refNf = new TNFeInfNFeIdeNFrefRefNF
            {
                AAMM = notaReferencia.DataEmissao.ToString("yyMM"),
                CNPJ = string.IsNullOrWhiteSpace(notaReferencia.CnpjEmitente)
                        ? notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14)
                        : notaReferencia.CnpjEmitente.NoSimbols().MaxLength(14),
                mod = TNFeInfNFeIdeNFrefRefNFMod.Item01,
                serie = notaReferencia.SerieDocumento.ToString(),
                nNF = notaReferencia.NumeroDocumento.ToString()
            };

            if (!string.IsNullOrWhiteSpace(notaReferencia.CodigoIbgeDaUfEmitente))
            {
                refNf.cUF = notaReferencia.CodigoIbgeDaUfEmitente.Substring(0, 2)
                        .ParseEnumItem<TCodUfIBGE>("cUF", notaFiscal.TableName, CompanySource.FieldsName.IbgeCode);
            }

            return new TNFeInfNFeIdeNFref()
            {
                Item = refNf,
                ItemElementName = ItemChoiceType1.refNF
            };
        }
    }
}
