/*
 * Maps one Process to an NF-e 3.10 send-batch object (TEnviNFe) and, on request, to its XML text.
 * GetNfe loads a NotaFiscal through NotaFiscalMapper and then calls one builder per XML group
 * (ide, emit, dest, det, total, transp and so on), each returning either a filled object or null
 * when the group does not apply. The builders only read the NotaFiscal, except that GetNfe first
 * copies its decimal precision options into instance fields that GetDetProd uses later, so calls
 * on one instance overwrite each other's precision. GetChaveNfe and GetCreatedXml both rebuild the
 * whole document through GetNfe. GetNfeReturn reads a receipt file and turns it into a ProcessHist
 * record.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using InvoiceOne.DI.Companies;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Employees;
using Nampula.DI.B1.Itens;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using Nampula.DI.B1.Administrations;
using NfeOobj310 = TaxOne.Nfe.Sefaz.Oobj310;

namespace InvoiceOne.DI.Processes
{
    /// <summary>
    /// Implements IInvoiceMapper for the 3.10 layout by turning a NotaFiscal model into generated
    /// schema classes. The only state kept between calls is the three decimal precision fields,
    /// which each GetNfe call resets from the note's options.
    /// </summary>
    public class InvoiceMapper310 : IInvoiceMapper
    {
        private static readonly FileService FileService = new FileService();
        /// <summary>
        /// One serializer shared by every instance; GetCreatedXml uses it to turn the built
        /// TEnviNFe into XML text.
        /// </summary>
        private static readonly XmlSerializer<NfeOobj310.TEnviNFe> enviXmlSerializer = new XmlSerializer<NfeOobj310.TEnviNFe>();
        public static readonly ILog Log = LogFactory.GetLog<InvoiceMapper310>();
        private static readonly FormatacaoDeFusoHorario formatarDeFusoHorario = new FormatacaoDeFusoHorario();

        /// <summary>
        /// These three are defaults only: GetNfe overwrites them from notaFiscal.Opcoes before any
        /// product line is formatted, and GetDetProd reads them for quantity, unit price and line
        /// total, so they must be set before GetDet runs.
        /// </summary>
        private int _decimalForQuantity = 4;
        private int _decimalForPrice = 6;
        private int _decimalForTotal = 2;

        /// <summary>
        /// Builds the complete document just to read back its key parts. Series and number come
        /// from the ide strings that GetIde truncated to 3 and 9 characters. The emission date is
        /// parsed from the dhEmi text that GetIde wrote into ide.Item, with process.CreateDate
        /// passed along to ParseToDateTimeXml.
        /// </summary>
        public ChaveNfe GetChaveNfe(Process process, bool autorizacao = false)
        {
            var nfefObj3 = GetNfe(process, autorizacao);

            return new ChaveNfe
            {
                SerieNfe = nfefObj3.NFe.infNFe.ide.serie.To<int>(),
                NumeroNfe = nfefObj3.NFe.infNFe.ide.nNF.To<long>(),
                DataEmissao = nfefObj3.NFe.infNFe.ide.Item.ParseToDateTimeXml(process.CreateDate)
            };
        }

        /// <summary>
        /// Entry point that assembles the whole batch. The NotaFiscal is loaded first, because its
        /// options decide the precision fields, the environment and which optional groups are
        /// built. Builders run in XML order, but GetIde must run before GetTransp because the
        /// transport group reads the idDest value chosen there.
        /// </summary>
        public NfeOobj310.TEnviNFe GetNfe(Process process, bool autorizacao = false)
        {
            var notaFiscalMapper = new NotaFiscalMapper(process);
            var notaFiscal = notaFiscalMapper.GetNotaFiscal(autorizacao);

            // Copies the precisions before any det group is built; GetDetProd formats qCom,
            // vUnCom, vProd, qTrib and vUnTrib with these values.
            _decimalForQuantity = notaFiscal.Opcoes.decimalForQuantity;
            _decimalForPrice = notaFiscal.Opcoes.decimalForPrice;
            _decimalForTotal = notaFiscal.Opcoes.decimalForTotal;

            var enviNFe = new NfeOobj310.TEnviNFe { versao = "3.10" };
            // The environment number from the note is converted to the TAmb enum. The table and
            // field names passed along only describe where the value came from, for the parse
            // helper's use when it cannot map the number.
            enviNFe.tpAmb = EnumExtention.ParseEnumItem<NfeOobj310.TAmb>(notaFiscal.Enviroment.To<int>(), "tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId);
            enviNFe.tpAmbSpecified = true;
            enviNFe.idLote = notaFiscal.BatchId.ToString(CultureInfo.InvariantCulture);

            // tpEmis is set only for contingency notes; otherwise tpEmisSpecified stays false and
            // the element is left out of the batch.
            if (notaFiscal.Opcoes.IsContingencia)
            {
                enviNFe.tpEmis = GetTipoEmissao(notaFiscal);
                enviNFe.tpEmisSpecified = true;
            }

            var notaFiscalEletronica = new NfeOobj310.TNFeInfNFe();
            notaFiscalEletronica.ide = GetIde(notaFiscal);
            notaFiscalEletronica.emit = GetEmit(notaFiscal);
            notaFiscalEletronica.dest = GetDest(notaFiscal);
            notaFiscalEletronica.retirada = GetRetirada(notaFiscal);
            notaFiscalEletronica.autXML = GetAutXml(notaFiscal);
            // Unlike the other optional groups, entrega is guarded here rather than inside its
            // builder, because GetEntrega reads LocalEntrega's fields straight away and has no
            // null check of its own.
            if (notaFiscal.LocalEntrega != null)
                notaFiscalEletronica.entrega = GetEntrega(notaFiscal);
            notaFiscalEletronica.det = GetDet(notaFiscal);
            notaFiscalEletronica.total = GetTotal(notaFiscal);
            // Passes the idDest that GetIde has just decided so GetTransp can leave out the
            // vehicle group for the idDest value Item2.
            notaFiscalEletronica.transp = GetTransp(notaFiscal, notaFiscalEletronica.ide.idDest);
            notaFiscalEletronica.exporta = GetExporta(notaFiscal);
            notaFiscalEletronica.compra = GetCompra(notaFiscal);

            // NotCreateCobrTag suppresses both payment-related groups. NFC-e notes get a pag
            // group, while other notes get a cobr group only when they are financial, have a
            // positive DocTotal and are not ICMS-ST refunds. A non-financial NF-e, for example,
            // gets neither.
            if (!notaFiscal.Opcoes.NotCreateCobrTag)
                if (notaFiscal.Opcoes.IsNfce)
                {
                    notaFiscalEletronica.pag = GetPag(notaFiscal.Pagamentos);
                }
                else if (notaFiscal.Opcoes.IsFinancial && notaFiscal.DocTotal > 0 && !notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
                {
                    notaFiscalEletronica.cobr = GetCobr(notaFiscal);
                }

            // The infAdic group is created only when infCpl or infAdFisco text exists. Contributor
            // and tax-office observation lists are filled only inside this block, so observations
            // on a note with neither text are not emitted.
            if (!string.IsNullOrEmpty(notaFiscal.InformacoesComplementares) || !string.IsNullOrEmpty(notaFiscal.InfoAdcionaisFisco))
            {
                var infAdic = new NfeOobj310.TNFeInfNFeInfAdic();
                // The company settings are looked up once for the whole block. A missing setting
                // (null) means every text below is copied unchanged, and only
                // RemoveCaracteresEspeciais switches on NormalizarTextoNFe.
                var settingCompany = new SettingService().GetSettingByCompanyId(notaFiscal.CompanyId);
                if (!string.IsNullOrEmpty(notaFiscal.InformacoesComplementares))
                {
                    var insAdc = notaFiscal.InformacoesComplementares;
                    infAdic.infCpl = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? insAdc.NormalizarTextoNFe() : insAdc;
                }
                var obsContribuinte = notaFiscal.ObsContribuinte;
                if (!obsContribuinte.IsEmpty())
                {
                    var listaObsCont = new List<NfeOobj310.TNFeInfNFeInfAdicObsCont>();
                    // Each tuple becomes one obsCont entry: Item1 is the field name and Item2 the
                    // text. The text is normalised when the setting asks for it, and a null text
                    // stays null thanks to the null-conditional call.
                    foreach (var tuple in obsContribuinte)
                    {
                        var xCampo = tuple.Item1;
                        var xTexto = tuple.Item2;
                        var xTextoRemove = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? xTexto?.NormalizarTextoNFe() : xTexto;
                        listaObsCont.Add(new NfeOobj310.TNFeInfNFeInfAdicObsCont { xCampo = xCampo, xTexto = xTextoRemove });
                    }
                    infAdic.obsCont = listaObsCont.ToArray();
                }

                var listaObsFisco = notaFiscal.InfoAdicionaisObsFisco;
                if (!listaObsFisco.IsEmpty())
                {
                    var tNFeInfNFeInfAdicObsFisco = new List<NfeOobj310.TNFeInfNFeInfAdicObsFisco>();
                    // Same tuple-to-entry mapping as the contributor observations, but it fills
                    // obsFisco.
                    foreach (var tuple in listaObsFisco)
                    {
                        var xCampo = tuple.Item1;
                        var xTexto = tuple.Item2;
                        var xTextoRemove = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? xTexto?.NormalizarTextoNFe() : xTexto;
                        tNFeInfNFeInfAdicObsFisco.Add(new NfeOobj310.TNFeInfNFeInfAdicObsFisco { xCampo = xCampo, xTexto = xTextoRemove });
                    }
                    infAdic.obsFisco = tNFeInfNFeInfAdicObsFisco.ToArray();
                }
                if (!string.IsNullOrEmpty(notaFiscal.InfoAdcionaisFisco))
                {
                    var infAdcFisco = notaFiscal.InfoAdcionaisFisco;
                    infAdic.infAdFisco = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? infAdcFisco.NormalizarTextoNFe() : infAdcFisco;
                }
                notaFiscalEletronica.infAdic = infAdic;
            }


            // infNFe is wrapped in TNFe only at the end, after every group has been assigned, so
            // the returned batch always holds exactly one NFe.
            enviNFe.NFe = new NfeOobj310.TNFe { infNFe = notaFiscalEletronica };

            return enviNFe;
        }

        /// <summary>
        /// Builds the pickup-location group. It returns null when the option
        /// InformarLocalDeRetirada is off, so the element is left out. The document id is a CNPJ
        /// when FiscalIds.IsCnpj() holds and a CPF otherwise, and symbols are removed and length is
        /// capped before assignment.
        /// </summary>
        private NfeOobj310.TLocal GetRetirada(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.InformarLocalDeRetirada)
                return null;

            var retirada = new NfeOobj310.TLocal();

            // A CNPJ is kept to 14 characters after symbols are removed; the CPF branch keeps 11.
            // For example, a formatted CPF "123.456.789-01" becomes "12345678901".
            if (notaFiscal.Retirada.FiscalIds.IsCnpj())
            {
                retirada.ItemElementName = NfeOobj310.ItemChoiceType5.CNPJ;
                retirada.Item = StringExtentions.NoSimbols(notaFiscal.Retirada.FiscalIds.Cnpj).MaxLength(14);
            }
            else
            {
                retirada.ItemElementName = NfeOobj310.ItemChoiceType5.CPF;
                retirada.Item = StringExtentions.NoSimbols(notaFiscal.Retirada.FiscalIds.Cpf).MaxLength(11);
            }

            retirada.xLgr = notaFiscal.Retirada.Endereco.Street.NoAccents().MaxLength(60);
            retirada.nro = notaFiscal.Retirada.Endereco.StreetNo.MaxLength(60);

            // The complement is optional in the schema, so it is only set when something is left
            // after accents and symbols are removed and the text is truncated to 60.
            var xCpl = notaFiscal.Retirada.Endereco.Building.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(xCpl))
                retirada.xCpl = xCpl;

            retirada.xBairro = notaFiscal.Retirada.Endereco.Block.NoAccents().NoSimbols().MaxLength(60);
            retirada.cMun = StringExtentions.NoSimbols(notaFiscal.Retirada.Endereco.IbgeCode).MaxLength(7);
            retirada.xMun = notaFiscal.Retirada.Endereco.CountyName.NoAccents().MaxLength(60);
            // The state abbreviation must match a TUf member. The extra arguments name the County
            // table and state field, which the parse helper can use to describe a value it cannot
            // map.
            retirada.UF = notaFiscal.Retirada.Endereco.State.ParseEnum<NfeOobj310.TUf>("UF", County.Definition.TableName, County.FieldsName.State);

            return retirada;
        }

        /// <summary>
        /// Builds the list of parties authorised to download the XML. It returns null for an empty
        /// list, so no autXML element is written. Each entry uses its CNPJ when that is not blank
        /// and falls back to the CPF otherwise, even when the CPF is empty too.
        /// </summary>
        private NfeOobj310.TNFeInfNFeAutXML[] GetAutXml(NotaFiscal notaFiscal)
        {
            if (notaFiscal.AutXml.IsEmpty())
                return null;

            var listaAutXml = new List<NfeOobj310.TNFeInfNFeAutXML>();
            foreach (var autXml in notaFiscal.AutXml)
            {
                var tNFeInfNFeAutXML = new NfeOobj310.TNFeInfNFeAutXML();
                if (!string.IsNullOrWhiteSpace(autXml.CNPJ))
                {
                    tNFeInfNFeAutXML.ItemElementName = NfeOobj310.ItemChoiceType6.CNPJ;
                    tNFeInfNFeAutXML.Item = autXml.CNPJ.NoSimbols();
                }
                else
                {
                    tNFeInfNFeAutXML.ItemElementName = NfeOobj310.ItemChoiceType6.CPF;
                    tNFeInfNFeAutXML.Item = autXml.CPF.NoSimbols();
                }

                listaAutXml.Add(tNFeInfNFeAutXML);
            }

            return listaAutXml.ToArray();
        }

        /// <summary>
        /// Copies contract, commitment note and order text unchanged into the purchase group. A
        /// null Compra yields null and leaves the group out.
        /// </summary>
        private NfeOobj310.TNFeInfNFeCompra GetCompra(NotaFiscal notaFiscal)
        {
            if (notaFiscal.Compra == null)
                return null;

            return new NfeOobj310.TNFeInfNFeCompra
            {
                xCont = notaFiscal.Compra.Contrato,
                xNEmp = notaFiscal.Compra.NotaEmpenho,
                xPed = notaFiscal.Compra.Pedido
            };
        }

        /// <summary>
        /// Chooses tpEmis for contingency notes. NFC-e notes map from TipoEmissaoNfce and NF-e
        /// notes from TipoEmissaoNfe. In both switches any unlisted value falls back to Item1, the
        /// same member used for Normal.
        /// </summary>
        private NfeOobj310.TEnviNFeTpEmis GetTipoEmissao(NotaFiscal notaFiscal)
        {
            if (notaFiscal.Opcoes.IsNfce)
            {
                switch (notaFiscal.TipoEmissaoNfce)
                {
                    case EmissionTypeNfceEnum.Normal:
                        return NfeOobj310.TEnviNFeTpEmis.Item1;
                    case EmissionTypeNfceEnum.ContingenciaFSDA:
                        return NfeOobj310.TEnviNFeTpEmis.Item5;
                    case EmissionTypeNfceEnum.ContingenciaSVCAN:
                        return NfeOobj310.TEnviNFeTpEmis.Item6;
                    case EmissionTypeNfceEnum.ContingenciaOfflineNFCe:
                        return NfeOobj310.TEnviNFeTpEmis.Item9;
                    default:
                        return NfeOobj310.TEnviNFeTpEmis.Item1;
                }
            }
            switch (notaFiscal.TipoEmissaoNfe)
            {
                case EmissionTypeEnum.Normal:
                    return NfeOobj310.TEnviNFeTpEmis.Item1;
                case EmissionTypeEnum.ContingenciaFSIA:
                    return NfeOobj310.TEnviNFeTpEmis.Item2;
                case EmissionTypeEnum.ContingenciaDPEC:
                    return NfeOobj310.TEnviNFeTpEmis.Item4;
                case EmissionTypeEnum.ContingenciaFSDA:
                    return NfeOobj310.TEnviNFeTpEmis.Item5;
                case EmissionTypeEnum.ContingenciaSVCAN:
                    return NfeOobj310.TEnviNFeTpEmis.Item6;
                case EmissionTypeEnum.ContingenciaSVCRS:
                    return NfeOobj310.TEnviNFeTpEmis.Item7;
                default:
                    return NfeOobj310.TEnviNFeTpEmis.Item1;
            }
        }

        /// <summary>
        /// Builds the NFC-e payment entries. It returns null when TotalPagamentos is zero or
        /// negative. Cash, cheque and credit card each become their own entry, while boleto and
        /// transfer are added together under Item99. Each entry is added only when its amount is
        /// positive, so a sale of 30 in cash and 70 by transfer gives two entries: Item01 at 30.00
        /// and Item99 at 70.00.
        /// </summary>
        private NfeOobj310.TNFeInfNFePag[] GetPag(NotaFiscalPagamento notaFiscalPagamento)
        {
            if (notaFiscalPagamento.TotalPagamentos <= 0)
                return null;

            var pagamentos = new List<NfeOobj310.TNFeInfNFePag>();

            AddPagamentoIfNeeded(pagamentos, notaFiscalPagamento, notaFiscalPagamento.TotalDinheiro, NfeOobj310.TNFeInfNFePagTPag.Item01);

            AddPagamentoIfNeeded(pagamentos, notaFiscalPagamento, notaFiscalPagamento.TotalCheque, NfeOobj310.TNFeInfNFePagTPag.Item02);

            AddPagamentoIfNeeded(pagamentos, notaFiscalPagamento, notaFiscalPagamento.TotalCartaoDeCredito, NfeOobj310.TNFeInfNFePagTPag.Item03);

            var outroTotal = notaFiscalPagamento.TotalBoleto + notaFiscalPagamento.TotalTransferencia;
            AddPagamentoIfNeeded(pagamentos, notaFiscalPagamento, outroTotal, NfeOobj310.TNFeInfNFePagTPag.Item99);

            return pagamentos.ToArray();
        }

        /// <summary>
        /// Appends one pag entry for a positive amount, formatted with two decimals. The card
        /// sub-group depends on the whole payment (TemPagamentoComCartaoDeCredito), not on tPag, so
        /// whenever card data exists it is attached to every entry created here.
        /// </summary>
        private void AddPagamentoIfNeeded(List<NfeOobj310.TNFeInfNFePag> pagamentos, NotaFiscalPagamento notaFiscalPagamento, decimal totalDoPagamento, NfeOobj310.TNFeInfNFePagTPag tNFeInfNFePagTPag)
        {
            if (totalDoPagamento <= 0)
                return;
            
            var tNFeInfNFePag = new NfeOobj310.TNFeInfNFePag
            {
                tPag = tNFeInfNFePagTPag,
                vPag = totalDoPagamento.ParseToString(2)
            };

            if (notaFiscalPagamento.TemPagamentoComCartaoDeCredito())
            {
                var tNFeInfNFePagCard = new NfeOobj310.TNFeInfNFePagCard
                {
                    tpIntegraSpecified = true,
                    tpIntegra = notaFiscalPagamento.TipoIntegracao == TipoIntegracaoEnum.PagamentoIntegradoSistemaEmpresa ? NfeOobj310.TNFeInfNFePagCardTpIntegra.Item1 : NfeOobj310.TNFeInfNFePagCardTpIntegra.Item2,
                    CNPJ = notaFiscalPagamento.CnpjCredenciadora.NoSimbols(),
                    tBandSpecified = true,
                    tBand = GetTNFeInfNFePagCardTBand(notaFiscalPagamento.BandeiraCartao),
                    cAut = notaFiscalPagamento.NumeroAutorizacaoOperacaoCartao
                };
                tNFeInfNFePag.card = tNFeInfNFePagCard;
            }

            pagamentos.Add(tNFeInfNFePag);
        }

        /// <summary>
        /// Converts the card brand enum to tBand. Outros and any brand not listed both give Item99.
        /// </summary>
        private NfeOobj310.TNFeInfNFePagCardTBand GetTNFeInfNFePagCardTBand(BandeiraCartaoEnum bandeiraCartao)
        {
            switch (bandeiraCartao)
            {
                case BandeiraCartaoEnum.Visa:
                    return NfeOobj310.TNFeInfNFePagCardTBand.Item01;
                case BandeiraCartaoEnum.MasterCard:
                    return NfeOobj310.TNFeInfNFePagCardTBand.Item02;
                case BandeiraCartaoEnum.AmericanExpress:
                    return NfeOobj310.TNFeInfNFePagCardTBand.Item03;
                case BandeiraCartaoEnum.Sorocred:
                    return NfeOobj310.TNFeInfNFePagCardTBand.Item04;
                case BandeiraCartaoEnum.Outros:
                    return NfeOobj310.TNFeInfNFePagCardTBand.Item99;
                default:
                    return NfeOobj310.TNFeInfNFePagCardTBand.Item99;
            }
        }

        /// <summary>
        /// Builds the export group only for an exporter recipient and returns null otherwise.
        /// ItemsElementName and Items are parallel arrays: position N in one names the element for
        /// the value at position N in the other, so both lists must keep the same order and length.
        /// </summary>
        private NfeOobj310.TNFeInfNFeExporta GetExporta(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Destinatario.FiscalIds.IsExporter)
                return null;

            var exporta = new NfeOobj310.TNFeInfNFeExporta
            {
                ItemsElementName = new List<NfeOobj310.ItemsChoiceType8>
                {
                    NfeOobj310.ItemsChoiceType8.UFSaidaPais,
                    NfeOobj310.ItemsChoiceType8.xLocExporta,
                    NfeOobj310.ItemsChoiceType8.xLocDespacho,
                }.ToArray(),
                Items = new List<object>
                {
                    notaFiscal.ExportaEmbarqueUf.ParseEnum<NfeOobj310.TUfEmi>("exporta.UFSaidaPais", notaFiscal.Opcoes.ExporterTableName, Exporter.FieldsName.PlaceState),
                    StringExtentions.NoSimbols(notaFiscal.ExportaEmbarqueLocal.NoAccents()).MaxLength(60),
                    null,
                }.ToArray()
            };

            return exporta;
        }

        /// <summary>
        /// Builds the billing group. nFat is the invoice number, vOrig is DocTotal and vLiq is the
        /// sum of the installment values. Duplicates are emitted in NumParcela order with due dates
        /// as yyyy-MM-dd. With DocTotal 300 and installments of 100, 100 and 100, both vOrig and
        /// vLiq are "300.00" when formatted to two decimals.
        /// </summary>
        private NfeOobj310.TNFeInfNFeCobr GetCobr(NotaFiscal notaFiscal)
        {
            var cobr = new NfeOobj310.TNFeInfNFeCobr();
            cobr.fat = new NfeOobj310.TNFeInfNFeCobrFat();
            cobr.fat.nFat = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture);
            cobr.fat.vOrig = notaFiscal.DocTotal.ParseToString(2);
            cobr.fat.vLiq = notaFiscal.Parcelas.Sum(pC => pC.ValorParcela).ParseToString(2);

            var cobrDup = new List<NfeOobj310.TNFeInfNFeCobrDup>();
            // Sorting by NumParcela makes the dup order independent of the order in which
            // installments were loaded.
            foreach (var notaFiscalParcela in notaFiscal.Parcelas.OrderBy(pC => pC.NumParcela))
            {
                var tNFeInfNFeCobrDup = new NfeOobj310.TNFeInfNFeCobrDup();
                tNFeInfNFeCobrDup.nDup = notaFiscalParcela.NumeroDuplicata;
                tNFeInfNFeCobrDup.dVenc = notaFiscalParcela.DataVencimento.ToString("yyyy-MM-dd");
                tNFeInfNFeCobrDup.vDup = notaFiscalParcela.ValorDuplicata.ParseToString(2);
                cobrDup.Add(tNFeInfNFeCobrDup);
            }
            cobr.dup = cobrDup.ToArray();
            return cobr;
        }

        /// <summary>
        /// Builds the transport group. modFrete comes from TipoFrete, and a TipoFrete not listed in
        /// the switch leaves modFrete at its enum default. The method then returns early for
        /// ICMS-ST refunds (modFrete only) and for adjustment notes (one all-zero volume).
        /// Otherwise it adds the carrier, the vehicle and one volume entry from the note.
        /// </summary>
        private NfeOobj310.TNFeInfNFeTransp GetTransp(NotaFiscal notaFiscal, NfeOobj310.TNFeInfNFeIdeIdDest idDest)
        {
            var transp = new NfeOobj310.TNFeInfNFeTransp();
            switch (notaFiscal.TipoFrete)
            {
                case TipoFreteEnum.PorContaEmitente:
                    transp.modFrete = NfeOobj310.TNFeInfNFeTranspModFrete.Item0;
                    break;
                case TipoFreteEnum.PorContaDestinatario:
                    transp.modFrete = NfeOobj310.TNFeInfNFeTranspModFrete.Item1;
                    break;
                case TipoFreteEnum.PorContaTerceiros:
                    transp.modFrete = NfeOobj310.TNFeInfNFeTranspModFrete.Item2;
                    break;
                case TipoFreteEnum.SemFrete:
                    transp.modFrete = NfeOobj310.TNFeInfNFeTranspModFrete.Item9;
                    break;
            }

            if (notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
                return transp;

            // Adjustment notes get a single volume with zero count, number and weights; their
            // carrier and vehicle are never written.
            if (notaFiscal.Opcoes.IsNfeAjuste)
            {
                var tNFeInfNFeTranspVol = new NfeOobj310.TNFeInfNFeTranspVol
                {
                    qVol = "0",
                    nVol = "0",
                    pesoB = "0.000",
                    pesoL = "0.000"
                };
                transp.vol = new List<NfeOobj310.TNFeInfNFeTranspVol>
                {
                    tNFeInfNFeTranspVol
                }.ToArray();

                return transp;
            }

            if (notaFiscal.Transportadora != null)
            {
                transp.transporta = new NfeOobj310.TNFeInfNFeTranspTransporta();
                // The carrier's document is written only when a CNPJ or CPF exists. IsCnpj() then
                // picks which of the two is used, and each is capped to its length after symbols
                // are removed.
                if (!string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.Cnpj) || !string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.Cpf))
                {
                    if (notaFiscal.Transportadora.FiscalIds.IsCnpj())
                    {
                        transp.transporta.ItemElementName = NfeOobj310.ItemChoiceType8.CNPJ;
                        transp.transporta.Item = StringExtentions.NoSimbols(notaFiscal.Transportadora.FiscalIds.Cnpj).MaxLength(14);
                    }
                    else
                    {
                        transp.transporta.ItemElementName = NfeOobj310.ItemChoiceType8.CPF;
                        transp.transporta.Item = StringExtentions.NoSimbols(notaFiscal.Transportadora.FiscalIds.Cpf).MaxLength(11);
                    }
                }
                transp.transporta.xNome = notaFiscal.Transportadora.RazaoSocial.NoAccents().MaxLength(60);
                // IE is optional. When present, symbols are removed, it is cut to 14 characters,
                // upper-cased and stripped of accents and spaces, in that order.
                if (!string.IsNullOrEmpty(notaFiscal.Transportadora.FiscalIds.InscricaoEstadual))
                    transp.transporta.IE = notaFiscal.Transportadora.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).ToUpper().NoAccents().NoSpaces();
                transp.transporta.xEnder = StringExtentions.NoSimbols(notaFiscal.Transportadora.Endereco.Street).MaxLength(60);
                transp.transporta.xMun = notaFiscal.Transportadora.Endereco.CountyName.NoAccents().MaxLength(60);
                transp.transporta.UF = notaFiscal.Transportadora.Endereco.State.ParseEnum<NfeOobj310.TUf>("transportadora.UF", County.Definition.TableName, County.FieldsName.State);
                transp.transporta.UFSpecified = true;
            }

            // A vehicle is written only when a plate exists and idDest is not Item2. GetIde picks
            // Item2 when DestinoOperacao is 2 or, with no DestinoOperacao, when emitter and
            // recipient states differ.
            if (!string.IsNullOrEmpty(notaFiscal.VeiculoPlaca) && idDest != NfeOobj310.TNFeInfNFeIdeIdDest.Item2)
            {
                transp.ItemsElementName = new List<NfeOobj310.ItemsChoiceType7>
                {
                    NfeOobj310.ItemsChoiceType7.veicTransp
                }.ToArray();
                // The plate is cut to 8 characters after symbols are removed, and RNTC is added
                // only when CodigoAntt is not blank.
                var tVeiculo = new NfeOobj310.TVeiculo
                {
                    placa = notaFiscal.VeiculoPlaca.NoSimbols().MaxLength(8),
                    UF = notaFiscal.VeiculoUf.ParseEnum<NfeOobj310.TUf>("Veiculo.UF", notaFiscal.Opcoes.TaxExtensionTableName, DocumentTaxExtension.FieldsName.VidState)
                };
                if (!string.IsNullOrWhiteSpace(notaFiscal.CodigoAntt))
                    tVeiculo.RNTC = StringExtentions.NoSimbols(notaFiscal.CodigoAntt).MaxLength(20);
                transp.Items = new List<object>
                {
                    tVeiculo
                }.ToArray();
            }

            // There is always one volume entry on this path. A missing quantity becomes "0", a
            // missing numbering leaves nVol null, and weights use three decimals, so a gross
            // weight of 12.5 becomes "12.500".
            var vol = new NfeOobj310.TNFeInfNFeTranspVol
            {
                qVol = string.IsNullOrEmpty(notaFiscal.Volumes.QuantidadeVolumes) ? "0" : notaFiscal.Volumes.QuantidadeVolumes,
                nVol = string.IsNullOrEmpty(notaFiscal.Volumes.NumeracaoVolumes) ? null : notaFiscal.Volumes.NumeracaoVolumes.ToString(CultureInfo.InvariantCulture).MaxLength(60),
                pesoB = notaFiscal.Volumes.PesoBruto.ParseToString(3),
                pesoL = notaFiscal.Volumes.PesoLiquido.ParseToString(3)
            };
            if (!string.IsNullOrEmpty(notaFiscal.Volumes.Especie))
                vol.esp = notaFiscal.Volumes.Especie.MaxLength(10);

            if (!string.IsNullOrEmpty(notaFiscal.Volumes.Marca))
                vol.marca = notaFiscal.Volumes.Marca.MaxLength(60);

            transp.vol = new List<NfeOobj310.TNFeInfNFeTranspVol>
            {
                vol
            }.ToArray();

            return transp;
        }

        /// <summary>
        /// Assembles the totals: ICMS totals (always present), withheld taxes and ISSQN totals. The
        /// last two may be null and are then omitted.
        /// </summary>
        private NfeOobj310.TNFeInfNFeTotal GetTotal(NotaFiscal notaFiscal)
        {
            var issQnTotal = GetIssQnTot(notaFiscal);
            var totalIcmsTo = GetTotalIcmsTo(notaFiscal, issQnTotal);
            var nfeTot = new NfeOobj310.TNFeInfNFeTotal();
            nfeTot.ICMSTot = totalIcmsTo;
            nfeTot.retTrib = GetRetTrib(notaFiscal);
            nfeTot.ISSQNtot = issQnTotal;
            return nfeTot;
        }

        /// <summary>
        /// Sums service-tax totals for combined goods-and-services notes and returns null for any
        /// other note. Each zero sum becomes a null element. The whole group is dropped when
        /// services, service PIS, service COFINS and ISS are all zero. vServ, vPIS and vCOFINS
        /// count service lines only, while vBC, vISS and the deduction and discount fields sum
        /// every line.
        /// </summary>
        private NfeOobj310.TNFeInfNFeTotalISSQNtot GetIssQnTot(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.IsNfeConjugada)
                return null;

            var result = new NfeOobj310.TNFeInfNFeTotalISSQNtot();
            var totalServicos = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.ValorProduto);
            result.vServ = totalServicos == 0 ? null : totalServicos.ParseToString(2);
            var base1 = notaFiscal.Linhas.Sum(v => v.Iss.BaseCalculo);
            result.vBC = base1 == 0 ? null : base1.ParseToString(2);
            var totalIssQn = notaFiscal.Linhas.Sum(v => v.Iss.ValorImposto);
            result.vISS = totalIssQn == 0 ? null : totalIssQn.ParseToString(2);

            var totalIssQnRetido = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Pis.ValorImposto);
            result.vPIS = totalIssQnRetido == 0 ? null : totalIssQnRetido.ParseToString(2);
            var totalCofinsServico = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto);
            result.vCOFINS = totalCofinsServico == 0 ? null : totalCofinsServico.ParseToString(2);
            // dCompet is the latest service date over all lines. Max on a DateTime sequence throws
            // if the note has no lines.
            result.dCompet = notaFiscal.Linhas.Max(v => v.Iss.DataPrestacaoServico).ToString("yyyy-MM-dd");

            var totalIssQnDedu = notaFiscal.Linhas.Sum(v => v.Iss.ValorDeducao);
            result.vDeducao = totalIssQnDedu == 0 ? null : totalIssQnDedu.ParseToString(2);
            var totalIssQnRetencao = notaFiscal.Linhas.Sum(v => v.Iss.ValorOutrasRetencoes);
            result.vOutro = totalIssQnRetencao == 0 ? null : totalIssQnRetencao.ParseToString(2);
            var totalIssQnDescInc = notaFiscal.Linhas.Sum(v => v.Iss.ValorDescontoIncondicionado);
            result.vDescIncond = totalIssQnDescInc == 0 ? null : totalIssQnDescInc.ParseToString(2);
            var totalIssQnDescIncondicionado = notaFiscal.Linhas.Sum(v => v.Iss.ValorDescontoCondicionado);
            result.vDescCond = totalIssQnDescIncondicionado == 0 ? null : totalIssQnDescIncondicionado.ParseToString(2);
            // vISSRet counts only lines whose ISS is flagged as withheld. For example, ISS of 10
            // and 5 with only the first withheld gives vISS "15.00" and vISSRet "10.00".
            var totalIssRetido = notaFiscal.Linhas.Where(v => v.Iss.IsImpostoRetido).Sum(v => v.Iss.ValorImposto);
            result.vISSRet = totalIssRetido == 0 ? null : totalIssRetido.ParseToString(2);

            if (totalServicos == 0 && totalIssQnRetido == 0 && totalCofinsServico == 0 && totalIssQn == 0)
                return null;

            return result;
        }

        /// <summary>
        /// Formats each withheld amount to two decimals, with zero becoming null, and then keeps
        /// the group only when CheckRetTribIsValid accepts the note.
        /// </summary>
        private NfeOobj310.TNFeInfNFeTotalRetTrib GetRetTrib(NotaFiscal notaFiscal)
        {
            var result = new NfeOobj310.TNFeInfNFeTotalRetTrib();
            result.vRetPIS = notaFiscal.ValorRetidoPis == 0 ? null : notaFiscal.ValorRetidoPis.ParseToString(2);
            result.vRetCOFINS = notaFiscal.ValorRetidoCofins == 0 ? null : notaFiscal.ValorRetidoCofins.ParseToString(2);
            result.vRetCSLL = notaFiscal.ValorRetidoCsll == 0 ? null : notaFiscal.ValorRetidoCsll.ParseToString(2);
            result.vBCIRRF = notaFiscal.ValorRetidoBaseIrrf == 0 ? null : notaFiscal.ValorRetidoBaseIrrf.ParseToString(2);
            result.vIRRF = notaFiscal.ValorRetidoImpostoIrrf == 0 ? null : notaFiscal.ValorRetidoImpostoIrrf.ParseToString(2);
            result.vBCRetPrev = notaFiscal.ValorRetidoBaseInss == 0 ? null : notaFiscal.ValorRetidoBaseInss.ParseToString(2);
            result.vRetPrev = notaFiscal.ValorRetidoImpostoInss == 0 ? null : notaFiscal.ValorRetidoImpostoInss.ParseToString(2);
            return CheckRetTribIsValid(notaFiscal) ? result : null;
        }

        /// <summary>
        /// The group counts as present when any of PIS, COFINS, CSLL, IRRF base or IRRF amount is
        /// non-zero. The INSS base and amount are not part of this check, so a note with only INSS
        /// withheld returns false.
        /// </summary>
        private static bool CheckRetTribIsValid(NotaFiscal notaFiscal)
        {
            if (notaFiscal.ValorRetidoPis == 0
                && notaFiscal.ValorRetidoCofins == 0
                && notaFiscal.ValorRetidoCsll == 0
                && notaFiscal.ValorRetidoBaseIrrf == 0
                && notaFiscal.ValorRetidoImpostoIrrf == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Builds the ICMS totals by summing each line field and formatting to two decimals, so
        /// zero totals appear as formatted zeros rather than null. IPI, PIS and COFINS leave out
        /// service lines, which are counted in ISSQNtot instead. vProd and vNF come from helpers
        /// that handle the adjustment and refund cases.
        /// </summary>
        private NfeOobj310.TNFeInfNFeTotalICMSTot GetTotalIcmsTo(NotaFiscal notaFiscal, NfeOobj310.TNFeInfNFeTotalISSQNtot issQnTotal)
        {
            var result = new NfeOobj310.TNFeInfNFeTotalICMSTot();
            result.vBC = notaFiscal.Linhas.Sum(v => v.Icms.BaseCalculo).ParseToString(2);
            result.vICMS = notaFiscal.Linhas.Sum(v => v.Icms.ValorImposto).ParseToString(2);
            result.vBCST = notaFiscal.Linhas.Sum(v => v.IcmsSt.BaseCalculo).ParseToString(2);
            result.vST = notaFiscal.Linhas.Sum(v => v.IcmsSt.ValorImposto).ParseToString(2);
            result.vProd = GetTotalProd(notaFiscal);
            result.vFrete = notaFiscal.Linhas.Sum(v => v.ValorFrete).ParseToString(2);
            result.vSeg = notaFiscal.Linhas.Sum(v => v.ValorSeguro).ParseToString(2);
            result.vDesc = notaFiscal.Linhas.Sum(v => v.ValorDesconto).ParseToString(2);
            result.vII = notaFiscal.Linhas.Sum(v => v.Ii.ValorImposto).ParseToString(2);
            result.vIPI = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Ipi.ValorImposto).ParseToString(2);
            result.vPIS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Pis.ValorImposto).ParseToString(2);
            result.vCOFINS = notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto).ParseToString(2);

            result.vOutro = notaFiscal.Linhas.Sum(v => v.ValorOutros).ParseToString(2);
            result.vNF = GetValorNfe(notaFiscal);
            // vTotTrib appears only under the transparency option, and then only when highlighting
            // applies to all customers or the recipient is a consumer. A zero total becomes null.
            if (notaFiscal.Opcoes.IsLeiTransparencia)
            {
                if (notaFiscal.Opcoes.HighlightTaxForAllCustomers || notaFiscal.Destinatario.FiscalIds.IsConsumidor())
                {
                    var totalTributos = notaFiscal.Linhas.Sum(c => c.ValorTotalImpostosTributados);
                    result.vTotTrib = totalTributos == 0 ? null : totalTributos.ParseToString(2);
                }
            }

            // vICMSDeson sums only lines flagged TemDesoneracao, which matches the per-line
            // desoneration fields written in the ICMS 20, 30 and 40 groups.
            result.vICMSDeson = notaFiscal.Linhas.Where(c => c.Icms.TemDesoneracao).Sum(v => v.Icms.ValorDesoneracao).ParseToString(2);
            // The three interstate-sharing totals are written only when the note-level option is
            // on; per line, GetDetImposto checks the line's own flag.
            if (notaFiscal.Opcoes.InformarIcmsOperacaoInterestadual)
            {
                result.vFCPUFDest = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsFundoCombatePobreza).ParseToString(2);
                result.vICMSUFDest = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfDestinatario).ParseToString(2);
                result.vICMSUFRemet = notaFiscal.Linhas.Sum(v => v.IcmsOperacoesInterstaduais.ValorIcmsPartilhaUfRemetente).ParseToString(2);
            }

            return result;
        }

        /// <summary>
        /// vProd is the sum of non-service product values on normal notes. ICMS-ST refunds and both
        /// adjustment kinds report zero, which matches GetDetProd writing zero vProd on those
        /// lines.
        /// </summary>
        private string GetTotalProd(NotaFiscal notaFiscal)
        {
            if ((!notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
                && (!notaFiscal.Opcoes.IsNfeAjuste)
                && (!notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal))
            {
                return notaFiscal.Linhas.Where(v => !v.IsServiceItem()).Sum(v => v.ValorProduto).ParseToString(2);
            }

            return 0m.ParseToString(2);
        }

        /// <summary>
        /// Computes vNF. Freight, other expenses and insurance are summed first. For CIAP/DIFAL
        /// adjustments the result is that sum plus all line IPI; for plain adjustments it is just
        /// that sum. Otherwise it is ValorTotalNf minus desoneration on lines flagged
        /// TemDesoneracaoPorImpostoRetido. For example, frete 10, outros 5 and seguro 2 give
        /// "17.00" on an adjustment, and ValorTotalNf 1000 with 50 desonerated gives "950.00".
        /// </summary>
        private string GetValorNfe(NotaFiscal notaFiscal)
        {
            var total = notaFiscal.Linhas.Sum(v => v.ValorFrete)
                       + notaFiscal.Linhas.Sum(v => v.ValorOutros)
                       + notaFiscal.Linhas.Sum(v => v.ValorSeguro);
            var desoneradoIcmsRetidoSt = notaFiscal.Linhas.Where(c => c.Icms.TemDesoneracaoPorImpostoRetido).Sum(c => c.Icms.ValorDesoneracao);

            if (notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal)
                return (total + notaFiscal.Linhas.Sum(c => c.Ipi.ValorImposto)).ParseToString(2);
            else if (notaFiscal.Opcoes.IsNfeAjuste)
                return total.ParseToString(2);
            else
                return (notaFiscal.ValorTotalNf - desoneradoIcmsRetidoSt).ParseToString(2);
        }

        /// <summary>
        /// Builds one det entry per line, ordered by LineId, which also becomes nItem, so line ids
        /// decide both numbering and order. Company settings are read once per call and decide
        /// whether the additional product text is cleaned with RemoverCaracteresEspeciais.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDet[] GetDet(NotaFiscal notaFiscal)
        {
            var result = new List<NfeOobj310.TNFeInfNFeDet>();
            var settingCompany = DBInvOne.GetAll<SettingCompany>(new KeyValuePair<string, object>(SettingCompany.FieldsName.Id, notaFiscal.CompanyId)).FirstOrDefault();
            foreach (var notaFiscalLine in notaFiscal.Linhas.OrderBy(c => c.LineId))
            {
                var tNFeInfNFeDet = new NfeOobj310.TNFeInfNFeDet();
                tNFeInfNFeDet.nItem = notaFiscalLine.LineId.ToString(CultureInfo.InvariantCulture);
                tNFeInfNFeDet.prod = GetDetProd(notaFiscalLine, notaFiscal.Opcoes);
                tNFeInfNFeDet.imposto = GetDetImposto(notaFiscalLine, notaFiscal.Opcoes, notaFiscal.CodigoIbge);
                tNFeInfNFeDet.impostoDevol = GetDetImpostoDevol(notaFiscalLine, notaFiscal.Opcoes);
                if (!string.IsNullOrEmpty(notaFiscalLine.InformacoesAdicionaisProduto))
                {
                    var infAdProd = notaFiscalLine.InformacoesAdicionaisProduto;
                    tNFeInfNFeDet.infAdProd = settingCompany != null && settingCompany.RemoveCaracteresEspeciais ? infAdProd.RemoverCaracteresEspeciais() : infAdProd;
                }

                // An empty string left after cleaning is turned back into null so that no empty
                // infAdProd element is written.
                if (string.IsNullOrEmpty(tNFeInfNFeDet.infAdProd))
                    tNFeInfNFeDet.infAdProd = null;

                result.Add(tNFeInfNFeDet);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Adds the returned-IPI group only for lines marked DeveInformarDevolucaoIPI: the
        /// percentage returned and the IPI value, both with two decimals.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoDevol GetDetImpostoDevol(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            if (!linha.DeveInformarDevolucaoIPI)
                return null;

            var tNFeInfNFeDetImpostoDevol = new NfeOobj310.TNFeInfNFeDetImpostoDevol
            {
                pDevol = linha.PercIpiDevol.ParseToString(2),
                IPI = new NfeOobj310.TNFeInfNFeDetImpostoDevolIPI { vIPIDevol = linha.ValIpiDevol.ParseToString(2) }
            };
            return tNFeInfNFeDetImpostoDevol;
        }

        /// <summary>
        /// Builds a line's tax group. Items takes ICMS first, then ISSQN for service lines of a
        /// combined note or, on non-NFC-e notes, IPI and II; NFC-e lines never get IPI or II. PIS
        /// and COFINS are always set, their ST variants only when present, and vTotTrib is null
        /// when zero.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImposto GetDetImposto(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes, string codigoIbge)
        {
            var imposto = new NfeOobj310.TNFeInfNFeDetImposto();
            var items = new List<object>();
            var icms = GetDetImpostoIcms(linha, opcoes);
            if (icms != null)
                items.Add(icms);

            // On a combined note a service line never gets ICMS (GetDetImpostoIcms returns null),
            // so its Items holds only the ISSQN group.
            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
            {
                var nfeConjugada = GetDetImpostoIssQn(linha, codigoIbge);
                if (nfeConjugada != null)
                    items.Add(nfeConjugada);
            }
            else if (!opcoes.IsNfce)
            {
                var ipi = GetDetImpostoIpi(linha);
                if (ipi != null)
                    items.Add(ipi);
                var ii = GetDetImpostoIi(linha);
                if (ii != null)
                    items.Add(ii);
            }

            imposto.PIS = GetDetImpostoPis(linha);
            imposto.PISST = GetDetImpostoPisSt(linha);
            imposto.COFINS = GetDetImpostoCofins(linha);
            imposto.COFINSST = GetDetImpostoCofinsSt(linha);
            imposto.vTotTrib = linha.ValorTotalImpostosTributados == 0 ? null : linha.ValorTotalImpostosTributados.ParseToString(2);
            // ICMSUFDest depends on the line's own flag, independently of the note-level option
            // used for the totals.
            if (linha.InformarIcmsOperacaoInterestadual)
            {
                imposto.ICMSUFDest = GetDetImpostoIcmsUfDest(linha, imposto);
            }

            imposto.Items = items.ToArray();
            return imposto;
        }

        /// <summary>
        /// Copies the interstate-sharing figures of one line. Percentages for the poverty fund,
        /// internal rate and provisional share use four decimals, and values and the interstate
        /// rate use two. The imposto argument is not read.
        /// </summary>
        private static NfeOobj310.TNFeInfNFeDetImpostoICMSUFDest GetDetImpostoIcmsUfDest(NotaFiscalLinha linha, NfeOobj310.TNFeInfNFeDetImposto imposto)
        {
            var linhaDados = linha.IcmsOperacoesInterstaduais;
            return new NfeOobj310.TNFeInfNFeDetImpostoICMSUFDest
            {
                vBCUFDest = linhaDados.BaseCalculoUfDestinatario.ParseToString(2),
                pFCPUFDest = linhaDados.PercentualIcmsFundoCombateProbreza.ParseToString(4),
                pICMSUFDest = linhaDados.AliquotaInternaUfDestinatario.ParseToString(4),
                pICMSInter = linhaDados.AliquotaInterestadualUfEnvolvidas.ParseToString(2),
                pICMSInterPart = linhaDados.PercentualProvisorioPartilhaEntreEstados.ParseToString(4),
                vFCPUFDest = linhaDados.ValorIcmsFundoCombatePobreza.ParseToString(2),
                vICMSUFDest = linhaDados.ValorIcmsPartilhaUfDestinatario.ParseToString(2),
                vICMSUFRemet = linhaDados.ValorIcmsPartilhaUfRemetente.ParseToString(2)
            };
        }

        /// <summary>
        /// Builds the ISSQN group for a service line. cMunFG uses the note's IBGE code capped at 7
        /// characters. The optional amounts go into parallel ItemsElementName/Items arrays, whose
        /// orders must match. indISS comes from the exigibility enum and indIncentivo is always
        /// Item2.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoISSQN GetDetImpostoIssQn(NotaFiscalLinha linha, string codigoIbge)
        {
            var issQn = new NfeOobj310.TNFeInfNFeDetImpostoISSQN();
            issQn.cMunFG = StringExtentions.NoSimbols(codigoIbge).MaxLength(7);
            issQn.cListServ = linha.ServicoPrestado;
            issQn.vBC = linha.Iss.BaseCalculo.ParseToString(2);
            issQn.vAliq = linha.Iss.Aliquota.ParseToString(2);
            issQn.vISSQN = linha.Iss.ValorImposto.ParseToString(2);

            issQn.ItemsElementName = new List<NfeOobj310.ItemsChoiceType2>
            {
                NfeOobj310.ItemsChoiceType2.vDeducao,
                NfeOobj310.ItemsChoiceType2.vDescCond,
                NfeOobj310.ItemsChoiceType2.vDescIncond,
                NfeOobj310.ItemsChoiceType2.vISSRet,
                NfeOobj310.ItemsChoiceType2.vOutro,
                NfeOobj310.ItemsChoiceType2.indISS,
                NfeOobj310.ItemsChoiceType2.indIncentivo
            }.ToArray();

            var tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item1;
            // Starts at Item1 and keeps it when the exigibility value is not one of the seven
            // listed cases.
            switch (linha.Iss.IndicadorExigibilidadeIss)
            {
                case IndicadorExigibilidadeIssEnum.Exigivel:
                    tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item1;
                    break;
                case IndicadorExigibilidadeIssEnum.NaoIncidencia:
                    tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item2;
                    break;
                case IndicadorExigibilidadeIssEnum.Isencao:
                    tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item3;
                    break;
                case IndicadorExigibilidadeIssEnum.Exportacao:
                    tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item4;
                    break;
                case IndicadorExigibilidadeIssEnum.Imunidade:
                    tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item5;
                    break;
                case IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoJudicial:
                    tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item6;
                    break;
                case IndicadorExigibilidadeIssEnum.ExigibilidadeSuspensaDecisaoProcessoAdministrativo:
                    tNFeInfNFeDetImpostoISSQNIndISS = NfeOobj310.TNFeInfNFeDetImpostoISSQNIndISS.Item7;
                    break;
            }

            issQn.Items = new List<object>
            {
                linha.Iss.ValorDeducao.ParseToString(2),
                linha.Iss.ValorDescontoCondicionado.ParseToString(2),
                linha.Iss.ValorDescontoIncondicionado.ParseToString(2),
                linha.Iss.IsImpostoRetido ? linha.Iss.ValorImposto.ParseToString(2) : 0m.ParseToString(2),
                linha.Iss.ValorOutrasRetencoes.ParseToString(2),
                tNFeInfNFeDetImpostoISSQNIndISS,
                NfeOobj310.TNFeInfNFeDetImpostoISSQNIndIncentivo.Item2
            }.ToArray();

            // The withheld ISS is the line's ISS only when IsImpostoRetido holds and zero
            // otherwise. In the final Items array every zero amount becomes a null slot, while the
            // element names keep their positions.
            var vIssRetido = linha.Iss.IsImpostoRetido ? linha.Iss.ValorImposto : 0m;

            issQn.Items = new List<object>
            {
                linha.Iss.ValorDeducao == 0 ? null : linha.Iss.ValorDeducao.ParseToString(2),
                linha.Iss.ValorDescontoCondicionado == 0 ? null : linha.Iss.ValorDescontoCondicionado.ParseToString(2),
                linha.Iss.ValorDescontoIncondicionado == 0 ? null : linha.Iss.ValorDescontoIncondicionado.ParseToString(2),
                vIssRetido == 0 ? null : vIssRetido.ParseToString(2),
                linha.Iss.ValorOutrasRetencoes == 0 ? null : linha.Iss.ValorOutrasRetencoes.ParseToString(2),
                tNFeInfNFeDetImpostoISSQNIndISS,
                NfeOobj310.TNFeInfNFeDetImpostoISSQNIndIncentivo.Item2
            }.ToArray();

            return issQn;
        }

        /// <summary>
        /// Chooses the COFINS group by CST: "01"/"02" by rate, "03" by quantity, "04" to "09"
        /// non-taxed, and "99" or any other code, including null, uses COFINSOutr.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoCOFINS GetDetImpostoCofins(NotaFiscalLinha linha)
        {
            var cofins = new NfeOobj310.TNFeInfNFeDetImpostoCOFINS();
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
                default:
                    cofins.Item = GetDetImpostoCofinsOutr(linha);
                    break;
            }

            return cofins;
        }

        /// <summary>
        /// Rate-based COFINS: base, rate and value with two decimals each. The CST text must map to
        /// the group's CST enum or the parse helper takes over.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSAliq GetDetImpostoCofinsAliq(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSAliq
            {
                CST = linha.CstCofins.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST>("CST", linha.TableName, Line.FieldsName.CSTfCOFINS),
                vBC = linha.Cofins.BaseCalculo.ParseToString(2),
                pCOFINS = linha.Cofins.Aliquota.ParseToString(2),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Quantity-based COFINS: the quantity base is the commercial quantity with four decimals,
        /// and the rate is given per unit.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSQtde GetDetImpostoCofinsQtde(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSQtde
            {
                CST = linha.CstCofins.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSQtdeCST>("CST", linha.TableName, Line.FieldsName.CSTfCOFINS),
                qBCProd = linha.QuantidadeCom.ParseToString(4),
                vAliqProd = linha.Cofins.Aliquota.ParseToString(2),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        private NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSNT GetDetImpostoCofinsNT(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSNT
            {
                CST = linha.CstCofins.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSNTCST>("CST", linha.TableName, Line.FieldsName.CSTfCOFINS)
            };
        }

        /// <summary>
        /// In the "other" COFINS group the base and rate travel as a parallel pair (vBC, pCOFINS),
        /// which must stay in the same order as their values.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSOutr GetDetImpostoCofinsOutr(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSOutr
            {
                CST = linha.CstCofins.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoCOFINSCOFINSOutrCST>("CST", linha.TableName, Line.FieldsName.CSTfCOFINS),
                ItemsElementName = new List<NfeOobj310.ItemsChoiceType5>
                {
                    NfeOobj310.ItemsChoiceType5.vBC,
                    NfeOobj310.ItemsChoiceType5.pCOFINS
                }.ToArray(),
                Items = new List<string>
                {
                    linha.Cofins.BaseCalculo.ParseToString(2),
                    linha.Cofins.Aliquota.ParseToString(2)
                }.ToArray(),
                vCOFINS = linha.Cofins.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Writes COFINS-ST only when the line has the tax and its base, rate and value are all
        /// non-zero; otherwise it returns null so the element is left out.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoCOFINSST GetDetImpostoCofinsSt(NotaFiscalLinha linha)
        {
            var cofinsSt = new NfeOobj310.TNFeInfNFeDetImpostoCOFINSST();
            if (linha.CofinsSt.TemImposto)
            {
                if (linha.CofinsSt.BaseCalculo != 0 && linha.CofinsSt.Aliquota != 0 && linha.CofinsSt.ValorImposto != 0)
                {
                    cofinsSt.ItemsElementName = new List<NfeOobj310.ItemsChoiceType6>
                    {
                        NfeOobj310.ItemsChoiceType6.vBC,
                        NfeOobj310.ItemsChoiceType6.pCOFINS
                    }.ToArray();
                    cofinsSt.Items = new List<string>
                    {
                        linha.CofinsSt.BaseCalculo.ParseToString(2),
                        linha.CofinsSt.Aliquota.ParseToString(2)
                    }.ToArray();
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
        /// Chooses the PIS group by CST with the same split as COFINS: "01"/"02" rate, "03"
        /// quantity, "04" to "09" non-taxed, and anything else uses PISOutr.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoPIS GetDetImpostoPis(NotaFiscalLinha linha)
        {
            var pis = new NfeOobj310.TNFeInfNFeDetImpostoPIS();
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

        private NfeOobj310.TNFeInfNFeDetImpostoPISPISAliq GetDetImpostoPISAliq(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoPISPISAliq
            {
                CST = linha.CstPis.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoPISPISAliqCST>("CST", linha.TableName, Line.FieldsName.CSTfPIS),
                vBC = linha.Pis.BaseCalculo.ParseToString(2),
                pPIS = linha.Pis.Aliquota * 100 % 1 != 0 ? linha.Pis.Aliquota.ParseToString(4) : linha.Pis.Aliquota.ParseToString(2),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        private NfeOobj310.TNFeInfNFeDetImpostoPISPISQtde GetDetImpostoPisQtde(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoPISPISQtde
            {
                CST = linha.CstPis.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoPISPISQtdeCST>("CST", linha.TableName, Line.FieldsName.CSTfPIS),
                qBCProd = linha.QuantidadeCom.ParseToString(4),
                vAliqProd = linha.Pis.Aliquota.ParseToString(2),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        private NfeOobj310.TNFeInfNFeDetImpostoPISPISNT GetDetImpostoPisNT(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoPISPISNT
            {
                CST = linha.CstPis.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoPISPISNTCST>("CST", linha.TableName, Line.FieldsName.CSTfPIS)
            };
        }

        private NfeOobj310.TNFeInfNFeDetImpostoPISPISOutr GetDetImpostoPisOutr(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoPISPISOutr
            {
                CST = linha.CstPis.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoPISPISOutrCST>("CST", linha.TableName, Line.FieldsName.CSTfPIS),
                ItemsElementName = new List<NfeOobj310.ItemsChoiceType3>
                {
                    NfeOobj310.ItemsChoiceType3.vBC,
                    NfeOobj310.ItemsChoiceType3.pPIS
                }.ToArray(),
                Items = new List<string>
                {
                    linha.Pis.BaseCalculo.ParseToString(2),
                    linha.Pis.Aliquota.ParseToString(2)
                }.ToArray(),
                vPIS = linha.Pis.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Writes PIS-ST only when the line has the tax and a positive value; a zero or negative
        /// value returns null. This condition is looser than the one used for COFINS-ST.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoPISST GetDetImpostoPisSt(NotaFiscalLinha linha)
        {
            var pisSt = new NfeOobj310.TNFeInfNFeDetImpostoPISST();
            if (linha.PisSt.TemImposto && linha.PisSt.ValorImposto > 0)
            {
                pisSt.ItemsElementName = new List<NfeOobj310.ItemsChoiceType4>
                {
                    NfeOobj310.ItemsChoiceType4.vBC,
                    NfeOobj310.ItemsChoiceType4.pPIS
                }.ToArray();
                pisSt.Items = new List<string>()
                {
                    linha.PisSt.BaseCalculo.ParseToString(2),
                    linha.PisSt.Aliquota.ParseToString(2)
                }.ToArray();
                pisSt.vPIS = linha.PisSt.ValorImposto.ParseToString(2);
            }
            else
            {
                pisSt = null;
            }

            return pisSt;
        }

        /// <summary>
        /// Builds the import-duty group only when the line has II; customs expenses are always
        /// written as "0.00".
        /// </summary>
        private object GetDetImpostoIi(NotaFiscalLinha linha)
        {
            var ii = new NfeOobj310.TNFeInfNFeDetImpostoII();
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
        /// Returns null when the line has no IPI. Otherwise cEnq falls back to "999" when empty.
        /// CSTs 00, 49, 50 and 99 get the taxed group, and the ten listed CSTs get the non-taxed
        /// group. Any other CST leaves Item unset on the returned TIpi.
        /// </summary>
        private object GetDetImpostoIpi(NotaFiscalLinha linha)
        {
            var tIpi = new NfeOobj310.TIpi();
            if (!linha.Ipi.TemImposto)
            {
                tIpi = null;
            }
            else
            {
                tIpi.cEnq = string.IsNullOrEmpty(linha.Ipi.EnquadramentoLegalIpi) ? "999" : linha.Ipi.EnquadramentoLegalIpi;

                var validCstIpi = new List<string> { "00", "49", "50", "99" };
                if (validCstIpi.Any(pC => pC == linha.CstIpi))
                {
                    var tNFeInfNFeDetImpostoIPI = new NfeOobj310.TIpiIPITrib();
                    tNFeInfNFeDetImpostoIPI.CST = linha.CstIpi.ParseEnumItem<NfeOobj310.TIpiIPITribCST>("CST", linha.TableName, Line.FieldsName.CSTfIPI);
                    tNFeInfNFeDetImpostoIPI.ItemsElementName = new List<NfeOobj310.ItemsChoiceType1>
                    {
                        NfeOobj310.ItemsChoiceType1.vBC,
                        NfeOobj310.ItemsChoiceType1.pIPI
                    }.ToArray();
                    tNFeInfNFeDetImpostoIPI.Items = new List<string>
                    {
                        linha.Ipi.BaseCalculo.ParseToString(2),
                        linha.Ipi.Aliquota.ParseToString(2)
                    }.ToArray();
                    tNFeInfNFeDetImpostoIPI.vIPI = linha.Ipi.ValorImposto.ParseToString(2);
                    tIpi.Item = tNFeInfNFeDetImpostoIPI;
                }

                var validCstIpiNT = new List<string> { "01", "02", "03", "04", "05", "51", "52", "53", "54", "55" };
                if (validCstIpiNT.Any(c => c == linha.CstIpi))
                {
                    var tNFeInfNFeDetImpostoIpint = new NfeOobj310.TIpiIPINT
                    {
                        CST = linha.CstIpi.ParseEnumItem<NfeOobj310.TIpiIPINTCST>("CST", linha.TableName, Line.FieldsName.CSTfIPI)
                    };
                    tIpi.Item = tNFeInfNFeDetImpostoIpint;
                }
            }

            return tIpi;
        }

        /// <summary>
        /// Builds the ICMS group from the line's CstSuffix. Codes 00 to 90 use the regular CST
        /// groups and 101 to 900 the CSOSN groups. A suffix not in the switch leaves icmsItem null,
        /// so the line gets no ICMS entry. Service lines on combined notes return null before the
        /// switch.
        /// </summary>
        private object GetDetImpostoIcms(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            object icmsItem = null;
            if (opcoes.IsNfeConjugada && linha.IsServiceItem())
                return null;

            switch (linha.CstSuffix)
            {
                case "00":
                    icmsItem = GetDetImpostoIcms00(linha);
                    break;
                case "10":
                    icmsItem = GetDetImpostoIcms10(linha);
                    break;
                case "20":
                    icmsItem = GetDetImpostoIcms20(linha);
                    break;
                case "30":
                    icmsItem = GetDetImpostoIcms30(linha);
                    break;
                case "40":
                case "41":
                case "50":
                    // CSTs 40, 41 and 50 share one group type; the concrete CST enum is parsed
                    // from the suffix here and passed in.
                    icmsItem = GetDetImpostoIcms40_41_50(linha, linha.CstSuffix.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS40CST>("CST", linha.TableName, Line.FieldsName.CSTCode));
                    break;
                case "51":
                    icmsItem = GetDetImpostoIcms51(linha);
                    break;
                case "60":
                    icmsItem = GetDetImpostoIcms60(linha);
                    break;
                case "70":
                    icmsItem = GetDetImpostoIcms70(linha);
                    break;
                case "90":
                    icmsItem = GetDetImpostoIcms90(linha);
                    break;
                case "101":
                    icmsItem = GetDetImpostoIcms101(linha);
                    break;
                case "102":
                case "103":
                case "300":
                case "400":
                    icmsItem = GetDetImpostoIcms102_103_300_400(linha);
                    break;
                case "201":
                    icmsItem = GetDetImpostoIcms201(linha);
                    break;
                case "202":
                case "203":
                    icmsItem = GetDetImpostoIcms202_203(linha);
                    break;
                case "500":
                    icmsItem = GetDetImpostoIcms500(linha);
                    break;
                case "900":
                    icmsItem = GetDetImpostoIcms900(linha);
                    break;
            }

            return icmsItem == null ? null : new NfeOobj310.TNFeInfNFeDetImpostoICMS { Item = icmsItem };
        }

        /// <summary>
        /// CSOSN 900 carries both own ICMS and ST figures plus the credit fields. Reduction
        /// percentages and the margin (pMVAST) are written only when non-zero; base, rate and value
        /// are always written.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN900 GetDetImpostoIcms900(NotaFiscalLinha linha)
        {
            var icmssn900 = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN900();
            icmssn900.orig = GetDetImpostoIcmsOrig(linha);
            icmssn900.CSOSN = NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN900CSOSN.Item900;
            // modBC comes from GetDetImpostoIcmsmodBC and modBCST from GetDetImpostoIcmsmodBcSt;
            // each integer is then parsed into this group's own enum.
            icmssn900.modBC = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN900ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            icmssn900.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            if (linha.Icms.U_Reducao1 != 0)
            {
                icmssn900.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            }
            icmssn900.pICMS = linha.Icms.Aliquota.ParseToString(2);
            icmssn900.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            icmssn900.modBCST = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN900ModBCST>(GetDetImpostoIcmsmodBcSt(linha.IcmsSt), "modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icmssn900.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icmssn900.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icmssn900.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icmssn900.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icmssn900.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            icmssn900.pCredSN = linha.AliquotaCredSn.ParseToString(2);
            icmssn900.vCredICMSSN = linha.ValorCredSn.ParseToString(2);
            return icmssn900;
        }

        /// <summary>
        /// CSOSN 500 reports the ST already withheld (base and value) from IcmsRetidoSt, not from
        /// the line's current ST data.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN500 GetDetImpostoIcms500(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN500
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CSOSN = NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN500CSOSN.Item500,
                vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString(2),
                vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// Shared by CSOSN 202 and 203: the CSOSN is parsed from the suffix, and the ST fields
        /// follow the same optional-margin and optional-reduction rules as 201, without credit
        /// fields.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN202 GetDetImpostoIcms202_203(NotaFiscalLinha linha)
        {
            var icmssn202 = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN202();
            icmssn202.orig = GetDetImpostoIcmsOrig(linha);
            icmssn202.CSOSN = linha.CstSuffix.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN202CSOSN>("CSOSN", linha.TableName, Line.FieldsName.CSTCode);
            icmssn202.modBCST = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN202ModBCST>(GetDetImpostoIcmsmodBcSt(linha.IcmsSt), "modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icmssn202.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icmssn202.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icmssn202.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icmssn202.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icmssn202.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            return icmssn202;
        }

        private NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN201 GetDetImpostoIcms201(NotaFiscalLinha linha)
        {
            var icmssn201 = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN201();
            icmssn201.orig = GetDetImpostoIcmsOrig(linha);
            icmssn201.CSOSN = NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN201CSOSN.Item201;
            icmssn201.modBCST = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN201ModBCST>(GetDetImpostoIcmsmodBcSt(linha.IcmsSt), "modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
            {
                icmssn201.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            }
            if (linha.IcmsSt.U_Reducao1 != 0)
            {
                icmssn201.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            }
            icmssn201.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            icmssn201.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            icmssn201.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            icmssn201.pCredSN = linha.AliquotaCredSn.ParseToString(2);
            icmssn201.vCredICMSSN = linha.ValorCredSn.ParseToString(2);
            return icmssn201;
        }

        /// <summary>
        /// CSOSN 102, 103, 300 and 400 only need origin and CSOSN; the exact CSOSN is parsed from
        /// the suffix.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN102 GetDetImpostoIcms102_103_300_400(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN102
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CSOSN = linha.CstSuffix.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN102CSOSN>("CSOSN", linha.TableName, Line.FieldsName.CSTCode)
            };
        }

        private NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN101 GetDetImpostoIcms101(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN101
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CSOSN = NfeOobj310.TNFeInfNFeDetImpostoICMSICMSSN101CSOSN.Item101,
                pCredSN = linha.AliquotaCredSn.ParseToString(2),
                vCredICMSSN = linha.ValorCredSn.ParseToString(2)
            };
        }

        /// <summary>
        /// CST 00: full own-ICMS figures with two decimals and no ST part.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetImpostoICMSICMS00 GetDetImpostoIcms00(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS00
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS00CST.Item00,
                modBC = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS00ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName),
                vBC = linha.Icms.BaseCalculo.ParseToString(2),
                pICMS = linha.Icms.Aliquota.ParseToString(2),
                vICMS = linha.Icms.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// CST 10: own ICMS plus ST. pMVAST and pRedBCST are set only when their source values are
        /// non-zero.
        /// </summary>
        private object GetDetImpostoIcms10(NotaFiscalLinha linha)
        {
            var tNFeInfNFeDetImpostoIcms = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS10();
            tNFeInfNFeDetImpostoIcms.orig = GetDetImpostoIcmsOrig(linha);
            tNFeInfNFeDetImpostoIcms.CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS10CST.Item10;
            tNFeInfNFeDetImpostoIcms.modBC = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS10ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            tNFeInfNFeDetImpostoIcms.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMS = linha.Icms.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.modBCST = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS10ModBCST>(GetDetImpostoIcmsmodBcSt(linha.IcmsSt), "modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
                tNFeInfNFeDetImpostoIcms.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            if (linha.IcmsSt.U_Reducao1 != 0)
                tNFeInfNFeDetImpostoIcms.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            return tNFeInfNFeDetImpostoIcms;
        }

        /// <summary>
        /// CST 20 always writes pRedBC, even when it is zero. The desoneration value and reason are
        /// written together only when TemDesoneracao holds, and both are cleared otherwise.
        /// </summary>
        private object GetDetImpostoIcms20(NotaFiscalLinha linha)
        {
            var tNFeInfNFeDetImpostoIcms = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS20();
            tNFeInfNFeDetImpostoIcms.orig = GetDetImpostoIcmsOrig(linha);
            tNFeInfNFeDetImpostoIcms.CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS20CST.Item20;
            tNFeInfNFeDetImpostoIcms.modBC = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS20ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            tNFeInfNFeDetImpostoIcms.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMS = linha.Icms.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            if (linha.Icms.TemDesoneracao)
            {
                tNFeInfNFeDetImpostoIcms.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                tNFeInfNFeDetImpostoIcms.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
            }
            else
            {
                tNFeInfNFeDetImpostoIcms.vICMSDeson = null;
                tNFeInfNFeDetImpostoIcms.motDesICMS = null;
            }
            return tNFeInfNFeDetImpostoIcms;
        }

        /// <summary>
        /// Origin is the part of CstCode before the first dot. A code shaped like "X.YY" gives "X",
        /// which must map to a Torig member.
        /// </summary>
        private NfeOobj310.Torig GetDetImpostoIcmsOrig(NotaFiscalLinha linha)
        {
            return linha.CstCode.BeforeOrEmpty(".").ParseEnumItem<NfeOobj310.Torig>("orig", linha.TableName, Line.FieldsName.CSTCode);
        }

        /// <summary>
        /// CST 30 has no own-ICMS base; only ST fields and the optional desoneration pair are
        /// written.
        /// </summary>
        private object GetDetImpostoIcms30(NotaFiscalLinha linha)
        {
            var tNFeInfNFeDetImpostoIcms = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS30();
            tNFeInfNFeDetImpostoIcms.orig = GetDetImpostoIcmsOrig(linha);
            tNFeInfNFeDetImpostoIcms.CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS30CST.Item30;
            tNFeInfNFeDetImpostoIcms.modBCST = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS30ModBCST>(GetDetImpostoIcmsmodBcSt(linha.IcmsSt), "modBCST", linha.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
                tNFeInfNFeDetImpostoIcms.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            if (linha.IcmsSt.U_Reducao1 != 0)
                tNFeInfNFeDetImpostoIcms.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            if (linha.Icms.TemDesoneracao)
            {
                tNFeInfNFeDetImpostoIcms.vICMSDeson = linha.Icms.ValorDesoneracao.ParseToString(2);
                tNFeInfNFeDetImpostoIcms.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
            }
            else
            {
                tNFeInfNFeDetImpostoIcms.vICMSDeson = null;
                tNFeInfNFeDetImpostoIcms.motDesICMS = null;
            }
            return tNFeInfNFeDetImpostoIcms;
        }

        /// <summary>
        /// CST 40/41/50 carry only origin and CST, plus the desoneration value as a single choice
        /// item (vICMSDeson) with its reason when TemDesoneracao holds.
        /// </summary>
        private object GetDetImpostoIcms40_41_50(NotaFiscalLinha linha, NfeOobj310.TNFeInfNFeDetImpostoICMSICMS40CST pCstSuffix)
        {
            var tNFeInfNFeDetImpostoIcms = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS40();
            tNFeInfNFeDetImpostoIcms.orig = GetDetImpostoIcmsOrig(linha);
            tNFeInfNFeDetImpostoIcms.CST = pCstSuffix;
            if (linha.Icms.TemDesoneracao)
            {
                tNFeInfNFeDetImpostoIcms.motDesICMS = linha.Icms.DescricaoDaDesoneracao;
                tNFeInfNFeDetImpostoIcms.ItemElementName = NfeOobj310.ItemChoiceType7.vICMSDeson;
                tNFeInfNFeDetImpostoIcms.Item = linha.Icms.ValorDesoneracao.ParseToString(2);
            }
            return tNFeInfNFeDetImpostoIcms;
        }

        /// <summary>
        /// CST 51 handles deferral. With a positive deferred value, vICMSOp is tax plus deferred,
        /// pDif is the deferred share of that sum and pRedBC is cleared. For example, tax 60 and
        /// deferred 40 give vICMSOp "100.00" and pDif "40.00". Without deferral the fields are
        /// written as 0.00 and 100.00.
        /// </summary>
        private object GetDetImpostoIcms51(NotaFiscalLinha linha)
        {
            var tNFeInfNFeDetImpostoIcms = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS51();
            tNFeInfNFeDetImpostoIcms.orig = GetDetImpostoIcmsOrig(linha);
            tNFeInfNFeDetImpostoIcms.CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS51CST.Item51;
            tNFeInfNFeDetImpostoIcms.modBC = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS51ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            tNFeInfNFeDetImpostoIcms.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMS = linha.Icms.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            if (linha.Icms.ValorDiferimento > 0)
            {
                tNFeInfNFeDetImpostoIcms.vICMSOp = (linha.Icms.ValorImposto + linha.Icms.ValorDiferimento).ParseToString(2);
                tNFeInfNFeDetImpostoIcms.vICMSDif = (linha.Icms.ValorDiferimento).ParseToString(2);
                tNFeInfNFeDetImpostoIcms.vICMS = (linha.Icms.ValorImposto).ParseToString(2);
                var d = linha.Icms.ValorImposto + linha.Icms.ValorDiferimento;
                var pDif = (linha.Icms.ValorDiferimento * 100) / d;
                tNFeInfNFeDetImpostoIcms.pDif = pDif.ParseToString(2);
                tNFeInfNFeDetImpostoIcms.pRedBC = null;
                tNFeInfNFeDetImpostoIcms.modBCSpecified = true;
            }
            else
            {
                tNFeInfNFeDetImpostoIcms.vICMSOp = "0.00";
                tNFeInfNFeDetImpostoIcms.pDif = "100.00";
                tNFeInfNFeDetImpostoIcms.vICMSDif = "0.00";
            }

            return tNFeInfNFeDetImpostoIcms;
        }

        /// <summary>
        /// CST 60 reports the ST already withheld from IcmsRetidoSt.
        /// </summary>
        private object GetDetImpostoIcms60(NotaFiscalLinha linha)
        {
            return new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS60
            {
                orig = GetDetImpostoIcmsOrig(linha),
                CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS60CST.Item60,
                vBCSTRet = linha.IcmsRetidoSt.BaseCalculo.ParseToString(2),
                vICMSSTRet = linha.IcmsRetidoSt.ValorImposto.ParseToString(2)
            };
        }

        /// <summary>
        /// CST 70 always writes pRedBC. The ST margin and reduction appear only when non-zero, and
        /// motDesICMS is cleared.
        /// </summary>
        private object GetDetImpostoIcms70(NotaFiscalLinha linha)
        {
            var tNFeInfNFeDetImpostoIcms = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS70();
            tNFeInfNFeDetImpostoIcms.orig = GetDetImpostoIcmsOrig(linha);
            tNFeInfNFeDetImpostoIcms.CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS70CST.Item70;
            tNFeInfNFeDetImpostoIcms.modBC = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS70ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            tNFeInfNFeDetImpostoIcms.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pRedBC = linha.Icms.U_Reducao1.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMS = linha.Icms.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.modBCST = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS70ModBCST>(GetDetImpostoIcmsmodBcSt(linha.IcmsSt), "modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
                tNFeInfNFeDetImpostoIcms.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            if (linha.IcmsSt.U_Reducao1 != 0)
                tNFeInfNFeDetImpostoIcms.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.motDesICMS = null;
            return tNFeInfNFeDetImpostoIcms;
        }

        /// <summary>
        /// CST 90 takes its base reduction from U_ReduICMS, not U_Reducao1 as the 20, 51 and 70
        /// groups do, and writes it only when non-zero.
        /// </summary>
        private object GetDetImpostoIcms90(NotaFiscalLinha linha)
        {
            var tNFeInfNFeDetImpostoIcms = new NfeOobj310.TNFeInfNFeDetImpostoICMSICMS90();
            tNFeInfNFeDetImpostoIcms.orig = GetDetImpostoIcmsOrig(linha);
            tNFeInfNFeDetImpostoIcms.CST = NfeOobj310.TNFeInfNFeDetImpostoICMSICMS90CST.Item90;
            tNFeInfNFeDetImpostoIcms.modBC = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS90ModBC>(GetDetImpostoIcmsmodBC(linha.Icms), "modBC", linha.Icms.TableName);
            if (linha.Icms.U_ReduICMS != 0)
                tNFeInfNFeDetImpostoIcms.pRedBC = linha.Icms.U_ReduICMS.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vBC = linha.Icms.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMS = linha.Icms.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMS = linha.Icms.ValorImposto.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.modBCST = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeDetImpostoICMSICMS90ModBCST>(GetDetImpostoIcmsmodBcSt(linha.IcmsSt), "modBCST", linha.IcmsSt.TableName);
            if (linha.IcmsSt.U_Lucro != 0)
                tNFeInfNFeDetImpostoIcms.pMVAST = linha.IcmsSt.U_Lucro.ParseToString(2);
            if (linha.IcmsSt.U_Reducao1 != 0)
                tNFeInfNFeDetImpostoIcms.pRedBCST = linha.IcmsSt.U_Reducao1.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vBCST = linha.IcmsSt.BaseCalculo.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.pICMSST = linha.IcmsSt.Aliquota.ParseToString(2);
            tNFeInfNFeDetImpostoIcms.vICMSST = linha.IcmsSt.ValorImposto.ParseToString(2);
            return tNFeInfNFeDetImpostoIcms;
        }

        /// <summary>
        /// Picks the ST base-mode number by first match: a "+1" slice of StaCode gives 1, a "-1"
        /// slice gives 2, a positive margin gives 4, a positive minimum price gives 5, and
        /// otherwise 0. A code carrying "+1" therefore gives 1 even when a margin is also set.
        /// </summary>
        private int GetDetImpostoIcmsmodBcSt(NotaFiscalImposto pIcmsSt)
        {
            int modbc = 0;
            if (pIcmsSt.StaCode.SubstringOrEmpty(3, 4) == "+1")
                modbc = 1;
            else if (pIcmsSt.StaCode.SubstringOrEmpty(3, 4) == "-1")
                modbc = 2;
            else if (pIcmsSt.U_Lucro > 0)
                modbc = 4;
            else if (pIcmsSt.U_PrecoMin > 0)
                modbc = 5;

            return modbc;
        }

        /// <summary>
        /// Picks the own-ICMS base-mode number: 0 when a margin is set, otherwise 1 when a minimum
        /// price is set, otherwise 3.
        /// </summary>
        private int GetDetImpostoIcmsmodBC(NotaFiscalImposto pIcms)
        {
            int modbc = 3;
            if (pIcms.U_Lucro > 0)
                modbc = 0;
            else if (pIcms.U_PrecoMin > 0)
                modbc = 1;

            return modbc;
        }

        /// <summary>
        /// Builds the product part of a line. ICMS-ST refunds and adjustment notes return early
        /// with zero quantities, prices and value, formatted with the note's precision fields.
        /// Other notes get real values, optional amounts only when non-zero, and specific
        /// sub-groups (medicine lots, new vehicle, fuel, import and export) when the line carries
        /// data for them.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProd GetDetProd(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            var det = new NfeOobj310.TNFeInfNFeDetProd();
            det.cProd = linha.CodigoItem.NoAccents().ToParserSimbol();
            det.cEAN = linha.Ean;
            det.cEANTrib = linha.EanTrib;
            det.xProd = linha.Descricao;
            det.NCM = linha.Ncm.MaxLength(8);
            if (!string.IsNullOrEmpty(linha.Cest))
                det.CEST = linha.Cest;
            det.CFOP = EnumExtention.ParseEnumItem<NfeOobj310.TCfop>(linha.Cfop.Code, "CFOP", linha.TableName, Line.FieldsName.CFOPCode);
            det.uCom = linha.UnidadeCom;

            if (opcoes.IsRessarcimentoIcmsSt)
            {
                det.qCom = 0m.ParseToString(_decimalForQuantity);
                det.vUnCom = 0m.ParseToString(_decimalForPrice);
                det.vProd = 0m.ParseToString(_decimalForTotal);
                det.uTrib = linha.UnidadeTrib;
                det.qTrib = 0m.ParseToString(_decimalForQuantity);
                det.vUnTrib = 0m.ParseToString(_decimalForPrice);
                det.indTot = NfeOobj310.TNFeInfNFeDetProdIndTot.Item1;
                return det;
            }

            if (opcoes.IsNfeAjuste || opcoes.IsNfeAjusteCiapOuDifal)
            {
                det.qCom = 0m.ParseToString(_decimalForQuantity);
                det.vUnCom = 0m.ParseToString(_decimalForPrice);
                det.vProd = 0m.ParseToString(_decimalForTotal);
                det.uTrib = linha.UnidadeTrib;
                det.qTrib = 0m.ParseToString(_decimalForQuantity);
                det.vUnTrib = 0m.ParseToString(_decimalForPrice);
                det.indTot = NfeOobj310.TNFeInfNFeDetProdIndTot.Item1;
                return det;
            }


            det.qCom = linha.QuantidadeCom.ParseToString(_decimalForQuantity);
            det.vUnCom = linha.ValorUnitarioCom.ParseToString(_decimalForPrice);
            det.vUnTrib = linha.ValorUnitarioTrib.ParseToString(_decimalForPrice);

            // For tax complements or transfers the unit prices are zeroed, while quantities and
            // vProd keep the line's values.
            if (opcoes.IsTaxComplOrTransf)
            {
                det.vUnCom = 0m.ParseToString(_decimalForPrice);
                det.vUnTrib = 0m.ParseToString(_decimalForPrice);
            }

            det.vProd = linha.ValorProduto.ParseToString(_decimalForTotal);
            det.uTrib = linha.UnidadeTrib;
            det.qTrib = linha.QuantidadeTrib.ParseToString(_decimalForQuantity);
            if (linha.ValorFrete > 0)
                det.vFrete = linha.ValorFrete.ParseToString(2);
            if (linha.ValorSeguro > 0)
                det.vSeg = linha.ValorSeguro.ParseToString(2);
            // The discount is tested after rounding, so 0.004 rounds to 0.00 and vDesc is left
            // out, while 0.005 is written.
            if (Math.Round(linha.ValorDesconto, 2) > 0)
                det.vDesc = linha.ValorDesconto.ParseToString(2);
            if (linha.ValorOutros != 0)
                det.vOutro = linha.ValorOutros.ParseToString(2);
            det.indTot = linha.IndTot == IndTotEnum.CompõeValorTotal ? NfeOobj310.TNFeInfNFeDetProdIndTot.Item1 : NfeOobj310.TNFeInfNFeDetProdIndTot.Item0;

            if (!string.IsNullOrWhiteSpace(linha.ExIpi))
                det.EXTIPI = linha.ExIpi;
            det.xPed = string.IsNullOrEmpty(linha.xPed) ? null : linha.xPed;
            det.nItemPed = string.IsNullOrEmpty(linha.nItemPed) ? null : linha.nItemPed;

            // Lots take precedence over new-vehicle data when both exist, because Items holds only
            // one specific group.
            if (linha.Lotes.Any())
            {
                det.Items = GetMed(linha);
            }
            else if (opcoes.InformarVendasVeiculosNovos && !string.IsNullOrWhiteSpace(linha.VeiculoNovo.NumeroDeMotor))
            {
                det.Items = GetVeicProd(linha.VeiculoNovo);
            }

            if (linha.DeclaracoesImportacao.Any())
            {
                det.DI = GetDi(linha, opcoes);
            }

            if (!string.IsNullOrWhiteSpace(linha.NumeroFci))
                det.nFCI = linha.NumeroFci;

            if (linha.ExportacaoItem.Any())
            {
                det.detExport = GetDetExport(linha.ExportacaoItem);
            }

            // This runs after the lot and vehicle branches, so for a fuel line the fuel group
            // replaces whatever Items held.
            if (linha.TemCombustivel)
            {
                det.Items = GetCombustivelProd(linha);
            }

            return det;
        }

        /// <summary>
        /// Builds the single fuel entry. The ANP code and consumption state must map to their
        /// enums, and qTemp is copied only when its text converts to a positive decimal.
        /// </summary>
        private object[] GetCombustivelProd(NotaFiscalLinha linha)
        {
            var comb = new List<NfeOobj310.TNFeInfNFeDetProdComb>();
            var tNFeInfNFeDetProdComb = new NfeOobj310.TNFeInfNFeDetProdComb();
            tNFeInfNFeDetProdComb.cProdANP = EnumExtention.ParseEnum<NfeOobj310.TcProdANP>(linha.CodigoProdANP, "cProdANP", BrazilFuelIndexer.Definition.TableName, BrazilFuelIndexer.FieldsName.Code);
            if (linha.QuantidadeTemp.To<decimal>() > 0)
                tNFeInfNFeDetProdComb.qTemp = linha.QuantidadeTemp;
            tNFeInfNFeDetProdComb.UFCons = EnumExtention.ParseEnum<NfeOobj310.TUf>(linha.UFCons, "UFCons", County.Definition.TableName, County.FieldsName.State);
            comb.Add(tNFeInfNFeDetProdComb);
            return comb.ToArray();
        }

        /// <summary>
        /// One export entry per item. The access key and registration number have spaces and
        /// symbols removed, and the exported quantity uses four decimals.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdDetExport[] GetDetExport(List<NotaFiscalLinhaExportacaoItem> exportacaoItem)
        {
            var exports = new List<NfeOobj310.TNFeInfNFeDetProdDetExport>();
            foreach (var exportItem in exportacaoItem)
            {
                exports.Add(new NfeOobj310.TNFeInfNFeDetProdDetExport
                {
                    exportInd = new NfeOobj310.TNFeInfNFeDetProdDetExportExportInd
                    {
                        chNFe = exportItem.ChaveNfe.NoSpaces().NoSimbols(),
                        nRE = exportItem.nRE.NoSpaces().NoSimbols(),
                        qExport = exportItem.QuantidadeExportada.ParseToString(4)
                    },
                    nDraw = exportItem.nDraw
                });
            }
            return exports.ToArray();
        }

        /// <summary>
        /// Fills the new-vehicle group from VeiculoNovo, cutting each text to its schema length;
        /// for example, the chassis is kept to 17 characters and the engine number to 21. Weights
        /// and traction capacity use four decimals, and the coded fields come from the small
        /// mapping helpers below.
        /// </summary>
        private object[] GetVeicProd(VeiculoNovo veiculoNovo)
        {
            var veicProd = new List<NfeOobj310.TNFeInfNFeDetProdVeicProd>();
            var tNFeInfNFeDetProdVeicProd = new NfeOobj310.TNFeInfNFeDetProdVeicProd();
            tNFeInfNFeDetProdVeicProd.tpOp = GetTpOp(veiculoNovo.TipoOperacao);
            tNFeInfNFeDetProdVeicProd.chassi = veiculoNovo.Chassi.MaxLength(17);
            tNFeInfNFeDetProdVeicProd.cCor = veiculoNovo.Cor.MaxLength(4);
            tNFeInfNFeDetProdVeicProd.xCor = veiculoNovo.DescricaoCor.MaxLength(40);
            tNFeInfNFeDetProdVeicProd.pot = veiculoNovo.PotenciaMotor.MaxLength(4);
            tNFeInfNFeDetProdVeicProd.cilin = veiculoNovo.Cilindradas.MaxLength(4);
            tNFeInfNFeDetProdVeicProd.pesoL = veiculoNovo.PesoLiquido.ParseToString(4);
            tNFeInfNFeDetProdVeicProd.pesoB = veiculoNovo.PesoBruto.ParseToString(4);
            tNFeInfNFeDetProdVeicProd.nSerie = veiculoNovo.Serial.MaxLength(9);
            tNFeInfNFeDetProdVeicProd.tpComb = veiculoNovo.TipoCombustivel;
            tNFeInfNFeDetProdVeicProd.nMotor = veiculoNovo.NumeroDeMotor.MaxLength(21);
            tNFeInfNFeDetProdVeicProd.CMT = veiculoNovo.CapacidadeMaximaTracao.ParseToString(4);
            tNFeInfNFeDetProdVeicProd.dist = veiculoNovo.DistanciaEntreEixos.MaxLength(4);
            tNFeInfNFeDetProdVeicProd.anoMod = veiculoNovo.AnoModeloFabricacao.ToString(CultureInfo.InvariantCulture).MaxLength(4);
            tNFeInfNFeDetProdVeicProd.anoFab = veiculoNovo.AnoFabricacao.ToString(CultureInfo.InvariantCulture).MaxLength(4);
            tNFeInfNFeDetProdVeicProd.tpPint = veiculoNovo.TipoPintura;
            tNFeInfNFeDetProdVeicProd.tpVeic = veiculoNovo.TipoDeVeiculo;
            tNFeInfNFeDetProdVeicProd.espVeic = GetEspVeic(veiculoNovo.EspecieVeiculo);
            tNFeInfNFeDetProdVeicProd.VIN = GetVIN(veiculoNovo.CondicaoDoVin);
            tNFeInfNFeDetProdVeicProd.condVeic = GetCondVeic(veiculoNovo.CondicaoVeiculo);
            tNFeInfNFeDetProdVeicProd.cMod = veiculoNovo.CodigoMarcaModelo.MaxLength(6);
            tNFeInfNFeDetProdVeicProd.cCorDENATRAN = veiculoNovo.CodigoDaCorDenatran;
            tNFeInfNFeDetProdVeicProd.lota = veiculoNovo.CapacidadeMaximaLotacao.ToString(CultureInfo.InvariantCulture).MaxLength(3);
            tNFeInfNFeDetProdVeicProd.tpRest = GetTpRest(veiculoNovo.Restricao);
            veicProd.Add(tNFeInfNFeDetProdVeicProd);
            return veicProd.ToArray();
        }

        /// <summary>
        /// Converts the restriction enum to tpRest; any unlisted value falls back to Item0, the
        /// same member used for NaoHa.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest GetTpRest(RestricaoEnum restricao)
        {
            switch (restricao)
            {
                case RestricaoEnum.NaoHa:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest.Item0;
                case RestricaoEnum.AlienacaoFiduciaria:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest.Item1;
                case RestricaoEnum.ArrendamentoMercantil:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest.Item2;
                case RestricaoEnum.ReservaDeDominio:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest.Item3;
                case RestricaoEnum.PenhorDeVeiculos:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest.Item4;
                case RestricaoEnum.Outras:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest.Item9;
            }

            return NfeOobj310.TNFeInfNFeDetProdVeicProdTpRest.Item0;
        }

        /// <summary>
        /// Converts the vehicle condition; any unlisted value becomes Item1, the same member used
        /// for Acabado.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdVeicProdCondVeic GetCondVeic(CondicaoVeiculoEnum condicaoVeiculo)
        {
            switch (condicaoVeiculo)
            {
                case CondicaoVeiculoEnum.Acabado:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdCondVeic.Item1;
                case CondicaoVeiculoEnum.Inacabado:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdCondVeic.Item2;
                case CondicaoVeiculoEnum.Semiacabado:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdCondVeic.Item3;
            }

            return NfeOobj310.TNFeInfNFeDetProdVeicProdCondVeic.Item1;
        }

        /// <summary>
        /// Only "R" maps to R; "N", null and any other text give N.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdVeicProdVIN GetVIN(string condicaoDoVin)
        {
            switch (condicaoDoVin)
            {
                case "R":
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdVIN.R;
                case "N":
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdVIN.N;
            }

            return NfeOobj310.TNFeInfNFeDetProdVeicProdVIN.N;
        }

        /// <summary>
        /// Writes the species as its integer value in text form.
        /// </summary>
        private string GetEspVeic(EspecieVeiculoEnum especieVeiculo)
        {
            return especieVeiculo.To<int>().ToString();
        }

        /// <summary>
        /// The switch lists cases out of numeric order: VendaConcessionaria is Item1 and
        /// FaturamentoDiretoConsumidorFinal is Item2. Unlisted values fall back to Item0.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdVeicProdTpOp GetTpOp(TipoOperacaoEnum tipoOperacao)
        {
            switch (tipoOperacao)
            {
                case TipoOperacaoEnum.Outros:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpOp.Item0;
                case TipoOperacaoEnum.FaturamentoDiretoConsumidorFinal:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpOp.Item2;
                case TipoOperacaoEnum.VendaConcessionaria:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpOp.Item1;
                case TipoOperacaoEnum.VendaDiretaParaGrandesConsumidores:
                    return NfeOobj310.TNFeInfNFeDetProdVeicProdTpOp.Item3;
            }

            return NfeOobj310.TNFeInfNFeDetProdVeicProdTpOp.Item0;
        }

        /// <summary>
        /// Builds one DI entry per import declaration. Dates use yyyy-MM-dd, and codes have accents
        /// and symbols removed and are cut to schema length. vAFRMM is added only for maritime
        /// transport, third-party CNPJ and state only when the intermediation is not
        /// PorContaPropria, and additions come sorted by NumeroAdicao.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdDI[] GetDi(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes)
        {
            var tNFeInfNFeDetProdDi = new List<NfeOobj310.TNFeInfNFeDetProdDI>();
            foreach (var notaFiscalLinhaDi in linha.DeclaracoesImportacao)
            {
                var notaFiscalDi = new NfeOobj310.TNFeInfNFeDetProdDI
                {
                    nDI = notaFiscalLinhaDi.NumDi.NoSimbols().NoAccents().MaxLength(15),
                    dDI = notaFiscalLinhaDi.DataDi.ToString("yyyy-MM-dd"),
                    xLocDesemb = notaFiscalLinhaDi.LocalDesembaraco.NoAccents().NoSimbols().MaxLength(60),
                    UFDesemb = notaFiscalLinhaDi.UfLocalDesembaraco.ParseEnum<NfeOobj310.TUfEmi>("UFDesemb", opcoes.ImporterTableName, Importer.FieldsName.PlaceState),
                    dDesemb = notaFiscalLinhaDi.DataDesembaraco.ToString("yyyy-MM-dd"),
                    cExportador = notaFiscalLinhaDi.CodigoExportador.NoAccents().NoSimbols().MaxLength(60),
                    tpViaTransp = GetViaTransp(notaFiscalLinhaDi.ViaDeTransporte)
                };

                if (notaFiscalLinhaDi.ViaDeTransporte == ViaDeTransporteEnum.Maritima)
                {
                    notaFiscalDi.vAFRMM = notaFiscalLinhaDi.ValorAfrmm.ParseToString(2);
                }

                notaFiscalDi.tpIntermedio = GetTipoIntermedio(notaFiscalLinhaDi.TipoDeIntermedio);

                if (notaFiscalLinhaDi.TipoDeIntermedio != TipoDeIntermedioEnum.PorContaPropria)
                {
                    notaFiscalDi.CNPJ = notaFiscalLinhaDi.CnpjCpfAdiquirente.NoAccents().NoSimbols().MaxLength(14);
                    notaFiscalDi.UFTerceiroSpecified = true;
                    notaFiscalDi.UFTerceiro = notaFiscalLinhaDi.UfAdiquirente.ParseEnum<NfeOobj310.TUfEmi>("UFTerceiro", opcoes.ImporterTableName, Importer.FieldsName.StateBuyer);
                }

                var tNFeInfNFeDetProdDiAdi = new List<NfeOobj310.TNFeInfNFeDetProdDIAdi>();
                foreach (var notaFiscalLinhaDiAdicao in notaFiscalLinhaDi.Adicoes.OrderBy(c => c.NumeroAdicao))
                {
                    var notaFiscalDiAdi = new NfeOobj310.TNFeInfNFeDetProdDIAdi();
                    // nAdicao is left out for a zero or negative number, while the sequence number
                    // is always written.
                    if (notaFiscalLinhaDiAdicao.NumeroAdicao > 0)
                        notaFiscalDiAdi.nAdicao = notaFiscalLinhaDiAdicao.NumeroAdicao.ToString(CultureInfo.InvariantCulture).MaxLength(3);
                    notaFiscalDiAdi.nSeqAdic = notaFiscalLinhaDiAdicao.NumeroSequencialItem.ToString(CultureInfo.InvariantCulture).MaxLength(5);
                    notaFiscalDiAdi.cFabricante = notaFiscalLinhaDiAdicao.CodigoFabricante.NoAccents().NoSimbols().MaxLength(60);
                    if (notaFiscalLinhaDiAdicao.ValorDescontoDi != 0)
                        notaFiscalDiAdi.vDescDI = notaFiscalLinhaDiAdicao.ValorDescontoDi.ParseToString(2);

                    if (!string.IsNullOrWhiteSpace(notaFiscalLinhaDiAdicao.NumeroDrawback))
                        notaFiscalDiAdi.nDraw = notaFiscalLinhaDiAdicao.NumeroDrawback;

                    tNFeInfNFeDetProdDiAdi.Add(notaFiscalDiAdi);
                }

                notaFiscalDi.adi = tNFeInfNFeDetProdDiAdi.ToArray();
                tNFeInfNFeDetProdDi.Add(notaFiscalDi);
            }

            return tNFeInfNFeDetProdDi.ToArray();
        }

        /// <summary>
        /// Converts the intermediation type; unlisted values become Item1, the same member used for
        /// PorContaPropria.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdDITpIntermedio GetTipoIntermedio(TipoDeIntermedioEnum tipoDeIntermedioEnum)
        {
            switch (tipoDeIntermedioEnum)
            {
                case TipoDeIntermedioEnum.PorContaPropria:
                    return NfeOobj310.TNFeInfNFeDetProdDITpIntermedio.Item1;
                case TipoDeIntermedioEnum.PorContaEOrdem:
                    return NfeOobj310.TNFeInfNFeDetProdDITpIntermedio.Item2;
                case TipoDeIntermedioEnum.PorEncomenda:
                    return NfeOobj310.TNFeInfNFeDetProdDITpIntermedio.Item3;
            }

            return NfeOobj310.TNFeInfNFeDetProdDITpIntermedio.Item1;
        }

        /// <summary>
        /// Converts the transport route; any unlisted value falls back to Item4, the same member
        /// used for Aerea.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdDITpViaTransp GetViaTransp(ViaDeTransporteEnum viaDeTransporteEnum)
        {
            switch (viaDeTransporteEnum)
            {
                case ViaDeTransporteEnum.Maritima:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item1;
                case ViaDeTransporteEnum.Fluvial:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item2;
                case ViaDeTransporteEnum.Lacustre:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item3;
                case ViaDeTransporteEnum.Aerea:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item4;
                case ViaDeTransporteEnum.Postal:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item5;
                case ViaDeTransporteEnum.Ferroviaria:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item6;
                case ViaDeTransporteEnum.Rodoviaria:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item7;
                case ViaDeTransporteEnum.CondutoRedeTransmissao:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item8;
                case ViaDeTransporteEnum.MeiosProprios:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item9;
                case ViaDeTransporteEnum.EntradaSaidaFicta:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item10;
                case ViaDeTransporteEnum.Courier:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item11;
                case ViaDeTransporteEnum.Handcarry:
                    return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item12;
            }

            return NfeOobj310.TNFeInfNFeDetProdDITpViaTransp.Item4;
        }

        /// <summary>
        /// One med entry per lot: quantity with three decimals, manufacture and expiry dates as
        /// yyyy-MM-dd, and maximum consumer price with two decimals.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDetProdMed[] GetMed(NotaFiscalLinha linha)
        {
            var result = new List<NfeOobj310.TNFeInfNFeDetProdMed>();
            foreach (var notaFiscalLote in linha.Lotes)
            {
                var tNFeInfNFeDetProdMed = new NfeOobj310.TNFeInfNFeDetProdMed();
                tNFeInfNFeDetProdMed.nLote = notaFiscalLote.NumeroLote;
                tNFeInfNFeDetProdMed.qLote = notaFiscalLote.Quantidade.ParseToString(3);
                tNFeInfNFeDetProdMed.dFab = notaFiscalLote.DataFabricacao.ToString("yyyy-MM-dd");
                tNFeInfNFeDetProdMed.dVal = notaFiscalLote.DataValidade.ToString("yyyy-MM-dd");
                tNFeInfNFeDetProdMed.vPMC = notaFiscalLote.PrecoMaximoConsumidor.ParseToString(2);
                result.Add(tNFeInfNFeDetProdMed);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Builds the delivery-location group; GetNfe calls it only when LocalEntrega is set.
        /// Importer or exporter locations get the CNPJ element with an empty value. Otherwise
        /// IsCnpj() picks CNPJ or CPF, and the address fields are cleaned and truncated as in
        /// GetRetirada.
        /// </summary>
        private NfeOobj310.TLocal GetEntrega(NotaFiscal notaFiscal)
        {
            var entrega = new NfeOobj310.TLocal();
            if (notaFiscal.LocalEntrega.FiscalIds.IsImporter | notaFiscal.LocalEntrega.FiscalIds.IsExporter)
            {
                entrega.ItemElementName = NfeOobj310.ItemChoiceType5.CNPJ;
                entrega.Item = string.Empty;
            }
            else if (notaFiscal.LocalEntrega.FiscalIds.IsCnpj())
            {
                entrega.ItemElementName = NfeOobj310.ItemChoiceType5.CNPJ;
                entrega.Item = notaFiscal.LocalEntrega.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                entrega.ItemElementName = NfeOobj310.ItemChoiceType5.CPF;
                entrega.Item = StringExtentions.NoSimbols(notaFiscal.LocalEntrega.FiscalIds.Cpf).MaxLength(11);
            }

            entrega.xLgr = notaFiscal.LocalEntrega.Endereco.Street.NoAccents().MaxLength(60);
            entrega.nro = notaFiscal.LocalEntrega.Endereco.StreetNo.MaxLength(60);

            var xCpl = notaFiscal.LocalEntrega.Endereco.Building.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(xCpl))
                entrega.xCpl = xCpl;

            entrega.xBairro = notaFiscal.LocalEntrega.Endereco.Block.NoAccents().NoSimbols().MaxLength(60);
            entrega.cMun = StringExtentions.NoSimbols(notaFiscal.LocalEntrega.Endereco.IbgeCode).MaxLength(7);
            entrega.xMun = notaFiscal.LocalEntrega.Endereco.CountyName.NoAccents().MaxLength(60);
            entrega.UF = notaFiscal.LocalEntrega.Endereco.State.ParseEnum<NfeOobj310.TUf>(
                    "enderDest.UF",
                    County.Definition.TableName,
                    County.FieldsName.State);

            return entrega;
        }

        /// <summary>
        /// Builds the recipient group. The id is a foreign id for foreign operations, then CNPJ,
        /// then CPF, and falls back to the foreign id when neither applies. An NFC-e with a blank
        /// id returns null, so the note carries no recipient. NFC-e recipients also lose their
        /// address.
        /// </summary>
        private NfeOobj310.TNFeInfNFeDest GetDest(NotaFiscal notaFiscal)
        {
            var dest = new NfeOobj310.TNFeInfNFeDest();

            if (notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior())
            {
                dest.ItemElementName = NfeOobj310.ItemChoiceType4.idEstrangeiro;
                dest.Item = notaFiscal.Destinatario.FiscalIds.IdEstrangeiro.NoSimbols().MaxLength(11);
            }
            else if (notaFiscal.Destinatario.FiscalIds.IsCnpj())
            {
                dest.ItemElementName = NfeOobj310.ItemChoiceType4.CNPJ;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else if (notaFiscal.Destinatario.FiscalIds.IsCpf())
            {
                dest.ItemElementName = NfeOobj310.ItemChoiceType4.CPF;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }
            else
            {
                dest.ItemElementName = NfeOobj310.ItemChoiceType4.idEstrangeiro;
                dest.Item = notaFiscal.Destinatario.FiscalIds.IdEstrangeiro.NoSimbols().MaxLength(11);
            }

            // This check runs before any other field is read, so an NFC-e without an identified
            // buyer never touches the address data.
            if (notaFiscal.Opcoes.IsNfce && string.IsNullOrWhiteSpace(dest.Item))
                return null;

            dest.xNome = notaFiscal.Destinatario.RazaoSocial.NoAccents().MaxLength(60);
            dest.enderDest = new NfeOobj310.TEndereco();
            dest.enderDest.xLgr = notaFiscal.Destinatario.Endereco.Street.NoAccents().MaxLength(60);
            dest.enderDest.nro = notaFiscal.Destinatario.Endereco.StreetNo.MaxLength(60);

            var xCpl = notaFiscal.Destinatario.Endereco.Building.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(xCpl))
                dest.enderDest.xCpl = xCpl;

            dest.enderDest.xBairro = notaFiscal.Destinatario.Endereco.Block.NoAccents().NoSimbols().MaxLength(60);
            dest.enderDest.cMun = StringExtentions.NoSimbols(notaFiscal.Destinatario.Endereco.IbgeCode).MaxLength(7);
            dest.enderDest.xMun = notaFiscal.Destinatario.Endereco.CountyName.NoAccents().MaxLength(60);
            dest.enderDest.UF = notaFiscal.Destinatario.Endereco.State.ParseEnum<NfeOobj310.TUf>(
                    "enderDest.UF",
                    County.Definition.TableName,
                    County.FieldsName.State);
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Endereco.ZipCode))
                dest.enderDest.CEP = StringExtentions.NoSimbols(notaFiscal.Destinatario.Endereco.ZipCode).MaxLength(8);
            dest.enderDest.cPais = EnumExtention.ParseEnumItem<NfeOobj310.Tpais>(notaFiscal.Destinatario.Endereco.BacenCountry, "cPais", BacenCountry.Definition.TableName, BacenCountry.FieldsName.BacenCode);
            dest.enderDest.cPaisSpecified = true;
            dest.enderDest.xPais = notaFiscal.Destinatario.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Telefone))
                dest.enderDest.fone = notaFiscal.Destinatario.Telefone;

            if (notaFiscal.Opcoes.IsNfce)
                dest.enderDest = null;

            // IE is first cleaned (symbols removed, cut to 14, upper-cased, accents and spaces
            // stripped); the branches below then decide indIEDest and whether IE stays. For
            // example, a non-contributor with IE "isento" ends up with indIEDest Item2 and no IE
            // element.
            dest.IE = StringExtentions.MaxLength(notaFiscal.Destinatario.FiscalIds.InscricaoEstadual.NoSimbols(), 14).ToUpper().NoAccents().NoSpaces();
            dest.indIEDestSpecified = true;

            // NFC-e and foreign recipients always get Item9 and no IE. Any indicator other than
            // NaoContribuiente is converted by GetIndicadorIeDestinatario, with IE dropped when
            // empty or "ISENTO".
            if (notaFiscal.Opcoes.IsNfce || notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior())
            {
                dest.indIEDest = NfeOobj310.TNFeInfNFeDestIndIEDest.Item9;
                dest.IE = null;
            }
            else if (notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum != IndicadorIeEnum.NaoContribuiente)
            {
                dest.indIEDest = GetIndicadorIeDestinatario(notaFiscal);

                if (string.IsNullOrEmpty(dest.IE) || dest.IE == "ISENTO")
                    dest.IE = null;
            }
            else if (string.IsNullOrEmpty(dest.IE) || dest.IE == "ISENTO")
            {
                dest.indIEDest = NfeOobj310.TNFeInfNFeDestIndIEDest.Item2;
                dest.IE = null;
            }
            else
            {
                dest.indIEDest = NfeOobj310.TNFeInfNFeDestIndIEDest.Item1;
            }

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Suframa))
                dest.ISUF = notaFiscal.Destinatario.FiscalIds.Suframa.NoSimbols().MaxLength(9);

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Email))
                dest.email = notaFiscal.Destinatario.Email;

            return dest;
        }

        /// <summary>
        /// ContribuinteIsento gives Item2 and ContribuinteIcms gives Item1; anything else gives
        /// Item9.
        /// </summary>
        private static NfeOobj310.TNFeInfNFeDestIndIEDest GetIndicadorIeDestinatario(NotaFiscal notaFiscal)
        {
            switch (notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum)
            {
                case IndicadorIeEnum.ContribuinteIsento:
                    return NfeOobj310.TNFeInfNFeDestIndIEDest.Item2;
                case IndicadorIeEnum.ContribuinteIcms:
                    return NfeOobj310.TNFeInfNFeDestIndIEDest.Item1;
            }

            return NfeOobj310.TNFeInfNFeDestIndIEDest.Item9;
        }

        /// <summary>
        /// Builds the identification group. cUF comes from the first two characters of CodigoIbge,
        /// so a shorter code makes Substring throw. natOp is either manual or taken from the
        /// dominant CFOP. The method also sets payment indicator, model, series, number, purpose,
        /// dates, operation type, destination, presence flags, contingency data and the e-mail copy
        /// list.
        /// </summary>
        private NfeOobj310.TNFeInfNFeIde GetIde(NotaFiscal notaFiscal)
        {
            var ide = new NfeOobj310.TNFeInfNFeIde();
            ide.cUF = notaFiscal.CodigoIbge.Substring(0, 2).ParseEnumItem<NfeOobj310.TCodUfIBGE>(
                "cUF",
                notaFiscal.TableName,
                CompanySource.FieldsName.IbgeCode);

            var cfop = new NotaFiscalCFOP();
            // Under any of these options natOp comes from the note's own text, and cfop stays an
            // empty NotaFiscalCFOP, so SetFinNfe's "1604" check cannot match on this path.
            if (notaFiscal.Opcoes.IsNfeEstornoAvulso
                    || notaFiscal.Opcoes.IsChargeBack
                    || notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal
                    || (notaFiscal.Opcoes.IsRessarcimentoIcmsSt
                        && !notaFiscal.Opcoes.IsDescUtilizacaoNatOp)
                    || notaFiscal.Opcoes.IsDescUtilizacaoNatOp
                    || notaFiscal.Opcoes.ConsiderarNatOperacaoManual
                    || notaFiscal.Opcoes.IsNfeComplemento
                    || notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                ide.natOp = notaFiscal.NatOp.NoAccents().NoSimbols().MaxLength(60);
            }
            else
            {
                // Otherwise lines are grouped by CFOP and the group with the largest sum of
                // product value minus discount wins. For example, CFOP A with 100 − 10 = 90 and
                // CFOP B with 200 pick B. With no lines the fallback is a new NotaFiscalCFOP.
                cfop = notaFiscal.Linhas.GroupBy(l => new { l.Cfop })
                    .Select(lCfop => new
                    {
                        lCfop.Key.Cfop,
                        Total = lCfop.Sum(c => c.ValorProduto - c.ValorDesconto)
                    }).OrderByDescending(i => i.Total).FirstOrDefault()?.Cfop ?? new NotaFiscalCFOP();
                ide.natOp = cfop.Descrip.NoAccents().NoSimbols().MaxLength(60);
            }

            // One positive installment due on the emission date gives Item0. Several installments
            // with a positive sum, or one positive installment due later, give Item1. Everything
            // else, including no installments, gives Item2.
            if (notaFiscal.Parcelas.Count == 1 && notaFiscal.Parcelas.First().ValorParcela > decimal.Zero && notaFiscal.Parcelas.First().DataVencimento == notaFiscal.DataEmissaoNfe)
                ide.indPag = NfeOobj310.TNFeInfNFeIdeIndPag.Item0;
            else if ((notaFiscal.Parcelas.Count > 1 && notaFiscal.Parcelas.Sum(c => c.ValorParcela) > decimal.Zero) ||
                (notaFiscal.Parcelas.Count == 1 && notaFiscal.Parcelas.First().ValorParcela > decimal.Zero && notaFiscal.Parcelas.First().DataVencimento > notaFiscal.DataEmissaoNfe))
                ide.indPag = NfeOobj310.TNFeInfNFeIdeIndPag.Item1;
            else
                ide.indPag = NfeOobj310.TNFeInfNFeIdeIndPag.Item2;

            ide.modSpecified = true;
            // Model 65 is used for NFC-e and 55 otherwise; the dhEmi choice below depends on this
            // value.
            ide.mod = notaFiscal.Opcoes.IsNfce ? NfeOobj310.TMod.Item65 : NfeOobj310.TMod.Item55;

            ide.serie = notaFiscal.Serie.MaxLength(3);
            ide.nNF = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture).MaxLength(9);
            ide.cMunFG = notaFiscal.CodigoIbge;

            // Runs after cfop is chosen because the fallback branch of SetFinNfe compares the CFOP
            // code.
            SetFinNfe(notaFiscal, cfop, ide);

            ide.ItemElementName = NfeOobj310.ItemChoiceType.dhEmi;
            // NFC-e notes are stamped with the current database-server time and NF-e notes with
            // DataEmissaoNfe. The zzz part writes the UTC offset, as in -03:00.
            ide.Item = ide.mod == NfeOobj310.TMod.Item65 ? DataBaseAdapter.GetServerDate().ToString("yyyy-MM-ddTHH:mm:sszzz") : notaFiscal.DataEmissaoNfe.ToString("yyyy-MM-ddTHH:mm:sszzz");

            // The exit date is written only when the option asks for it and the fiscal model is
            // "55"; ItemsElementName and Items hold just that one pair.
            if (notaFiscal.Opcoes.CreateDateOutTag && notaFiscal.ModeloFiscal == "55")
            {
                ide.ItemsElementName = new List<NfeOobj310.ItemsChoiceType>
                {
                    NfeOobj310.ItemsChoiceType.dhSaiEnt
                }.ToArray();
                ide.Items = new List<string>
                {
                    notaFiscal.DataManualSaida.ToString("yyyy-MM-ddTHH:mm:sszzz")
                }.ToArray();
            }

            ide.tpNF = (int)notaFiscal.TipoNf == 0 ? NfeOobj310.TNFeInfNFeIdeTpNF.Item0 : NfeOobj310.TNFeInfNFeIdeTpNF.Item1;
            ide.tpNFSpecified = true;

            // A non-zero DestinoOperacao decides directly: 1 gives Item1, 2 gives Item2 and any
            // other value Item3. With no value, a recipient state of "EX" gives Item3, and
            // otherwise emitter and recipient states are compared (equal gives Item1, different
            // gives Item2).
            if (notaFiscal.DestinoOperacao != 0)
            {
                if (notaFiscal.DestinoOperacao == 1)
                {
                    ide.idDest = NfeOobj310.TNFeInfNFeIdeIdDest.Item1;
                }
                else if (notaFiscal.DestinoOperacao == 2)
                {
                    ide.idDest = NfeOobj310.TNFeInfNFeIdeIdDest.Item2;
                }
                else
                {
                    ide.idDest = NfeOobj310.TNFeInfNFeIdeIdDest.Item3;
                }
            }
            else if (notaFiscal.Destinatario.Endereco.State == "EX")
            {
                ide.idDest = NfeOobj310.TNFeInfNFeIdeIdDest.Item3;
            }
            else
            {
                ide.idDest = notaFiscal.Emitente.Endereco.State == notaFiscal.Destinatario.Endereco.State ? NfeOobj310.TNFeInfNFeIdeIdDest.Item1 : NfeOobj310.TNFeInfNFeIdeIdDest.Item2;
            }

            ide.tpImp = notaFiscal.Opcoes.IsNfce ? NfeOobj310.TNFeInfNFeIdeTpImp.Item4 : NfeOobj310.TNFeInfNFeIdeTpImp.Item1;

            SetIndFinalIndPres(notaFiscal, ide);

            // Contingency notes carry the contingency date-time and justification; other notes
            // leave both unset.
            if (notaFiscal.Opcoes.IsContingencia)
            {
                ide.dhCont = notaFiscal.DataHoraContingencia.ToString("yyyy-MM-ddTHH:mm:sszzz");
                ide.xJust = notaFiscal.JustificativaContingencia;
            }

            // Addresses are appended in this order (carrier, partner contacts, sellers), which is
            // the order they take in the comma-separated list.
            SetCarrierEmailCopiaIfExists(ide, notaFiscal);
            SetContactEmailCopiaIfExists(ide, notaFiscal);
            SetSalesEmailCopyIfExists(ide, notaFiscal);

            return ide;
        }

        /// <summary>
        /// Sets indFinal and indPres. Complement, adjustment and tax complement/transfer notes get
        /// indPres Item0 and indFinal from the consumer test. NFC-e or consumer recipients get
        /// Item1 for both, and any other note gets indFinal Item0 and indPres Item9. A non-empty
        /// IndPres on the note then overrides indPres in every case.
        /// </summary>
        private static void SetIndFinalIndPres(NotaFiscal notaFiscal, NfeOobj310.TNFeInfNFeIde ide)
        {
            if (notaFiscal.Opcoes.IsNfeComplemento)
            {
                ide.indPresSpecified = true;
                ide.indPres = NfeOobj310.TNFeInfNFeIdeIndPres.Item0;
                ide.indFinalSpecified = true;
                ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor() ? NfeOobj310.TNFeInfNFeIdeIndFinal.Item1 : NfeOobj310.TNFeInfNFeIdeIndFinal.Item0;
            }
            else if (notaFiscal.Opcoes.IsNfeAjuste)
            {
                ide.indFinalSpecified = true;
                ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor() ? NfeOobj310.TNFeInfNFeIdeIndFinal.Item1 : NfeOobj310.TNFeInfNFeIdeIndFinal.Item0;
                ide.indPresSpecified = true;
                ide.indPres = NfeOobj310.TNFeInfNFeIdeIndPres.Item0;
            }
            else if (notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                ide.indFinalSpecified = true;
                ide.indFinal = notaFiscal.Destinatario.FiscalIds.IsConsumidor() ? NfeOobj310.TNFeInfNFeIdeIndFinal.Item1 : NfeOobj310.TNFeInfNFeIdeIndFinal.Item0;
                ide.indPresSpecified = true;
                ide.indPres = NfeOobj310.TNFeInfNFeIdeIndPres.Item0;
            }
            else if (notaFiscal.Opcoes.IsNfce || notaFiscal.Destinatario.FiscalIds.IsConsumidor())
            {
                ide.indFinalSpecified = true;
                ide.indFinal = NfeOobj310.TNFeInfNFeIdeIndFinal.Item1;
                ide.indPresSpecified = true;
                ide.indPres = NfeOobj310.TNFeInfNFeIdeIndPres.Item1;
            }
            else
            {
                ide.indFinalSpecified = true;
                ide.indFinal = NfeOobj310.TNFeInfNFeIdeIndFinal.Item0;
                ide.indPresSpecified = true;
                ide.indPres = NfeOobj310.TNFeInfNFeIdeIndPres.Item9;
            }

            if (!string.IsNullOrEmpty(notaFiscal.IndPres))
            {
                ide.indPresSpecified = true;
                ide.indPres = notaFiscal.IndPres.ParseEnumItem<NfeOobj310.TNFeInfNFeIdeIndPres>("indPres", notaFiscal.TableName, "U_TX_IndPres");
            }
        }

        /// <summary>
        /// Sets finNFe and the references. The branches are checked in order and only the first
        /// match runs, so a note flagged both as standalone reversal and as complement is treated
        /// as a reversal. Producer and ECF references use only the first reference; the other
        /// branches list every referenced key through GetNFrefList.
        /// </summary>
        private void SetFinNfe(NotaFiscal notaFiscal, NotaFiscalCFOP cfop, NfeOobj310.TNFeInfNFeIde ide)
        {
            if (notaFiscal.Opcoes.IsNfeEstornoAvulso)
            {
                ide.finNFe = NfeOobj310.TFinNFe.Item3;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo1Ou1A && notaFiscal.Opcoes.IsReferenteProdutorRural)
            {
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? NfeOobj310.TFinNFe.Item3 : NfeOobj310.TFinNFe.Item0;
                var refNfp = GetRefNfp(notaFiscal);

                var nfref = new NfeOobj310.TNFeInfNFeIdeNFref
                {
                    ItemElementName = NfeOobj310.ItemChoiceType2.refNFP,
                    Item = refNfp
                };
                ide.NFref = new[] { nfref };
            }
            else if (notaFiscal.Opcoes.IsNfeComplemento)
            {
                ide.finNFe = NfeOobj310.TFinNFe.Item2;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsNfeAjuste || notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal)
            {
                ide.finNFe = NfeOobj310.TFinNFe.Item3;
            }
            else if (notaFiscal.Opcoes.IsTaxComplOrTransf)
            {
                // Tax complement or transfer notes are first set to Item3. Differential-ICMS and
                // transfer cases stop there, and the remaining ones switch to Item2 with the key
                // references.
                ide.finNFe = NfeOobj310.TFinNFe.Item3;
                if (notaFiscal.Opcoes.IsDiferencialIcms || notaFiscal.Opcoes.IsTaxTransf)
                    return;

                ide.finNFe = NfeOobj310.TFinNFe.Item2;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else if (notaFiscal.Opcoes.IsReferenteProdutorRural && notaFiscal.Opcoes.IsReferenteModelo4)
            {
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? NfeOobj310.TFinNFe.Item3 : NfeOobj310.TFinNFe.Item0;
                var refNfp = GetRefNfp(notaFiscal);

                var nfref = new NfeOobj310.TNFeInfNFeIdeNFref
                {
                    ItemElementName = NfeOobj310.ItemChoiceType2.refNFP,
                    Item = refNfp
                };
                ide.NFref = new[] { nfref };
            }
            else if (notaFiscal.Opcoes.IsReferenteModelo1Ou1A)
            {
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? NfeOobj310.TFinNFe.Item3 : NfeOobj310.TFinNFe.Item0;
                var refNf = GetRefNf(notaFiscal);
                var nfref = new NfeOobj310.TNFeInfNFeIdeNFref
                {
                    ItemElementName = NfeOobj310.ItemChoiceType2.refNF,
                    Item = refNf
                };
                ide.NFref = new[] { nfref };
            }
            else if (notaFiscal.Opcoes.IsReferentEcf)
            {
                ide.finNFe = notaFiscal.Opcoes.IsNfDevolucao ? NfeOobj310.TFinNFe.Item3 : NfeOobj310.TFinNFe.Item0;
                var refEcf = GetRefEcf(notaFiscal);
                var nfref = new NfeOobj310.TNFeInfNFeIdeNFref
                {
                    ItemElementName = NfeOobj310.ItemChoiceType2.refECF,
                    Item = refEcf
                };
                ide.NFref = new[] { nfref };
            }
            else if (notaFiscal.Opcoes.IsNfDevolucao)
            {
                // For returns, chargebacks use Item2 and plain returns Item3, and both reference
                // every listed key.
                ide.finNFe = notaFiscal.Opcoes.IsChargeBack ? NfeOobj310.TFinNFe.Item2 : NfeOobj310.TFinNFe.Item3;
                ide.NFref = GetNFrefList(notaFiscal);
            }
            else
            {
                // In the fallback branch, CFOP "1604", ICMS-ST refunds and chargebacks each force
                // Item3. With none of them finNFe keeps its enum default.
                if (cfop.Code == "1604")
                {
                    ide.finNFe = NfeOobj310.TFinNFe.Item3;
                }

                if (notaFiscal.Opcoes.IsRessarcimentoIcmsSt)
                {
                    ide.finNFe = NfeOobj310.TFinNFe.Item3;
                }

                if (notaFiscal.Opcoes.IsChargeBack)
                {
                    ide.finNFe = NfeOobj310.TFinNFe.Item3;
                }

                // Max over an empty reference list returns null, so a note with no references gets
                // no NFref here. Chargebacks without keys still get the (possibly empty) list
                // through the else branch.
                if (!string.IsNullOrWhiteSpace(notaFiscal.NotaReferenciaLista.Max(v => v.ChaveAcessoNfe)) ||
                    !string.IsNullOrWhiteSpace(notaFiscal.NotaReferenciaLista.Max(v => v.ChaveAcessoCte)))
                {
                    ide.NFref = GetNFrefList(notaFiscal);
                }
                else if (notaFiscal.Opcoes.IsChargeBack)
                {
                    ide.finNFe = NfeOobj310.TFinNFe.Item3;
                    ide.NFref = GetNFrefList(notaFiscal);
                }
            }
        }

        /// <summary>
        /// Lists referenced keys: NF-e keys first and then CT-e keys, each group in first-seen
        /// order with duplicates merged by GroupBy. For example, NF-e keys A, A, B and CT-e key C
        /// give refNFe A, refNFe B, refCTe C.
        /// </summary>
        private NfeOobj310.TNFeInfNFeIdeNFref[] GetNFrefList(NotaFiscal notaFiscal)
        {
            var nFrefList = new List<NfeOobj310.TNFeInfNFeIdeNFref>();
            var chavesDeCteReferenciadas = notaFiscal.NotaReferenciaLista.Where(c => !c.ChaveAcessoCte.IsEmpty())
                .GroupBy(c => c.ChaveAcessoCte);

            foreach (var notareferencia in notaFiscal.NotaReferenciaLista.Where(c => !c.ChaveAcessoNfe.IsEmpty())
                .GroupBy(c => c.ChaveAcessoNfe))
            {
                var nFrefCfe = new NfeOobj310.TNFeInfNFeIdeNFref
                {
                    ItemElementName = NfeOobj310.ItemChoiceType2.refNFe,
                    Item = notareferencia.Key
                };
                nFrefList.Add(nFrefCfe);
            }

            if (chavesDeCteReferenciadas.Any() == false)
                return nFrefList.ToArray();

            foreach (var chaveCte in chavesDeCteReferenciadas)
            {
                var nFrefCfe = new NfeOobj310.TNFeInfNFeIdeNFref
                {
                    ItemElementName = NfeOobj310.ItemChoiceType2.refCTe,
                    Item = chaveCte.Key
                };
                nFrefList.Add(nFrefCfe);
            }

            return nFrefList.ToArray();
        }

        /// <summary>
        /// Uses only the first reference, and First throws when the list is empty. The model is
        /// fixed to Item2D, and the ECF number and counter come from the reference's series and
        /// number.
        /// </summary>
        private static NfeOobj310.TNFeInfNFeIdeNFrefRefECF GetRefEcf(NotaFiscal notaFiscal)
        {
            var refNfeEcf = notaFiscal.NotaReferenciaLista.First();
            var refEcf = new NfeOobj310.TNFeInfNFeIdeNFrefRefECF
            {
                mod = NfeOobj310.TNFeInfNFeIdeNFrefRefECFMod.Item2D,
                nECF = refNfeEcf.SerieDocumento.ToString(),
                nCOO = refNfeEcf.NumeroDocumento.ToString()
            };
            return refEcf;
        }

        /// <summary>
        /// Uses only the first reference, and First throws when the list is empty. AAMM is the
        /// two-digit year followed by the two-digit month. The CNPJ falls back to the recipient's
        /// when the reference has none, and cUF is added only when the reference carries an IBGE
        /// code, from its first two characters.
        /// </summary>
        private static NfeOobj310.TNFeInfNFeIdeNFrefRefNF GetRefNf(NotaFiscal notaFiscal)
        {
            var refNfe = notaFiscal.NotaReferenciaLista.First();
            var refeNfRef = new NfeOobj310.TNFeInfNFeIdeNFrefRefNF
            {
                AAMM = refNfe.DataEmissao.ToString("yyMM"),
                CNPJ = string.IsNullOrWhiteSpace(refNfe.CnpjEmitente) ?
                    notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14) :
                    refNfe.CnpjEmitente.NoSimbols().MaxLength(14),
                mod = NfeOobj310.TNFeInfNFeIdeNFrefRefNFMod.Item01,
                serie = refNfe.SerieDocumento.ToString(),
                nNF = refNfe.NumeroDocumento.ToString()
            };
            if (!string.IsNullOrWhiteSpace(refNfe.CodigoIbgeDaUfEmitente))
            {
                refeNfRef.cUF = refNfe.CodigoIbgeDaUfEmitente.Substring(0, 2)
                .ParseEnumItem<NfeOobj310.TCodUfIBGE>("cUF", notaFiscal.TableName, CompanySource.FieldsName.IbgeCode);
            }
            return refeNfRef;
        }

        /// <summary>
        /// Producer-note reference built from the first listed reference. The document id comes
        /// from the recipient, CNPJ when present and otherwise CPF, and both are capped at 14. IE
        /// falls back to "ISENTO" when empty after cleaning. Fiscal model "1" maps to Item01 and
        /// anything else to Item04.
        /// </summary>
        private static NfeOobj310.TNFeInfNFeIdeNFrefRefNFP GetRefNfp(NotaFiscal notaFiscal)
        {
            var refNfe = notaFiscal.NotaReferenciaLista.First();
            var refNf = new NfeOobj310.TNFeInfNFeIdeNFrefRefNFP();
            if (!string.IsNullOrWhiteSpace(refNfe.CodigoIbgeDaUfEmitente))
            {
                refNf.cUF = refNfe.CodigoIbgeDaUfEmitente.Substring(0, 2)
                    .ParseEnumItem<NfeOobj310.TCodUfIBGE>("cUF", notaFiscal.TableName, CompanySource.FieldsName.IbgeCode);
            }
            refNf.AAMM = refNfe.DataEmissao.ToString("yyMM");

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Cnpj))
            {
                refNf.ItemElementName = NfeOobj310.ItemChoiceType1.CNPJ;
                refNf.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                refNf.ItemElementName = NfeOobj310.ItemChoiceType1.CPF;
                refNf.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(14);
            }

            refNf.IE = StringExtentions.MaxLength(
                    notaFiscal.Destinatario.FiscalIds.InscricaoEstadual.NoSimbols(), 14)
                .ToUpper()
                .NoAccents()
                .NoSpaces();

            if (string.IsNullOrEmpty(refNf.IE))
                refNf.IE = "ISENTO";

            refNf.mod = refNfe.ModeloFiscal == "1" ? NfeOobj310.TNFeInfNFeIdeNFrefRefNFPMod.Item01 : NfeOobj310.TNFeInfNFeIdeNFrefRefNFPMod.Item04;
            refNf.serie = refNfe.SerieDocumento.ToString();

            refNf.nNF = refNfe.NumeroDocumento.ToString();
            return refNf;
        }

        private void SetContactEmailCopiaIfExists(NfeOobj310.TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            foreach (var partnerContact in notaFiscal.Destinatario.Contatos)
                AddEmailCopyIfExists(ide, partnerContact.EMail);
        }

        private void SetSalesEmailCopyIfExists(NfeOobj310.TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            // Distinct drops repeated seller addresses only within this list; an address already
            // added from a contact or the carrier can still appear again.
            foreach (var email in notaFiscal.ListaEmailsVendedores.Distinct())
                AddEmailCopyIfExists(ide, email);
        }

        private void SetCarrierEmailCopiaIfExists(NfeOobj310.TNFeInfNFeIde ide, NotaFiscal notaFiscal)
        {
            if (notaFiscal.Transportadora != null)
                AddEmailCopyIfExists(ide, notaFiscal.Transportadora.Email);
        }

        /// <summary>
        /// Skips null or empty addresses so that no stray comma is added to the list.
        /// </summary>
        private void AddEmailCopyIfExists(NfeOobj310.TNFeInfNFeIde ide, string pEmail)
        {
            if (string.IsNullOrEmpty(pEmail))
                return;

            AddMailCopia(ide, pEmail);
        }

        /// <summary>
        /// Creates the e-mail copy holder on first use and joins addresses with commas: adding
        /// "a@x" and then "b@y" gives "a@x,b@y".
        /// </summary>
        private static void AddMailCopia(NfeOobj310.TNFeInfNFeIde ide, string eMail)
        {
            if (ide.emailCopia == null)
                ide.emailCopia = new NfeOobj310.TEmailCopia();

            if (!string.IsNullOrEmpty(ide.emailCopia.listaEmails))
                ide.emailCopia.listaEmails += ",";

            ide.emailCopia.listaEmails += eMail;
        }

        /// <summary>
        /// Builds the emitter group. The emitter is always identified by CNPJ. IM and CNAE are
        /// written only for combined notes or when IsStateIsDf holds, and IEST only when present.
        /// The phone is the area code plus number with spaces and symbols removed, cut to 14, and
        /// the country name is fixed to Brasil.
        /// </summary>
        private NfeOobj310.TNFeInfNFeEmit GetEmit(NotaFiscal notafiscal)
        {
            var emit = new NfeOobj310.TNFeInfNFeEmit();
            emit.ItemElementName = NfeOobj310.ItemChoiceType3.CNPJ;
            emit.Item = notafiscal.Emitente.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            emit.xNome = notafiscal.Emitente.RazaoSocial.MaxLength(60);
            emit.xFant = notafiscal.Emitente.NomeFantasia.NoAccents().NoSimbols().MaxLength(60);
            // The tax-regime number is converted to the CRT enum; the table and field names only
            // describe the value's source for the parse helper.
            emit.CRT = EnumExtention.ParseEnumItem<NfeOobj310.TNFeInfNFeEmitCRT>(notafiscal.Emitente.FiscalIds.CodigoRegimeTributario.To<int>(), "CRT", notafiscal.TableName, SettingCompany.FieldsName.TaxRegimeId);
            emit.IE = StringExtentions.MaxLength(notafiscal.Emitente.FiscalIds.InscricaoEstadual.NoSimbols(), 14).ToUpper().NoAccents().NoSpaces();

            if (notafiscal.Opcoes.IsNfeConjugada || notafiscal.Opcoes.IsStateIsDf)
            {
                emit.IM = notafiscal.Emitente.FiscalIds.InscricaoMunicipal.NoSimbols().NoAccents().MaxLength(15);
                emit.CNAE = notafiscal.Emitente.FiscalIds.Cnae.NoSimbols().NoAccents().MaxLength(7);
            }
            var iest = notafiscal.Emitente.FiscalIds.InscricaoEstatualST;
            if (!string.IsNullOrEmpty(iest))
            {
                emit.IEST = StringExtentions.MaxLength(iest.NoSimbols(), 14).ToUpper().NoAccents().NoSpaces();
            }

            emit.enderEmit = new NfeOobj310.TEnderEmi();
            emit.enderEmit.CEP = notafiscal.Emitente.Endereco.ZipCode.NoSimbols().MaxLength(8);
            emit.enderEmit.UF = notafiscal.Emitente.Endereco.State.ParseEnum<NfeOobj310.TUfEmi>("enderEmit.UF", notafiscal.TableName, CompanySource.FieldsName.State);
            emit.enderEmit.cPais = EnumExtention.ParseEnumItem<NfeOobj310.TEnderEmiCPais>(notafiscal.Emitente.Endereco.BacenCountry, "enderEmit.cPais", notafiscal.TableName, CompanySource.FieldsName.State);
            emit.enderEmit.cPaisSpecified = true;
            emit.enderEmit.fone = $"{notafiscal.Emitente.DddTelefone.NoSpaces().NoSimbols()}{notafiscal.Emitente.Telefone.NoSpaces().NoSimbols()}".MaxLength(14);
            emit.enderEmit.nro = notafiscal.Emitente.Endereco.StreetNo.MaxLength(60);
            emit.enderEmit.xBairro = notafiscal.Emitente.Endereco.Block.NoAccents().NoSimbols().MaxLength(60);

            var compl = notafiscal.Emitente.Endereco.Building.NoAccents().NoSimbols().MaxLength(60);
            if (!string.IsNullOrEmpty(compl))
                emit.enderEmit.xCpl = compl;
            emit.enderEmit.xLgr = notafiscal.Emitente.Endereco.Street.NoAccents().NoSimbols().MaxLength(60);
            emit.enderEmit.cMun = notafiscal.Emitente.Endereco.IbgeCode.NoSimbols().MaxLength(7);
            emit.enderEmit.xMun = notafiscal.Emitente.Endereco.CountyName.NoAccents().NoSimbols().MaxLength(60);
            emit.enderEmit.xPais = NfeOobj310.TEnderEmiXPais.Brasil;
            emit.enderEmit.xPaisSpecified = true;

            return emit;
        }

        /// <summary>
        /// Rebuilds the batch from the process and serializes it with the shared serializer, so the
        /// XML always reflects the current NotaFiscal data and options.
        /// </summary>
        public string GetCreatedXml(Process process, bool autorizacao = false)
        {
            var nfef = GetNfe(process, autorizacao);
            return enviXmlSerializer.Serialize(nfef);
        }

        /// <summary>
        /// Reads a batch-receipt XML file and turns it into a ProcessHist. When the receipt has no
        /// protocol, the batch status is used and the time is set to now. Otherwise only the first
        /// protocol is used. The state is looked up by the cUF enum name without its "Item" prefix,
        /// so a member named Item35 is looked up with key "35".
        /// </summary>
        internal ProcessHist GetNfeReturn(string pFileName)
        {
            var xml = File.ReadAllText(pFileName);
            var retorno = new XmlSerializer<NfeOobj310.TRetConsReciNFe>().Deserialize(xml);

            var history = DBInvOne.CreateObject<ProcessHist>();
            var retornoValor = new NfeOobj310.TProtNFeInfProt();
            if (retorno.protNFe == null)
            {
                retornoValor.cStat = retorno.cStat;
                retornoValor.dhRecbto = DateTime.Now;
            }
            else
            {
                retornoValor = retorno.protNFe[0].infProt;
            }

            history.BatchId = retorno.idLote.To<long>();
            var stateIbgeCode = DBInvOne.GetByKey<StateIbgeCode>(retorno.cUF.ToString().Replace("Item", ""));
            history.State = stateIbgeCode.State;
            history.ReturnId = retornoValor.cStat.To<int>();
            // The history text joins the batch message and the protocol message with a newline.
            // Without a protocol the second message is empty, because retornoValor was newly
            // created.
            history.Hist = retorno.xMotivo + "\n" + retornoValor.xMotivo;
            history.ProtocolNumber = retornoValor.nProt;
            history.KeyNfe = retornoValor.chNFe;
            history.FileName = pFileName;
            history.DateReturn = retornoValor.dhRecbto;

            return history;
        }
    }
}
