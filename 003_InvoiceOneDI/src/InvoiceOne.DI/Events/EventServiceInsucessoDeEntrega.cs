/*
 * Builds the outgoing event envelope for one failed-delivery record. Depending on the type of the
 * stored event the record points to, it either reports the delivery attempt or cancels an earlier
 * report. The constructor loads the event, company, process, settings and entity up front.
 * GetSendingEvent then goes down through GetEventoInsucessoEntrega and GetInfoEvento, which fills
 * the header and hands the detail block to the attempt builder or the cancel builder. The attempt
 * builder also computes a SHA-1 hash over the process's KeyNfe and the attached image, so that
 * path needs an image and the cancel path does not.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System;
using System.Globalization;
using TaxOne.Tipos;
using EventoInsucesso = TaxOne.Nfe.Sefaz.EventoInsucesso;

namespace InvoiceOne.DI.Events
{
	public class EventServiceInsucessoDeEntrega
	{
        private static readonly SettingService SettService = new SettingService();

        private readonly EventProcessFailureDelivery _insucessoEntrega;
        private readonly CompanySource _companySource;
        private readonly TaxOne.DI.Entidades.Entidade _entidade;
        private static readonly TaxOne.DI.Entidades.FormatacaoDeFusoHorario FormatarDeFusoHorario = new TaxOne.DI.Entidades.FormatacaoDeFusoHorario();
        private readonly Process _process;
        private readonly EventProcessNfe _eventProcess;
        private readonly SettingCompany _settingCompany;
        private bool _IsCancel;

        public EventServiceInsucessoDeEntrega(EventProcessFailureDelivery insucessoEntrega)
        {
            _insucessoEntrega = insucessoEntrega;
            // The event is read by the record's EventId and must come first, since every later
            // lookup uses its CompanyId or ProcessBatchId.
            _eventProcess = DBInvOne.GetByKey<EventProcessNfe>(_insucessoEntrega.EventId, "Evento");
            _companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // Its key comes from the settings loaded just above, so this line cannot move before
            // them.
            _entidade = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(_settingCompany.CompanyId, "Entidade");
            // Set once here and true only for CancelEventFailureDelivery; it drives both tpEvento
            // and the choice of detail builder.
            _IsCancel = _eventProcess?.EventTypeEnum == EventTypeEnum.CancelEventFailureDelivery;
        }
        public EventoInsucesso.TEnvEvento GetSendingEvent()
        {
            EventoInsucesso.TEnvEvento tenvEvento = new()
			{
				idLote = _insucessoEntrega.BatchId.ToString(CultureInfo.InvariantCulture),
				evento = GetEventoInsucessoEntrega(),
			};
            return tenvEvento;
        }
        private EventoInsucesso.TEvento GetEventoInsucessoEntrega()
        {
            EventoInsucesso.TEvento tevento = new()
			{
				infEvento = GetInfoEvento()
			};
            return tevento;
        }
        private EventoInsucesso.TEventoInfEvento GetInfoEvento()
        {
            EventoInsucesso.TEventoInfEvento infoEvento = new();
            _companySource.CheckIbgeCodeIsEmpty();

            // The environment id is parsed into the schema's environment enum, and the table and
            // field names are passed to the parser along with it.
            infoEvento.tpAmb = _settingCompany.EnviromentId.ParseEnumItem<EventoInsucesso.TAmb>
                ("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId);

            infoEvento.cOrgao = GetOrgaoIbge();
            infoEvento.nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture);
            infoEvento.tpEvento = _IsCancel ? EventoInsucesso.TEventoInfEventoTpEvento.Item1 : EventoInsucesso.TEventoInfEventoTpEvento.Item0;
            infoEvento.dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao);
            infoEvento.ItemElementName = _companySource.PessoaFisica ? EventoInsucesso.ItemChoiceType.CPF : EventoInsucesso.ItemChoiceType.CNPJ;
            // A natural-person company sends TaxIdCpf through MaxLength(11), and any other company
            // sends TaxId1 through MaxLength(14), both after NoSimbols; this must match
            // ItemElementName above.
            infoEvento.Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14);
            infoEvento.chNFe = _process.KeyNfe;
            infoEvento.detEvento = _IsCancel ? GetDetCancelInsucessoEntrega() : GetDetEventInsucessoEntrega();
            return infoEvento;
        }
        private EventoInsucesso.TCOrgaoIBGE GetOrgaoIbge()
		{
            // Uses the first two characters of the IBGE code, so a code starting "35" is parsed
            // from "35". The same result fills both cOrgao and cOrgaoAutor, and Substring throws
            // on a code shorter than two characters.
            return _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<EventoInsucesso.TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode);
        }
	

        private EventoInsucesso.detEvento GetDetEventInsucessoEntrega()
        {
            EventoInsucesso.detEvento detEvento = new();

            detEvento.nTentativa = _insucessoEntrega.AttemptNumber.ToString(CultureInfo.InvariantCulture);
            // The attempt time here and the hash time below are both taken from the stored record,
            // not generated at build time.
            detEvento.dhTentativaEntrega = _insucessoEntrega.DateTimeReasonDelivery;
            detEvento.tpMotivo = _insucessoEntrega.ReasonCode.To<string>();
            detEvento.xJustMotivo = _insucessoEntrega.ReasonDescription;
            // The GPS coordinates go through GetNullIfIsEmpty, while the reason text is assigned
            // exactly as stored.
            detEvento.latGPS = _insucessoEntrega.LatGps.GetNullIfIsEmpty();
            detEvento.longGPS = _insucessoEntrega.LongGps.GetNullIfIsEmpty();
            detEvento.descEvento = EventoInsucesso.detEventoDescEvento.Item0;
            detEvento.cOrgaoAutor = GetOrgaoIbge();
            detEvento.versao = EventoInsucesso.detEventoVersao.Item100;
            detEvento.verAplic = "TaxPlus NFE";
            detEvento.dhHashTentativaEntrega = _insucessoEntrega.HashDateTimeReasonDelivery;
            // Computed last, and it throws when no image is attached, so an attempt detail cannot
            // be built without an image.
            detEvento.hashTentativaEntrega = GetHashTentativaEntrega();

            return detEvento;
        }

        /// <summary>
        /// The cancel detail needs no image or attempt data; it refers to the earlier event through
        /// the record's NProt.
        /// </summary>
        private EventoInsucesso.detEvento GetDetCancelInsucessoEntrega()
        {
            EventoInsucesso.detEvento detEvento = new();

            detEvento.descEvento = EventoInsucesso.detEventoDescEvento.Cancelamento;
            detEvento.cOrgaoAutor = GetOrgaoIbge();
            detEvento.verAplic = "TaxPlus NFE";
            detEvento.nProtEvento = _insucessoEntrega.NProt;
            return detEvento;
        }

        private byte[] GetHashTentativaEntrega()
        {
            // Only a null image is rejected. An empty byte array passes, and the hash is then
            // taken over the key followed by an empty string.
            if (_insucessoEntrega.ImageFile == null)
            {
                throw new ArgumentNullException("Imagem não anexada no evento, é preciso anexar a imagem da falha de entrega no evento");
            }
            var imagemConvertidaEmString = Convert.ToBase64String(_insucessoEntrega.ImageFile);

            // The hash input is the key followed directly by the Base64 image text, with no
            // separator. For key K and image bytes 01 02 03, the input is "KAQID".
            return TaxOne.Dominio.Arquivos.HashServiceComparer.GetHashSha1($"{_process.KeyNfe}{imagemConvertidaEmString}");
        }
	}
}
