/*
 * Builds the request envelope for an event that cancels an earlier event on an electronic invoice.
 * The constructor loads the company, process, company settings and entity records by key, and the
 * builder methods then read only those fields plus the two input objects. GetSendingEvent is the
 * entry point: it wraps GetEvento, which wraps GetInfoEvento, which in turn calls GetDetEvento for
 * the details of the event being cancelled.
 */
using System.Globalization;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.Events.Schemes;


namespace InvoiceOne.DI.Events
{
    public class EventServiceCancelamentoDeEvento
    {
        /// <summary>
        /// Both helpers are static, so every instance of the class shares them.
        /// </summary>
        private static readonly SettingService SettService = new SettingService();
        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();

        private readonly EventProcessNfe _eventProcess;
        private readonly EventProcessCancelamentoEvento _dados;
        private readonly CompanySource _companySource;
        private readonly Entidade _entidade;

        private readonly InvoiceOne.DI.Processes.Process _process;
        private readonly SettingCompany _settingCompany;

        public EventServiceCancelamentoDeEvento(EventProcessNfe eventProcess, EventProcessCancelamentoEvento dados)
        {
            _eventProcess = eventProcess;
            _dados = dados;
            // All lookups run here, so failing keys surface when the service is created rather
            // than when the envelope is built.
            _companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);

            _process = DBInvOne.GetByKey<InvoiceOne.DI.Processes.Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // The entity key comes from the loaded settings, so this line has to stay after the
            // settings lookup.
            _entidade = TaxOne.DI.DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");
        }

        public EventoCancelamentoEvento.TEnvEvento GetSendingEvent()
        {
            var envEvento = new EventoCancelamentoEvento.TEnvEvento();
            // Invariant culture keeps the batch number free of culture-specific formatting.
            envEvento.idLote = _eventProcess.BatchId.ToString(CultureInfo.InvariantCulture);
            // The envelope always carries exactly one event.
            envEvento.evento = new EventoCancelamentoEvento.TEvento[] { GetEvento() };

            return envEvento;
        }

        private EventoCancelamentoEvento.TEvento GetEvento()
        {
            var evento = new EventoCancelamentoEvento.TEvento
            {
                infEvento = GetInfoEvento()
            };

            return evento;
        }

        private EventoCancelamentoEvento.TEventoInfEvento GetInfoEvento()
        {
            // The check runs before the Substring(0, 2) calls here and in GetDetEvento, because
            // Substring throws when the IBGE code is shorter than two characters.
            _companySource.CheckIbgeCodeIsEmpty();
            // cOrgao takes the first two characters of the IBGE code, so a code starting "35"
            // yields "35" before enum parsing. The issuer is sent as CPF when PessoaFisica is set
            // and as CNPJ otherwise, with MaxLength limits of 11 and 14 to match. The event type
            // is fixed at 110111.
            return new EventoCancelamentoEvento.TEventoInfEvento
            {
                // Ambiente
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<EventoCancelamentoEvento.TAmb>(
                    "tpAmb",
                    SettingCompany.Definition.TableName,
                    SettingCompany.FieldsName.EnviromentId),

                cOrgao = _companySource.IbgeCode
                    .Substring(0, 2)
                    .ParseEnumItem<EventoCancelamentoEvento.TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),
                nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture),
                verEvento = "1.00",

                tpEvento = EventoCancelamentoEvento.TEventoInfEventoTpEvento._110111,
                dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                // CNPJ ou CPF do Emitente
                ItemElementName = (_companySource.PessoaFisica
                    ? EventoCancelamentoEvento.ItemChoiceType.CPF
                    : EventoCancelamentoEvento.ItemChoiceType.CNPJ),
                Item = (_companySource.PessoaFisica
                    ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11)
                    : _companySource.TaxId1.NoSimbols().MaxLength(14)),
                // Chave da Nota Fiscal Eletrônica
                chNFe = _process.KeyNfe,

                detEvento = GetDetEvento()
            };
        }

        private EventoCancelamentoEvento.detEvento GetDetEvento()
        {
            // The authorizing UF reuses the same two-character IBGE prefix as cOrgao. TpEventoAut
            // is zero-padded to six digits before parsing, so 1234 becomes "001234".
            return new EventoCancelamentoEvento.detEvento
            {
                descEvento = EventoCancelamentoEvento.detEventoDescEvento.Cancelamento,
                versao = EventoCancelamentoEvento.detEventoVersao.Item100,
                versaoSpecified = true,
                verAplic = "TaxPlus NFE",
                // UF do Emitente
                cOrgaoAutor = _companySource.IbgeCode
                    .Substring(0, 2)
                    .ParseEnumItem<EventoCancelamentoEvento.TCodUfIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),

                tpEventoAut = _dados.TpEventoAut.ToString("000000", CultureInfo.InvariantCulture).ParseEnumItem<EventoCancelamentoEvento.detEventoTpEventoAut>("tpEventoAut"),
                nProtEvento = _dados.NProtEvento,
            };
        }
    }
}
