/*
 * Builds the outgoing event envelope for a group of payment records that all point at one stored
 * event. It sends either a payment-detail event or a cancellation, depending on that event's type.
 * The constructor loads every record the build needs up front. GetSendingEvent then goes down
 * through GetEventoEconf and GetInfoEvento, which fills the header from those records and hands
 * the detail block to one of two builders. Only the first record supplies the event id, the batch
 * id and, for cancellation, the protocol number; the other records add only payment lines.
 */
using EventoEconf = TaxOne.Nfe.Sefaz.EventoEconfSefaz;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.Tipos;
using TaxOneDITaxOne = TaxOne.DI.DBTaxOne;


namespace InvoiceOne.DI.Events
{
	public class EventServiceEconf
	{
        private static readonly SettingService SettService = new SettingService();
        private readonly List<EventProcessEconfPag> _ListEconf;
        private readonly CompanySource _companySource;
        private readonly TaxOne.DI.Entidades.Entidade _entidade;
        private static readonly TaxOne.DI.Entidades.FormatacaoDeFusoHorario FormatarDeFusoHorario = new TaxOne.DI.Entidades.FormatacaoDeFusoHorario();
        private readonly Process _process;
        private readonly EventProcessNfe _eventProcess;
        private readonly SettingCompany _settingCompany;
        /// <summary>
        /// Set once in the constructor and true only when the loaded event's type is
        /// CancelEventEconf; it decides both tpEvento and which detail builder runs.
        /// </summary>
        private bool _IsCancel;

        public EventServiceEconf (List<EventProcessEconfPag> Econf)
		{
            _ListEconf = Econf;
            // The event must load first, because the company, process and settings lookups all use
            // its CompanyId or ProcessBatchId.
            _eventProcess = DBInvOne.GetByKey<EventProcessNfe>(Econf.FirstOrDefault()?.EventId, "Evento");
            _companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // Keyed by the settings' CompanyId, so this lookup has to follow the settings load;
            // the entity supplies the user time and time-zone values used for dhEvento.
            _entidade = TaxOneDITaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(_settingCompany.CompanyId, "Entidade");
            _IsCancel = _eventProcess?.EventTypeEnum == EventTypeEnum.CancelEventEconf;
        }

        public EventoEconf.TEnvEvento GetSendingEvent()
        {
            // Only the first record's BatchId becomes idLote, formatted with the invariant culture
            // so the text does not depend on the machine's culture.
            var e = _ListEconf.FirstOrDefault();
            EventoEconf.TEnvEvento tenvEvento = new()
            {
                idLote = e.BatchId.ToString(CultureInfo.InvariantCulture),
                evento = GetEventoEconf(),
            };
            return tenvEvento;
        }
        private EventoEconf.TEvento GetEventoEconf()
        {
            EventoEconf.TEvento tevento = new()
            {
                infEvento = GetInfoEvento()
            };
            return tevento;
        }
        private EventoEconf.TEventoInfEvento GetInfoEvento()
        {
            EventoEconf.TEventoInfEvento infoEvento = new();
            // Called before GetOrgaoIbge reads the first two characters of the IBGE code.
            _companySource.CheckIbgeCodeIsEmpty();

            infoEvento.tpAmb = _settingCompany.EnviromentId.To<string>();
            infoEvento.cOrgao = GetOrgaoIbge();
            infoEvento.nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture);
            // Item1 is chosen for the cancellation and Item0 for the payment event; the same flag
            // picks the detail builder further down.
            infoEvento.tpEvento = _IsCancel ? EventoEconf.TEventoInfEventoTpEvento.Item1 : EventoEconf.TEventoInfEventoTpEvento.Item0;
            infoEvento.dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao);
            // ItemElementName and Item must agree. A natural-person company sends TaxIdCpf and any
            // other company sends TaxId1, each passed through NoSimbols and then MaxLength(11) or
            // MaxLength(14) respectively.
            infoEvento.ItemElementName = _companySource.PessoaFisica ? EventoEconf.ItemChoiceType.CPF : EventoEconf.ItemChoiceType.CNPJ;
            infoEvento.Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14);
            infoEvento.chNFe = _process.KeyNfe;
            infoEvento.detEvento = _IsCancel ? GetDetCancelEconf() : GetDetEventEconf();
            return infoEvento;
        }
        private EventoEconf.TCOrgaoIBGE GetOrgaoIbge()
        {
            // Parses the first two characters of the company IBGE code into the organ enum; for
            // example, a code starting "35" is parsed from "35". The table and field names are
            // passed to the parser along with the value. Substring throws if the code is shorter
            // than two characters.
            return _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<EventoEconf.TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode);
        }
        private EventoEconf.detEvento GetDetEventEconf()
        {
            EventoEconf.detEvento detEvento = new()
            {
                descEvento = EventoEconf.detEventoDescEvento.ConfirmacaoPagtoIntegral,
                versao = EventoEconf.detEventoVersao.Item100,
                verAplic = "TaxPlus NFE",
                detPag = GetDetPag()
            };
            return detEvento;
        }
        private EventoEconf.detEventoDetPag[] GetDetPag()
        {
            // Projects each payment record, in list order, into one payment line; an empty list
            // yields an empty array.
            return _ListEconf.Select(eventEconf => new EventoEconf.detEventoDetPag
            {
                tPag = eventEconf.PaymentType.To<string>(),
                vPag = eventEconf.PaymentValue.ParseDecimalToStringF2(),
                dPag = eventEconf.PaymentDate.ToString("yyyy-MM-dd"),
                CNPJPag = eventEconf.CNPJProcessor.GetNullIfIsEmpty(),
                UFPag = eventEconf.StateProcessor.GetNullIfIsEmpty(),
                CNPJIF = eventEconf.FinancialInstitutionCNPJ.GetNullIfIsEmpty(),
                tBand = eventEconf.CardOperatorCode.To<string>().GetNullIfIsEmpty(),
                cAut = eventEconf.TransactionAuthorizationNumber.GetNullIfIsEmpty(),
                CNPJReceb = eventEconf.BeneficiaryCNPJ.GetNullIfIsEmpty(),
                UFReceb = eventEconf.BeneficiaryState.GetNullIfIsEmpty(),
                indPag = eventEconf.PaymentIndicator.GetNullIfIsEmpty(),
                xPag = eventEconf.PaymentDescription.GetNullIfIsEmpty()
            }).ToArray();
        }
        private EventoEconf.detEvento  GetDetCancelEconf()
        {
            // The cancellation detail carries no payment lines. It carries only the first record's
            // protocol number, which is null when the list is empty.
            EventoEconf.detEvento detEvento = new()
            {
                descEvento = EventoEconf.detEventoDescEvento.CancelamentoConciliacaoFinanceira,
                verAplic = "TaxPlus NFE",
                nProtEvento = _ListEconf.FirstOrDefault()?.ProtocolNumber,
                versao = EventoEconf.detEventoVersao.Item100
            };
            return detEvento;
        }
    }
}
