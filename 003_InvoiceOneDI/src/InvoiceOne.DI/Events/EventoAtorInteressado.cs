/*
 * Builds the send envelope for an NF-e event of type 110150 from one stored
 * EventProcessAtorInteressado row. The constructor loads all related records up front, so a lookup
 * that fails surfaces when the service is created. GetSendingEvent is the only public entry. It
 * sets the batch id and then descends through three private builders, each filling one nested
 * level of the AtorInteressadoNfe schema.
 */
using System.Globalization;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events.Schemes.AtorInteressado;
using InvoiceOne.DI.Settings;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    public class EventServiceAtorInteressadoNfe
    {
        /// <summary>
        /// Both helpers are static and shared by every instance of the service.
        /// </summary>
        private static readonly SettingService SettService = new SettingService();
        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();

        private readonly EventProcessAtorInteressado _atorInteressado;
        private readonly CompanySource _companySource;
        private readonly Entidade _entidade;

        private readonly InvoiceOne.DI.Processes.Process _process;
        private readonly EventProcessNfe _eventProcess;
        private readonly SettingCompany _settingCompany;

        public EventServiceAtorInteressadoNfe(EventProcessAtorInteressado atorInteressado)
        {
            _atorInteressado = atorInteressado;
            // The order matters: CompanyId and ProcessBatchId, used by the next lookups, come from
            // this parent event record.
            _eventProcess = DBInvOne.GetByKey<EventProcessNfe>(_atorInteressado.EventId, "Evento");
            _companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);

            _process = DBInvOne.GetByKey<InvoiceOne.DI.Processes.Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // The Entidade is keyed by the setting's CompanyId, not directly by the event's. It
            // supplies the user time and time-zone data for dhEvento.
            _entidade = TaxOne.DI.DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");
        }

        public AtorInteressadoNfe.TEnvEvento GetSendingEvent()
        {
            var result = new AtorInteressadoNfe.TEnvEvento();

            // Invariant culture keeps the batch id as plain digits, so 1234 becomes "1234" with no
            // group separator.
            result.idLote = _atorInteressado.BatchId.ToString(CultureInfo.InvariantCulture);
            result.idLote = _atorInteressado.BatchId.ToString(CultureInfo.InvariantCulture);
            result.evento = GetEventoATorInteressado();

            return result;
        }

        private AtorInteressadoNfe.TEvento GetEventoATorInteressado()
        {
            AtorInteressadoNfe.TEvento result = new AtorInteressadoNfe.TEvento
            {
                infEvento = GetInfoEvento()
            };

            return result;
        }

        private AtorInteressadoNfe.TEventoInfEvento GetInfoEvento()
        {
            AtorInteressadoNfe.TEventoInfEvento result = new AtorInteressadoNfe.TEventoInfEvento();

            // This check runs before the IBGE code is sliced with Substring(0, 2) below, which
            // needs at least two characters.
            _companySource.CheckIbgeCodeIsEmpty();

            // Ambiente
            result.tpAmb = _settingCompany.EnviromentId.ParseEnumItem<AtorInteressadoNfe.TAmb>(
                "tpAmb",
                SettingCompany.Definition.TableName,
                SettingCompany.FieldsName.EnviromentId);

            // The first two digits of an IBGE municipality code form the state code. For example,
            // a code starting with 35 gives the cOrgao item for 35.
            result.cOrgao = _companySource.IbgeCode
                .Substring(0, 2)
                .ParseEnumItem<AtorInteressadoNfe.TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode);

            result.nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture);

            result.tpEvento = AtorInteressadoNfe.TEventoInfEventoTpEvento.Item110150;
            // The event timestamp is formatted in W3C form from the Entidade's logged-user time,
            // custom time-zone flag, zone id and daylight-saving setting.
            result.dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao);

            // CNPJ ou CPF do Emitente
            result.ItemElementName = _companySource.PessoaFisica ? AtorInteressadoNfe.ItemChoiceType1.CPF : AtorInteressadoNfe.ItemChoiceType1.CNPJ;
            // The PessoaFisica flag chooses both the element name and its value, keeping them
            // consistent. A CPF is capped at 11 characters and a CNPJ at 14 after NoSimbols.
            result.Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14);
            result.chNFe = _process.KeyNfe;
            result.detEvento = GetDetEventAtorInteressado();

            return result;
        }

        private AtorInteressadoNfe.TEventoInfEventoDetEvento GetDetEventAtorInteressado()
        {
            // The flag is true when the stored document is longer than 11 characters. A
            // 14-character CNPJ therefore gives true and selects the CNPJ element below, while an
            // 11-character CPF selects CPF. No symbols are stripped here first.
            bool CPF = _atorInteressado.CpfCnpjAtorInteressado.Length > 11;

            // xCondUsoSpecified follows PermitirCpfCnpjCompatilharNfe, so the fixed
            // condition-of-use text goes into the XML only when that flag is true. The autXML item
            // carries the interested party's document as stored.
            return new AtorInteressadoNfe.TEventoInfEventoDetEvento
            {
                descEvento = AtorInteressadoNfe.TEventoInfEventoDetEventoDescEvento.AtorinteressadonaNFe,
                xCondUsoSpecified = _atorInteressado.PermitirCpfCnpjCompatilharNfe,
                xCondUso = AtorInteressadoNfe.TEventoInfEventoDetEventoXCondUso.OemitenteoudestinatáriodaNFedeclaraquepermiteotransportadordeclaradonocampoCNPJCPFdesteeventoaautorizarostransportadoressubcontratadosouredespachadosateremacessoaodownloaddaNFe,
                versao = AtorInteressadoNfe.TEventoInfEventoDetEventoVersao.Item100,
                verAplic = "TaxPlus NFE",
                autXML = new AtorInteressadoNfe.TEventoInfEventoDetEventoAutXML
                {
                    Item = _atorInteressado.CpfCnpjAtorInteressado,
                    ItemElementName = CPF ? AtorInteressadoNfe.ItemChoiceType2.CNPJ : AtorInteressadoNfe.ItemChoiceType2.CPF,
                }
            };
        }
    }
}
