/*
 * Decides the NF-e purpose (finNFe) and the referenced-document list (NFref) of the ide block from
 * the invoice options, and supplies the helpers that build each kind of reference. SetFinNfe runs
 * an if-else chain where the first matching option wins, then applies overrides that can replace
 * the chosen purpose. RemoverNFrefNaoReferenciadoNoXml and AplicarRegraDFeReferenciado prune NFref
 * afterwards, and the latter also clears automatic per-line keys. The email helpers share
 * AddMailCopia, which appends addresses to one comma-separated list in ide.emailCopia.
 */
using InvoiceOne.DI.Models;
using NfeOobj400;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        /// <summary>
        /// Only the first matching branch of the chain runs, so branch order sets precedence. For
        /// example, a model 1/1A reference that is also a rural-producer reference is handled by
        /// the second branch before the complement or plain model 1/1A branches can see it.
        /// Branches that do not assign finNFe leave whatever value ide already had.
        /// </summary>
        private void SetFinNfe(NotaFiscal notaFiscal, Nampula.DI.B1.Administrations.NotaFiscalCFOP cfop, TNFeInfNFeIde ide)
        {
            if (notaFiscal.Opcoes.IsNfeEstornoAvulso)
            {
                ide.finNFe = TFinNFe.Item3;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo1Ou1A && notaFiscal.Opcoes.IsReferenteProdutorRural)
            {
                // The rural-producer case sends exactly one refNFP. If no reference matches,
                // GetRefNfp returns null and the NFref entry carries a null Item.
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;
                var refNfp = GetRefNfp(notaFiscal);
                var nfref = new TNFeInfNFeIdeNFref
                {
                    ItemElementName = ItemChoiceType1.refNFP,
                    Item = refNfp
                };
                ide.NFref = new[] { nfref };
            }
            else if (notaFiscal.Opcoes.IsNfeComplemento && !notaFiscal.Opcoes.IsReferenteModelo1Ou1A)
            {
                ide.finNFe = TFinNFe.Item2;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsNfeAjuste || notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal || notaFiscal.Opcoes.IsNfeAjusteSimbolico)
            {
                ide.finNFe = TFinNFe.Item3;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                // The return below exits early for ICMS differential or transfer. It keeps Item3
                // without NFref and skips the CFOP-purpose, debit/credit and advance-payment steps
                // at the end of the method.
                ide.finNFe = TFinNFe.Item3;
                if (notaFiscal.Opcoes.IsDiferencialIcms || notaFiscal.Opcoes.IsTaxTransf)
                {
                    return;
                }

                ide.finNFe = TFinNFe.Item2;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo4)
            {
                // ObterReferenciaModelo4 also sets finNFe as a side effect: Item4 for returns,
                // Item1 otherwise.
                ide.NFref = ObterReferenciaModelo4(notaFiscal, ide);
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo1Ou1A)
            {
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;
                if (notaFiscal.Opcoes.IsNfeComplemento)
                {
                    ide.finNFe = TFinNFe.Item2;
                }

                ide.NFref = GetRefNf(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferentEcf)
            {
                // The ECF case uses only the first reference in the list, and GetRefEcf throws
                // when the list is empty.
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;
                var refEcf = GetRefEcf(notaFiscal);
                var nfref = new TNFeInfNFeIdeNFref
                {
                    ItemElementName = ItemChoiceType1.refECF,
                    Item = refEcf
                };
                ide.NFref = new[] { nfref };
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
                // In this fallback branch, the CFOP, ressarcimento and chargeback checks each
                // force Item3; when none applies, finNFe is left unchanged.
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

                // Max over the keys serves as a presence test. With a string selector, Max skips
                // nulls and returns null for an empty list, so an empty list, or one whose
                // references carry no keys, builds no NFref here.
                if (!string.IsNullOrWhiteSpace(notaFiscal.NotaReferenciaLista.Max(v => v.ChaveAcessoNfe)) ||
                    !string.IsNullOrWhiteSpace(notaFiscal.NotaReferenciaLista.Max(v => v.ChaveAcessoCte)))
                {
                    ide.NFref = GetNFrefList(notaFiscal);
                }

                // Chargeback rebuilds NFref even when no key passed the check above.
                if (notaFiscal.Opcoes.IsChargeBack)
                {
                    ide.finNFe = TFinNFe.Item3;
                    ide.NFref = GetNFrefList(notaFiscal);
                }
            }

            // The overrides below run after the chain and in this order, so the last applicable
            // one decides finNFe. The debit/credit purpose beats the CFOP-based purpose, which
            // beats the inbound complement rule.
            if ((notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada) && notaFiscal.Opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                ide.finNFe = TFinNFe.Item2;
            }

            if (notaFiscal.DeveInformarFinCfop)
            {
                ide.finNFe = notaFiscal.FinalidadePorCfop.ParseEnumItem<TFinNFe>("finNFE", notaFiscal.TableName, "FinCfop");
            }

            // tpNFDebito is filled only for Item6 and tpNFCredito only for Item5, both judged on
            // the value just parsed from FinalidadeNfe.
            if (notaFiscal.EhDebitoOuCredito)
            {
                ide.finNFe = notaFiscal.FinalidadeNfe.ParseEnumItem<TFinNFe>("finNFE", notaFiscal.TableName, "finNFe");
                if (ide.finNFe == TFinNFe.Item6)
                {
                    ide.tpNFDebito = notaFiscal.TipoDebito;
                }
                    
                if (ide.finNFe == TFinNFe.Item5)
                {
                    ide.tpNFCredito = notaFiscal.TipoCredito;
                }
            }

            // Advance-payment references are copied as their NF-e keys in list order, without
            // deduplication.
            if (notaFiscal.NotaReferenciaAntecipacaoLista.Any())
            {
                ide.gPagAntecipado = notaFiscal.NotaReferenciaAntecipacaoLista.Select(c => c.ChaveAcessoNfe).ToArray();
            }
        }

        /// <summary>
        /// Filters NFref through DeveReferenciarNoXml only when the invoice lists references to
        /// exclude. If every entry is filtered out, NFref becomes null instead of an empty array.
        /// </summary>
        private static void RemoverNFrefNaoReferenciadoNoXml(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (ide.NFref == null || !notaFiscal.ReferenciasNaoReferenciadasNoXml.Any())
                return;

            var referenciasPermitidas = ide.NFref
                .Where(referencia => DeveReferenciarNoXml(notaFiscal, referencia))
                .ToArray();

            ide.NFref = referenciasPermitidas.Any() ? referenciasPermitidas : null;
        }

        /// <summary>
        /// Picks the identifying pair by tag type: string items (NF-e or CT-e keys) are checked by
        /// key, refNF and refNFP by series and number, and refECF by ECF number and COO. Any other
        /// item type is kept.
        /// </summary>
        private static bool DeveReferenciarNoXml(NotaFiscal notaFiscal, TNFeInfNFeIdeNFref referencia)
        {
            switch (referencia.Item)
            {
                case string chave:
                    return notaFiscal.DeveReferenciarChaveNoXml(chave);

                case TNFeInfNFeIdeNFrefRefNF refNf:
                    return notaFiscal.DeveReferenciarDocumentoNoXml(refNf.serie, refNf.nNF);

                case TNFeInfNFeIdeNFrefRefNFP refNfp:
                    return notaFiscal.DeveReferenciarDocumentoNoXml(refNfp.serie, refNfp.nNF);

                case TNFeInfNFeIdeNFrefRefECF refEcf:
                    return notaFiscal.DeveReferenciarDocumentoNoXml(refEcf.nECF, refEcf.nCOO);

                default:
                    return true;
            }
        }

        /// <summary>
        /// Order matters here. Automatic line keys are cleared first when finNFe is not Item4, so
        /// only the keys left on the lines can trigger the removal of NFref in the next call.
        /// </summary>
        private static void AplicarRegraDFeReferenciado(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (ide.finNFe != TFinNFe.Item4)
            {
                LimparDFeReferenciadoAutomatico(notaFiscal);
            }

            RemoverNFrefQuandoInformadoDFeReferenciado(notaFiscal, ide);
        }

        /// <summary>
        /// Mutates the invoice lines, resetting both the key and its automatic flag on every line
        /// marked as automatic.
        /// </summary>
        private static void LimparDFeReferenciadoAutomatico(NotaFiscal notaFiscal)
        {
            foreach (var linha in notaFiscal.Linhas.Where(c => c.ChaveAcessoReferenciaAutomatica))
            {
                linha.ChaveAcessoReferencia = string.Empty;
                linha.ChaveAcessoReferenciaAutomatica = false;
            }
        }

        /// <summary>
        /// A single line with a referenced access key drops the whole NFref list, not just matching
        /// entries.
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

        private TNFeInfNFeIdeNFref[] ObterReferenciaModelo4(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? TFinNFe.Item4 : TFinNFe.Item1;
            return GetNFrefList(notaFiscal);
        }

        /// <summary>
        /// Concatenates three groups in fixed order: CT-e keys (held in the variable named nfe),
        /// NF-e keys (held in the variable named cte), then model 4 producer notes. GroupBy
        /// deduplicates the key groups, and NF-e keys must be exactly 44 characters long. Model 4
        /// entries are not deduplicated.
        /// </summary>
        private TNFeInfNFeIdeNFref[] GetNFrefList(NotaFiscal notaFiscal)
        {
            IEnumerable<TNFeInfNFeIdeNFref> nfe = notaFiscal.NotaReferenciaLista.Where(c => !c.ChaveAcessoCte.IsEmpty()).GroupBy(c => c.ChaveAcessoCte)
                .Select(x => new TNFeInfNFeIdeNFref
                {
                    ItemElementName = ItemChoiceType1.refCTe,
                    Item = x.Key
                });

            IEnumerable<TNFeInfNFeIdeNFref> cte = notaFiscal.NotaReferenciaLista.Where(c => !c.ChaveAcessoNfe.IsEmpty() && c.ChaveAcessoNfe.Length == 44).GroupBy(c => c.ChaveAcessoNfe)
                .Select(x => new TNFeInfNFeIdeNFref
                {
                    ItemElementName = ItemChoiceType1.refNFe,
                    Item = x.Key
                });

            // Only references with ModeloFiscal "4" reach the mapping function, so its model "1"
            // branch is not taken from here and mod ends up Item04.
            var modelo4 = notaFiscal.NotaReferenciaLista.Where(x => 
                    x.ModeloFiscal == "4")
                .Select(this.ObterTagNfpDaReferencia(notaFiscal));

            var nfRefLista = nfe.Concat(cte).Concat(modelo4);

            return nfRefLista.ToArray();
        }

        /// <summary>
        /// Returns a mapping function so the Select above can apply the invoice's recipient data to
        /// every reference. AAMM is the two-digit year followed by the two-digit month of the issue
        /// date. The recipient CNPJ is preferred, and the CPF is used when the CNPJ is empty.
        /// </summary>
        private Func<NotaFiscalReferencia, TNFeInfNFeIdeNFref> ObterTagNfpDaReferencia(NotaFiscal notaFiscal)
        {
            return referencia =>
            {
                var nfRefNfp = new TNFeInfNFeIdeNFrefRefNFP
                    { AAMM = referencia.DataEmissao.ToString("yyMM") };

                if (!string.IsNullOrEmpty(referencia.CodigoIbgeDaUfEmitente))
                {
                    nfRefNfp.cUF = referencia.CodigoIbgeDaUfEmitente.ParseEnumItem<TCodUfIBGE>("cUF",
                        Nampula.DI.B1.Documents.DocumentObjectType.GetTableNameMaster(referencia.ObjType),
                        InvoiceOne.DI.Companies.CompanySource.FieldsName.IbgeCode);
                }

                if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Cnpj))
                {
                    nfRefNfp.ItemElementName = ItemChoiceType.CNPJ;
                    nfRefNfp.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
                }
                else
                {
                    nfRefNfp.ItemElementName = ItemChoiceType.CPF;
                    nfRefNfp.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(14);
                }

                // The state registration is cleaned and uppercased; an empty result is replaced
                // with the literal ISENTO.
                nfRefNfp.IE = notaFiscal.Destinatario.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper().NoAccents()
                    .NoSpaces();

                if (string.IsNullOrEmpty(nfRefNfp.IE))
                {
                    nfRefNfp.IE = "ISENTO";
                }

                nfRefNfp.mod = referencia.ModeloFiscal == "1"
                    ? TNFeInfNFeIdeNFrefRefNFPMod.Item01
                    : TNFeInfNFeIdeNFrefRefNFPMod.Item04;

                nfRefNfp.serie = referencia.SerieDocumento.ToString();
                nfRefNfp.nNF = referencia.NumeroDocumento.ToString();

                return new TNFeInfNFeIdeNFref { Item = nfRefNfp, ItemElementName = ItemChoiceType1.refNFP };
            };
        }

        /// <summary>
        /// Takes the first reference of model 4 or of a model in Modelo1NfeLista, and returns null
        /// when none exists.
        /// </summary>
        private static TNFeInfNFeIdeNFrefRefNFP GetRefNfp(NotaFiscal notaFiscal)
        {
            var notaReferencia =
                notaFiscal.NotaReferenciaLista.FirstOrDefault(x => 
                    x.ModeloFiscal == "4" || 
                    InvoiceOne.DI.Models.Consts.Modelo1NfeLista.Contains(x.ModeloFiscal));

            return ObterTagDaNotaFiscalDeProdutor(notaFiscal, notaReferencia);
        }

        private static TNFeInfNFeIdeNFrefRefNFP ObterTagDaNotaFiscalDeProdutor(NotaFiscal notaFiscal, NotaFiscalReferencia notaReferencia)
        {
            if (notaReferencia == null)
                return null;

            var refNFP = new TNFeInfNFeIdeNFrefRefNFP();
            if (!string.IsNullOrWhiteSpace(notaReferencia.CodigoIbgeDaUfEmitente))
            {
                // Only the first two characters of the IBGE code are parsed, so a non-blank code
                // shorter than two characters makes Substring throw.
                refNFP.cUF = notaReferencia.CodigoIbgeDaUfEmitente.Substring(0, 2).ParseEnumItem<TCodUfIBGE>("cUF",
                    notaFiscal.TableName,
                    InvoiceOne.DI.Companies.CompanySource.FieldsName.IbgeCode);
            }

            refNFP.AAMM = notaReferencia.DataEmissao.ToString("yyMM");

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Cnpj))
            {
                refNFP.ItemElementName = ItemChoiceType.CNPJ;
                refNFP.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                refNFP.ItemElementName = ItemChoiceType.CPF;
                refNFP.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(14);
            }

            refNFP.IE = notaFiscal.Destinatario.FiscalIds.InscricaoEstadual
                .NoSimbols().MaxLength(14)
                .ToUpper().NoAccents().NoSpaces();

            if (string.IsNullOrEmpty(refNFP.IE))
            {
                refNFP.IE = "ISENTO";
            }

            // Model "1" maps to Item01; any other model string maps to Item04.
            refNFP.mod = notaReferencia.ModeloFiscal == "1"
                ? TNFeInfNFeIdeNFrefRefNFPMod.Item01
                : TNFeInfNFeIdeNFrefRefNFPMod.Item04;

            refNFP.serie = notaReferencia.SerieDocumento.ToString();
            refNFP.nNF = notaReferencia.NumeroDocumento.ToString();

            return refNFP;
        }

        /// <summary>
        /// Uses the first reference only: its series becomes the ECF number and its document number
        /// the COO, with mod fixed to Item2D. First throws InvalidOperationException on an empty
        /// list.
        /// </summary>
        private static TNFeInfNFeIdeNFrefRefECF GetRefEcf(NotaFiscal notaFiscal)
        {
            var notaReferencia = notaFiscal.NotaReferenciaLista.First();
            return new TNFeInfNFeIdeNFrefRefECF
            {
                mod = TNFeInfNFeIdeNFrefRefECFMod.Item2D,
                nECF = notaReferencia.SerieDocumento.ToString(),
                nCOO = notaReferencia.NumeroDocumento.ToString()
            };
        }

        /// <summary>
        /// Unlike GetNFrefList, NF-e keys here are deduplicated but not length-checked. References
        /// of model "1" or "1/A" become refNF entries placed after the keys.
        /// </summary>
        private static TNFeInfNFeIdeNFref[] GetRefNf(NotaFiscal notaFiscal)
        {
            IEnumerable<TNFeInfNFeIdeNFref> nfe = notaFiscal.NotaReferenciaLista.Where(c => !c.ChaveAcessoNfe.IsEmpty()).GroupBy(c => c.ChaveAcessoNfe)
                .Select(x => new TNFeInfNFeIdeNFref
                {
                    ItemElementName = ItemChoiceType1.refNFe,
                    Item = x.Key
                });

            var modelo1 = notaFiscal.NotaReferenciaLista.Where(x =>
                    x.ModeloFiscal == "1" ||
                    x.ModeloFiscal == "1/A")
                .ToList();

            var refModelo = modelo1.Select(modelo => GetRefNfModelo1Ou1A(modelo, notaFiscal));
            var lista = nfe.Concat(refModelo);
            return lista.ToArray();
        }

        /// <summary>
        /// When the reference has no issuer CNPJ, the recipient's CNPJ is used instead; mod is
        /// Item01 whatever the reference model.
        /// </summary>
        private static TNFeInfNFeIdeNFref GetRefNfModelo1Ou1A(NotaFiscalReferencia notaReferencia, NotaFiscal notaFiscal)
        {
            var refNF = new TNFeInfNFeIdeNFrefRefNF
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
                refNF.cUF = notaReferencia.CodigoIbgeDaUfEmitente.Substring(0, 2).ParseEnumItem<TCodUfIBGE>("cUF",
                    notaFiscal.TableName, InvoiceOne.DI.Companies.CompanySource.FieldsName.IbgeCode);
            }

            return new TNFeInfNFeIdeNFref { Item = refNF, ItemElementName = ItemChoiceType1.refNF };
        }

        private void SetEmitenteEmailCopyIfExists(TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            AddEmailCopyIfExists(ide, notaFiscal.EmailCopiaParaEmitente);
        }

        /// <summary>
        /// Sales emails are deduplicated with Distinct before appending; contact and carrier emails
        /// are not.
        /// </summary>
        private void SetSalesEmailCopyIfExists(TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            foreach (string vendedorEmail in notaFiscal.ListaEmailsVendedores.Distinct())
            {
                AddEmailCopyIfExists(ide, vendedorEmail);
            }
        }

        private void SetContactEmailCopiaIfExists(TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            foreach (PartnerContact contato in notaFiscal.Destinatario.Contatos)
            {
                AddEmailCopyIfExists(ide, contato.EMail);
            }
        }

        private void SetCarrierEmailCopiaIfExists(TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            if (notaFiscal.Transportadora != null)
            {
                AddEmailCopyIfExists(ide, notaFiscal.Transportadora.Email);
            }
        }

        /// <summary>
        /// Null or empty addresses are skipped, so no empty entry or stray comma is added.
        /// </summary>
        private void AddEmailCopyIfExists(TNFeInfNFeIde ide, string pEmail)
        {
            if (string.IsNullOrEmpty(pEmail))
            {
                return;
            }

            AddMailCopia(ide, pEmail);
        }
        /// <summary>
        /// Creates emailCopia on first use and joins addresses with commas: appending A and then B
        /// yields "A,B". Nothing here removes duplicates.
        /// </summary>
        private static void AddMailCopia(TNFeInfNFeIde ide, string eMail)
        {
            if (ide.emailCopia == null)
                ide.emailCopia = new TEmailCopia();

            if (!string.IsNullOrEmpty(ide.emailCopia.listaEmails))
                ide.emailCopia.listaEmails += ",";

            ide.emailCopia.listaEmails += eMail;
        }
    }
}
