/*
 * Builds an NF-e 2.00 batch (TEnviNFe) from the NotaFiscal that NotaFiscalMapper produces for a
 * stored Process, writes it to disk as XML, and turns a receipt reply file back into a ProcessHist
 * record. GetNfe is the hub. It loads the nota, copies its decimal-precision options into instance
 * fields, then calls one private builder per XML group (ide, emit, dest, entrega, det, total,
 * transp, exporta, cobr) and assembles the additional-information group inline. The det builders
 * dispatch on each line's CST codes to choose the tax group class for ICMS, IPI, PIS and COFINS,
 * and the total builders re-sum the same line values. CreateXml serializes what GetNfe returns,
 * and GetNfeReturn reads a reply file with up to three attempts.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;

using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.Documents;

using Nfe200;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// The three decimal fields are per-instance state that GetNfe overwrites on every call and
    /// GetDetProd reads while lines are mapped, so one instance should build one document at a
    /// time.
    /// </summary>
    public class InvoiceMapper
    {
        /// <summary>
        /// Shared by every instance of the mapper; CreateXml uses it to write the serialized batch
        /// and passes back whatever WriteFile returns.
        /// </summary>
        private static readonly FileService FileService = new FileService();

        /// <summary>
        /// Defaults for the number of decimals in quantities, unit prices and product totals.
        /// GetNfe replaces all three from the nota's options before any line is mapped, and only
        /// GetDetProd reads them; other money fields in this class use a fixed 2 decimals, weights
        /// and lot quantities use 3.
        /// </summary>
        private int _decimalForQuantity = 4;
        private int _decimalForPrice = 6;
        private int _decimalForTotal = 2;

        /// <summary>
        /// Loads the Process by pBathId, converts it to a NotaFiscal and maps it group by group.
        /// The decimal fields must be set before GetDet runs, because GetDetProd formats
        /// quantities, prices and product totals with them.
        /// </summary>
        public TEnviNFe GetNfe(long pBathId, int pDocEntry, eDocumentObjectType pObjType, int pCompanyId)
        {
            // DBInvOne.GetByKey fetches the Process row for the batch; NotaFiscalMapper turns it
            // into the nota that every builder below reads.
            NotaFiscalMapper nf = new NotaFiscalMapper(DBInvOne.GetByKey<Process>(pBathId));
            NotaFiscal notaFiscal = nf.GetNotaFiscal(false);

            // Example: with decimalForQuantity 4, decimalForPrice 6 and decimalForTotal 2, a line
            // of 3 units at 10 each is written as qCom 3 with four decimals, vUnCom 10 with six
            // decimals and vProd 30 with two, as far as ParseToString pads to the requested
            // precision.
            this._decimalForQuantity = notaFiscal.Opcoes.decimalForQuantity;
            this._decimalForPrice = notaFiscal.Opcoes.decimalForPrice;
            this._decimalForTotal = notaFiscal.Opcoes.decimalForTotal;

            var enviNFe = new TEnviNFe() { versao = "2.00" };

            // The environment id is converted to int and parsed into the TAmb enum; the settings
            // table and field names travel with the value into ParseEnumItem, naming where the
            // value came from. tpAmbSpecified must be true or XmlSerializer leaves the optional
            // value-type element out.
            enviNFe.tpAmb = EnumExtention.ParseEnumItem<Nfe200.TAmb>(notaFiscal.Enviroment.To<int>(), nameof(enviNFe.tpAmb), SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId);
            enviNFe.tpAmbSpecified = true;

            // Invariant culture keeps the batch id free of group separators; GetNfeReturn later
            // reads idLote back from the reply into ProcessHist.BatchId.
            enviNFe.idLote = notaFiscal.BatchId.ToString(CultureInfo.InvariantCulture);

            // tpEmis is only assigned in contingency mode; otherwise the field keeps its default.
            if (notaFiscal.Opcoes.IsContingencia)
            {
                enviNFe.tpEmis = TEnviNFeTpEmis.Item6;
            }

            // Each builder reads only the nota, so the order of these calls does not change the
            // result; GetTotal sums the lines itself rather than reading the det array built just
            // before it.
            TNFeInfNFe infNFe = new TNFeInfNFe();
            infNFe.ide = GetIde(notaFiscal);
            infNFe.emit = GetEmit(notaFiscal);
            infNFe.dest = GetDest(notaFiscal);
            // GetEntrega dereferences LocalEntrega right away, so the optional delivery group is
            // only built when a delivery place exists.
            if (notaFiscal.LocalEntrega != null)
                infNFe.entrega = GetEntrega(notaFiscal);
            infNFe.det = GetDet(notaFiscal);
            infNFe.total = GetTotal(notaFiscal);

            infNFe.transp = GetTransp(notaFiscal);
            // GetExporta returns null for recipients that are not exporters, which leaves the
            // exporta element out of the XML.
            infNFe.exporta = GetExporta(notaFiscal);

            // Billing data is emitted only when all four hold: the tag is not disabled, the
            // document is financial, DocTotal is positive and the document is not an ICMS-ST
            // refund. With DocTotal 0 no cobr group appears even if installments are present.
            if (!notaFiscal.Opcoes.NotCreateCobrTag && notaFiscal.Opcoes.IsFinancial && notaFiscal.DocTotal > 0 && !notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
            {
                infNFe.cobr = GetCobr(notaFiscal);
            }

            // The whole infAdic group, including observation lists and fiscal notes, depends on
            // the complementary text being non-empty; when that text is empty, obsCont, obsFisco
            // and infAdFisco are not written even if the nota carries them.
            if (!string.IsNullOrEmpty(notaFiscal.InformacoesComplementares))
            {
                TNFeInfNFeInfAdic infAdic = new TNFeInfNFeInfAdic();
                // Company settings are read once here; when none exist for the company, every text
                // below is used unchanged.
                SettingCompany settingCompany = new SettingService().GetSettingByCompanyId(notaFiscal.CompanyId);

                // The stricter whitespace test means a text made only of spaces still creates
                // infAdic but leaves infCpl unset.
                if (!string.IsNullOrWhiteSpace(notaFiscal.InformacoesComplementares))
                {
                    var infCpl = notaFiscal.InformacoesComplementares;
                    infAdic.infCpl = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? infCpl.NormalizarTextoNFe() : infCpl;
                }

                // Each tuple becomes one obsCont entry: Item1 is the field name, Item2 the text.
                // Only the text is normalized, and the null-conditional call keeps a null text
                // null instead of throwing.
                var obsContosTupleList = notaFiscal.ObsContribuinte;
                if (!obsContosTupleList.IsEmpty())
                {
                    List<TNFeInfNFeInfAdicObsCont> obsCont = new List<TNFeInfNFeInfAdicObsCont>();
                    foreach (Tuple<string, string> tuple in obsContosTupleList)
                    {
                        string xCampo = tuple.Item1;
                        string itemXTexto = tuple.Item2;
                        string xTexto = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? itemXTexto?.NormalizarTextoNFe() : itemXTexto;
                        obsCont.Add(new TNFeInfNFeInfAdicObsCont() { xCampo = xCampo, xTexto = xTexto });
                    }

                    infAdic.obsCont = obsCont.ToArray();
                }

                // Fiscal observations follow the same tuple layout and normalization rule as the
                // contributor observations above.
                var obsFiscosTupleList = notaFiscal.InfoAdicionaisObsFisco;
                if (!obsFiscosTupleList.IsEmpty())
                {
                    List<TNFeInfNFeInfAdicObsFisco> obsFisco = new List<TNFeInfNFeInfAdicObsFisco>();
                    foreach (Tuple<string, string> tuple in obsFiscosTupleList)
                    {
                        string xCampo = tuple.Item1;
                        string item = tuple.Item2;
                        string xTexto = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? item?.NormalizarTextoNFe() : item;
                        obsFisco.Add(new TNFeInfNFeInfAdicObsFisco() { xCampo = xCampo, xTexto = xTexto });
                    }

                    infAdic.obsFisco = obsFisco.ToArray();
                }

                // infAdFisco is written only for non-empty text and gets the same optional
                // normalization as infCpl.
                if (!string.IsNullOrEmpty(notaFiscal.InfoAdcionaisFisco))
                {
                    string infAdFisco = notaFiscal.InfoAdcionaisFisco;
                    infAdic.infAdFisco = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? infAdFisco?.NormalizarTextoNFe() : infAdFisco;
                }

                infNFe.infAdic = infAdic;
            }

            // The batch carries exactly one NFe, wrapping the infNFe assembled above.
            enviNFe.NFe = new TNFe() { infNFe = infNFe };

            return enviNFe;
        }

        /// <summary>
        /// Only for recipients flagged as exporters; any other recipient yields null so the group
        /// is omitted.
        /// </summary>
        private TNFeInfNFeExporta GetExporta(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Destinatario.FiscalIds.IsExporter)
                return null;

            // The shipping state is parsed into TUf with the exporter table and field named for
            // context; the shipping place loses accents and symbols and is cut to 60 characters.
            return new TNFeInfNFeExporta() { UFEmbarq = notaFiscal.ExportaEmbarqueUf.ParseEnum<TUf>("exporta.UFEmbarq", notaFiscal.Opcoes.ExporterTableName, InvoiceOne.DI.Settings.Exporter.FieldsName.PlaceState), xLocEmbarq = notaFiscal.ExportaEmbarqueLocal.NoAccents().NoSimbols().MaxLength(60) };
        }

        /// <summary>
        /// Builds one fat with the invoice number and totals plus one dup per installment. vOrig
        /// comes from DocTotal and vLiq from the sum of ValorParcela, so with DocTotal 1000 and
        /// installments of 600 and 400 both read 1000.00; each dup amount uses ValorDuplicata
        /// instead.
        /// </summary>
        private TNFeInfNFeCobr GetCobr(NotaFiscal notaFiscal)
        {
            TNFeInfNFeCobr cobr = new TNFeInfNFeCobr();

            cobr.fat = new TNFeInfNFeCobrFat();
            cobr.fat.nFat = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture);
            cobr.fat.vOrig = notaFiscal.DocTotal.ParseToString(2);
            cobr.fat.vLiq = notaFiscal.Parcelas.Sum(pC => pC.ValorParcela).ParseToString(2); 

            List<TNFeInfNFeCobrDup> duplicatas = new List<TNFeInfNFeCobrDup>();
            // Ordering by NumParcela makes the dup elements follow installment number whatever the
            // list order; due dates use the yyyy-MM-dd form.
            foreach (var parcela in notaFiscal.Parcelas.OrderBy(pC => pC.NumParcela))
            {
                TNFeInfNFeCobrDup duplicata = new TNFeInfNFeCobrDup();
                duplicata.nDup = parcela.NumeroDuplicata;
                duplicata.dVenc = parcela.DataVencimento.ToString("yyyy-MM-dd");
                duplicata.vDup = parcela.ValorDuplicata.ParseToString(2);

                duplicatas.Add(duplicata);
            }
            cobr.dup = duplicatas.ToArray();

            return cobr;
        }

        /// <summary>
        /// Fills freight mode, carrier, vehicle and volume data; refunds stop after the freight
        /// mode.
        /// </summary>
        private TNFeInfNFeTransp GetTransp(NotaFiscal notaFiscal)
        {
            TNFeInfNFeTransp transp = new TNFeInfNFeTransp();

            // A TipoFrete value not listed in this switch leaves modFrete at the enum's default
            // value.
            switch (notaFiscal.TipoFrete)
            {
                case TipoFreteEnum.PorContaEmitente:
                    transp.modFrete = TNFeInfNFeTranspModFrete.Item0;
                    break;
                case TipoFreteEnum.PorContaDestinatario:
                    transp.modFrete = TNFeInfNFeTranspModFrete.Item1;
                    break;
                case TipoFreteEnum.PorContaTerceiros:
                    transp.modFrete = TNFeInfNFeTranspModFrete.Item2;
                    break;
                case TipoFreteEnum.SemFrete:
                    transp.modFrete = TNFeInfNFeTranspModFrete.Item9;
                    break;
            }

            // For an ICMS-ST refund the transport group carries only modFrete; carrier, vehicle
            // and volumes are skipped.
            if (notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
                return transp;

            if (notaFiscal.Transportadora != null)
            {
                transp.transporta = new TNFeInfNFeTranspTransporta();
                // A carrier without a CNPJ always falls to the CPF branch, whatever its CPF holds.
                if (notaFiscal.Transportadora.FiscalIds.IsCnpj())
                {
                    transp.transporta.ItemElementName = ItemChoiceType5.CNPJ;
                    transp.transporta.Item = notaFiscal.Transportadora.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
                }
                else
                {
                    transp.transporta.ItemElementName = ItemChoiceType5.CPF;
                    transp.transporta.Item = notaFiscal.Transportadora.FiscalIds.Cpf.NoSimbols().MaxLength(11);
                }

                transp.transporta.xNome = notaFiscal.Transportadora.RazaoSocial.NoAccents().MaxLength(60);
                // The state registration is stripped of symbols, cut to 14 characters and
                // upper-cased, so a value like isento becomes ISENTO.
                transp.transporta.IE = notaFiscal.Transportadora.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper();

                transp.transporta.xEnder = notaFiscal.Transportadora.Endereco.Street.NoSimbols().MaxLength(60);
                transp.transporta.xMun = notaFiscal.Transportadora.Endereco.CountyName.NoAccents().MaxLength(60);
                transp.transporta.UF = notaFiscal.Transportadora.Endereco.State.ParseEnum<TUf>("transportadora.UF", County.Definition.TableName, County.FieldsName.State);
                // UFSpecified must be set for XmlSerializer to write the optional UF value.
                transp.transporta.UFSpecified = true;
            }

            // A vehicle is written only when a plate exists. ItemsElementName and Items are
            // parallel arrays, so the single veicTransp name must sit at the same index as the
            // TVeiculo object.
            if (!string.IsNullOrEmpty(notaFiscal.VeiculoPlaca))
            {
                transp.ItemsElementName = new List<ItemsChoiceType5>() { ItemsChoiceType5.veicTransp }.ToArray();
                transp.Items = new List<object>() { new TVeiculo() { placa = notaFiscal.VeiculoPlaca.NoSimbols().MaxLength(8), UF = notaFiscal.VeiculoUf.ParseEnum<TUf>("Veiculo.UF", notaFiscal.Opcoes.TaxExtensionTableName, DocumentTaxExtension.FieldsName.VidState) } }.ToArray();
            }

            // Exactly one volume entry is always written. An empty quantity becomes "0", an empty
            // numbering becomes null so nVol is omitted, and gross and net weights use three
            // decimals.
            TNFeInfNFeTranspVol volume = new TNFeInfNFeTranspVol()
            {
                qVol = string.IsNullOrEmpty(notaFiscal.Volumes.QuantidadeVolumes) ? "0" : notaFiscal.Volumes.QuantidadeVolumes,
                nVol = string.IsNullOrEmpty(notaFiscal.Volumes.NumeracaoVolumes) ? null : notaFiscal.Volumes.NumeracaoVolumes.ToString(CultureInfo.InvariantCulture).MaxLength(60),
                pesoB = notaFiscal.Volumes.PesoBruto.ParseToString(3),
                pesoL = notaFiscal.Volumes.PesoLiquido.ParseToString(3)
            };

            // Species and brand are optional and cut to 10 and 60 characters when present.
            if (!string.IsNullOrEmpty(notaFiscal.Volumes.Especie))
            {
                volume.esp = notaFiscal.Volumes.Especie.MaxLength(10);
            }

            if (!string.IsNullOrEmpty(notaFiscal.Volumes.Marca))
            {
                volume.marca = notaFiscal.Volumes.Marca.MaxLength(60);
            }

            transp.vol = new List<TNFeInfNFeTranspVol>() { volume }.ToArray();

            return transp;
        }

        /// <summary>
        /// ISSQN totals are built first because GetTotalIcmsTo adds their ISS, PIS and COFINS into
        /// vTotTrib; building them in the other order would leave service taxes out of that sum.
        /// </summary>
        private TNFeInfNFeTotal GetTotal(NotaFiscal notaFiscal)
        {
            TNFeInfNFeTotalISSQNtot issQnTotal = GetIssQnTot(notaFiscal);

            TNFeInfNFeTotal total = new TNFeInfNFeTotal
            {
                ICMSTot = GetTotalIcmsTo(notaFiscal, issQnTotal),
                retTrib = GetRetTrib(notaFiscal),
                ISSQNtot = issQnTotal
            };

            return total;
        }

        /// <summary>
        /// Returns null when no line has ISS, which omits ISSQNtot and keeps service taxes out of
        /// vTotTrib. vBC and vISS sum over every line, while vServ, vPIS and vCOFINS only sum
        /// service lines, the mirror image of the non-service sums in ICMSTot.
        /// </summary>
        private TNFeInfNFeTotalISSQNtot GetIssQnTot(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Linhas.Any(v => v.Iss.TemImposto))
                return null;

            return new TNFeInfNFeTotalISSQNtot()
            {
                vServ = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.ValorProduto).ParseToString(2),
                vBC = notaFiscal.Linhas.Sum(v => v.Iss.BaseCalculo).ParseToString(2),
                vISS = notaFiscal.Linhas.Sum(v => v.Iss.ValorImposto).ParseToString(2),
                vPIS = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Pis.ValorImposto).ParseToString(2),
                vCOFINS = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto).ParseToString(2)
            };
        }

        /// <summary>
        /// Formats the five withholding values with two decimals and returns null when all of them
        /// are zero, so the retTrib group only appears when something was actually withheld.
        /// </summary>
        private TNFeInfNFeTotalRetTrib GetRetTrib(NotaFiscal notaFiscal)
        {
            TNFeInfNFeTotalRetTrib retTrib = new TNFeInfNFeTotalRetTrib();

            retTrib.vRetPIS = notaFiscal.ValorRetidoPis.ParseToString(2);
            retTrib.vRetCOFINS = notaFiscal.ValorRetidoCofins.ParseToString(2);
            retTrib.vRetCSLL = notaFiscal.ValorRetidoCsll.ParseToString(2);
            retTrib.vBCIRRF = notaFiscal.ValorRetidoBaseIrrf.ParseToString(2);
            retTrib.vIRRF = notaFiscal.ValorRetidoImpostoIrrf.ParseToString(2);

            if (!CheckRetTribIsValid(retTrib))
            {
                return null;
            }

            return retTrib;
        }

        /// <summary>
        /// Works on the already formatted strings by parsing them back; the group is dropped only
        /// when all five are zero. Example: only vIRRF 15.00 non-zero keeps the group, with the
        /// other four written as zero.
        /// </summary>
        private static bool CheckRetTribIsValid(TNFeInfNFeTotalRetTrib retTrib)
        {
            if (retTrib.vRetPIS.ParseDecimalXml() == 0 &&
                retTrib.vRetCOFINS.ParseDecimalXml() == 0 &&
                retTrib.vRetCSLL.ParseDecimalXml() == 0 &&
                retTrib.vBCIRRF.ParseDecimalXml()    == 0 &&
                retTrib.vIRRF.ParseDecimalXml()      == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// vBC and vICMS skip lines whose CST suffix is 51, ST, freight, insurance, discount,
        /// import tax and other-expense totals sum every line, and vProd, vIPI, vPIS and vCOFINS
        /// sum only non-service lines. vNF is copied from the nota rather than recomputed from
        /// these parts.
        /// </summary>
        private TNFeInfNFeTotalICMSTot GetTotalIcmsTo(NotaFiscal notaFiscal, TNFeInfNFeTotalISSQNtot issQnTotal)
        {
            TNFeInfNFeTotalICMSTot icmsTot = new TNFeInfNFeTotalICMSTot();
            icmsTot.vBC = notaFiscal.Linhas.Where(l => l.CstSuffix != "51").Sum(v => v.Icms.BaseCalculo).ParseToString(2);
            icmsTot.vICMS = notaFiscal.Linhas.Where(l => l.CstSuffix != "51").Sum(v => v.Icms.ValorImposto).ParseToString(2);
            icmsTot.vBCST = notaFiscal.Linhas.Sum(v => v.IcmsSt.BaseCalculo).ParseToString(2);
            icmsTot.vST = notaFiscal.Linhas.Sum(v => v.IcmsSt.ValorImposto).ParseToString(2);
            // Refunds report vProd as zero, matching GetDetProd, which zeroes every line's vProd
            // in that case.
            icmsTot.vProd = notaFiscal.Opcoes.IsRessarcimentoIcmsSt ? "0.00" : notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.ValorProduto).ParseToString(2);
            icmsTot.vFrete = notaFiscal.Linhas.Sum(v => v.ValorFrete).ParseToString(2);
            icmsTot.vSeg = notaFiscal.Linhas.Sum(v => v.ValorSeguro).ParseToString(2);
            icmsTot.vDesc = notaFiscal.Linhas.Sum(v => v.ValorDesconto).ParseToString(2);
            icmsTot.vII = notaFiscal.Linhas.Sum(v => v.Ii.ValorImposto).ParseToString(2);
            icmsTot.vIPI = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Ipi.ValorImposto).ParseToString(2);
            icmsTot.vPIS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Pis.ValorImposto).ParseToString(2);
            icmsTot.vCOFINS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto).ParseToString(2);
            icmsTot.vOutro = notaFiscal.Linhas.Sum(v => v.ValorOutros).ParseToString(2);
            icmsTot.vNF = notaFiscal.ValorTotalNf.ParseToString(2);

            // The total tax burden is reported only under the transparency option and only when
            // the company shows it to all customers or the recipient is a final consumer.
            if (notaFiscal.Opcoes.IsLeiTransparencia)
            {
                if (notaFiscal.Opcoes.HighlightTaxForAllCustomers || notaFiscal.Destinatario.FiscalIds.IsConsumidor())
                {
                    // The ICMS part sums every line, including CST 51 lines left out of vICMS.
                    // Example: ICMS of 80 on taxed lines plus 20 on a 51 line, vIPI 10, vPIS 1.65,
                    // vCOFINS 7.60 and no ST or import tax gives 119.25, while vICMS shows 80.00.
                    decimal vTotTrib = notaFiscal.Linhas.Sum(v => v.Icms.ValorImposto) +
                        icmsTot.vST.ParseDecimalXml() +
                        icmsTot.vII.ParseDecimalXml() +
                        icmsTot.vIPI.ParseDecimalXml() +
                        icmsTot.vPIS.ParseDecimalXml() +
                        icmsTot.vCOFINS.ParseDecimalXml();
                    // Service PIS, COFINS and ISS are added only when GetIssQnTot produced a
                    // group, that is when some line carries ISS.
                    if (issQnTotal != null)
                    {
                        vTotTrib += issQnTotal.vCOFINS.ParseDecimalXml() + issQnTotal.vPIS.ParseDecimalXml() + issQnTotal.vISS.ParseDecimalXml();
                    }

                    // A zero burden becomes null so vTotTrib is omitted instead of written as
                    // 0.00.
                    icmsTot.vTotTrib = vTotTrib == 0 ? null : vTotTrib.ParseToString(2);
                }
            }

            return icmsTot;
        }
        
        /// <summary>
        /// Builds one det per nota line, combining product data, taxes and optional per-line text.
        /// </summary>
        private TNFeInfNFeDet[] GetDet(NotaFiscal notaFiscal)
        {
            List<TNFeInfNFeDet> dets = new List<TNFeInfNFeDet>();

            // Settings are read once per call here, separately from the read in GetNfe; without
            // settings the per-line text is used as is.
            SettingCompany settingCompany = new SettingService().GetSettingByCompanyId(notaFiscal.CompanyId);

            // Lines go out in LineId order and nItem is LineId itself, not a running count, so
            // line ids 1, 2 and 5 produce nItem 1, 2 and 5.
            foreach (var linha in notaFiscal.Linhas.OrderBy(c => c.LineId))
            {
                TNFeInfNFeDet det = new TNFeInfNFeDet();
                det.nItem = linha.LineId.ToString(CultureInfo.InvariantCulture);
                det.prod = GetDetProd(linha, notaFiscal.Opcoes);
                // The nota's IBGE code is passed down only for the ISSQN municipality of service
                // lines.
                det.imposto = GetDetImposto(linha, notaFiscal.Opcoes, notaFiscal.CodigoIbge);
                if (!string.IsNullOrEmpty(linha.InformacoesAdicionaisProduto))
                {
                    // Product text is limited to 500 characters by CommentsAndMaxLength, then
                    // cleaned with RemoverCaracteresEspeciais when the setting asks, a different
                    // helper from the one applied to infAdic.
                    var infAdProd = linha.InformacoesAdicionaisProduto.CommentsAndMaxLength(500);
                    det.infAdProd = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? infAdProd.RemoverCaracteresEspeciais() : infAdProd;
                }
                // Text that ends up empty is turned into null so the serializer omits infAdProd
                // instead of writing an empty element.
                if (string.IsNullOrEmpty(det.infAdProd))
                {
                    det.infAdProd = null;
                }

                dets.Add(det);
            }

            return dets.ToArray();
        }

        /// <summary>
        /// Items collects ICMS first, then either ISSQN or IPI and II; null results are skipped, so
        /// the array can be empty. PIS and COFINS are always assigned, while their ST groups can be
        /// null and are then omitted.
        /// </summary>
        private TNFeInfNFeDetImposto GetDetImposto(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes, string codigoIbge)
        {
            TNFeInfNFeDetImposto imposto = new TNFeInfNFeDetImposto();

            List<object> impostos = new List<object>();

            object icms = GetDetImpostoIcms(linha, opcoes);
            if (icms != null)
            {
                impostos.Add(icms);
            }

            // In a combined goods-and-services document a service line gets ISSQN instead of IPI
            // and II; GetDetImpostoIcms returns null for the same case, so such a line has no ICMS
            // either.
            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
            {
                TNFeInfNFeDetImpostoISSQN impostoISSQN = GetDetImpostoIssQn(linha, codigoIbge);
                if (impostoISSQN != null)
                {
                    impostos.Add(impostoISSQN);
                }
            }
            else
            {
                object ipi = GetDetImpostoIpi(linha);
                if (ipi != null)
                {
                    impostos.Add(ipi);
                }

                object ii = GetDetImpostoIi(linha);
                if (ii != null)
                {
                    impostos.Add(ii);
                }
            }

            imposto.PIS = GetDetImpostoPis(linha);
            imposto.PISST = GetDetImpostoPisSt(linha);
            imposto.COFINS = GetDetImpostoCofins(linha);
            imposto.COFINSST = GetDetImpostoCofinsSt(linha);
            // A zero per-line tax burden becomes null so vTotTrib is left out of that det.
            imposto.vTotTrib = linha.ValorTotalImpostosTributados == 0 ? null : linha.ValorTotalImpostosTributados.ParseToString(2);

            imposto.Items = impostos.ToArray();

            return imposto;
        }

        /// <summary>
        /// Municipality comes from the issuer's IBGE code cut to 7 characters and the service code
        /// is parsed from ServicoPrestado. Withheld ISS gives situation R; otherwise the enum value
        /// is cast from 0 when tax is positive or 3 when it is zero, so a zero ISS line gets value
        /// 3.
        /// </summary>
        private TNFeInfNFeDetImpostoISSQN GetDetImpostoIssQn(NotaFiscalLinha linha, string codigoIbge)
        {
            TNFeInfNFeDetImpostoISSQN issQn = new TNFeInfNFeDetImpostoISSQN();

            issQn.cMunFG = codigoIbge.NoSimbols().MaxLength(7);
            issQn.cListServ = linha.ServicoPrestado.ParseEnumItem<TCListServ>("cListServ", "CodigoServico", "NumeroCodigoServico");
            issQn.vBC = linha.Iss.BaseCalculo.ParseToString(2);
            issQn.vAliq = linha.Iss.Aliquota.ParseToString(2);
            issQn.vISSQN = linha.Iss.ValorImposto.ParseToString(2);
            if (linha.Iss.IsImpostoRetido)
            {
                issQn.cSitTrib = TNFeInfNFeDetImpostoISSQNCSitTrib.R;
            }
            else
            {
                issQn.cSitTrib = (TNFeInfNFeDetImpostoISSQNCSitTrib)(linha.Iss.ValorImposto > 0 ? 0 : 3);
            }

            return issQn;
        }

        /// <summary>
        /// Chooses the COFINS group by CST: 01 and 02 rate-based, 03 quantity-based, 04 to 09
        /// non-taxed, and 99, empty or any other code the other-type group. Each branch parses
        /// CstCofins again into its narrower CST enum, with the line table and field named for
        /// context.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINS GetDetImpostoCofins(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoCOFINS cofins = new TNFeInfNFeDetImpostoCOFINS();

            switch (linha.CstCofins)
            {
                case "01":
                case "02":
                    cofins.Item = GetDetImpostoCofinsAliq(linha);
                    break;
                case "03":
                    cofins.Item = GetDetImpostoCofinsQtde(linha);
                    break;
                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09":
                    cofins.Item = GetDetImpostoCofinsNT(linha);
                    break;
                case "99":
                    cofins.Item = GetDetImpostoCofinsOutr(linha);
                    break;
                default:
                    cofins.Item = GetDetImpostoCofinsOutr(linha);
                    break;
            }

            return cofins;
        }

        /// <summary>
        /// Rate-based COFINS: base, rate and value all with two decimals.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSAliq GetDetImpostoCofinsAliq(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoCOFINSCOFINSAliq()
            {
                CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST>(nameof(TNFeInfNFeDetImpostoCOFINSCOFINSAliq.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfCOFINS),
                vBC = linha.Cofins.BaseCalculo.ParseToString(2),
                pCOFINS = linha.Cofins.Aliquota.ParseToString(2),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Quantity-based COFINS uses the commercial quantity with a fixed four decimals, not
        /// _decimalForQuantity, and the line's Aliquota as the per-unit rate.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSQtde GetDetImpostoCofinsQtde(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoCOFINSCOFINSQtde()
            {
                CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSQtdeCST>(nameof(TNFeInfNFeDetImpostoCOFINSCOFINSQtde.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfCOFINS),
                qBCProd = linha.QuantidadeCom.ParseToString(4),
                vAliqProd = linha.Cofins.Aliquota.ParseToString(2),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Non-taxed COFINS carries only the CST code.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSNT GetDetImpostoCofinsNT(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoCOFINSCOFINSNT()
            {
                CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSNTCST>(nameof(TNFeInfNFeDetImpostoCOFINSCOFINSNT.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfCOFINS),
            };
        }

        /// <summary>
        /// Other-type COFINS chooses the base-and-rate form: the vBC and pCOFINS names and their
        /// two values sit at matching indexes of the parallel arrays.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSCOFINSOutr GetDetImpostoCofinsOutr(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoCOFINSCOFINSOutr()
            {
                CST = linha.CstCofins.ParseEnumItem<TNFeInfNFeDetImpostoCOFINSCOFINSOutrCST>(nameof(TNFeInfNFeDetImpostoCOFINSCOFINSOutr.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfCOFINS),
                ItemsElementName = new List<ItemsChoiceType3>() { ItemsChoiceType3.vBC, ItemsChoiceType3.pCOFINS }.ToArray(),
                Items = new List<string>() { linha.Cofins.BaseCalculo.ParseToString(2), linha.Cofins.Aliquota.ParseToString(2) }.ToArray(),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// COFINS-ST is written only when the tax is flagged and base, rate and value are all
        /// non-zero; if any of the three is zero the method returns null and the group is omitted.
        /// </summary>
        private TNFeInfNFeDetImpostoCOFINSST GetDetImpostoCofinsSt(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoCOFINSST cofinsSt = new TNFeInfNFeDetImpostoCOFINSST();

            if (linha.CofinsSt.TemImposto)
            {
                if (linha.CofinsSt.BaseCalculo != decimal.Zero
                    && linha.CofinsSt.Aliquota != decimal.Zero
                    && linha.CofinsSt.ValorImposto != decimal.Zero)
                {
                    cofinsSt.ItemsElementName = new List<ItemsChoiceType4>() { ItemsChoiceType4.vBC, ItemsChoiceType4.pCOFINS }.ToArray();
                    cofinsSt.Items = new List<string>() { linha.CofinsSt.BaseCalculo.ParseToString(2), linha.CofinsSt.Aliquota.ParseToString(2) }.ToArray();
                    cofinsSt.vCOFINS = linha.CofinsSt.ValorImposto.ParseToString(2);
                }
                else
                {
                    cofinsSt = null;
                }
            }
            else
            {
                cofinsSt = null;
            }

            return cofinsSt;
        }

        /// <summary>
        /// Same CST dispatch as COFINS, with 99 and any unknown code falling through to the
        /// other-type group by default.
        /// </summary>
        private TNFeInfNFeDetImpostoPIS GetDetImpostoPis(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoPIS pis = new TNFeInfNFeDetImpostoPIS();

            switch (linha.CstPis)
            {
                case "01":
                case "02":
                    pis.Item = GetDetImpostoPISAliq(linha);
                    break;
                case "03":
                    pis.Item = GetDetImpostoPisQtde(linha);
                    break;
                case "04":
                case "05":
                case "06":
                case "07":
                case "08":
                case "09":
                    pis.Item = GetDetImpostoPisNT(linha);
                    break;
                default:
                    pis.Item = GetDetImpostoPisOutr(linha);
                    break;
            }

            return pis;
        }

        /// <summary>
        /// The rate keeps four decimals only when it has more than two. Example: 1.65 gives 165
        /// with no remainder and is written with two decimals, while 0.7625 gives 76.25 with
        /// remainder 0.25 and keeps four.
        /// </summary>
        private TNFeInfNFeDetImpostoPISPISAliq GetDetImpostoPISAliq(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoPISPISAliq()
            {
                CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISAliqCST>(nameof(TNFeInfNFeDetImpostoPISPISAliq.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfPIS),
                vBC = linha.Pis.BaseCalculo.ParseToString(2),
                pPIS = linha.Pis.Aliquota * 100 % 1 != 0 ? linha.Pis.Aliquota.ParseToString(4) : linha.Pis.Aliquota.ParseToString(2),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Quantity-based PIS mirrors COFINS: fixed four-decimal commercial quantity and Aliquota
        /// as the per-unit rate.
        /// </summary>
        private TNFeInfNFeDetImpostoPISPISQtde GetDetImpostoPisQtde(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoPISPISQtde()
            {
                CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISQtdeCST>(nameof(TNFeInfNFeDetImpostoPISPISQtde.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfPIS),
                qBCProd = linha.QuantidadeCom.ParseToString(4),
                vAliqProd = linha.Pis.Aliquota.ParseToString(2),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        private TNFeInfNFeDetImpostoPISPISNT GetDetImpostoPisNT(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoPISPISNT()
            {
                CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISNTCST>(nameof(TNFeInfNFeDetImpostoPISPISNT.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfPIS)
            };
        }

        /// <summary>
        /// Other-type PIS uses the vBC and pPIS choice with values at matching indexes.
        /// </summary>
        private TNFeInfNFeDetImpostoPISPISOutr GetDetImpostoPisOutr(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoPISPISOutr()
            {
                CST = linha.CstPis.ParseEnumItem<TNFeInfNFeDetImpostoPISPISOutrCST>(nameof(TNFeInfNFeDetImpostoPISPISOutr.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfPIS),
                ItemsElementName = new List<ItemsChoiceType1>() { ItemsChoiceType1.vBC, ItemsChoiceType1.pPIS }.ToArray(),
                Items = new List<string>() { linha.Pis.BaseCalculo.ParseToString(2), linha.Pis.Aliquota.ParseToString(2) }.ToArray(),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// PIS-ST depends only on the tax flag, so unlike COFINS-ST it is written even when base,
        /// rate or value is zero.
        /// </summary>
        private TNFeInfNFeDetImpostoPISST GetDetImpostoPisSt(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoPISST pisSt = new TNFeInfNFeDetImpostoPISST();

            if (linha.PisSt.TemImposto)
            {
                pisSt.ItemsElementName = new List<ItemsChoiceType2>() { ItemsChoiceType2.vBC, ItemsChoiceType2.pPIS }.ToArray();
                pisSt.Items = new List<string>() { linha.PisSt.BaseCalculo.ParseToString(2), linha.PisSt.Aliquota.ParseToString(2) }.ToArray();
                pisSt.vPIS = linha.PisSt.ValorImposto.ParseToString(2);
            }
            else
            {
                pisSt = null;
            }

            return pisSt;
        }

        /// <summary>
        /// Import tax group only when the line carries II; customs expenses are always written as
        /// 0.00 and IOF comes from the same tax record.
        /// </summary>
        private object GetDetImpostoIi(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoII ii = new TNFeInfNFeDetImpostoII();
            if (linha.Ii.TemImposto)
            {
                ii.vBC = linha.Ii.BaseCalculo.ParseToString(2);
                ii.vII = linha.Ii.ValorImposto.ParseToString(2);
                ii.vIOF = linha.Ii.ValorIof.ParseToString(2);
                ii.vDespAdu = "0.00";
            }
            else
            {
                ii = null;
            }

            return ii;
        }

        /// <summary>
        /// IPI group only when the line carries IPI. An empty legal framework code becomes "999".
        /// CST 00, 49, 50 and 99 build the taxed group with base and rate; 01 to 05 and 51 to 55
        /// build the non-taxed group. The two lists share no code, so at most one of them sets
        /// Item.
        /// </summary>
        private object GetDetImpostoIpi(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoIPI ipi = new TNFeInfNFeDetImpostoIPI();
            if (linha.Ipi.TemImposto)
            {
                ipi.cEnq = string.IsNullOrEmpty(linha.Ipi.EnquadramentoLegalIpi) ? "999" : linha.Ipi.EnquadramentoLegalIpi;

                if (new List<string> { "00", "49", "50", "99" }.Any(pC => pC == linha.CstIpi))
                {
                    TNFeInfNFeDetImpostoIPIIPITrib ipiTrib = new TNFeInfNFeDetImpostoIPIIPITrib();
                    ipiTrib.CST = linha.CstIpi.ParseEnumItem<TNFeInfNFeDetImpostoIPIIPITribCST>(nameof(TNFeInfNFeDetImpostoIPIIPITrib.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfIPI);
                    ipiTrib.ItemsElementName = new List<ItemsChoiceType>() { ItemsChoiceType.vBC, ItemsChoiceType.pIPI }.ToArray();
                    ipiTrib.Items = new List<string>() { linha.Ipi.BaseCalculo.ParseToString(2), linha.Ipi.Aliquota.ParseToString(2) }.ToArray();
                    ipiTrib.vIPI = linha.Ipi.ValorImposto.ParseToString(2);

                    ipi.Item = ipiTrib;
                }

                if (new List<string> { "01", "02", "03", "04", "05", "51", "52", "53", "54", "55" }.Any(c => c == linha.CstIpi))
                {
                    TNFeInfNFeDetImpostoIPIIPINT ipiNt = new TNFeInfNFeDetImpostoIPIIPINT();
                    ipiNt.CST = linha.CstIpi.ParseEnumItem<TNFeInfNFeDetImpostoIPIIPINTCST>(nameof(TNFeInfNFeDetImpostoIPIIPINT.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTfIPI);
                    ipi.Item = ipiNt;
                }
            }
            else
            {
                ipi = null;
            }

            return ipi;
        }

        /// <summary>
        /// Chooses the ICMS group by CST suffix: two-digit codes for the normal regime, three-digit
        /// CSOSN codes for Simples Nacional. A suffix not listed here leaves icms null, and the
        /// method returns null so the line has no ICMS group; otherwise the result is wrapped in
        /// TNFeInfNFeDetImpostoICMS.
        /// </summary>
        private object GetDetImpostoIcms(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            object icms = null;

            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
            {
                return null;
            }

            switch (linha.CstSuffix)
            {
                case "00":
                    icms = GetDetImpostoIcms00(linha);
                    break;
                case "10":
                    icms = GetDetImpostoIcms10(linha);
                    break;
                case "20":
                    icms = GetDetImpostoIcms20(linha);
                    break;
                case "30":
                    icms = GetDetImpostoIcms30(linha);
                    break;
                case "40":
                case "41":
                case "50":
                    // Codes 40, 41 and 50 share the ICMS40 class, so the concrete CST is parsed
                    // from the suffix and passed in.
                    icms = GetDetImpostoIcms40_41_50(linha, linha.CstSuffix.ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS40CST>(nameof(TNFeInfNFeDetImpostoICMSICMS40.CST), tableName: linha.TableName, fieldName: Line.FieldsName.CSTCode));
                    break;
                case "51":  
                    icms = GetDetImpostoIcms51(linha);
                    break;
                case "60":
                    icms = GetDetImpostoIcms60(linha);
                    break;
                case "70":
                    icms = GetDetImpostoIcms70(linha);
                    break;
                case "90":
                    icms = GetDetImpostoIcms90(linha);
                    break;
                case "101":
                    icms = GetDetImpostoIcms101(linha);
                    break;
                case "102":
                case "103":
                case "300":
                case "400":
                    icms = GetDetImpostoIcms102_103_300_400(linha);
                    break;
                case "201":
                    icms = GetDetImpostoIcms201(linha);
                    break;
                case "202":
                case "203":
                    icms = GetDetImpostoIcms202_203(linha);
                    break;
                case "500":
                    icms = GetDetImpostoIcms500(linha);
                    break;
                case "900":
                    icms = GetDetImpostoIcms900(linha);
                    break;
            }

            if (icms != null)
            {
                return new TNFeInfNFeDetImpostoICMS() { Item = icms };
            }

            return null;
        }

        /// <summary>
        /// CSOSN 900 carries both own ICMS and ST. The reduction, margin and ST reduction
        /// percentages are written only when non-zero, and both Simples credit fields are always
        /// zero.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN900 GetDetImpostoIcms900(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN900 icms900 = new TNFeInfNFeDetImpostoICMSICMSSN900();
            icms900.orig = GetDetImpostoIcmsOrig(linha);
            icms900.CSOSN = TNFeInfNFeDetImpostoICMSICMSSN900CSOSN.Item900;
            icms900.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN900ModBC>(nameof(TNFeInfNFeDetImpostoICMSICMSSN900.modBC), tableName: linha.Icms.TableName);
            icms900.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            if (linha.Icms.U_Reducao1 != 0)
            {
                icms900.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            }
            icms900.pICMS = linha.Icms.Aliquota.ParseToString(2);
            icms900.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            icms900.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN900ModBCST>(nameof(TNFeInfNFeDetImpostoICMSICMSSN900.modBCST), tableName: linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icms900.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }

            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms900.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            icms900.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms900.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icms900.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            icms900.pCredSN = (0.0M).ParseToString(2);
            icms900.vCredICMSSN = (0.0M).ParseToString(2);

            return icms900;
        }

        /// <summary>
        /// CSOSN 500 reports ST already retained, taken from the line's ST base and value.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN500 GetDetImpostoIcms500(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoICMSICMSSN500
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CSOSN = TNFeInfNFeDetImpostoICMSICMSSN500CSOSN.Item500,
                vBCSTRet = linha.IcmsSt.BaseCalculo.ParseToString(2),
                vICMSSTRet = linha.IcmsSt.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// CSOSN 202 and 203 share one class with the code parsed from the suffix; unlike 201 and
        /// 900 they carry no credit fields.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN202 GetDetImpostoIcms202_203(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN202 icms202 = new TNFeInfNFeDetImpostoICMSICMSSN202();
            icms202.orig = GetDetImpostoIcmsOrig(linha);
            icms202.CSOSN = linha.CstSuffix.ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN202CSOSN>(nameof(TNFeInfNFeDetImpostoICMSICMSSN202.CSOSN), tableName: linha.TableName, fieldName: Line.FieldsName.CSTCode);
            icms202.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN202ModBCST>(nameof(TNFeInfNFeDetImpostoICMSICMSSN202.modBCST), tableName: linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icms202.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms202.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icms202.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms202.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icms202.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            return icms202;
        }

        /// <summary>
        /// CSOSN 201: ST data with optional margin and reduction, and Simples credit fixed at zero
        /// rate and value.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN201 GetDetImpostoIcms201(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMSSN201 icms201 = new TNFeInfNFeDetImpostoICMSICMSSN201();
            icms201.orig = GetDetImpostoIcmsOrig(linha);
            icms201.CSOSN = TNFeInfNFeDetImpostoICMSICMSSN201CSOSN.Item201;
            icms201.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN201ModBCST>(nameof(TNFeInfNFeDetImpostoICMSICMSSN201.modBCST), tableName: linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icms201.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms201.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icms201.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms201.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icms201.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            icms201.pCredSN = (0.0M).ParseToString(2);
            icms201.vCredICMSSN = (0.0M).ParseToString(2);

            return icms201;
        }

        /// <summary>
        /// CSOSN 102, 103, 300 and 400 share one class holding only origin and the code parsed from
        /// the suffix.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN102 GetDetImpostoIcms102_103_300_400(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoICMSICMSSN102()
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CSOSN = linha.CstSuffix.ParseEnumItem<TNFeInfNFeDetImpostoICMSICMSSN102CSOSN>(nameof(TNFeInfNFeDetImpostoICMSICMSSN102.CSOSN), tableName: linha.TableName, fieldName: Line.FieldsName.CSTCode)
            };
        }

        /// <summary>
        /// CSOSN 101 always reports a zero credit rate and zero credit value.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMSSN101 GetDetImpostoIcms101(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoICMSICMSSN101()
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CSOSN = TNFeInfNFeDetImpostoICMSICMSSN101CSOSN.Item101,
                pCredSN = (0.0M).ParseToString(2),
                vCredICMSSN = (0.0M).ParseToString(2)
            };
        }

        /// <summary>
        /// CST 00: full taxation with base mode from GetDetImpostoIcmsmodBC and base, rate and
        /// value from the line's ICMS.
        /// </summary>
        private TNFeInfNFeDetImpostoICMSICMS00 GetDetImpostoIcms00(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoICMSICMS00
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS00CST.Item00,
                modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS00ModBC>(nameof(TNFeInfNFeDetImpostoICMSICMS00.modBC), tableName: linha.Icms.TableName),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// CST 10: own ICMS plus ST; margin and ST base reduction appear only when non-zero, while
        /// the ST base, rate and value are always written.
        /// </summary>
        private object GetDetImpostoIcms10(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS10 icms10 = new TNFeInfNFeDetImpostoICMSICMS10();
            icms10.orig = GetDetImpostoIcmsOrig(linha);
            icms10.CST = TNFeInfNFeDetImpostoICMSICMS10CST.Item10;
            icms10.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS10ModBC>(nameof(TNFeInfNFeDetImpostoICMSICMS10.modBC), tableName: linha.Icms.TableName);
            icms10.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            icms10.pICMS = linha.Icms.Aliquota.ParseToString(2);
            icms10.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            icms10.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS10ModBCST>(nameof(TNFeInfNFeDetImpostoICMSICMS10.modBCST), tableName: linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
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
            return icms10;
        }

        /// <summary>
        /// CST 20 always writes the base reduction percentage, even when it is zero, unlike the
        /// optional reduction in CSOSN 900.
        /// </summary>
        private object GetDetImpostoIcms20(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoICMSICMS20()
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS20CST.Item20,
                modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS20ModBC>(nameof(TNFeInfNFeDetImpostoICMSICMS20.modBC), tableName: linha.Icms.TableName),
                pRedBC = linha.Icms.U_Reducao1.ParseToString(2),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// The origin is the leading segment of CstCode up to the first dot, as BeforeOrEmpty
        /// extracts it, parsed into Torig with the CST field named for context.
        /// </summary>
        private Torig GetDetImpostoIcmsOrig(NotaFiscalLinha linha)
        {
            return linha.CstCode.BeforeOrEmpty(".").ParseEnumItem<Torig>("orig", tableName: linha.TableName, fieldName: Line.FieldsName.CSTCode);
        }

        /// <summary>
        /// CST 30: ST only, no own ICMS values; margin and reduction are optional as in the other
        /// ST groups.
        /// </summary>
        private object GetDetImpostoIcms30(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS30 icms30 = new TNFeInfNFeDetImpostoICMSICMS30();
            icms30.orig = GetDetImpostoIcmsOrig(linha);
            icms30.CST = TNFeInfNFeDetImpostoICMSICMS30CST.Item30;
            icms30.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS30ModBCST>(nameof(TNFeInfNFeDetImpostoICMSICMS30.modBCST), tableName: linha.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icms30.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms30.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icms30.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms30.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icms30.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            return icms30;
        }

        /// <summary>
        /// Exempt, untaxed and suspended codes write origin and CST only; vICMS and motDesICMS are
        /// explicitly null so the serializer omits them.
        /// </summary>
        private object GetDetImpostoIcms40_41_50(NotaFiscalLinha linha, TNFeInfNFeDetImpostoICMSICMS40CST pCstSuffix)
        {
            return new TNFeInfNFeDetImpostoICMSICMS40()
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = pCstSuffix,
                vICMS = null,
                motDesICMS = null
            };
        }

        /// <summary>
        /// CST 51 writes the full ICMS set with the reduction always present; these lines are the
        /// ones GetTotalIcmsTo leaves out of vBC and vICMS.
        /// </summary>
        private object GetDetImpostoIcms51(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoICMSICMS51()
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS51CST.Item51,
                modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS51ModBC>(nameof(TNFeInfNFeDetImpostoICMSICMS51.modBC), tableName: linha.Icms.TableName),
                pRedBC = linha.Icms.U_Reducao1.ParseToString(2),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// CST 60 reports previously retained ST using the line's ST base and value.
        /// </summary>
        private object GetDetImpostoIcms60(NotaFiscalLinha linha)
        {
            return new TNFeInfNFeDetImpostoICMSICMS60()
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS60CST.Item60,
                vBCSTRet = linha.IcmsSt.BaseCalculo.ParseToString(2),
                vICMSSTRet = linha.IcmsSt.ValorImposto.ParseToString(2),
            };
        }

        /// <summary>
        /// CST 70: reduced own ICMS plus ST; the own-tax reduction is always written, the ST margin
        /// and reduction only when non-zero.
        /// </summary>
        private object GetDetImpostoIcms70(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS70 icms70 = new TNFeInfNFeDetImpostoICMSICMS70
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = TNFeInfNFeDetImpostoICMSICMS70CST.Item70,
                modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS70ModBC>(nameof(TNFeInfNFeDetImpostoICMSICMS70.modBC), tableName: linha.Icms.TableName),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pRedBC = linha.Icms.U_Reducao1.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2),
                modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS70ModBCST>(nameof(TNFeInfNFeDetImpostoICMSICMS70.modBCST), tableName: linha.IcmsSt.TableName)
            };

            if (linha.IcmsSt.U_Lucro != 0)
            {
                icms70.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms70.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }

            icms70.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms70.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icms70.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);

            return icms70;
        }

        /// <summary>
        /// CST 90 follows the same pattern as CST 10, with optional ST margin and reduction.
        /// </summary>
        private object GetDetImpostoIcms90(NotaFiscalLinha linha)
        {
            TNFeInfNFeDetImpostoICMSICMS90 icms90 = new TNFeInfNFeDetImpostoICMSICMS90();
            icms90.orig = GetDetImpostoIcmsOrig(linha);
            icms90.CST = TNFeInfNFeDetImpostoICMSICMS90CST.Item90;
            icms90.modBC = GetDetImpostoIcmsmodBC(linha.Icms).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS90ModBC>(nameof(TNFeInfNFeDetImpostoICMSICMS90.modBC), tableName: linha.Icms.TableName);
            icms90.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            icms90.pICMS = linha.Icms.Aliquota.ParseToString(2);
            icms90.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            icms90.modBCST = GetDetImpostoIcmsmodBcSt(linha.IcmsSt).ParseEnumItem<TNFeInfNFeDetImpostoICMSICMS90ModBCST>(nameof(TNFeInfNFeDetImpostoICMSICMS90.modBCST), tableName: linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icms90.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icms90.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icms90.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icms90.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icms90.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            return icms90;
        }

        /// <summary>
        /// Derives the ST base mode by precedence: "+1" in the part of StaCode returned by
        /// SubstringOrEmpty(3, 4) gives 1, "-1" gives 2, otherwise a positive margin gives 4, then
        /// a positive minimum price gives 5, else 0. The callers parse the number into each group's
        /// own modBCST enum.
        /// </summary>
        private int GetDetImpostoIcmsmodBcSt(NotaFiscalImposto pIcmsSt)
        {
            int modBCST = 0;

            if (pIcmsSt.StaCode.SubstringOrEmpty((3), 4) == "+1")
                modBCST = 1;
            else if (pIcmsSt.StaCode.SubstringOrEmpty((3), 4) == "-1")
                modBCST = 2;
            else if (pIcmsSt.U_Lucro > 0)
                modBCST = 4;
            else if (pIcmsSt.U_PrecoMin > 0)
                modBCST = 5;

            return modBCST;
        }

        /// <summary>
        /// Own-tax base mode defaults to 3; a positive margin gives 0, and only without a margin
        /// does a positive minimum price give 1. The number is parsed into each group's modBC enum
        /// by the caller.
        /// </summary>
        private int GetDetImpostoIcmsmodBC(NotaFiscalImposto pIcms)
        {
            int modBC = 3;
            if (pIcms.U_Lucro > 0)
            {
                modBC = 0;
            }
            else if (pIcms.U_PrecoMin > 0)
            {
                modBC = 1;
            }

            return modBC;
        }

        /// <summary>
        /// Builds the product part of a det; quantities, unit prices and vProd use the precision
        /// fields set by GetNfe, other values a fixed precision.
        /// </summary>
        private TNFeInfNFeDetProd GetDetProd(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            TNFeInfNFeDetProd prod = new TNFeInfNFeDetProd
            {
                cProd = linha.CodigoItem.NoAccents().ToParserSimbol(false),
                cEAN = linha.Ean,
                cEANTrib = linha.EanTrib,
                xProd = linha.Descricao,
                NCM = linha.Ncm.MaxLength(8),
                CFOP = linha.Cfop.Code.ParseEnumItem<TCfop>(nameof(TNFeInfNFeDetProd.CFOP), tableName: linha.TableName, fieldName: Line.FieldsName.CFOPCode)
            };
            prod.uCom = linha.UnidadeCom;
            // For an ICMS-ST refund every quantity, price and total is zero at the configured
            // precision, indTot is fixed to Item1 and the method returns early, so freight,
            // discounts, lots, import declarations and FCI are never written.
            if (opcoes.IsRessarcimentoIcmsSt)
            {
                prod.qCom = 0M.ParseToString(this._decimalForQuantity);
                prod.vUnCom = 0M.ParseToString(this._decimalForPrice);
                prod.vProd = 0M.ParseToString(this._decimalForTotal);
                prod.uTrib = linha.UnidadeTrib;
                prod.qTrib = 0M.ParseToString(this._decimalForQuantity);
                prod.vUnTrib = 0M.ParseToString(this._decimalForPrice);
                prod.indTot = TNFeInfNFeDetProdIndTot.Item1;

                return prod;
            }

            prod.qCom = linha.QuantidadeCom.ParseToString(this._decimalForQuantity);
            prod.vUnCom = linha.ValorUnitarioCom.ParseToString(this._decimalForPrice);
            prod.vProd = linha.ValorProduto.ParseToString(this._decimalForTotal);

            prod.uTrib = linha.UnidadeTrib;
            prod.qTrib = linha.QuantidadeTrib.ParseToString(this._decimalForQuantity);
            prod.vUnTrib = linha.ValorUnitarioTrib.ParseToString(this._decimalForPrice);
            // Freight and insurance are written only when positive, while discount and other
            // expenses are written for any non-zero value.
            if (linha.ValorFrete > 0)
            {
                prod.vFrete = linha.ValorFrete.ParseToString(2);
            }
            if (linha.ValorSeguro > 0)
            {
                prod.vSeg = linha.ValorSeguro.ParseToString(2);
            }
            if (linha.ValorDesconto != 0)
            {
                prod.vDesc = linha.ValorDesconto.ParseToString(2);
            }

            if (linha.ValorOutros != 0)
            {
                prod.vOutro = linha.ValorOutros.ParseToString(2);
            }

            // The enum is cast from 1 when the line composes the invoice total and 0 otherwise.
            prod.indTot = (TNFeInfNFeDetProdIndTot)(linha.IndTot == IndTotEnum.CompõeValorTotal ? 1 : 0);
            // Empty order number and order item become null so their elements are omitted.
            prod.xPed = string.IsNullOrEmpty(linha.xPed) ? null : linha.xPed;
            prod.nItemPed = string.IsNullOrEmpty(linha.nItemPed) ? null : linha.nItemPed;

            // Lots become medicine entries and import declarations become DI groups, each only
            // when the line has any.
            if (linha.Lotes.Any())
            {
                prod.Items = GetMed(linha);
            }

            if (linha.DeclaracoesImportacao.Any())
            {
                prod.DI = GetDi(linha, opcoes);
            }

            if (!String.IsNullOrWhiteSpace(linha.NumeroFci))
            {
                prod.nFCI = linha.NumeroFci;
            }

            return prod;
        }

        /// <summary>
        /// Maps each import declaration with its additions; texts lose accents and symbols and are
        /// cut to field limits, and dates use yyyy-MM-dd.
        /// </summary>
        private TNFeInfNFeDetProdDI[] GetDi(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            List<TNFeInfNFeDetProdDI> dis = new List<TNFeInfNFeDetProdDI>();
            foreach (NotaFiscalLinhaDi itemDi in linha.DeclaracoesImportacao)
            {
                TNFeInfNFeDetProdDI di = new TNFeInfNFeDetProdDI
                {
                    nDI = itemDi.NumDi.NoSimbols().NoAccents().MaxLength(15),
                    dDI = itemDi.DataDi.ToString("yyyy-MM-dd"),
                    xLocDesemb = itemDi.LocalDesembaraco.NoAccents().NoSimbols().MaxLength(60),
                    UFDesemb = itemDi.UfLocalDesembaraco.ParseEnum<TUfEmi>(nameof(TNFeInfNFeDetProdDI.UFDesemb), opcoes.ImporterTableName, Importer.FieldsName.PlaceState),
                    dDesemb = itemDi.DataDesembaraco.ToString("yyyy-MM-dd"),
                    cExportador = itemDi.CodigoExportador.NoAccents().NoSimbols().MaxLength(60)
                };

                List<TNFeInfNFeDetProdDIAdi> adi = new List<TNFeInfNFeDetProdDIAdi>();

                // Additions go out ordered by their number whatever the source order.
                foreach (NotaFiscalLinhaDiAdicao itemAdi in itemDi.Adicoes.OrderBy(c => c.NumeroAdicao))
                {
                    TNFeInfNFeDetProdDIAdi tAdi = new TNFeInfNFeDetProdDIAdi();

                    // The addition number is written only when positive and cut to 3 characters;
                    // the sequence number is always written and cut to 5.
                    if (itemAdi.NumeroAdicao > 0)
                        tAdi.nAdicao = itemAdi.NumeroAdicao.ToString(CultureInfo.InvariantCulture).MaxLength(3);

                    tAdi.nSeqAdic = itemAdi.NumeroSequencialItem.ToString(CultureInfo.InvariantCulture).MaxLength(5);
                    tAdi.cFabricante = itemAdi.CodigoFabricante.NoAccents().NoSimbols().MaxLength(60);
                    // The DI discount appears only when non-zero.
                    if (itemAdi.ValorDescontoDi != decimal.Zero)
                    {
                        tAdi.vDescDI = itemAdi.ValorDescontoDi.ParseToString(2);
                    }

                    adi.Add(tAdi);
                }

                di.adi = adi.ToArray();

                dis.Add(di);
            }

            return dis.ToArray();
        }

        /// <summary>
        /// One medicine entry per lot in list order: lot quantity with three decimals, dates in
        /// yyyy-MM-dd and maximum consumer price with two decimals.
        /// </summary>
        private TNFeInfNFeDetProdMed[] GetMed(NotaFiscalLinha linha)
        {
            List<TNFeInfNFeDetProdMed> meds = new List<TNFeInfNFeDetProdMed>();
            foreach (NotaFiscalLinhaLote item in linha.Lotes)
            {
                TNFeInfNFeDetProdMed med = new TNFeInfNFeDetProdMed();
                med.nLote = item.NumeroLote;
                med.qLote = item.Quantidade.ParseToString(3);
                med.dFab = item.DataFabricacao.ToString("yyyy-MM-dd");
                med.dVal = item.DataValidade.ToString("yyyy-MM-dd");
                med.vPMC = item.PrecoMaximoConsumidor.ParseToString(2);

                meds.Add(med);
            }

            return meds.ToArray();
        }

        /// <summary>
        /// Builds the delivery place from LocalEntrega using the same identification rule as the
        /// recipient.
        /// </summary>
        private TLocal GetEntrega(NotaFiscal notaFiscal)
        {
            TLocal local = new TLocal();

            // Importer or exporter parties get a CNPJ element holding an empty string; other
            // parties get CNPJ when IsCnpj holds and CPF otherwise. The single bar evaluates both
            // flags, which makes no difference here.
            if (notaFiscal.LocalEntrega.FiscalIds.IsImporter | notaFiscal.LocalEntrega.FiscalIds.IsExporter)
            {
                local.ItemElementName = ItemChoiceType4.CNPJ;
                local.Item = string.Empty;
            }
            else if (notaFiscal.LocalEntrega.FiscalIds.IsCnpj())
            {
                local.ItemElementName = ItemChoiceType4.CNPJ;
                local.Item = notaFiscal.LocalEntrega.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                local.ItemElementName = ItemChoiceType4.CPF;
                local.Item = notaFiscal.LocalEntrega.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }

            // The street keeps symbols and only loses accents; the complement is written only when
            // something remains after cleaning.
            local.xLgr = notaFiscal.LocalEntrega.Endereco.Street.NoAccents().MaxLength(60);
            local.nro = notaFiscal.LocalEntrega.Endereco.StreetNo.MaxLength(60);

            var xCompl = notaFiscal.LocalEntrega.Endereco.Building.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(xCompl))
            {
                local.xCpl = xCompl;
            }

            local.xBairro = notaFiscal.LocalEntrega.Endereco.Block.NoAccents().NoSimbols().MaxLength(60);
            local.cMun = notaFiscal.LocalEntrega.Endereco.IbgeCode.NoSimbols().MaxLength(7);
            local.xMun = notaFiscal.LocalEntrega.Endereco.CountyName.NoAccents().MaxLength(60);
            local.UF = notaFiscal.LocalEntrega.Endereco.State.ParseEnum<TUf>("enderDest.UF", tableName: County.Definition.TableName, fieldName: County.FieldsName.State);

            return local;
        }

        /// <summary>
        /// Builds the recipient with the same CNPJ/CPF rule as the delivery place, plus address,
        /// country, phone, state registration, SUFRAMA and e-mail.
        /// </summary>
        private TNFeInfNFeDest GetDest(NotaFiscal notaFiscal)
        {
            TNFeInfNFeDest dest = new TNFeInfNFeDest();

            if (notaFiscal.Destinatario.FiscalIds.IsImporter | notaFiscal.Destinatario.FiscalIds.IsExporter)
            {
                dest.ItemElementName = ItemChoiceType3.CNPJ;
                dest.Item = string.Empty;
            }
            else if (notaFiscal.Destinatario.FiscalIds.IsCnpj())
            {
                dest.ItemElementName = ItemChoiceType3.CNPJ;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                dest.ItemElementName = ItemChoiceType3.CPF;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }

            dest.xNome = notaFiscal.Destinatario.RazaoSocial.NoAccents().MaxLength(60);
            dest.enderDest = new TEndereco();
            dest.enderDest.xLgr = notaFiscal.Destinatario.Endereco.Street.NoAccents().MaxLength(60);
            dest.enderDest.nro = notaFiscal.Destinatario.Endereco.StreetNo.MaxLength(60);

            var xCompl = notaFiscal.Destinatario.Endereco.Building.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(xCompl))
            {
                dest.enderDest.xCpl = xCompl;
            }

            dest.enderDest.xBairro = notaFiscal.Destinatario.Endereco.Block.NoAccents().NoSimbols().MaxLength(60);
            dest.enderDest.cMun = notaFiscal.Destinatario.Endereco.IbgeCode.NoSimbols().MaxLength(7);
            dest.enderDest.xMun = notaFiscal.Destinatario.Endereco.CountyName.NoAccents().MaxLength(60);
            dest.enderDest.UF = notaFiscal.Destinatario.Endereco.State.ParseEnum<TUf>("enderDest.UF", tableName: County.Definition.TableName, fieldName: County.FieldsName.State);
            dest.enderDest.CEP = notaFiscal.Destinatario.Endereco.ZipCode.NoSimbols().MaxLength(8);
            // The country code is parsed into Tpais with the country table named for context, and
            // cPaisSpecified makes the serializer write it.
            dest.enderDest.cPais = notaFiscal.Destinatario.Endereco.BacenCountry.ParseEnumItem<Tpais>("cPais", tableName: TaxOne.DI.Entidades.BacenCountry.Definition.TableName, fieldName: TaxOne.DI.Entidades.BacenCountry.FieldsName.BacenCode);
            dest.enderDest.cPaisSpecified = true;
            dest.enderDest.xPais = notaFiscal.Destinatario.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60);
            // Phone and e-mail are written only when non-empty.
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Telefone))
            {
                dest.enderDest.fone = notaFiscal.Destinatario.Telefone;
            }

            // The state registration is always assigned, possibly as an empty string; SUFRAMA is
            // written only when present and cut to 9 characters.
            dest.IE = notaFiscal.Destinatario.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper();
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Suframa))
            {
                dest.ISUF = notaFiscal.Destinatario.FiscalIds.Suframa.NoSimbols().MaxLength(9);
            }

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Email))
            {
                dest.email = notaFiscal.Destinatario.Email;
            }

            return dest;
        }

        /// <summary>
        /// Builds the identification group; the nota must have at least one line, because First
        /// throws on an empty list and the first line's CFOP drives SetFinNfe.
        /// </summary>
        private TNFeInfNFeIde GetIde(NotaFiscal notaFiscal)
        {
            TNFeInfNFeIde ide = new TNFeInfNFeIde();

            NotaFiscalCFOP cfop = notaFiscal.Linhas.First().Cfop;

            // cUF is the first two characters of the issuer's IBGE code; a seven-digit code
            // starting with 35 yields "35". The code must have at least two characters or
            // Substring throws.
            ide.cUF = notaFiscal.CodigoIbge.Substring(0, 2)
                .ParseEnumItem<TCodUfIBGE>(nameof(ide.cUF), tableName: notaFiscal.TableName, fieldName: CompanySource.FieldsName.IbgeCode);

            ide.natOp = notaFiscal.NatOp.NoAccents().NoSimbols().MaxLength(60);

            // Payment indicator: one installment with a positive value gives Item0; more than one
            // with a positive sum gives Item1; anything else, including no installments or a
            // single zero one, gives Item2.
            if (notaFiscal.Parcelas.Count == 1 && notaFiscal.Parcelas.First().ValorParcela > 0)
            {
                ide.indPag = TNFeInfNFeIdeIndPag.Item0;
            }
            else
            {
                if (notaFiscal.Parcelas.Count > 1 && notaFiscal.Parcelas.Sum(c => c.ValorParcela) > 0)
                {
                    ide.indPag = TNFeInfNFeIdeIndPag.Item1;
                }
                else
                {
                    ide.indPag = TNFeInfNFeIdeIndPag.Item2;
                }
            }

            ide.mod = TMod.Item55;

            ide.serie = notaFiscal.Serie.MaxLength(3);
            ide.nNF = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture).MaxLength(9);

            // cMunFG takes the full IBGE code without cleaning or truncation.
            ide.cMunFG = notaFiscal.CodigoIbge;
            ide.dEmi = notaFiscal.DataEmissaoNfe.ToString("yyyy-MM-dd");

            // Exit date and time are written only when the option asks. Manual values replace the
            // computed ones: any date after DateTime.MinValue, and any hour above zero.
            if (notaFiscal.Opcoes.CreateDateOutTag)
            {
                ide.dSaiEnt = notaFiscal.DataEntradaSaida.ToString("yyyy-MM-dd");
                ide.hSaiEnt = notaFiscal.HoraEntradaSaida.ToHourString();

                if (notaFiscal.DataManualSaida > DateTime.MinValue)
                {
                    ide.dSaiEnt = notaFiscal.DataManualSaida.ToString("yyyy-MM-dd");
                }

                if (notaFiscal.HoraManualSaida > 0)
                {
                    // The manual hour is an hhmm number padded to four digits. Example: 930
                    // becomes "0930" and then "09:30:00".
                    var horaManualSaida = $"{notaFiscal.HoraManualSaida:D4}";
                    ide.hSaiEnt = $"{horaManualSaida.Substring(0, 2)}:{horaManualSaida.Substring(2)}:00";
                }
            }

            // The enum is cast from 0 for inbound documents and 1 for every other type;
            // tpNFSpecified makes the serializer write it.
            ide.tpNF = (TNFeInfNFeIdeTpNF)(notaFiscal.TipoNf == TipoDocumentoFiscalEnum.Entrada ? 0 : 1);
            ide.tpNFSpecified = true;
            ide.tpImp = TNFeInfNFeIdeTpImp.Item1;

            // Purpose and referenced notes are decided after the rest of ide. E-mail copies are
            // appended in carrier, contacts, sellers order, which is the order they appear in the
            // list.
            SetFinNfe(notaFiscal, cfop, ide);

            SetCarrierEmailCopiaIfExists(ide, notaFiscal);
            SetContactEmailCopiaIfExists(ide, notaFiscal);
            SetSalesEmailCopyIfExists(ide, notaFiscal);

            return ide;
        }

        /// <summary>
        /// Sets finNFe and referenced notes. A tax complement or transfer gets Item2 and returns;
        /// only the complement also references the first entry of NotaReferenciaLista, which must
        /// then exist. Otherwise CFOP 1604 or a chargeback gives Item3, and a chargeback also
        /// references the first note. With none of these, finNFe keeps its default.
        /// </summary>
        private void SetFinNfe(NotaFiscal notaFiscal, NotaFiscalCFOP cfop, TNFeInfNFeIde ide)
        {
            if (notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                ide.finNFe = TFinNFe.Item2;

                if (notaFiscal.Opcoes.IsTaxTransf)
                {
                    return;
                }

                TNFeInfNFeIdeNFref nFref = new TNFeInfNFeIdeNFref { ItemElementName = ItemChoiceType1.refNFe, Item = notaFiscal.NotaReferenciaLista.First().ChaveAcessoNfe };
                ide.NFref = new TNFeInfNFeIdeNFref[] { nFref };

                return;
            }

            if (cfop.Code == "1604")
            {
                ide.finNFe = TFinNFe.Item3;
            }

            if (notaFiscal.Opcoes.IsChargeBack)
            {
                ide.finNFe = TFinNFe.Item3;

                TNFeInfNFeIdeNFref nFref = new TNFeInfNFeIdeNFref { ItemElementName = ItemChoiceType1.refNFe, Item = notaFiscal.NotaReferenciaLista.First().ChaveAcessoNfe };
                ide.NFref = new TNFeInfNFeIdeNFref[] { nFref };
            }
        }

        /// <summary>
        /// Adds each contact's e-mail of the recipient; empty addresses are skipped by
        /// AddEmailCopyIfExists.
        /// </summary>
        private void SetContactEmailCopiaIfExists(TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            foreach (var contato in notaFiscal.Destinatario.Contatos)
            {
                AddEmailCopyIfExists(ide, contato.EMail);
            }
        }

        /// <summary>
        /// Adds every seller e-mail of the nota, in list order.
        /// </summary>
        private void SetSalesEmailCopyIfExists(TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            foreach (var email in notaFiscal.ListaEmailsVendedores)
            {
                AddEmailCopyIfExists(ide, email);
            }
        }

        /// <summary>
        /// Adds the carrier e-mail only when a carrier exists.
        /// </summary>
        private void SetCarrierEmailCopiaIfExists(TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            if (notaFiscal.Transportadora != null)
            {
                AddEmailCopyIfExists(ide, notaFiscal.Transportadora.Email);
            }
        }

        /// <summary>
        /// Null or empty addresses are skipped so no empty entries or stray commas reach the list.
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
        /// Creates the copy holder on first use and appends with a comma separator. Example: adding
        /// a@x then b@y gives "a@x,b@y". Duplicate addresses are appended again.
        /// </summary>
        private static void AddMailCopia(TNFeInfNFeIde ide, string eMail)
        {
            if(ide.emailCopia == null)
            {
                ide.emailCopia = new TEmailCopia();
            }

            if(!String.IsNullOrEmpty(ide.emailCopia.listaEmails))
            {
                ide.emailCopia.listaEmails += ",";
            }

            ide.emailCopia.listaEmails += eMail;
        }

        /// <summary>
        /// Builds the issuer; the identifier is always a CNPJ, and the tax regime code is parsed
        /// into the CRT enum with the settings field named for context.
        /// </summary>
        private TNFeInfNFeEmit GetEmit(NotaFiscal notafiscal)
        {
            TNFeInfNFeEmit emit = new TNFeInfNFeEmit();

            emit.ItemElementName = ItemChoiceType2.CNPJ;
            emit.Item = notafiscal.Emitente.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            emit.xNome = notafiscal.Emitente.RazaoSocial.MaxLength(60);
            emit.xFant = notafiscal.Emitente.NomeFantasia.NoAccents().NoSimbols().MaxLength(60);
            emit.CRT = notafiscal.Emitente.FiscalIds.CodigoRegimeTributario.To<int>().ParseEnumItem<TNFeInfNFeEmitCRT>(nameof(TNFeInfNFeEmit.CRT), tableName: notafiscal.TableName, fieldName: SettingCompany.FieldsName.TaxRegimeId);
            emit.IE = notafiscal.Emitente.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper();

            // For combined documents or when the state option is set, the municipal registration
            // copies the already cleaned state registration and the CNAE is added, cut to 7
            // characters.
            if (notafiscal.Opcoes.IsNfeConjugada || notafiscal.Opcoes.IsStateIsDf)
            {
                emit.IM = emit.IE;
                emit.CNAE = notafiscal.Emitente.FiscalIds.Cnae.NoSimbols().NoAccents().MaxLength(7);
            }

            // The ST state registration is written only when present, cleaned, cut to 14
            // characters and upper-cased.
            var IEST = notafiscal.Emitente.FiscalIds.InscricaoEstatualST;
            if (!string.IsNullOrEmpty(IEST))
            {
                emit.IEST = IEST.NoSimbols().MaxLength(14).ToUpper();
            }

            emit.enderEmit = new TEnderEmi();
            emit.enderEmit.CEP = notafiscal.Emitente.Endereco.ZipCode.NoSimbols().MaxLength(8);
            emit.enderEmit.UF = notafiscal.Emitente.Endereco.State.ParseEnum<TUfEmi>("enderEmit.UF", tableName: notafiscal.TableName, fieldName: CompanySource.FieldsName.State);
            emit.enderEmit.cPais = notafiscal.Emitente.Endereco.BacenCountry.ParseEnumItem<TEnderEmiCPais>("enderEmit.cPais", tableName: notafiscal.TableName, fieldName: CompanySource.FieldsName.State);
            emit.enderEmit.cPaisSpecified = true;
            // Phone is the area code followed by the number, both without spaces or symbols, cut
            // to 14 characters; for example "(11)" and "1234-5678" give "1112345678".
            emit.enderEmit.fone = string.Format("{0}{1}", notafiscal.Emitente.DddTelefone.NoSpaces().NoSimbols(), notafiscal.Emitente.Telefone.NoSpaces().NoSimbols()).MaxLength(14);
            emit.enderEmit.nro = notafiscal.Emitente.Endereco.StreetNo.MaxLength(60);
            emit.enderEmit.xBairro = notafiscal.Emitente.Endereco.Block.NoAccents().NoSimbols().MaxLength(60);

            var xCompl = notafiscal.Emitente.Endereco.Building.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(xCompl))
            {
                emit.enderEmit.xCpl = xCompl;
            }

            emit.enderEmit.xLgr = notafiscal.Emitente.Endereco.Street.NoAccents().NoSimbols().MaxLength(60);
            emit.enderEmit.cMun = notafiscal.Emitente.Endereco.IbgeCode.NoSimbols().MaxLength(7);
            emit.enderEmit.xMun = notafiscal.Emitente.Endereco.CountyName.NoAccents().NoSimbols().MaxLength(60);
            // Country name is always Brasil, with the Specified flag so it is written.
            emit.enderEmit.xPais = TEnderEmiXPais.Brasil;
            emit.enderEmit.xPaisSpecified = true;

            return emit;
        }

        /// <summary>
        /// Loads the Process, builds the batch with GetNfe, serializes it and writes it as
        /// lote-{batch id}.xml in pPathToSend, so batch 42 becomes lote-42.xml; returns the value
        /// given by FileService.WriteFile.
        /// </summary>
        public string CreateXml(long pBatchId, string pPathToSend)
        {
            Process processo = DBInvOne.GetByKey<Process>(pBatchId, "Processo");

            TEnviNFe tEnviNFe = GetNfe(pBatchId, processo.DocEntry, processo.DocTypeEnum, processo.CompanyId);

            var xmlSerializer = new XmlSerializer<TEnviNFe>();
            String xml = xmlSerializer.Serialize(tEnviNFe);

            var batchFileName = Path.Combine(pPathToSend, $"lote-{pBatchId}.xml");
            var fileCreated = FileService.WriteFile(batchFileName, xml);

            return fileCreated;
        }

        /// <summary>
        /// Reads a receipt reply file and maps it to a new ProcessHist. The reply's batch id goes
        /// into BatchId, and the first protocol, when present, supplies status, message, protocol
        /// number, access key and receipt time.
        /// </summary>
        internal ProcessHist GetNfeReturn(string pFileName)
        {
            var fileContents = TenteLerOXml3Vezes(pFileName);

            var xmlSerializer = new XmlSerializer<TRetConsReciNFe>();
            var retConsReciNFe = xmlSerializer.Deserialize(fileContents);

            ProcessHist historico = DBInvOne.CreateObject<ProcessHist>();
            TProtNFeInfProt infProtNfe = new TProtNFeInfProt();
            // Without a protocol only the batch-level status is known, so the receipt time is the
            // current local time and protocol number and key stay unset.
            if (retConsReciNFe.protNFe == null)
            {
                infProtNfe.cStat = retConsReciNFe.cStat;
                infProtNfe.dhRecbto = DateTime.Now;
            }
            else
            {
                // Only the first protocol is used, even when the reply holds several.
                infProtNfe = retConsReciNFe.protNFe[0].infProt;
            }
            historico.BatchId = retConsReciNFe.idLote.To<long>();

            // The state lookup key is the enum name with "Item" removed, so a value named Item35
            // looks up "35"; the lookup runs even when cUF was not specified, but State is only
            // assigned when it was.
            StateIbgeCode tabStateIbgeCode = DBInvOne.GetByKey<StateIbgeCode>(retConsReciNFe.cUF.ToString().Replace("Item", ""));
            if (retConsReciNFe.cUFSpecified)
                historico.State = tabStateIbgeCode.State;

            historico.ReturnId = infProtNfe.cStat.To<int>();
            // The history text puts the batch-level reason first and the protocol reason after a
            // newline.
            historico.Hist = retConsReciNFe.xMotivo + "\n" + infProtNfe.xMotivo;
            historico.ProtocolNumber = infProtNfe.nProt;
            historico.KeyNfe = infProtNfe.chNFe;
            historico.FileName = pFileName;
            historico.DateReturn = infProtNfe.dhRecbto;

            return historico;
        }

        /// <summary>
        /// Reads the whole file with up to three attempts and one-second pauses between them, which
        /// covers a file still being written or locked by another process.
        /// </summary>
        private static string TenteLerOXml3Vezes(string pFileName)
        {
            string fileContents = string.Empty;
            int lerXmlTryCount = 0;

            for (int i = 0; i < 3; i++)
            {
                lerXmlTryCount++;

                try
                {
                    fileContents = File.ReadAllText(pFileName);
                    break;
                }
                catch (Exception ex)
                {
                    // On the third failure a new Exception is thrown carrying only the message of
                    // the last error, not its type or stack trace.
                    if (lerXmlTryCount == 3)
                    {
                        throw new Exception(ex.Message);
                    }

                    Thread.Sleep(1000);
                }
            }

            return fileContents;
        }
    }
}
