/*
 * Builds the emitter (emit) and identification (ide) groups of an NF-e or NFC-e from the
 * NotaFiscal model. GetEmit copies the emitter's fiscal ids and address, stripping symbols,
 * accents and spaces and cutting each text to a fixed length. GetIde picks the operation
 * description, model, dates, destination, presence and emission flags, then calls helpers for
 * finality, referenced documents, confidential referenced keys, final-consumer and presence
 * indicators, and the government purchase group. Coded values go through ParseEnumItem or
 * ParseEnum, which are given the tag, table and field names along with the value. Several ide
 * fields are written more than once, so the order of steps decides the final value.
 */
using System;
using System.Globalization;
using System.Linq;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1.Administrations;
using Nfe_400_RTrib;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Fills the emitter group. Text fields are cleaned first and truncated last, so the length
        /// limits apply to the cleaned value.
        /// </summary>
        private TNFeInfNFeEmit GetEmit(InvoiceOne.DI.Models.NotaFiscal notafiscal)
        {
            // PessoaFisica picks both the choice element and the value: an 11-character CPF or a
            // 14-character CNPJ, with symbols removed before truncation.
            var emit = new TNFeInfNFeEmit
            {
                ItemElementName = notafiscal.Emitente.PessoaFisica ? ItemChoiceType2.CPF : ItemChoiceType2.CNPJ,
                Item = notafiscal.Emitente.PessoaFisica
                    ? notafiscal.Emitente.FiscalIds.Cpf.NoSimbols().MaxLength(11)
                    : notafiscal.Emitente.FiscalIds.Cnpj.NoSimbols().MaxLength(14),
                xNome = notafiscal.Emitente.RazaoSocial.MaxLength(60).SafeTrim(),
                xFant = notafiscal.Emitente.NomeFantasia.NoAccents().NoSimbols().MaxLength(60)
                    .SafeTrim(),
                CRT = notafiscal.Emitente.FiscalIds.CodigoRegimeTributario.To<int>().ParseEnumItem<TNFeInfNFeEmitCRT>(
                    "CRT", notafiscal.TableName, InvoiceOne.DI.Settings.SettingCompany.FieldsName.TaxRegimeId), //1- SN / 2 - SN, Excesso / 3 - Normal
            };

            // ISUFEmit is set only when the emitter has a Suframa registration. Otherwise it stays
            // null.
            if (notafiscal.Emitente.FiscalIds.TemSuframa())
            {
                emit.ISUFEmit = notafiscal.Emitente.FiscalIds.Suframa.NoSimbols().NoSpaces().MaxLength(9);
            }

            emit.IE = notafiscal.Emitente.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper().NoAccents()
                .NoSpaces();

            // Municipal registration and CNAE are filled only for a conjugated NF-e or when the
            // IsStateIsDf option is set.
            if (notafiscal.Opcoes.IsNfeConjugada || notafiscal.Opcoes.IsStateIsDf)
            {
                emit.IM = notafiscal.Emitente.FiscalIds.InscricaoMunicipal.NoSimbols().NoAccents()
                    .MaxLength(15);

                emit.CNAE = notafiscal.Emitente.FiscalIds.Cnae.NoSimbols().NoAccents().MaxLength(7);
            }

            var ie = notafiscal.Emitente.FiscalIds.InscricaoEstatualST;
            // IEST is set only for a non-empty ST registration, so a missing one leaves the
            // element unset.
            if (!string.IsNullOrEmpty(ie))
            {
                emit.IEST = ie.NoSimbols().MaxLength(14).ToUpper().NoAccents().NoSpaces();
            }

            emit.enderEmit = new TEnderEmi();

            emit.enderEmit.CEP = notafiscal.Emitente.Endereco.ZipCode.NoSimbols().MaxLength(8);

            emit.enderEmit.UF = notafiscal.Emitente.Endereco.State.ParseEnum<TUfEmi>(
                "enderEmit.UF", notafiscal.TableName, CompanySource.FieldsName.State);

            // The country code is parsed from BacenCountry. cPaisSpecified is then forced to true,
            // because serializer-generated classes like this one write an optional value element
            // only when its Specified flag is set.
            emit.enderEmit.cPais = notafiscal.Emitente.Endereco.BacenCountry.ParseEnumItem<TEnderEmiCPais>("enderEmit.cPais",
                    notafiscal.TableName, CompanySource.FieldsName.State);

            emit.enderEmit.cPaisSpecified = true;

            // Area code and number are cleaned separately, joined, and cut to 14 characters. For
            // example, "(11)" and "3333-4444" become "1133334444".
            emit.enderEmit.fone = (notafiscal.Emitente.DddTelefone.NoSpaces().NoSimbols() +
                                   notafiscal.Emitente.Telefone.NoSpaces().NoSimbols())
                .MaxLength(14).SafeTrim();

            emit.enderEmit.nro = notafiscal.Emitente.Endereco.StreetNo.MaxLength(60).SafeTrim();

            emit.enderEmit.xBairro = notafiscal.Emitente.Endereco.Block.NoAccents().NoSimbols()
                .MaxLength(60).SafeTrim();

            // The complement is assigned only when something remains after cleaning and trimming,
            // so a blank building field produces no xCpl.
            string xCpl = notafiscal.Emitente.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
            if (!string.IsNullOrEmpty(xCpl))
            {
                emit.enderEmit.xCpl = xCpl;
            }

            // The street goes through FormatarXLgrEmitente, which honours the setting that keeps
            // special characters.
            emit.enderEmit.xLgr = FormatarXLgrEmitente(notafiscal.Emitente.Endereco.Street);

            emit.enderEmit.cMun = notafiscal.Emitente.Endereco.IbgeCode.NoSimbols().MaxLength(7).SafeTrim();

            emit.enderEmit.xMun =
                notafiscal.Emitente.Endereco.CountyName.NoAccents().NoSimbols().MaxLength(60).SafeTrim();

            // The country name is always the fixed BRASIL value, whatever BacenCountry holds, and
            // its Specified flag is set so it gets written.
            emit.enderEmit.xPais = TEnderEmiXPais.BRASIL;
            emit.enderEmit.xPaisSpecified = true;

            return emit;
        }

        /// <summary>
        /// Null or empty streets come back unchanged. When the setting to keep special characters
        /// is on, text is only truncated to 60 characters and trimmed; otherwise accents are
        /// removed first. A null _setting counts as off.
        /// </summary>
        private string FormatarXLgr(string logradouro)
        {
            if (string.IsNullOrEmpty(logradouro))
                return logradouro;

            bool manterCaracteresEspeciais = _setting != null && _setting.ManterCaracteresEspeciaisLogradouroXml;

            if (manterCaracteresEspeciais)
            {
                return logradouro.MaxLength(60).SafeTrim();
            }

            return logradouro.NoAccents().MaxLength(60).SafeTrim();
        }

        /// <summary>
        /// Same as FormatarXLgr, except that without the keep-characters setting it also strips
        /// symbols, not only accents.
        /// </summary>
        private string FormatarXLgrEmitente(string logradouro)
        {
            if (string.IsNullOrEmpty(logradouro))
                return logradouro;

            bool manterCaracteresEspeciais = _setting != null && _setting.ManterCaracteresEspeciaisLogradouroXml;

            if (manterCaracteresEspeciais)
            {
                return logradouro.MaxLength(60).SafeTrim();
            }

            return logradouro.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
        }

        /// <summary>
        /// Fills the identification group. Its helpers read and overwrite fields already set on
        /// ide, so reordering the steps changes the output.
        /// </summary>
        private TNFeInfNFeIde GetIde(InvoiceOne.DI.Models.NotaFiscal notaFiscal, Process process)
        {
            var ide = new TNFeInfNFeIde();

            // The state code is the first two characters of the municipality IBGE code; "1234567"
            // gives "12". A code shorter than two characters makes Substring throw.
            ide.cUF = notaFiscal.CodigoIbge.Substring(0, 2)
                .ParseEnumItem<TCodUfIBGE>("cUF", notaFiscal.TableName, CompanySource.FieldsName.IbgeCode);

            NotaFiscalCFOP cfop = new NotaFiscalCFOP();

            // For reversals, chargebacks, adjustments, ST refunds, complements, manual operation
            // descriptions and tax complement or transfer documents, natOp comes straight from the
            // typed NatOp text.
            if (notaFiscal.Opcoes.IsNfeEstornoAvulso || notaFiscal.Opcoes.IsChargeBack ||
                notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal
                || (notaFiscal.Opcoes.IsRessarcimentoIcmsSt && !notaFiscal.Opcoes.IsDescUtilizacaoNatOp)
                || (notaFiscal.Opcoes.IsDescUtilizacaoNatOp || notaFiscal.Opcoes.ConsiderarNatOperacaoManual ||
                    notaFiscal.Opcoes.IsNfeComplemento)
                || notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                ide.natOp = notaFiscal.NatOp.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
            }
            else
            {
                cfop = notaFiscal.Linhas
                           .GroupBy(l => new { l.Cfop })
                           .Select(lCfop => new {Cfop = lCfop.Key.Cfop, Total = lCfop.Sum(c => (c.ValorProduto - c.ValorDesconto))})
                           .OrderByDescending(i => i.Total).FirstOrDefault()?.Cfop ?? new NotaFiscalCFOP();

                ide.natOp = cfop.Descrip.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
            }

            ide.mod = notaFiscal.Opcoes.IsNfce ? TMod.Item65 : TMod.Item55;
            ide.serie = notaFiscal.Serie.MaxLength(3);
            ide.nNF = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture).MaxLength(9);
            ide.cMunFG = notaFiscal.CodigoIbge;

            // SetRefSigilo reads ide.finNFe and ide.NFref, so it runs after the preceding calls
            // that work on ide.
            SetFinNfe(notaFiscal, cfop, ide);
            RemoverNFrefNaoReferenciadoNoXml(notaFiscal, ide);
            AplicarRegraDFeReferenciado(notaFiscal, ide);
            SetRefSigilo(notaFiscal, ide);

            // The emission date source depends on the model just chosen: the NFC-e date for model
            // 65, the NF-e date otherwise.
            DateTime dhEmi = ide.mod == TMod.Item65 ? notaFiscal.DataEmissaoNfce : notaFiscal.DataEmissaoNfe;

            // Efetua a formatação da data considerando os parâmetros de fuso horário
            ide.dhEmi = _formatarDeFusoHorario.ObterFormatoW3C(dhEmi, notaFiscal.FusoHorarioPersonalizado,
                notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);
            
            if (notaFiscal.Opcoes.IsNfce && notaFiscal.Opcoes.NaoEnviarDataNfce)
            {
                ide.dhEmi = null;
            }

            // While EPEC reconciliation is pending, the stored EPEC emission timestamp replaces
            // the computed one when it is present.
            if (process.StatusEpecIdEnum == StatusEpecEnum.PendenteDeConciliacaoEPEC &&
                !string.IsNullOrEmpty(notaFiscal.DhEmissaoEpec))
            {
                ide.dhEmi = notaFiscal.DhEmissaoEpec;
            }

            // This block runs after the EPEC step, so for an NFC-e with the no-date option it
            // decides dhEmi last. Sefaz and CloudFiori providers get the database server time in
            // W3C format; any other provider gets no dhEmi.
            if (notaFiscal.Opcoes.IsNfce && notaFiscal.Opcoes.NaoEnviarDataNfce)
            {
                if (notaFiscal.ProvedorSefazIdEnum == ProvedorSefazEnum.Sefaz ||
                    notaFiscal.ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori)
                {
                    var serverDate = DataBaseAdapter.GetServerDate();

                    ide.dhEmi = _formatarDeFusoHorario.ObterFormatoW3C(serverDate, notaFiscal.FusoHorarioPersonalizado,
                        notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);
                }
                else
                {
                    ide.dhEmi = null;
                }
            }

            // The exit/entry date is written only for model "55" with the option enabled. When the
            // exit time was informed, the date is formatted with the personalised and
            // daylight-saving flags passed as false.
            if (notaFiscal.Opcoes.CreateDateOutTag && notaFiscal.ModeloFiscal == "55")
            {
                if (!notaFiscal.Opcoes.NaoFoiInformadoHorarioSaida)
                {
                    ide.dhSaiEnt = _formatarDeFusoHorario.ObterFormatoW3C(notaFiscal.DataManualSaida, false,
                        notaFiscal.FusoHorarioId, false, false);
                }
                else
                {
                    ide.dhSaiEnt = _formatarDeFusoHorario.ObterFormatoW3C(notaFiscal.DataManualSaida,
                        notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao,
                        notaFiscal.DataHoraUsuarilLogado);
                }
            }

            // Delivery dates at or before year 1900 are ignored, and NFC-e never carries
            // dPrevEntrega. The value is written as yyyy-MM-dd.
            if (notaFiscal.DataEntrega > DateTime.MinValue)
            {
                if (notaFiscal.DataEntrega.Year > 1900 && !notaFiscal.Opcoes.IsNfce)
                {
                    ide.dPrevEntrega = notaFiscal.DataEntrega.ToString("yyyy-MM-dd");
                }
            }

            // Only Entrada documents become input (Item0). Every other type is output (Item1).
            ide.tpNF = notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada ? TNFeInfNFeIdeTpNF.Item0 : TNFeInfNFeIdeTpNF.Item1;

            // A non-zero DestinoOperacao wins: 1 maps to Item1, 2 to Item2, and any other non-zero
            // value to Item3. When it is zero, the destination is derived instead: recipient state
            // "EX" gives Item3, equal states give Item1, different states give Item2.
            if (notaFiscal.DestinoOperacao != 0)
            {
                if (notaFiscal.DestinoOperacao == 1)
                {
                    ide.idDest = TNFeInfNFeIdeIdDest.Item1;
                }
                else if (notaFiscal.DestinoOperacao == 2)
                {
                    ide.idDest = TNFeInfNFeIdeIdDest.Item2;
                }
                else
                {
                    ide.idDest = TNFeInfNFeIdeIdDest.Item3;
                }
            }
            else if (notaFiscal.Destinatario.Endereco.State == "EX")
            {
                ide.idDest = TNFeInfNFeIdeIdDest.Item3;
            }
            else if (notaFiscal.Emitente.Endereco.State == notaFiscal.Destinatario.Endereco.State)
            {
                ide.idDest = TNFeInfNFeIdeIdDest.Item1;
            }
            else
            {
                ide.idDest = TNFeInfNFeIdeIdDest.Item2;
            }

            // Any earlier destination is overridden to Item1 for a non-contributor consumer in an
            // in-person sale with an internal CFOP.
            if (notaFiscal.Destinatario.FiscalIds.IsConsumidor() &&
                notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum == IndicadorIeEnum.NaoContribuiente
                && notaFiscal.IsIndPresPresencial()
                && notaFiscal.IsCfopInterno())
            {
                ide.idDest = TNFeInfNFeIdeIdDest.Item1;
            }

            // NFC-e uses print type Item4, and every other document uses Item1.
            ide.tpImp = notaFiscal.Opcoes.IsNfce ? TNFeInfNFeIdeTpImp.Item4 : TNFeInfNFeIdeTpImp.Item1;
            ide.tpEmis = GetTipoEmissao(notaFiscal);

            // The environment value is parsed against the company settings table, not the invoice
            // table.
            ide.tpAmb = notaFiscal.Enviroment.To<int>().ParseEnumItem<TAmb>("tpAmb",
                InvoiceOne.DI.Settings.SettingCompany.Definition.TableName,
                InvoiceOne.DI.Settings.SettingCompany.FieldsName.EnviromentId);

            SetIndFinalIndPres(notaFiscal, ide);

            // Contingency emission adds the contingency timestamp, in the same time-zone format as
            // dhEmi, and its justification.
            if (notaFiscal.Opcoes.IsContingencia)
            {
                ide.dhCont = _formatarDeFusoHorario.ObterFormatoW3C(notaFiscal.DataHoraContingencia,
                    notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao,
                    notaFiscal.DataHoraUsuarilLogado);

                ide.xJust = notaFiscal.JustificativaContingencia;
            }

            PreencherGrupoDeCompraGovernamental(notaFiscal, ide);

            return ide;
        }

        /// <summary>
        /// Does nothing when there is no government entity type. Otherwise it builds gCompraGov
        /// from the entity type, reduction, operation type and previous DFe keys.
        /// </summary>
        private static void PreencherGrupoDeCompraGovernamental(InvoiceOne.DI.Models.NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (notaFiscal.TipoEnteGovernamental == TipoEnteGovernamentalEnum.Nenhum)
                return;

            // pRedutor is the highest government rate reduction across lines, formatted with two
            // decimals. Lines without CBS give null and the null-aware Max skips them.
            var compraGov = new TCompraGov
            {
                tpEnteGov = notaFiscal.TipoEnteGovernamental.To<int>().ParseEnumItem<TEnteGov>(),
                pRedutor = notaFiscal.Linhas.Max(c => c.CBS?.ReducaoAliquotaGoverno)?.ParseToString(2),
                tpOperGov = ObterTipoDeOperacaoGovernamental(notaFiscal.TipoOperacaoGovernamental),
                refDFeAnt = ObterChavesDoDFeAnterior(notaFiscal),
            };

            ide.gCompraGov = compraGov;
        }

        /// <summary>
        /// Maps the three known operation types to Item1, Item2 and Item3. Any other value falls
        /// back to Item0.
        /// </summary>
        private static TOperCompraGov ObterTipoDeOperacaoGovernamental(TipoOperacaoGovernamentalEnum tipoOperacao)
        {
            switch (tipoOperacao)
            {
                case TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoRealizado:
                    return TOperCompraGov.Item1;
                case TipoOperacaoGovernamentalEnum.FornecimentoComPagamentoRealizado:
                    return TOperCompraGov.Item2;
                case TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoPosterior:
                    return TOperCompraGov.Item3;
                default:
                    return TOperCompraGov.Item0;
            }
        }

        /// <summary>
        /// Previous DFe keys are returned only for the two operation types whose names say the
        /// supply or payment was already made. In every other case, and when the list is null or
        /// empty, it returns null instead of an empty array.
        /// </summary>
        private static string[] ObterChavesDoDFeAnterior(InvoiceOne.DI.Models.NotaFiscal notaFiscal)
        {
            var naoTemChaveDFe = notaFiscal.TipoOperacaoGovernamental !=
                                     TipoOperacaoGovernamentalEnum.RecebimentoDoPagamentoComFornecimentoRealizado &&
                                 notaFiscal.TipoOperacaoGovernamental !=
                                     TipoOperacaoGovernamentalEnum.FornecimentoComPagamentoRealizado;

            if (naoTemChaveDFe)
                return null;

            var chavesDFeAnterior = notaFiscal.ChavesDFeAnteriorCompraGov;

            if (chavesDFeAnterior == null || !chavesDFeAnterior.Any())
                return null;

            return chavesDFeAnterior.ToArray();
        }

        /// <summary>
        /// Runs only when confidential referencing is on, finNFe is Item1 and references exist. It
        /// rewrites each model-55 referenced key in place and switches its element name to
        /// refNFeSig.
        /// </summary>
        private void SetRefSigilo(InvoiceOne.DI.Models.NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (!notaFiscal.Opcoes.ReferenciaComSigilo || ide.finNFe != TFinNFe.Item1 || ide?.NFref == null)
                return;

            foreach (var nota in ide?.NFref)
            {
                if (nota.Item is string chaveNfe && ModeloNfe(chaveNfe))
                {
                    nota.Item = ObterChaveComSigilo(chaveNfe);
                    nota.ItemElementName = ItemChoiceType1.refNFeSig;
                }
            }
        }

        /// <summary>
        /// True when the two characters starting at index 20 of the key are "55".
        /// </summary>
        private bool ModeloNfe(string chaveNfe)
        {
            return ObterItemDaChave(chaveNfe, 20, 2) == "55";
        }

        /// <summary>
        /// Empty input gives an empty string. Otherwise the eight characters starting at index 35
        /// are located and replaced with "00000000" through string.Replace.
        /// </summary>
        private string ObterChaveComSigilo(string chaveNfe)
        {
            if (string.IsNullOrEmpty(chaveNfe))
                return string.Empty;

            var cpfCnpj = ObterItemDaChave(chaveNfe, 35, 8);

            return chaveNfe.Replace(cpfCnpj, "00000000");
        }
        /// <summary>
        /// The third argument is a length, not an end index. Keys that are null, empty or shorter
        /// than 44 characters are returned whole instead of sliced.
        /// </summary>
        private string ObterItemDaChave(string chaveNfe, int inicio, int fim)
        {
            if (string.IsNullOrEmpty(chaveNfe) || chaveNfe.Length < 44)
                return chaveNfe;

            if(!string.IsNullOrEmpty(chaveNfe))
                return chaveNfe.Substring(inicio, fim).To<string>();

            return string.Empty;
        }

        /// <summary>
        /// Complement, adjustment and tax complement or transfer documents get indPres Item0 and
        /// indFinal from the consumer flag. NFC-e and consumer recipients get Item1 for both, and
        /// all other documents get Item0 for both.
        /// </summary>
        private static void SetIndFinalIndPres(InvoiceOne.DI.Models.NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            if (notaFiscal.Opcoes.IsNfeComplemento)
            {
                ide.indPres = TNFeInfNFeIdeIndPres.Item0;
                ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor()
                    ? TNFeInfNFeIdeIndFinal.Item1
                    : TNFeInfNFeIdeIndFinal.Item0;
            }
            else if (notaFiscal.Opcoes.IsNfeAjuste)
            {
                ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor()
                    ? TNFeInfNFeIdeIndFinal.Item1
                    : TNFeInfNFeIdeIndFinal.Item0;
                ide.indPres = TNFeInfNFeIdeIndPres.Item0;
            }
            else if (notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor()
                    ? TNFeInfNFeIdeIndFinal.Item1
                    : TNFeInfNFeIdeIndFinal.Item0;
                ide.indPres = TNFeInfNFeIdeIndPres.Item0;
            }
            else if (notaFiscal.Opcoes.IsNfce || notaFiscal.Destinatario.FiscalIds.IsConsumidor())
            {
                ide.indFinal = TNFeInfNFeIdeIndFinal.Item1;
                ide.indPres = TNFeInfNFeIdeIndPres.Item1;
            }
            else
            {
                ide.indFinal = TNFeInfNFeIdeIndFinal.Item0;
                ide.indPres = TNFeInfNFeIdeIndPres.Item0;
            }


            // A non-empty IndPres on the invoice overrides the presence value chosen above.
            if (!string.IsNullOrEmpty(notaFiscal.IndPres))
            {
                ide.indPres = notaFiscal.IndPres.ParseEnumItem<TNFeInfNFeIdeIndPres>(
                    "indPres", notaFiscal.TableName, "U_TX_IndPres");
            }

            // The intermediary indicator applies only with the DeveConsiderarNt2020006 option and
            // a presence other than Item0. An empty or "-1" IndIntermediador leaves it
            // unspecified; any other value is parsed and marked specified.
            if (notaFiscal.Opcoes.DeveConsiderarNt2020006 && ide.indPres != TNFeInfNFeIdeIndPres.Item0)
            {
                if (string.IsNullOrEmpty(notaFiscal.IndIntermediador) || notaFiscal.IndIntermediador == "-1")
                {
                    ide.indIntermedSpecified = false;
                    ide.indIntermed = TNFeInfNFeIdeIndIntermed.Item0;
                }
                else
                {
                    ide.indIntermedSpecified = true;
                    ide.indIntermed = notaFiscal.IndIntermediador.ParseEnumItem<TNFeInfNFeIdeIndIntermed>("indIntermed",
                        notaFiscal.TableName, "U_TX_IndInter");
                }
            }
            else
            {
                ide.indIntermedSpecified = false;
                ide.indIntermed = TNFeInfNFeIdeIndIntermed.Item0;
            }
        }
    }
}
