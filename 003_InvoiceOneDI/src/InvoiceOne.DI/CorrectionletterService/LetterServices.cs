/*
 * Builds a CorrectionLetter object for an NF-e correction-letter event and renders it with the
 * FastReport template CartaDeCorrecao.frx. Both public entry points call ObterCartaDeCorrecao,
 * stop silently unless the built letter's StatusId equals ProcessStatusEnum.Authorized, wrap the
 * letter with ObterObjeto and hand it to a new FastReportDotNetServices. ObterCartaDeCorrecao
 * gathers its data from the event's authorized history row, the TaxOne entity and settings of the
 * event's company, and the B1 document, business partner and addresses read from the entity's
 * company database.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;
using TaxOne.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using TaxOne.DI.Entidades;
using TaxOne.DI.General;
using Nampula.DI.B1.Helpers;

namespace InvoiceOne.DI.CorrectionletterService
{
    using InvoiceOne.DI.Events;
    using InvoiceOne.DI.FilesGeneratorService;
    using InvoiceOne.DI.Impressao;
    using InvoiceOne.DI.Processes;

    public class LetterServices
    {
        /// <summary>
        /// Fixed legal text copied into every letter's CondicaoDeUso by ObterCartaDeCorrecao; the
        /// footer constant below is copied the same way into MensagemDoRodape.
        /// </summary>
        public const string CondicaoDeUso = "A Carta de Correção é disciplinada pelo parágrafo 1º-A do art. 7º do Convênio S/N, de 15 de dezembro de 1970 e pode ser utilizada para regularização de erro ocorrido na emissão de documento fiscal, desde que o erro não esteja relacionado com: I - as variáveis que determinam o valor do imposto tais como: base de cálculo, alíquota, diferença de preço, quantidade, valor da operação ou da prestação; II - a correção de dados cadastrais que implique mudança do remetente ou do destinatário; III - a data de emissão ou de saída.";
        public const string MensagemDoRodape = "Informação impressa para simples visualização. A Carta de Correção é de existência exclusivamente digital. Consulte o status do documento na Sefaz autorizadora ou no Portal Nacional: www.nfe.fazenda.gov.br";

        /// <summary>
        /// Writes the PDF to nomeArquivo through ObterPdfDaCartaDeCorrecao; when the letter is not
        /// authorized nothing is produced and no error is raised, so a caller cannot tell the two
        /// outcomes apart from this method.
        /// </summary>
        public void GerarPdfCc(EventProcessNfe eventProcess, string nomeArquivo)
        {
            var cartaDeCorrecao = ObterCartaDeCorrecao(eventProcess);

            // The check runs only after the whole letter is built, because StatusId is copied from
            // eventProcess inside ObterCartaDeCorrecao; every database lookup therefore happens
            // even for events that end up skipped.
            if (cartaDeCorrecao.StatusId != (int)ProcessStatusEnum.Authorized)
                return;

            var objeto = ObterObjeto(cartaDeCorrecao);
            var fastReportService = new FastReportDotNetServices();

            fastReportService.ObterPdfDaCartaDeCorrecao("CartaDeCorrecao.frx", nomeArquivo, objeto);
        }

        /// <summary>
        /// Same path as GerarPdfCc, but calls GetPdfFile with an empty parameter dictionary and no
        /// file name, and does not use anything it returns.
        /// </summary>
        public void Generate(EventProcessNfe eventProcess)
        {
            var cartaDeCorrecao = ObterCartaDeCorrecao(eventProcess);

            if (cartaDeCorrecao.StatusId != (int)ProcessStatusEnum.Authorized)
                return;

            var objeto = ObterObjeto(cartaDeCorrecao);
            var fastReportService = new FastReportDotNetServices();

            fastReportService.GetPdfFile("CartaDeCorrecao.frx", objeto, new Dictionary<string, object>());
        }

        /// <summary>
        /// Wraps the single letter in a one-item list under the key "CorrectionLetter", the name
        /// under which the report service receives it as a data source.
        /// </summary>
        private Dictionary<string, IEnumerable> ObterObjeto(CorrectionLetter cartaDeCorrecao)
        {
            return new Dictionary<string, IEnumerable>
            {
                {"CorrectionLetter", new List<CorrectionLetter>
                    {
                        cartaDeCorrecao,
                    }
                },
            };
        }

        /// <summary>
        /// Settings and logo services are created per LetterServices instance; EventSearch is
        /// static, so one instance is shared by all LetterServices objects.
        /// </summary>
        private readonly SettingService _settService = new SettingService();
        private readonly ServicoDeLogomarcaDoEmitente _servicoDeLogomarca = new ServicoDeLogomarcaDoEmitente();
        private static readonly EventProcessSearch EventSearch = new EventProcessSearch();

        /// <summary>
        /// Assembles the letter in order: the authorized history row, the company entity and
        /// settings, then the issuer's county, the B1 document, the correction reason, the partner
        /// and its fiscal ids, all read from entity.CompanyDb. Only eventProcessHist is read with
        /// ?., so a null from any other lookup throws a NullReferenceException on first use.
        /// </summary>
        private CorrectionLetter ObterCartaDeCorrecao(EventProcessNfe eventProcess)
        {
            // Filters history rows by this event's id and the Authorized status and takes the
            // first match or null; null later yields an empty protocol number.
            var eventProcessHist = DBInvOne.GetAll<EventProcessHistNfe>(new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.EventId, eventProcess.Id),
                new KeyValuePair<string, object>(EventProcessHistNfe.FieldsName.StatusId, ((int)ProcessStatusEnum.Authorized).To<int>())).FirstOrDefault();
            var cartaDeCorrecao = new CorrectionLetter();
            var entity = DBTaxOne.GetByKey<Entidade>(eventProcess.CompanyId);
            var settings = _settService.GetSettingByCompanyId(eventProcess.CompanyId);

            // Obter informações de objetos relacionados SAP
            var cidadeDoEmitente = Nampula.DI.B1.Helpers.B1Helper.GetCounty(entity.Municipio, entity.CompanyDb);
            var documento = Nampula.DI.B1.Helpers.B1Helper.GetDocument(eventProcess.Process.DocEntry, (eDocumentObjectType)eventProcess.Process.DocType, entity.CompanyDb);
            var correction = EventSearch.GetProcessLetter(eventProcess.Id);
            var parceiroDeNegocio = B1Helper.GetBusinessPartner(documento.CardCode, entity.CompanyDb);
            var idFiscal = B1Helper.GetBusinessPartnerFiscalId(documento.CardCode, entity.CompanyDb);
            // Lead partners (cLid) use ship-to, every other card type bill-to; endereco is the
            // matching default address name, and isBillTo drives each B/S choice below.
            eAdresType eAdresType = 0;
            eAdresType = (parceiroDeNegocio.CardType == eCardType.cLid) ? eAdresType.atShipTo : eAdresType.atBillTo;
            var endereco = eAdresType == eAdresType.atBillTo ? parceiroDeNegocio.BillToDef : parceiroDeNegocio.ShipToDef;
            var isBillTo = eAdresType == eAdresType.atBillTo;
            var endereconormal = B1Helper.GetBusinessPartnerAddress(documento.CardCode, endereco, eAdresType, entity.CompanyDb);

            // FillTaxExtension has to run before the UseDocForPartner branch below reads
            // documento.TaxExtension; it is called only under that same setting.
            if (settings.UseDocForPartner)
                documento.FillTaxExtension();

            cartaDeCorrecao.StatusId = eventProcess.StatusId;
			
			cartaDeCorrecao.StatusId = eventProcess.StatusId;
            cartaDeCorrecao.NomeDaEmpresa = entity.RazaoSocial;
            // Prefixes the entity's street with the name of its address type, looked up by
            // TipoEndereco.
            cartaDeCorrecao.Endereco = $"{DBTaxOne.GetByKey<AddressType>(entity.TipoEndereco).Name} {entity.Endereco}";
            cartaDeCorrecao.Numero = entity.Numero;
            cartaDeCorrecao.Municipio = cidadeDoEmitente.Name;
            cartaDeCorrecao.Cep = entity.CEP;
            cartaDeCorrecao.Bairro = entity.Bairro;
            cartaDeCorrecao.UF = entity.UF;
            cartaDeCorrecao.ChaveDeAcesso = eventProcess.Process.KeyNfe;
            cartaDeCorrecao.Telefone = entity.Fone;
            cartaDeCorrecao.Ddd = entity.FoneDDD;
            cartaDeCorrecao.InscricaoEstadual = entity.IE;
            // CPF is used when non-empty, otherwise CNPJ; the one field carries either id.
            cartaDeCorrecao.Cnpj = !string.IsNullOrEmpty(entity.CPF) ? entity.CPF : entity.CNPJ;
            cartaDeCorrecao.Modelo = DocumentModelID.GetName(documento.Model);
            cartaDeCorrecao.Serie = documento.SeriesStr;
            cartaDeCorrecao.NumeroDaNfe = documento.Serial;
            // The month is not zero-padded, e.g. month 3 gives "3/" followed by the year.
            cartaDeCorrecao.MesAnoDaEmissao = $"{documento.DocDate.Month}/{documento.DocDate.Year}";
            cartaDeCorrecao.Folha = "1/1";
            // Partner id from the fiscal-id record, TaxId0 if non-empty, else TaxId4; overwritten
            // from the document's tax extension when UseDocForPartner is on.
            cartaDeCorrecao.CnpjCpfDestinararioRemetente = !string.IsNullOrEmpty(idFiscal.TaxId0) ? idFiscal.TaxId0 : idFiscal.TaxId4;
            
            // With UseDocForPartner, the partner's name, address and ids come from the document's
            // own tax extension (B fields for bill-to, S for ship-to); otherwise they come from
            // the partner's stored address fetched as endereconormal.
            if (settings.UseDocForPartner)
            {
                var cidadeDoParceiro = B1Helper.GetCounty(isBillTo ? documento.TaxExtension.CountyB.To<int>() : documento.TaxExtension.CountyS.To<int>(), entity.CompanyDb);
                
                cartaDeCorrecao.NomeDestinararioRemetente = documento.CardName;
                cartaDeCorrecao.EnderecoDestinararioRemetente = isBillTo ? $"{documento.TaxExtension.AddrTypeB} {documento.TaxExtension.StreetB} {documento.TaxExtension.BuildingB}" : $"{documento.TaxExtension.AddrTypeS} {documento.TaxExtension.StreetS} {documento.TaxExtension.BuildingS}";
                cartaDeCorrecao.NumeroDestinararioRemetente = isBillTo ? documento.TaxExtension.StreetNoB : documento.TaxExtension.StreetNoS;
                cartaDeCorrecao.BairroDestinararioRemetente = isBillTo ? documento.TaxExtension.BlockB : documento.TaxExtension.BlockS;
                // The zip code passes through NoSimbols and MaxLength(8) before it is stored; the
                // else branch does the same to the stored address.
                cartaDeCorrecao.CepDestinararioRemetente = isBillTo ? documento.TaxExtension.ZipCodeB.NoSimbols().MaxLength(8) : documento.TaxExtension.ZipCodeS.NoSimbols().MaxLength(8);
                cartaDeCorrecao.MunicipioDestinararioRemetente = cidadeDoParceiro.Name;
                cartaDeCorrecao.UFDestinararioRemetente = isBillTo ? documento.TaxExtension.StateB : documento.TaxExtension.StateS;
                cartaDeCorrecao.CnpjCpfDestinararioRemetente = !string.IsNullOrEmpty(documento.TaxExtension.TaxId0) ? documento.TaxExtension.TaxId0 : documento.TaxExtension.TaxId4;
            }
            else
            {
                var cidadeParceiro = Nampula.DI.B1.Helpers.B1Helper.GetCounty(endereconormal.County.To<int>(), entity.CompanyDb);
                cartaDeCorrecao.NomeDestinararioRemetente = parceiroDeNegocio.CardName;
                cartaDeCorrecao.EnderecoDestinararioRemetente = $"{endereconormal.AddrType} {endereconormal.Street} {endereconormal.Building}";
                cartaDeCorrecao.NumeroDestinararioRemetente = endereconormal.StreetNo;
                cartaDeCorrecao.BairroDestinararioRemetente = endereconormal.Block;
                cartaDeCorrecao.CepDestinararioRemetente = endereconormal.ZipCode.NoSimbols().MaxLength(8);
                cartaDeCorrecao.MunicipioDestinararioRemetente = cidadeParceiro.Name;
                cartaDeCorrecao.UFDestinararioRemetente = endereconormal.State;
            }
            
            // Phone layout depends on the entity's PartnerTelephoneId; see
            // ObterConfiguracaoDoTelefone.
            cartaDeCorrecao.FoneDestinararioRemetente = ObterConfiguracaoDoTelefone(parceiroDeNegocio, entity);
            // The IE follows the same source choice as the branch above: the document's tax
            // extension or the fiscal-id record.
            cartaDeCorrecao.IEDestinararioRemetente = settings.UseDocForPartner ? documento.TaxExtension.TaxId1 : idFiscal.TaxId1;
            cartaDeCorrecao.Sequencia = eventProcess.NumSeqEvent;
            // The status text is the enum description of the event's status id.
            cartaDeCorrecao.Status = ((ProcessStatusEnum) eventProcess.StatusId).GetDescription();
            cartaDeCorrecao.DataRegistro = eventProcess.DateHourEvent;
            // Empty when no authorized history row was found.
            cartaDeCorrecao.NumeroProtocolo = eventProcessHist?.ProtocolNumber ?? string.Empty;
            cartaDeCorrecao.Vigente = string.Empty;
            cartaDeCorrecao.Observacao = correction.Reason;
            cartaDeCorrecao.CondicaoDeUso = CondicaoDeUso;
            cartaDeCorrecao.MensagemDoRodape = MensagemDoRodape;
            // The logo service chooses the logo from the event's process and the company settings.
            cartaDeCorrecao.Logo = _servicoDeLogomarca.ObterLogomarca(eventProcess.Process, settings);
            return cartaDeCorrecao;
        }

        /// <summary>
        /// Builds the partner phone text from Phone1 and Phone2: PartnerTelephoneId 0 returns
        /// Phone1 alone, 1 puts Phone1 in parentheses before Phone2, and any other value puts
        /// Phone2 in parentheses before Phone1. E.g. with Phone1 "11" and Phone2 "5555", id 1 gives
        /// "(11)5555" and id 2 gives "(5555)11".
        /// </summary>
        private string ObterConfiguracaoDoTelefone(Nampula.DI.B1.BusinessPartners.BusinessPartner parceiro, Entidade entity)
        {
            if (entity.PartnerTelephoneId == 0)
                return parceiro.Phone1;

            return entity.PartnerTelephoneId == 1 ? "(" + parceiro.Phone1 + ")" + parceiro.Phone2 : "(" + parceiro.Phone2 + ")" + parceiro.Phone1;
        }
    }
}
