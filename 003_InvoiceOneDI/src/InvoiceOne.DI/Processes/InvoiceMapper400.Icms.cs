/*
 * Builds the ICMS group of one NF-e 4.00 item from a NotaFiscalLinha. Each CST has its own method,
 * which creates the matching NfeOobj400 object, copies values from the line's tax records
 * formatted by ParseToString, and returns it. All of them share GetDetImpostoIcmsOrig for the
 * origin, and the taxed variants use GetDetImpostoIcmsmodBC or GetDetImpostoIcmsmodBcSt to pick
 * the base modality. They also read class state set elsewhere (_setting, _opcoes, _tipoNf,
 * _decimalForTotal and _notaFiscal). The CST 60 path writes back to the line, replacing some of
 * its tax records with empty ones, so anything that reads those records afterwards sees the
 * emptied values.
 */
namespace InvoiceOne.DI.Processes
{
    using Models;
    using TaxOne.Tipos;
    using Settings;
    using Nampula.DI.B1.Documents;
    using Nampula.DI.B1.Counties;

    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        private object GetDetImpostoIcms60(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            // Lines flagged IcmsStComb are built entirely by GetDetImpostoCombIcms60, so none of
            // the steps below run for them, including the resets of the line's tax records.
            if (linha.IcmsStComb)
            {
                return GetDetImpostoCombIcms60(linha, opcoes);
            }
            var icms60 = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMS60();
            icms60.orig = GetDetImpostoIcmsOrig(linha);
            icms60.CST = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS60CST.Item60;
            // The retained substitution base, value and rate come from IcmsRetidoSt and are
            // written on every non-IcmsStComb path, even when they are zero.
            icms60.vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString(2);
            icms60.vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString(2);
            icms60.pST = linha.IcmsRetidoSt.Aliquota.ParseToString(2);
            // The retained FCP fields are set only when that record has tax; otherwise they stay
            // unset.
            if (linha.ICMSFCombatePobrezaRetidoSt.TemImposto)
            {
                icms60.vBCFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.BaseCalculo.ParseToString(2);
                icms60.pFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.Aliquota.ParseToString(2);
                icms60.vFCPSTRet = linha.ICMSFCombatePobrezaRetidoSt.ValorImposto.ParseToString(2);
            }
            // The effective ICMS group needs both the NT 2018.005 option and a positive effective
            // tax value, so a zero effective value leaves the four fields unset even with the
            // option on.
            if (opcoes.DeveConsiderarNt2018005 && linha.IcmsEfetivo.ValorImposto > 0)
            {
                icms60.pRedBCEfet = linha.IcmsEfetivo.U_Reducao1.ParseToString(2);
                icms60.vBCEfet = linha.IcmsEfetivo.BaseCalculo.ParseToString(2);
                icms60.pICMSEfet = linha.IcmsEfetivo.Aliquota.ParseToString(2);
                icms60.vICMSEfet = linha.IcmsEfetivo.ValorImposto.ParseToString(2);
            }
            if (opcoes.DeveConsiderarNt2018005)
            {
                // A positive ValorIcmsSubstituido wins; when it is zero or less, the line's own
                // ICMS value is used instead.
                icms60.vICMSSubstituto = linha.ValorIcmsSubstituido > 0 ? linha.ValorIcmsSubstituido.ParseToString(2) : linha.Icms.ValorImposto.ParseToString(2);
                // This reset must come after the line above, because that line reads
                // Icms.ValorImposto; swapping them would write the empty record's value into
                // vICMSSubstituto.
                linha.Icms = new NotaFiscalImposto();
            }

            // Both substitution records on the line are replaced with empty objects whenever this
            // path runs, whatever the options are.
            linha.IcmsSt = new NotaFiscalImposto();
            linha.ICMSFCombatePobrezaSt = new NotaFiscalImposto();

            return icms60;
        }

        /// <summary>
        /// Builds CST 51 (deferral), including the FCP, FCP deferral and presumed credit benefit
        /// fields.
        /// </summary>
        private object GetDetImpostoIcms51(NotaFiscalLinha linha)
        {
            var icms51 = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMS51();
            icms51.orig = GetDetImpostoIcmsOrig(linha);
            icms51.CST = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS51CST.Item51;
            icms51.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMS51ModBC>("modBC", linha.Icms.TableName);
            // modBCSpecified must be true, or the XML serializer leaves the optional modBC element
            // out.
            icms51.modBCSpecified = true;
            
            icms51.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            icms51.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            icms51.pICMS = linha.Icms.Aliquota.ParseToString(2);
            icms51.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            // FCP is written when it has tax, or when the setting to show FCP without a taxed
            // percentage is on and the rate is non-zero. For example, a rate of 2 with no tax is
            // still written if that setting is true.
            if (linha.ICMSFCombatePobreza.TemImposto || (linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() == false && _setting.ExibirFCPsemPercentualTributado))
            {
                icms51.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2);
                icms51.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                icms51.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
                // The FCP deferral fields are added only inside the FCP group; vFCPEfet becomes
                // null, and so is left out, unless the effective value is positive.
                if (linha.ICMSFCombatePobreza.TemFcpDif)
                {
                    icms51.pFCPDif = linha.ICMSFCombatePobreza.ValorAliquotaFcpDif.ParseToString(2);
                    icms51.vFCPDif = linha.ICMSFCombatePobreza.ValorFcpDif.ParseToString(2);
                    icms51.vFCPEfet = linha.ICMSFCombatePobreza.ValorFcpEfetivo > 0 ? linha.ICMSFCombatePobreza.ValorFcpEfetivo.ParseToString(2) : null;
                }
            }

            if (linha.Icms.TemDiferimento)
            {
                icms51.vICMSOp = linha.Icms.ValorOperacaoDif.ParseToString(2);
                icms51.vICMSDif = linha.Icms.ValorDiferimento.ParseToString(2);
                // With NaoAplicarArrendondamentoDif on, the stored ValorAliquotaFcpDif is used as
                // the percentage. Otherwise it is ValorDiferimento / ValorOperacaoDif * 100, with
                // a zero operation value giving 0 instead of dividing by zero. For example, an
                // operation of 200 and a deferral of 50 give 25, written with four decimals.
                decimal percDiferimento = _setting.NaoAplicarArrendondamentoDif ? linha.Icms.ValorAliquotaFcpDif : (linha.Icms.ValorOperacaoDif > 0 ? (linha.Icms.ValorDiferimento / linha.Icms.ValorOperacaoDif) * 100 : 0);
                icms51.vICMS = linha.Icms.ValorImposto.ParseToString(2);
                icms51.pDif = percDiferimento.ParseToString(4);
            }
            else
            {
                // With no deferral on the line, fixed texts are written: zero operation and
                // deferred values and a pDif of 100.0000.
                icms51.vICMSOp = "0.00";
                icms51.pDif = "100.0000";
                icms51.vICMSDif = "0.00";
            }

            // For entry documents with IsNFeComplementoOutrasEscrituracao, the base and rate
            // already written are overwritten with zero using _decimalForTotal decimals while
            // vICMS is kept, so this block must stay after those assignments.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms51.vBC = 0m.ParseToString(_decimalForTotal);
                icms51.pICMS = 0m.ParseToString(_decimalForTotal);
            }
            // cBenefRBC is set only when presumed credit is generated and a benefit code exists.
            if (linha.ICMSCreditoPresumido.GerarCreditoPresumido && !string.IsNullOrEmpty(linha.ICMSCreditoPresumido.CodigoBeneficioRbc))
            {
                icms51.cBenefRBC = linha.ICMSCreditoPresumido.CodigoBeneficioRbc;
            }
            return icms51;
        }

        /// <summary>
        /// Serves CST 40, 41 and 50 alike, since the caller passes the CST value; only the
        /// exoneration fields are optional.
        /// </summary>
        private object GetDetImpostoIcms40_41_50(NotaFiscalLinha linha, NfeOobj400.TNFeInfNFeDetImpostoICMSICMS40CST pCstSuffix)
        {
            var icms = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMS40();
            icms.orig = GetDetImpostoIcmsOrig(linha);
            icms.CST = pCstSuffix;

            if (linha.Icms.TemDesoneracao)
            {
                icms.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                // ItemElementName tells the serializer that the string in Item is to be written as
                // vICMSDeson.
                icms.ItemElementName = NfeOobj400.ItemChoiceType6.vICMSDeson;
                icms.Item = linha.Icms.ValorDesoneracao.ParseToString(2);
                // indDeduzDeson is filled only when the NT 2023.004 option is on; null leaves it
                // out.
                icms.indDeduzDeson = (_opcoes.DeveConsiderarNt2023004 ? linha.Icms.IndicadorIcmsDesonerado : null);
            }
            return icms;
        }

        /// <summary>
        /// Builds CST 30, which has substitution values but no own-operation ICMS.
        /// </summary>
        private object GetDetImpostoIcms30(NotaFiscalLinha linha)
        {
            var icms30 = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMS30();
            icms30.orig = GetDetImpostoIcmsOrig(linha);
            icms30.CST = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS30CST.Item30;

            icms30.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMS30ModBCST>("modBCST", linha.TableName);
            // pMVAST is written only when the margin is non-zero and the chosen modality is Item4,
            // the value the modality helper picks for a positive U_Lucro.
            if (linha.IcmsSt.U_Lucro != 0 && icms30.modBCST == NfeOobj400.TNFeInfNFeDetImpostoICMSICMS30ModBCST.Item4)
            {
                icms30.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            // The ST base reduction is written only when it is non-zero.
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms30.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icms30.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms30.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                icms30.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                icms30.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                icms30.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);

            }
            icms30.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            // The else branch sets the three exoneration fields to null, so none of them is
            // serialized for lines without exoneration.
            if (linha.Icms.TemDesoneracao)
            {
                icms30.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                icms30.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                icms30.indDeduzDeson = (_opcoes.DeveConsiderarNt2023004 ? linha.Icms.IndicadorIcmsDesonerado : null);
            }
            else
            {
                icms30.vICMSDeson = null;
                icms30.motDesICMS = null;
                icms30.indDeduzDeson = null;
            }
            return icms30;
        }

        /// <summary>
        /// Builds CST 20; unlike the ICMSPart group, pRedBC is written even when the reduction is
        /// zero.
        /// </summary>
        private object GetDetImpostoIcms20(NotaFiscalLinha linha)
        {
            var icms20 = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMS20();
            icms20.orig = GetDetImpostoIcmsOrig(linha);
            icms20.CST = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS20CST.Item20;
            icms20.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMS20ModBC>("modBC", linha.Icms.TableName);

            icms20.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            icms20.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            icms20.pICMS = linha.Icms.Aliquota.ParseToString(2);
            icms20.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            if (linha.ICMSFCombatePobreza.TemImposto || (linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() == false && _setting.ExibirFCPsemPercentualTributado))
            {
                icms20.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2);
                icms20.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                icms20.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
            }

            // Same exoneration handling as CST 30: filled when present, otherwise set to null.
            if (linha.Icms.TemDesoneracao)
            {
                icms20.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                icms20.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                icms20.indDeduzDeson = (_opcoes.DeveConsiderarNt2023004 ? linha.Icms.IndicadorIcmsDesonerado : null);
            }
            else
            {
                icms20.vICMSDeson = null;
                icms20.motDesICMS = null;
                icms20.indDeduzDeson = null;
            }
            // Entry complement documents get a zero base and rate, written after the real values
            // so that they replace them.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms20.vBC = 0m.ParseToString(_decimalForTotal);
                icms20.pICMS = 0m.ParseToString(_decimalForTotal);
            }

            return icms20;
        }

        private object GetDetImpostoIcms10(NotaFiscalLinha linha)
        {
            // Lines that must report the partition group are built as ICMSPart with CST 10 instead
            // of ICMS10.
            if (linha.DeveInformaGrupoIcmsPart)
            {
                return GetDetImpostoIcmsPart10(linha);
            }
            var icms10 = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10();
            icms10.orig = GetDetImpostoIcmsOrig(linha);
            icms10.CST = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10CST.Item10;
            icms10.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBC>("modBC", linha.Icms.TableName);
            icms10.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            icms10.pICMS = linha.Icms.Aliquota.ParseToString(2);
            icms10.vICMS = linha.Icms.ValorImposto.ParseToString(2);

            if (linha.ICMSFCombatePobreza.TemImposto || (linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() == false && _setting.ExibirFCPsemPercentualTributado))
            {
                icms10.vBCFCP = linha.ICMSFCombatePobreza.BaseCalculo.ParseToString(2);
                icms10.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                icms10.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
            }

            // The modality number from GetDetImpostoIcmsmodBcSt is turned into the CST 10 enum;
            // the strings passed along name the field and the table.
            icms10.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST>("modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0 && icms10.modBCST == NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item4)
            {
                icms10.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms10.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icms10.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms10.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icms10.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            if (linha.ICMSFCombatePobrezaSt.TemImposto)
            {
                icms10.vBCFCPST = linha.ICMSFCombatePobrezaSt.BaseCalculo.ParseToString(2);
                icms10.pFCPST = linha.ICMSFCombatePobrezaSt.Aliquota.ParseToString(2);
                icms10.vFCPST = linha.ICMSFCombatePobrezaSt.ValorImposto.ParseToString(2);
            }

            // ST exoneration uses ValorDesoneracaoSt from the substitution record; without it,
            // both fields are set to null.
            if (linha.IcmsSt.TemDesoneracaoSt)
            {
                icms10.vICMSSTDeson = linha.IcmsSt.ValorDesoneracaoSt.ParseToString(2);
                icms10.motDesICMSST = linha.IcmsSt.DescricaoDaDesoneracao;
            }
            else
            {
                icms10.vICMSSTDeson = null;
                icms10.motDesICMSST = null;
            }
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms10.vBC = 0m.ParseToString(_decimalForTotal);
                icms10.pICMS = 0m.ParseToString(_decimalForTotal);
            }
            return icms10;
        }

        /// <summary>
        /// Builds the ICMSPart group for CST 10, combining own-operation and substitution values
        /// with the own-operation share and the destination state.
        /// </summary>
        private object GetDetImpostoIcmsPart10(NotaFiscalLinha linha)
        {
            var icmsPart = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMSPart
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = NfeOobj400.TNFeInfNFeDetImpostoICMSICMSPartCST.Item10,
                modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMSPartModBC>("modBC", linha.Icms.TableName),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2),
            };

            // pRedBC is set only for a non-zero reduction, so it is left out otherwise.
            if (linha.Icms.U_Reducao1 != 0)
            {
                icmsPart.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            }
            icmsPart.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt, linha).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMSPartModBCST>("modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0 && icmsPart.modBCST == NfeOobj400.TNFeInfNFeDetImpostoICMSICMSPartModBCST.Item4)
            {
                icmsPart.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icmsPart.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icmsPart.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icmsPart.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icmsPart.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);


            // UFST comes from the state of the document's delivery address in _notaFiscal, not
            // from the line, so every partition line of one document gets the same state.
            icmsPart.pBCOp = linha.Icms.PercentualOpPropria.ParseToString(2);
            icmsPart.UFST = _notaFiscal.LocalEntrega.Endereco.State.ParseEnum<NfeOobj400.TUf>("icms.UFST", County.Definition.TableName, County.FieldsName.State);

            return icmsPart;
        }

        /// <summary>
        /// CST 00 returns its concrete type, not object. Its FCP group sets only pFCP and vFCP,
        /// without vBCFCP.
        /// </summary>
        private NfeOobj400.TNFeInfNFeDetImpostoICMSICMS00 GetDetImpostoIcms00(NotaFiscalLinha linha)
        {
            var icms00 = new NfeOobj400.TNFeInfNFeDetImpostoICMSICMS00
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS00CST.Item00,
                modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<NfeOobj400.TNFeInfNFeDetImpostoICMSICMS00ModBC>("modBC", linha.Icms.TableName),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2),
            };

            // Same FCP condition as CST 10, 20 and 51.
            if (linha.ICMSFCombatePobreza.TemImposto || (linha.ICMSFCombatePobreza.Aliquota.IsZeroOrNull() == false && _setting.ExibirFCPsemPercentualTributado))
            {
                icms00.pFCP = linha.ICMSFCombatePobreza.Aliquota.ParseToString(2);
                icms00.vFCP = linha.ICMSFCombatePobreza.ValorImposto.ParseToString(2);
            }
            // Entry complement documents get zeroed base and rate, while vICMS keeps its computed
            // value.
            if (_tipoNf == TipoDocumentoFiscalEnum.Entrada && _opcoes.IsNFeComplementoOutrasEscrituracao)
            {
                icms00.vBC = 0m.ParseToString(_decimalForTotal);
                icms00.pICMS = 0m.ParseToString(_decimalForTotal);
            }
            return icms00;
        }

        /// <summary>
        /// Item é Modalidade
        /// </summary>
        private int GetDetImpostoIcmsmodBC(NotaFiscalImposto pIcms)
        {
            // A non-empty ModalidadeBc stored on the record wins and is converted straight to int,
            // skipping the derivation below.
            if (string.IsNullOrEmpty(pIcms.ModalidadeBc) == false)
            {
                return pIcms.ModalidadeBc.To<int>();
            }
            // Without a stored value, the default is Item3. A positive U_Lucro gives Item0, and
            // otherwise a positive U_PrecoMin gives Item1. For example, a margin of 0 with a
            // minimum price of 5 gives Item1. The ICMS10 enum is used only for its numeric values,
            // which callers convert into each CST's own enum.
            var Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBC.Item3;
            if (pIcms.U_Lucro > 0)
            {
                Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBC.Item0;
            }
            else if (pIcms.U_PrecoMin > 0)
            {
                Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBC.Item1;
            }
            return (int)Item;
        }

        /// <summary>
        /// Item é Modalidade
        /// </summary>
        private int GetDetImpostoIcmsmodBcSt(NotaFiscalImposto pIcmsSt, NotaFiscalLinha linha)
        {
            // A stored modality on the substitution record overrides every rule below, including
            // the automatic definition.
            if (string.IsNullOrEmpty(pIcmsSt.ModalidadeBc) == false)
            {
                return pIcmsSt.ModalidadeBc.To<int>();
            }

            var Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item0;
            // The part of StaCode returned by SubstringOrEmpty(3, 4) is checked first: "+1" gives
            // Item1 and "-1" gives Item2. Only when neither matches do the margin (Item4) and then
            // the minimum price (Item5) decide, and the default is Item0.
            if (pIcmsSt.StaCode.SubstringOrEmpty(3, 4) == "+1")
            {
                Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item1;
            }
            else if (pIcmsSt.StaCode.SubstringOrEmpty(3, 4) == "-1")
            {
                Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item2;
            }
            else if (pIcmsSt.U_Lucro > 0)
            {
                Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item4;
            }
            else if (pIcmsSt.U_PrecoMin > 0)
            {
                Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item5;
            }

            // The automatic definition runs last, so it can replace even a StaCode result. For
            // example, a unit price of 10 with a minimum of 8 and a margin of 30 gives Item4, and
            // a price of 8 with a minimum of 8 gives Item5. A price above the minimum with a zero
            // margin keeps the earlier choice.
            if (linha.DefinicaoModBCSTAutomatico)
            {//Incidência sobre MVA
                if (linha.ValorUnitarioCom > pIcmsSt.U_PrecoMin && pIcmsSt.U_Lucro > 0)
                {
                    Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item4;
                }
                else if (linha.ValorUnitarioCom <= pIcmsSt.U_PrecoMin)
                {// Incidência sobre Lista Neutra
                    Item = NfeOobj400.TNFeInfNFeDetImpostoICMSICMS10ModBCST.Item5;
                }
            }
            return (int)Item;
        }

        private NfeOobj400.Torig GetDetImpostoIcmsOrig(NotaFiscalLinha linha)
        {
            // The origin is the part of CstCode before "." parsed into Torig, and the field name
            // passed identifies the CST code column.
            return linha.CstCode.BeforeOrEmpty(".").ParseEnumItem<NfeOobj400.Torig>("orig", linha.TableName, Line.FieldsName.CSTCode);
        }
    }
}
