/*
 * Builds the payment, intermediary, purchase, export and transport sections of an NF-e from a
 * NotaFiscal. Payments are collected into a caller-owned List<TNFeInfNFePag> by several
 * AddPagamento overloads, each adding one pag entry, so the calling order decides the XML order.
 * ObterPagamentoGratuito holds the main payment rules: free, no-payment and retained-tax cases. It
 * then uses the installment-based overload for NF-e or a single payment for NFC-e. The description
 * helper reads the shared _opcoes field rather than the invoice's own options, and transport
 * assembly stops early for ICMS-ST refund and adjustment invoices.
 */
namespace InvoiceOne.DI.Processes
{
    using InvoiceOne.DI.Models;
    using InvoiceOne.DI.Settings;
    using Nampula.DI.B1;
    using Nampula.DI.B1.Counties;
    using NfeOobj400;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using TaxOne.Tipos;

    public partial class InvoiceMapper400 : IInvoiceMapper
    {
        /// <summary>
        /// Adds payments for advances. If no advance carries payment data, one "other" (99) payment
        /// for the whole advance total is added using the invoice's payment data.
        /// </summary>
        private void AddPagamentoComAdiantamento(decimal totalAdiantamento, NotaFiscal notaFiscal, List<TNFeInfNFePag> pagamentos)
        {
            var pagAdiantamentos = notaFiscal.Adiantamentos.Select(c => c.Pagamentos).ToList();

            var hasPagamento = pagAdiantamentos.Any(c => c != null);

            if (hasPagamento)
            {
                // Null payments are skipped. Each remaining one is split into cash (01), cheque
                // (02), each card and boleto (15), and AddPagamento drops the zero amounts.
                foreach (var pagamento in pagAdiantamentos)
                {
                    if (pagamento == null)
                    {
                        continue;
                    }

                    // An advance with an explicit payment method produces a single payment for the
                    // whole advance total and stops the loop. Any parts already added for earlier
                    // advances stay in the list.
                    if (!String.IsNullOrEmpty(pagamento.MeioDePagamento))
                    {
                        var diFormaPagamento = pagamento.MeioDePagamento.ParseEnumItem<TNFeInfNFePagDetPagTPag>("tPag");
                        AddPagamento(pagamentos, totalAdiantamento, diFormaPagamento, pagamento);
                        break;
                    }

                    AddPagamento(pagamentos, pagamento.TotalDinheiro, TNFeInfNFePagDetPagTPag.Item01, pagamento);

                    AddPagamento(pagamentos, pagamento.TotalCheque, TNFeInfNFePagDetPagTPag.Item02, pagamento);

                    foreach (var cartaoPagamento in pagamento.CartoesDoPagamento)
                    {
                        AddPagamento(pagamentos, cartaoPagamento, cartaoPagamento.TotalDePagamento, ObterTipoPag(cartaoPagamento));
                    }

                    AddPagamento(pagamentos, pagamento.TotalBoleto, TNFeInfNFePagDetPagTPag.Item15, pagamento);
                }
            }
            else
            {
                AddPagamento(pagamentos, totalAdiantamento, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos);
            }
        }


        private TNFeInfNFeInfIntermed GetIntermed(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
        {
            // Despite its name, a true value here means no intermediary group: NT 2020.006
            // handling is off, no intermediary CNPJ is set, or the recipient is foreign.
            var canHasIntermed = !notaFiscal.Opcoes.DeveConsiderarNt2020006 || string.IsNullOrEmpty(notaFiscal.CnpjIntermediador) || notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior();
            if (canHasIntermed)
            {
                return null;
            }

            var intermed = new TNFeInfNFeInfIntermed();

            // The intermediary group is filled only for presence indicators 2, 3, 4 and 9 and when
            // indIntermed is 1. An empty registration id becomes null.
            var podePreencherIntermed = new List<TNFeInfNFeIdeIndPres>() { TNFeInfNFeIdeIndPres.Item2, TNFeInfNFeIdeIndPres.Item3, TNFeInfNFeIdeIndPres.Item4, TNFeInfNFeIdeIndPres.Item9 }.Contains(ide.indPres) && ide.indIntermed == TNFeInfNFeIdeIndIntermed.Item1;

            if (!podePreencherIntermed)
            {
                return null;
            }

            intermed.CNPJ = notaFiscal.CnpjIntermediador;
            intermed.idCadIntTran = string.IsNullOrEmpty(notaFiscal.IndCadIntermediador) ? null : notaFiscal.IndCadIntermediador;

            return intermed;
        }

        /// <summary>
        /// Builds the payment list from the invoice total. Payment type 90 forces the total to
        /// zero; otherwise retained taxes are subtracted. Example: total 1000 with 30 retained
        /// leaves 970.
        /// </summary>
        private TNFeInfNFePag[] ObterPagamentoGratuito(NotaFiscal notaFiscal, decimal vTotalNfe, List<TNFeInfNFePag> pagamentos)
        {
            var tPag = notaFiscal.Pagamentos.MeioDePagamento.ParseEnumItem<TNFeInfNFePagDetPagTPag>("tPag");
            if (tPag == TNFeInfNFePagDetPagTPag.Item90)
            {
                vTotalNfe = 0;
            }
            else
            {
                vTotalNfe -= notaFiscal.TotalDeImpostosRetidos;
            }

            // Type 91 produces one payment for the adjusted total and returns at once, skipping
            // free-item, retained-tax and installment handling.
            if (tPag == TNFeInfNFePagDetPagTPag.Item91)
            {
                AddPagamento(pagamentos, vTotalNfe, TNFeInfNFePagDetPagTPag.Item91, notaFiscal.Pagamentos);

                return pagamentos.ToArray();
            }
            else if (notaFiscal.Linhas.Any(c => c.ItemGratuito) && tPag != TNFeInfNFePagDetPagTPag.Item90)
            {
                AddPagamento(pagamentos, 0, TNFeInfNFePagDetPagTPag.Item90, notaFiscal.Pagamentos);
            }

            // Retained taxes can be shown as a separate "other" (99) payment. The last argument
            // passes the NFC-e flag, which lets a zero amount through on NFC-e.
            if (notaFiscal.Opcoes.DestacarImpRetidoComoOutros && notaFiscal.TotalDeImpostosRetidos > 0)
            {
                AddPagamento(pagamentos, notaFiscal.TotalDeImpostosRetidos, TNFeInfNFePagDetPagTPag.Item99, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);
            }

            if (!notaFiscal.Opcoes.IsNfce)
            {
                // NF-e payments come from the installments. NFC-e gets a single payment of the
                // chosen type for the adjusted total.
                AddPagamento(pagamentos, notaFiscal, vTotalNfe, notaFiscal.Pagamentos.MeioDePagamento);

                return pagamentos.ToArray();
            }

            AddPagamento(pagamentos, vTotalNfe, tPag, notaFiscal.Pagamentos, notaFiscal.Opcoes.IsNfce);

            return pagamentos.ToArray();
        }

        /// <summary>
        /// Adds one card payment. Non-positive amounts are ignored, and the card subgroup is
        /// attached only for credit-card payments, with integration type 1 for company-integrated
        /// payments and 2 otherwise.
        /// </summary>
        private void AddPagamento(List<TNFeInfNFePag> pagamentos, NotaFiscalCartoesDoPagamento cartoesDoPagamento, decimal totalDoPagamento, TNFeInfNFePagDetPagTPag tNFeInfNFePagTPag)
        {
            if (totalDoPagamento <= 0)
            {
                return;
            }

            var pagamentoDetalhe = new TNFeInfNFePagDetPag()
            {
                tPag = tNFeInfNFePagTPag,
                vPag = totalDoPagamento.ParseToString()
            };

            if (cartoesDoPagamento.TemPagamentoComCartaoDeCredito())
            {
                var card = new TNFeInfNFePagDetPagCard()
                {
                    tpIntegra = cartoesDoPagamento.TipoIntegracao == TipoIntegracaoEnum.PagamentoIntegradoSistemaEmpresa ? TNFeInfNFePagDetPagCardTpIntegra.Item1 : TNFeInfNFePagDetPagCardTpIntegra.Item2,
                    CNPJ = cartoesDoPagamento.CnpjCredenciadora.NoSimbols(),
                    tBandSpecified = true,
                    tBand = GetTNFeInfNFePagCardTBand(cartoesDoPagamento.BandeiraCartao),
                    cAut = cartoesDoPagamento.NumeroAutorizacaoOperacaoCartao
                };

                pagamentoDetalhe.card = card;
            }
            var pagamento = new TNFeInfNFePag()
            {
                detPag = new TNFeInfNFePagDetPag[] { pagamentoDetalhe }
            };

            pagamentos.Add(pagamento);
        }

        /// <summary>
        /// Adds one simple payment. Non-positive amounts are dropped unless the type is 90 (no
        /// payment) or the flag is true.
        /// </summary>
        private void AddPagamento(List<TNFeInfNFePag> pagamentos, decimal totalDoPagamento, TNFeInfNFePagDetPagTPag tNFeInfNFePagTPag, NotaFiscalPagamento notaFiscalPagamento, bool isNfse = false)
        {
            if (totalDoPagamento <= 0 && tNFeInfNFePagTPag != TNFeInfNFePagDetPagTPag.Item90 && !isNfse)
            {
                return;
            }

            var pagamentoDetalhe = new TNFeInfNFePagDetPag()
            {
                tPag = tNFeInfNFePagTPag,
                vPag = totalDoPagamento.ParseToString(),
                xPag = ObterDescPagamento(tNFeInfNFePagTPag, notaFiscalPagamento)
            };

            var pagamento = new TNFeInfNFePag()
            {
                detPag = new TNFeInfNFePagDetPag[] { pagamentoDetalhe }
            };

            pagamentos.Add(pagamento);
        }

        /// <summary>
        /// A description is returned only for type 99 with NT 2020.006 handling on, falling back to
        /// "Outros" when the payment has none. This reads the shared _opcoes field, not
        /// notaFiscal.Opcoes.
        /// </summary>
        private string ObterDescPagamento(TNFeInfNFePagDetPagTPag tNFeInfNFePagTPag, NotaFiscalPagamento notaFiscalPagamento)
        {
            if (!_opcoes.DeveConsiderarNt2020006 || tNFeInfNFePagTPag != TNFeInfNFePagDetPagTPag.Item99)
            {
                return null;
            }

            if (string.IsNullOrEmpty(notaFiscalPagamento.DescMeioDePagamento))
            {
                return "Outros";
            }

            return notaFiscalPagamento.DescMeioDePagamento;
        }

        /// <summary>
        /// Builds one pag entry from the installments, using boleto (15) when no method string is
        /// given. vPag is the installment sum, and type 99 gets a description that falls back to
        /// "outros".
        /// </summary>
        private TNFeInfNFePag[] AddPagamento(List<TNFeInfNFePag> pagamentos, NotaFiscal notaFiscal, decimal vTotalNfe, string pagamentoStr = "")
        {
            var pagamentoDetalhesList = new List<TNFeInfNFePagDetPag>();
            var pag = string.IsNullOrEmpty(pagamentoStr) ? TNFeInfNFePagDetPagTPag.Item15 : pagamentoStr.ParseEnumItem<TNFeInfNFePagDetPagTPag>("tPag");

            pagamentoDetalhesList.Add(new TNFeInfNFePagDetPag()
            {
                tPag = pag,
                vPag = notaFiscal.Parcelas.Sum(c => c.ValorDuplicata).ParseToString(),
                xPag = pag == TNFeInfNFePagDetPagTPag.Item99 ? (!string.IsNullOrEmpty(notaFiscal.Pagamentos.DescMeioDePagamento) ? notaFiscal.Pagamentos.DescMeioDePagamento : "outros") : null
            });

            // Unless retained taxes are shown as their own payment, they count toward the
            // installment sum. Example: total 1000, installments 900, retained 50 gives a sum of
            // 950 and a 50 "Outros" difference; with the option on, the difference is 100.
            decimal valorSomadoDasParcelas = notaFiscal.Opcoes.DestacarImpRetidoComoOutros
                ? notaFiscal.Parcelas.Sum(c => c.ValorDuplicata)
                : notaFiscal.Parcelas.Sum(c => c.ValorDuplicata) + notaFiscal.TotalDeImpostosRetidos;

            // Se a soma das parcelas forem diferente do Total da NF-e
            // E TODOS os itens forem pagos, adicionar um pagamento referente como "Outros"
            if (vTotalNfe > valorSomadoDasParcelas && notaFiscal.Linhas.All(c => !c.ItemGratuito))
            {
                var diferencaValores = vTotalNfe - valorSomadoDasParcelas;
                var pagamentoDiferenca = new TNFeInfNFePagDetPag
                {
                    tPag = TNFeInfNFePagDetPagTPag.Item99,
                    xPag = "Outros",
                    vPag = diferencaValores.ParseToString()
                };
                pagamentoDetalhesList.Add(pagamentoDiferenca);
            }

            var pagamento = new TNFeInfNFePag()
            {
                detPag = pagamentoDetalhesList.ToArray()
            };

            pagamentos.Add(pagamento);

            // Returns an array of the whole list, including payments added before this call.
            return pagamentos.ToArray();
        }

        /// <summary>
        /// Maps the card brand enum to the NF-e brand codes 01 to 27. Outros and any unlisted value
        /// map to 99.
        /// </summary>
        private TNFeInfNFePagDetPagCardTBand GetTNFeInfNFePagCardTBand(BandeiraCartaoEnum bandeiraCartao)
        {
            switch (bandeiraCartao)
            {
                case BandeiraCartaoEnum.Visa:
                    return TNFeInfNFePagDetPagCardTBand.Item01;

                case BandeiraCartaoEnum.MasterCard:
                    return TNFeInfNFePagDetPagCardTBand.Item02;

                case BandeiraCartaoEnum.AmericanExpress:
                    return TNFeInfNFePagDetPagCardTBand.Item03;

                case BandeiraCartaoEnum.Sorocred:
                    return TNFeInfNFePagDetPagCardTBand.Item04;

                case BandeiraCartaoEnum.DinersClub:
                    return TNFeInfNFePagDetPagCardTBand.Item05;

                case BandeiraCartaoEnum.Elo:
                    return TNFeInfNFePagDetPagCardTBand.Item06;

                case BandeiraCartaoEnum.Hipercard:
                    return TNFeInfNFePagDetPagCardTBand.Item07;

                case BandeiraCartaoEnum.Aura:
                    return TNFeInfNFePagDetPagCardTBand.Item08;

                case BandeiraCartaoEnum.Cabal:
                    return TNFeInfNFePagDetPagCardTBand.Item09;

                case BandeiraCartaoEnum.Alelo:
                    return TNFeInfNFePagDetPagCardTBand.Item10;

                case BandeiraCartaoEnum.BanesCard:
                    return TNFeInfNFePagDetPagCardTBand.Item11;

                case BandeiraCartaoEnum.CalCard:
                    return TNFeInfNFePagDetPagCardTBand.Item12;

                case BandeiraCartaoEnum.Credz:
                    return TNFeInfNFePagDetPagCardTBand.Item13;

                case BandeiraCartaoEnum.Discover:
                    return TNFeInfNFePagDetPagCardTBand.Item14;

                case BandeiraCartaoEnum.GoodCard:
                    return TNFeInfNFePagDetPagCardTBand.Item15;

                case BandeiraCartaoEnum.GreenCard:
                    return TNFeInfNFePagDetPagCardTBand.Item16;

                case BandeiraCartaoEnum.Hiper:
                    return TNFeInfNFePagDetPagCardTBand.Item17;

                case BandeiraCartaoEnum.JcB:
                    return TNFeInfNFePagDetPagCardTBand.Item18;

                case BandeiraCartaoEnum.Mais:
                    return TNFeInfNFePagDetPagCardTBand.Item19;

                case BandeiraCartaoEnum.MaxVan:
                    return TNFeInfNFePagDetPagCardTBand.Item20;

                case BandeiraCartaoEnum.Policard:
                    return TNFeInfNFePagDetPagCardTBand.Item21;

                case BandeiraCartaoEnum.RedeCompras:
                    return TNFeInfNFePagDetPagCardTBand.Item22;

                case BandeiraCartaoEnum.Sodexo:
                    return TNFeInfNFePagDetPagCardTBand.Item23;

                case BandeiraCartaoEnum.ValeCard:
                    return TNFeInfNFePagDetPagCardTBand.Item24;

                case BandeiraCartaoEnum.Verocheque:
                    return TNFeInfNFePagDetPagCardTBand.Item25;

                case BandeiraCartaoEnum.VR:
                    return TNFeInfNFePagDetPagCardTBand.Item26;

                case BandeiraCartaoEnum.Ticket:
                    return TNFeInfNFePagDetPagCardTBand.Item27;

                case BandeiraCartaoEnum.Outros:
                    return TNFeInfNFePagDetPagCardTBand.Item99;

                default:
                    return TNFeInfNFePagDetPagCardTBand.Item99;
            }
        }

        private TNFeInfNFeCompra GetCompra(NotaFiscal notaFiscal)
        {
            // Without purchase data there is no compra group; contract, commitment note and order
            // are only trimmed.
            if (notaFiscal.Compra == null)
            {
                return null;
            }

            return new TNFeInfNFeCompra
            {
                xCont = notaFiscal.Compra.Contrato.SafeTrim(),
                xNEmp = notaFiscal.Compra.NotaEmpenho.SafeTrim(),
                xPed = notaFiscal.Compra.Pedido.SafeTrim()
            };
        }

        private TNFeInfNFeExporta GetExporta(NotaFiscal notaFiscal)
        {
            // The export group is emitted only for exporter recipients when DestinoOperacao is not
            // 1. Locations lose accents and symbols and are cut to 60 characters.
            if (!notaFiscal.Destinatario.FiscalIds.IsExporter || notaFiscal.DestinoOperacao == 1)
            {
                return null;
            }

            return new TNFeInfNFeExporta
            {
                UFSaidaPais = notaFiscal.ExportaEmbarqueUf.ParseEnum<TUfEmi>("exporta.UFSaidaPais", notaFiscal.Opcoes.ExporterTableName, Exporter.FieldsName.PlaceState),
                xLocExporta = notaFiscal.ExportaEmbarqueLocal.NoAccents().NoSimbols().MaxLength(60).SafeTrim(),
                xLocDespacho = notaFiscal.ExportaDespachoLocal.NoAccents().NoSimbols().MaxLength(60).SafeTrim()
            };
        }

        private TNFeInfNFeTransp GetTransp(NotaFiscal notaFiscal, TNFeInfNFeIdeIdDest idDest)
        {
            var transp = new TNFeInfNFeTransp();

            // A TipoFrete not listed here leaves modFrete at its default enum value.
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

                case TipoFreteEnum.TransporteProprioPorContaDoRemetente:
                    transp.modFrete = TNFeInfNFeTranspModFrete.Item3;
                    break;

                case TipoFreteEnum.TransporteProprioPorContaDoDestinatario:
                    transp.modFrete = TNFeInfNFeTranspModFrete.Item4;
                    break;

                case TipoFreteEnum.SemFrete:
                    transp.modFrete = TNFeInfNFeTranspModFrete.Item9;
                    break;
            }

            // ICMS-ST refund invoices carry only the freight mode, with no carrier, vehicle or
            // volumes.
            if (notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
            {
                return transp;
            }

            // Adjustment invoices get a single all-zero volume and nothing else.
            if (notaFiscal.Opcoes.IsNfeAjuste)
            {
                var volumn = new TNFeInfNFeTranspVol
                {
                    qVol = "0",
                    nVol = "0",
                    pesoB = "0.000",
                    pesoL = "0.000"
                };

                transp.vol = new List<TNFeInfNFeTranspVol> { volumn }.ToArray();

                return transp;
            }

            if (notaFiscal.Transportadora != null)
            {
                transp.transporta = new TNFeInfNFeTranspTransporta();

                // The carrier document is CNPJ when IsCnpj says so and CPF otherwise, and it is
                // set only if at least one of the two is filled. Name, address and state are
                // always copied.
                if (!string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.Cnpj) || !string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.Cpf))
                {
                    if (notaFiscal.Transportadora.FiscalIds.IsCnpj())
                    {
                        transp.transporta.ItemElementName = ItemChoiceType7.CNPJ;
                        transp.transporta.Item = notaFiscal.Transportadora.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
                    }
                    else
                    {
                        transp.transporta.ItemElementName = ItemChoiceType7.CPF;
                        transp.transporta.Item = notaFiscal.Transportadora.FiscalIds.Cpf.NoSimbols().MaxLength(11);
                    }
                }

                transp.transporta.xNome = notaFiscal.Transportadora.RazaoSocial.NoAccents().MaxLength(60).SafeTrim();
                if (!string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.InscricaoEstadual))
                {
                    transp.transporta.IE = notaFiscal.Transportadora.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper().NoAccents().NoSpaces().SafeTrim();
                }

                transp.transporta.xEnder = notaFiscal.Transportadora.Endereco.Street.NoSimbols().MaxLength(60).SafeTrim();
                transp.transporta.xMun = notaFiscal.Transportadora.Endereco.CountyName.NoAccents().MaxLength(60).SafeTrim();
                transp.transporta.UF = notaFiscal.Transportadora.Endereco.State.ParseEnum<TUf>("transportadora.UF", County.Definition.TableName, County.FieldsName.State);
                transp.transporta.UFSpecified = true;
            }

            // Vehicle data is skipped when idDest is 2. Without a UF, the enum keeps its default
            // and UFSpecified false keeps it out of the XML.
            if (!string.IsNullOrEmpty(notaFiscal.VeiculoPlaca) && idDest != TNFeInfNFeIdeIdDest.Item2)
            {
                transp.ItemsElementName = new List<ItemsChoiceType6> { ItemsChoiceType6.veicTransp }.ToArray();
                var veiculo = new TVeiculo
                {
                    placa = notaFiscal.VeiculoPlaca.NoSimbols().MaxLength(8).SafeTrim(),
                    UF = string.IsNullOrEmpty(notaFiscal.VeiculoUf) ? default(NfeOobj400.TUf) : notaFiscal.VeiculoUf.SafeTrim().ParseEnum<NfeOobj400.TUf>(),
                    UFSpecified = !string.IsNullOrEmpty(notaFiscal.VeiculoUf),
                };

                if (!string.IsNullOrWhiteSpace(notaFiscal.CodigoAntt))
                {
                    veiculo.RNTC = notaFiscal.CodigoAntt.NoSimbols().MaxLength(20);
                }

                transp.Items = new List<object> { veiculo }.ToArray();
            }

            // Volumes and retained transport are filled last, so they apply to every invoice that
            // gets past the refund and adjustment exits.
            transp.vol = ObterVolumes(notaFiscal);
            transp.retTransp = GetRetTranspGroup(notaFiscal);
            return transp;
        }

        private TNFeInfNFeTranspVol[] ObterVolumes(NotaFiscal notaFiscal)
        {
            // Packaging volumes take priority over the tax-tab volume, which is used only when
            // VolumeEstaPreenchido accepts it; otherwise there is no vol group.
            if (notaFiscal.VolumesEmbalagens != null && notaFiscal.VolumesEmbalagens.Any())
            {
                return notaFiscal.VolumesEmbalagens.Select(ObterVolumeDaEmbalagem).ToArray();
            }

            if (!VolumeEstaPreenchido(notaFiscal.Volumes))
            {
                return null;
            }

            return new List<TNFeInfNFeTranspVol>() { ObterVolumeDaAbaImposto(notaFiscal.Volumes) }.ToArray();
        }

        private TNFeInfNFeTranspVol ObterVolumeDaAbaImposto(NotaFiscalVolume volumes)
        {
            // Missing quantity becomes "0", numbering is cut to 60 characters, and weights use
            // three decimals. Species and brand are set only when present, cut to 10 and 60
            // characters.
            var volume = new TNFeInfNFeTranspVol
            {
                qVol = string.IsNullOrEmpty(volumes.QuantidadeVolumes) ? "0" : volumes.QuantidadeVolumes,
                nVol = string.IsNullOrEmpty(volumes.NumeracaoVolumes) ? null : volumes.NumeracaoVolumes.ToString(CultureInfo.InvariantCulture).MaxLength(60),
                pesoB = volumes.PesoBruto.ParseToString(3),
                pesoL = volumes.PesoLiquido.ParseToString(3)
            };

            if (!string.IsNullOrEmpty(volumes.Especie))
            {
                volume.esp = volumes.Especie.MaxLength(10);
            }

            if (!string.IsNullOrEmpty(volumes.Marca))
            {
                volume.marca = volumes.Marca.MaxLength(60);
            }

            return volume;
        }
    }
}
