/*
 * Maps the note's card brand, purchase, export, transport and total groups into the NF-e 4.00
 * tax-reform model. GetTransp sets the freight mode first and stops early for ICMS-ST
 * reimbursement and adjustment notes. For other notes it adds carrier, vehicle, volumes and
 * retained transport ICMS. Volumes come from the packaging list when it has entries, or else from
 * the single volume record when any of its fields is meaningful. GetTotal gathers the total groups
 * and reads the net product and item totals from the detail items, so those must already be
 * filled. Optional groups come back null when there is nothing to report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Counties;
using TaxOne.Tipos;
using Nfe_400_RTrib;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Required methods for import Invoices from another systems using 4.00 API version with Tax Reform data.
    /// </summary>
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Maps each card brand to the schema value of the same name. Any value not listed falls
        /// back to Outros.
        /// </summary>
        private string GetTNFeInfNFePagCardTBand(BandeiraCartaoEnum bandeiraCartao)
        {
            switch (bandeiraCartao)
            {
                case BandeiraCartaoEnum.Visa:
                    return TNFeInfNFePagDetPagCardTBand.Visa.ParseEnumToString();
                case BandeiraCartaoEnum.MasterCard:
                    return TNFeInfNFePagDetPagCardTBand.MasterCard.ParseEnumToString();
                case BandeiraCartaoEnum.AmericanExpress:
                    return TNFeInfNFePagDetPagCardTBand.AmericanExpress.ParseEnumToString();
                case BandeiraCartaoEnum.Sorocred:
                    return TNFeInfNFePagDetPagCardTBand.Sorocred.ParseEnumToString();
                case BandeiraCartaoEnum.DinersClub:
                    return TNFeInfNFePagDetPagCardTBand.DinersClub.ParseEnumToString();
                case BandeiraCartaoEnum.Elo:
                    return TNFeInfNFePagDetPagCardTBand.Elo.ParseEnumToString();
                case BandeiraCartaoEnum.Hipercard:
                    return TNFeInfNFePagDetPagCardTBand.Hipercard.ParseEnumToString();
                case BandeiraCartaoEnum.Aura:
                    return TNFeInfNFePagDetPagCardTBand.Aura.ParseEnumToString();
                case BandeiraCartaoEnum.Cabal:
                    return TNFeInfNFePagDetPagCardTBand.Cabal.ParseEnumToString();
                case BandeiraCartaoEnum.Alelo:
                    return TNFeInfNFePagDetPagCardTBand.Alelo.ParseEnumToString();
                case BandeiraCartaoEnum.BanesCard:
                    return TNFeInfNFePagDetPagCardTBand.BanesCard.ParseEnumToString();
                case BandeiraCartaoEnum.CalCard:
                    return TNFeInfNFePagDetPagCardTBand.CalCard.ParseEnumToString();
                case BandeiraCartaoEnum.Credz:
                    return TNFeInfNFePagDetPagCardTBand.Credz.ParseEnumToString();
                case BandeiraCartaoEnum.Discover:
                    return TNFeInfNFePagDetPagCardTBand.Discover.ParseEnumToString();
                case BandeiraCartaoEnum.GoodCard:
                    return TNFeInfNFePagDetPagCardTBand.GoodCard.ParseEnumToString();
                case BandeiraCartaoEnum.GreenCard:
                    return TNFeInfNFePagDetPagCardTBand.GreenCard.ParseEnumToString();
                case BandeiraCartaoEnum.Hiper:
                    return TNFeInfNFePagDetPagCardTBand.Hiper.ParseEnumToString();
                case BandeiraCartaoEnum.JcB:
                    return TNFeInfNFePagDetPagCardTBand.JcB.ParseEnumToString();
                case BandeiraCartaoEnum.Mais:
                    return TNFeInfNFePagDetPagCardTBand.Mais.ParseEnumToString();
                case BandeiraCartaoEnum.MaxVan:
                    return TNFeInfNFePagDetPagCardTBand.MaxVan.ParseEnumToString();
                case BandeiraCartaoEnum.Policard:
                    return TNFeInfNFePagDetPagCardTBand.Policard.ParseEnumToString();
                case BandeiraCartaoEnum.RedeCompras:
                    return TNFeInfNFePagDetPagCardTBand.RedeCompras.ParseEnumToString();
                case BandeiraCartaoEnum.Sodexo:
                    return TNFeInfNFePagDetPagCardTBand.Sodexo.ParseEnumToString();
                case BandeiraCartaoEnum.ValeCard:
                    return TNFeInfNFePagDetPagCardTBand.ValeCard.ParseEnumToString();
                case BandeiraCartaoEnum.Verocheque:
                    return TNFeInfNFePagDetPagCardTBand.Verocheque.ParseEnumToString();
                case BandeiraCartaoEnum.VR:
                    return TNFeInfNFePagDetPagCardTBand.VR.ParseEnumToString();
                case BandeiraCartaoEnum.Ticket:
                    return TNFeInfNFePagDetPagCardTBand.Ticket.ParseEnumToString();
                case BandeiraCartaoEnum.Outros:
                    return TNFeInfNFePagDetPagCardTBand.Outros.ParseEnumToString();
                default:
                    return TNFeInfNFePagDetPagCardTBand.Outros.ParseEnumToString();
            }
        }

        /// <summary>
        /// Returns null when the note has no purchase data. Otherwise Contrato, NotaEmpenho and
        /// Pedido are copied through SafeTrim.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeCompra GetCompra(NotaFiscal notaFiscal)
        {
            if (notaFiscal.Compra == null)
            {
                return null;
            }

            return new Nfe_400_RTrib.TNFeInfNFeCompra()
            {
                xCont = notaFiscal.Compra.Contrato.SafeTrim(),
                xNEmp = notaFiscal.Compra.NotaEmpenho.SafeTrim(),
                xPed = notaFiscal.Compra.Pedido.SafeTrim()
            };
        }

        /// <summary>
        /// The export group is built only for exporter recipients when DestinoOperacao is not 1.
        /// The state is parsed to TUfEmi, passing the tag name and the exporter table and field
        /// names. Both places lose accents and symbols and are capped at 60 characters.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeExporta GetExporta(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Destinatario.FiscalIds.IsExporter || notaFiscal.DestinoOperacao == 1)
            {
                return null;
            }

            return new Nfe_400_RTrib.TNFeInfNFeExporta()
            {
                UFSaidaPais = notaFiscal.ExportaEmbarqueUf.ParseEnum<Nfe_400_RTrib.TUfEmi>(
                    "exporta.UFSaidaPais",
                    notaFiscal.Opcoes.ExporterTableName,
                    Exporter.FieldsName.PlaceState),
                xLocExporta = notaFiscal.ExportaEmbarqueLocal.NoAccents().NoSimbols().MaxLength(60).SafeTrim(),
                xLocDespacho = notaFiscal.ExportaDespachoLocal.NoAccents().NoSimbols().MaxLength(60).SafeTrim(),
            };
        }

        /// <summary>
        /// idDest is used only to decide whether the vehicle group is written.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeTransp GetTransp(NotaFiscal notaFiscal, Nfe_400_RTrib.TNFeInfNFeIdeIdDest idDest)
        {
            var result = new Nfe_400_RTrib.TNFeInfNFeTransp();

            // The six freight types map in order to Item0 through Item5. Any other value leaves
            // modFrete at its default.
            switch (notaFiscal.TipoFrete)
            {
                case TipoFreteEnum.PorContaEmitente:
                    result.modFrete = Nfe_400_RTrib.TNFeInfNFeTranspModFrete.Item0;
                    break;
                case TipoFreteEnum.PorContaDestinatario:
                    result.modFrete = Nfe_400_RTrib.TNFeInfNFeTranspModFrete.Item1;
                    break;
                case TipoFreteEnum.PorContaTerceiros:
                    result.modFrete = Nfe_400_RTrib.TNFeInfNFeTranspModFrete.Item2;
                    break;
                case TipoFreteEnum.TransporteProprioPorContaDoRemetente:
                    result.modFrete = Nfe_400_RTrib.TNFeInfNFeTranspModFrete.Item3;
                    break;
                case TipoFreteEnum.TransporteProprioPorContaDoDestinatario:
                    result.modFrete = Nfe_400_RTrib.TNFeInfNFeTranspModFrete.Item4;
                    break;
                case TipoFreteEnum.SemFrete:
                    result.modFrete = Nfe_400_RTrib.TNFeInfNFeTranspModFrete.Item5;
                    break;
            }


            // ICMS-ST reimbursement notes carry only the freight mode: no carrier, vehicle,
            // volumes or retention.
            if (notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
            {
                return result;
            }

            // Adjustment notes get a single volume with zero count, number and weights, and no
            // carrier or vehicle.
            if (notaFiscal.Opcoes.IsNfeAjuste)
            {
                var nfeTranspVol = new Nfe_400_RTrib.TNFeInfNFeTranspVol()
                {
                    qVol = "0",
                    nVol = "0",
                    pesoB = "0.000",
                    pesoL = "0.000"
                };

                result.vol = new List<Nfe_400_RTrib.TNFeInfNFeTranspVol>
                {
                    nfeTranspVol
                }.ToArray();

                return result;
            }

            if (notaFiscal.Transportadora != null)
            {
                // A carrier group is created for any carrier, even one without a document. The
                // name and county lose accents, the address loses symbols, and each is capped at
                // 60.
                result.transporta = new Nfe_400_RTrib.TNFeInfNFeTranspTransporta();

                // The document element is written only when a CNPJ or CPF is present. IsCnpj
                // chooses which, and after symbol removal the CNPJ is capped at 14 and the CPF at
                // 11.
                if (!string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.Cnpj) ||
                    !string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.Cpf))
                {
                    if (notaFiscal.Transportadora.FiscalIds.IsCnpj())
                    {
                        result.transporta.ItemElementName = Nfe_400_RTrib.ItemChoiceType9.CNPJ;
                        result.transporta.Item =
                            notaFiscal.Transportadora.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
                    }
                    else
                    {
                        result.transporta.ItemElementName = Nfe_400_RTrib.ItemChoiceType9.CPF;
                        result.transporta.Item =
                            notaFiscal.Transportadora.FiscalIds.Cpf.NoSimbols().MaxLength(11);
                    }
                }

                result.transporta.xNome = notaFiscal.Transportadora.RazaoSocial.NoAccents().MaxLength(60)
                    .SafeTrim();

                // The IE is written only when present. It is uppercased, stripped of symbols,
                // accents and spaces, and capped at 14.
                if (!string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.InscricaoEstadual))
                {
                    result.transporta.IE = notaFiscal.Transportadora.FiscalIds.InscricaoEstadual.NoSimbols()
                        .MaxLength(14).ToUpper().NoAccents().NoSpaces().SafeTrim();
                }

                result.transporta.xEnder = notaFiscal.Transportadora.Endereco.Street.NoSimbols().MaxLength(60)
                    .SafeTrim();
                result.transporta.xMun = notaFiscal.Transportadora.Endereco.CountyName.NoAccents().MaxLength(60)
                    .SafeTrim();
                // The UF is parsed to TUf with the tag name and county table and field names.
                // UFSpecified set to true makes the serializer write it.
                result.transporta.UF = notaFiscal.Transportadora.Endereco.State.ParseEnum<Nfe_400_RTrib.TUf>(
                    "transportadora.UF",
                    County.Definition.TableName,
                    County.FieldsName.State);
                result.transporta.UFSpecified = true;
            }

            // The vehicle group is written only when a plate is set and idDest is not Item2.
            if (!string.IsNullOrEmpty(notaFiscal.VeiculoPlaca) &&
                idDest != Nfe_400_RTrib.TNFeInfNFeIdeIdDest.Item2)
            {
                // ItemsElementName and Items are parallel arrays, so each element name must sit at
                // the same index as its object. Here there is one veicTransp entry.
                result.ItemsElementName = new List<Nfe_400_RTrib.ItemsChoiceType5>
                    { Nfe_400_RTrib.ItemsChoiceType5.veicTransp }.ToArray();

                // A missing vehicle UF leaves UF at its default with UFSpecified false, so no UF
                // element is written.
                var nfeTranspVeicTransp = new Nfe_400_RTrib.TVeiculo()
                {
                    placa = notaFiscal.VeiculoPlaca.NoSimbols().MaxLength(8).SafeTrim(),
                    UF = string.IsNullOrEmpty(notaFiscal.VeiculoUf) ? default(Nfe_400_RTrib.TUf) : notaFiscal.VeiculoUf.SafeTrim().ParseEnum<Nfe_400_RTrib.TUf>(),
                    UFSpecified = !string.IsNullOrEmpty(notaFiscal.VeiculoUf)
                };

                // RNTC is set only for a non-blank CodigoAntt, with symbols removed and capped at
                // 20.
                if (!string.IsNullOrWhiteSpace(notaFiscal.CodigoAntt))
                {
                    nfeTranspVeicTransp.RNTC =
                        notaFiscal.CodigoAntt.NoSimbols().MaxLength(20);
                }

                result.Items = new List<object>()
                {
                    nfeTranspVeicTransp
                }.ToArray();
            }

            // Every remaining note gets volumes and retained transport ICMS, and either may be
            // null.
            result.vol = ObterVolumes(notaFiscal);
            result.retTransp = GetRetTranspGroup(notaFiscal);

            return result;
        }

        /// <summary>
        /// The packaging list wins when it is non-empty. Otherwise one volume is built from Volumes
        /// if VolumeEstaPreenchido accepts it; if not, null means no vol element.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeTranspVol[] ObterVolumes(NotaFiscal notaFiscal)
        {
            if (notaFiscal.VolumesEmbalagens != null && notaFiscal.VolumesEmbalagens.Any())
            {
                return notaFiscal.VolumesEmbalagens.Select(ObterVolumeDaEmbalagem).ToArray();
            }

            if (!VolumeEstaPreenchido(notaFiscal.Volumes))
            {
                return null;
            }

            return new List<Nfe_400_RTrib.TNFeInfNFeTranspVol>
            {
                ObterVolumeDaAbaImposto(notaFiscal.Volumes)
            }.ToArray();
        }

        /// <summary>
        /// The count defaults to "0" and the number is null when empty. Weights are written with
        /// three digits even when zero. Species (capped at 10) and brand (capped at 60) are set
        /// only when present.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeTranspVol ObterVolumeDaAbaImposto(NotaFiscalVolume volumes)
        {
            var nfeTranspVol = new Nfe_400_RTrib.TNFeInfNFeTranspVol()
            {
                qVol = string.IsNullOrEmpty(volumes.QuantidadeVolumes) ? "0" : volumes.QuantidadeVolumes,
                nVol = string.IsNullOrEmpty(volumes.NumeracaoVolumes) ? null : volumes.NumeracaoVolumes.ToString(CultureInfo.InvariantCulture).MaxLength(60),
                pesoB = volumes.PesoBruto.ParseToString(3),
                pesoL = volumes.PesoLiquido.ParseToString(3)
            };

            if (!string.IsNullOrEmpty(volumes.Especie))
            {
                nfeTranspVol.esp = volumes.Especie.MaxLength(10);
            }

            if (!string.IsNullOrEmpty(volumes.Marca))
            {
                nfeTranspVol.marca = volumes.Marca.MaxLength(60);
            }

            return nfeTranspVol;
        }

        /// <summary>
        /// Each field is set only when meaningful: the count via PossuiValor, text fields when
        /// non-blank, and weights only above zero. Text fields are capped at 60 and trimmed.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeTranspVol ObterVolumeDaEmbalagem(NotaFiscalVolume embalagem)
        {
            var volume = new Nfe_400_RTrib.TNFeInfNFeTranspVol();

            if (PossuiValor(embalagem.QuantidadeVolumes))
            {
                volume.qVol = embalagem.QuantidadeVolumes;
            }

            if (!string.IsNullOrWhiteSpace(embalagem.Especie))
            {
                volume.esp = embalagem.Especie.MaxLength(60).SafeTrim();
            }

            if (!string.IsNullOrWhiteSpace(embalagem.Marca))
            {
                volume.marca = embalagem.Marca.MaxLength(60).SafeTrim();
            }

            if (!string.IsNullOrWhiteSpace(embalagem.NumeracaoVolumes))
            {
                volume.nVol = embalagem.NumeracaoVolumes.MaxLength(60).SafeTrim();
            }

            if (embalagem.PesoLiquido > 0)
            {
                volume.pesoL = embalagem.PesoLiquido.ParseToString(3);
            }

            if (embalagem.PesoBruto > 0)
            {
                volume.pesoB = embalagem.PesoBruto.ParseToString(3);
            }

            return volume;
        }

        /// <summary>
        /// Returns false for null. Returns true when any field carries a meaningful value, so a
        /// record of blanks and zeros produces no volume.
        /// </summary>
        private static bool VolumeEstaPreenchido(NotaFiscalVolume volumes)
        {
            if (volumes == null)
            {
                return false;
            }

            return PossuiValor(volumes.QuantidadeVolumes)
                || !string.IsNullOrWhiteSpace(volumes.Especie)
                || !string.IsNullOrWhiteSpace(volumes.Marca)
                || PossuiValor(volumes.NumeracaoVolumes)
                || volumes.PesoLiquido > 0
                || volumes.PesoBruto > 0;
        }

        /// <summary>
        /// Blank means no value. Text that does not parse as a number counts as a value, and a
        /// number counts unless it is zero. For example, "0.000" gives false, while "3" and "A1"
        /// give true.
        /// </summary>
        private static bool PossuiValor(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return false;
            }

            return !decimal.TryParse(valor, NumberStyles.Any, CultureInfo.InvariantCulture, out var numero)
                || numero != 0;
        }

        /// <summary>
        /// Returns null when there is no retained transport data. CFOP is zero-padded to 4
        /// characters and cMunFG to 7, so 350 becomes "0000350". xMun is "EXTERIOR" only when
        /// cMunFG is 9999999, and null otherwise.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeTranspRetTransp GetRetTranspGroup(NotaFiscal notaFiscal)
        {
            if (notaFiscal == null || notaFiscal.RetTransp == null)
            {
                return null;
            }

            return new Nfe_400_RTrib.TNFeInfNFeTranspRetTransp
            {
                vServ = notaFiscal.RetTransp.vServ.ParseToString(2),
                vBCRet = notaFiscal.RetTransp.vBCRet.ParseToString(2),
                pICMSRet = notaFiscal.RetTransp.pICMSRet.ParseToString(2),
                vICMSRet = notaFiscal.RetTransp.vICMSRet.ParseToString(2),
                CFOP = notaFiscal.RetTransp.CFOP.ToString().PadLeft(4, '0'),
                cMunFG = notaFiscal.RetTransp.cMunFG.ToString().PadLeft(7, '0'),
                xMun = notaFiscal.RetTransp.cMunFG == 9999999 ? "EXTERIOR" : null
            };
        }

        /// <summary>
        /// The ISSQN totals are computed first. Each group builder returns null when it has nothing
        /// to report, and vProdLiqTot and vNFTot are read from det.
        /// </summary>
        private Nfe_400_RTrib.TNFeInfNFeTotal GetTotal(NotaFiscal notaFiscal, Nfe_400_RTrib.TNFeInfNFeDet[] det)
        {
            var total = GetIssQnTot(notaFiscal);

            var nfeTotal = new Nfe_400_RTrib.TNFeInfNFeTotal()
            {
                vProdLiqTot = GetTotalLiquido(det),
                ISTot = GetIsTotal(notaFiscal),
                IBSCBSTot = GetIBSCBSTot(notaFiscal),
                ICMSTot = GetTotalIcmsTo(notaFiscal),
                retTrib = GetRetTrib(notaFiscal),
                ISSQNtot = total,
                vNFTot = GetValorNFTot(notaFiscal, det)
            };

            return nfeTotal;
        }

        /// <summary>
        /// Sums vProdLiq over items that have it, skipping items without prod. For example, "10.00"
        /// and "5.50" give 15.5. Returns null when no item has a value.
        /// </summary>
        private static string GetTotalLiquido(Nfe_400_RTrib.TNFeInfNFeDet[] det)
        {
            var list = det.Where(c => !string.IsNullOrEmpty(c.prod?.vProdLiq))
                .Select(c => c.prod.vProdLiq.ParseDecimalXml()).ToList();
            if (!list.Any())
            {
                return null;
            }

            return list.Sum().ParseToString(2);
        }

        /// <summary>
        /// The IS total is built only under the reform option when some line has IS. It then sums
        /// IS over every line.
        /// </summary>
        private Nfe_400_RTrib.TISTot GetIsTotal(NotaFiscal notaFiscal)
        {
            var hasIs = notaFiscal.Linhas.Any(c => c.IS.TemImposto);
            if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria || !hasIs)
            {
                return null;
            }

            return new Nfe_400_RTrib.TISTot
            {
                vIS = notaFiscal.Linhas.Sum(v => v.IS.ValorImposto).ParseToString(2),
            };
        }

        /// <summary>
        /// The item-total sum needs the reform option and some line with IS or CBS.
        /// </summary>
        private string GetValorNFTot(NotaFiscal notaFiscal, Nfe_400_RTrib.TNFeInfNFeDet[] det)
        {
            var hasIs = notaFiscal.Linhas.Any(c => c.IS.TemImposto) || notaFiscal.Linhas.Any(v => v.CBS.TemImposto);
            if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria || !hasIs)
            {
                return null;
            }

            // A CST of "800" on any item suppresses the whole value, whatever the other items
            // carry.
            if (det.Where(d => d?.imposto?.IBSCBS?.CST == "800").Any())
            {
                return null;
            }

            // Items without vItem count as zero, and a sum that is not positive gives null.
            var value = det.Sum(c => c.vItem?.ParseDecimalXml() ?? 0);
            if (value <= 0)
            {
                return null;
            }

            return value.ParseToString(2);
        }
    }
}
