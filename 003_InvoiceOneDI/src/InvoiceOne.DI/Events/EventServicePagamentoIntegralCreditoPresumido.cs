/*
 * Builds the outgoing envelope for a full-payment event from an EventProcessNfe that the caller
 * has already loaded. The constructor fetches the company, process, settings and entity that the
 * header needs. GetSendingEvent then goes through GetEvento and GetInfoEvento down to
 * GetDetEvento. There is no cancel branch: the event type, the header organ, the author type and
 * the settlement indicator are fixed values. Only the author organ in the detail is derived from
 * the company's IBGE code.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events.Schemes;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System.Globalization;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
	public class EventServicePagamentoIntegralCreditoPresumido
	{
		private static readonly SettingService SettService = new SettingService();
		private readonly EventProcessNfe _eventProcess;
		private readonly CompanySource _companySource;
		private readonly TaxOne.DI.Entidades.Entidade _entidade;
		private static readonly TaxOne.DI.Entidades.FormatacaoDeFusoHorario FormatarDeFusoHorario = new TaxOne.DI.Entidades.FormatacaoDeFusoHorario();
		private readonly Process _process;
		private readonly SettingCompany _settingCompany;

		public EventServicePagamentoIntegralCreditoPresumido(EventProcessNfe eventProcess)
		{
			// The event is not looked up here; the caller-supplied object provides the CompanyId
			// and ProcessBatchId used by every lookup below.
			_eventProcess = eventProcess;
			_companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);
			_process = DBInvOne.GetByKey<Process>(_eventProcess.ProcessBatchId, "Processo");
			_settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
			// Keyed by the settings' CompanyId, so it must follow the settings lookup; the entity
			// supplies the time and time-zone values for dhEvento.
			_entidade = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(_settingCompany.CompanyId, "Entidade");
		}

		public EventoPagamentoIntegral.TEnvEvento GetSendingEvent()
		{
			// The batch id comes straight from the event itself and is formatted with the
			// invariant culture.
			return new EventoPagamentoIntegral.TEnvEvento
			{
				idLote = _eventProcess.BatchId.ToString(CultureInfo.InvariantCulture),
				evento = GetEvento(),
			};
		}

		private EventoPagamentoIntegral.TEvento GetEvento()
		{
			return new EventoPagamentoIntegral.TEvento
			{
				infEvento = GetInfoEvento()
			};
		}

		private EventoPagamentoIntegral.TEventoInfEvento GetInfoEvento()
		{
			// Called before GetDetEvento reads the first two characters of the IBGE code.
			_companySource.CheckIbgeCodeIsEmpty();

			// cOrgao is fixed to Item92 and tpEvento to Item0 for every event, whereas the
			// detail's author organ comes from the company. ItemElementName and Item must agree,
			// with TaxIdCpf through MaxLength(11) for a natural person and TaxId1 through
			// MaxLength(14) otherwise.
			return new EventoPagamentoIntegral.TEventoInfEvento
			{
				tpAmb = _settingCompany.EnviromentId.ParseEnumItem<EventoPagamentoIntegral.TAmb>
				("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId),
				cOrgao = EventoPagamentoIntegral.TCOrgaoIBGE.Item92,
				nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture),
				tpEvento = EventoPagamentoIntegral.TEventoInfEventoTpEvento.Item0,
				dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
				ItemElementName = _companySource.PessoaFisica ? EventoPagamentoIntegral.ItemChoiceType.CPF : EventoPagamentoIntegral.ItemChoiceType.CNPJ,
				Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14),
				chNFe = _process.KeyNfe,
				detEvento = GetDetEvento(),
			};
		}

		private EventoPagamentoIntegral.detEvento GetDetEvento()
		{
			// The author organ is parsed from the first two characters of the company IBGE code,
			// for example "35" from a code starting "35"; a code shorter than two characters makes
			// Substring throw. Author type and settlement indicator are always Contribuinte and
			// Total.
			return new EventoPagamentoIntegral.detEvento
			{
				descEvento = EventoPagamentoIntegral.detEventoDescEvento.Item0,
				versao = EventoPagamentoIntegral.detEventoVersao.Item100,
				verAplic = "TaxPlus NFE",
				cOrgaoAutor = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<EventoPagamentoIntegral.TCOrgaoIBGE>
				("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),
				tpAutor = EventoPagamentoIntegral.detEventoTpAutor.Contribuinte,
				indQuitacao = EventoPagamentoIntegral.detEventoIndQuitacao.Total,

			};
		}
	}
}
