/*
 * Builds the submission envelope for one NF-e delivery-proof event, or for the cancellation of
 * one, from a stored delivery-proof record. The constructor loads every related record up front:
 * the event record comes first, and its company and batch ids then locate the company source, the
 * process and the settings. The settings' company id locates the entity. GetSendingEvent wraps a
 * single event whose info block, built in GetInfoEvento, picks either the delivery detail or the
 * cancellation detail from the flag set at construction.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.Dominio.Arquivos;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Nfe.Sefaz.Evento_EntregaNFe_PL_v1_01;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    public  class EventServiceComprovanteDeEntrega
    {
        readonly EventProcessProofDelivery _ComprovanteEntrega;
        readonly CompanySource _companySource;
        readonly Entidade _entidade;
        readonly Process _process;
        readonly EventProcessNfe _eventProcess;
        readonly SettingCompany _settingCompany;
        /// <summary>
        /// Set only in the constructor from the event type; it selects both tpEvento and the detail
        /// builder in GetInfoEvento.
        /// </summary>
        bool _IsCancel;
        /// <summary>
        /// Static, so one instance of each helper is shared by every instance of this class.
        /// </summary>
        readonly static SettingService SettService = new SettingService();
        readonly static FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();


        /// <summary>
        /// Cria uma instancia da Classe EventServiceComprovanteDeEntrega
        /// </summary>
        /// <param name="comprovanteEntrega">Instancia do Comprovante de Entrega >EventProcessProofDelivery</param>
        public EventServiceComprovanteDeEntrega(EventProcessProofDelivery comprovanteEntrega)
        {
            _ComprovanteEntrega = comprovanteEntrega;

            // Must be loaded first, because every later lookup reads its CompanyId or
            // ProcessBatchId.
            _eventProcess = DBInvOne.GetByKey<EventProcessNfe>(_ComprovanteEntrega.EventId, "Evento");

            _companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);

            _process = DBInvOne.GetByKey<Process>(_eventProcess.ProcessBatchId, "Processo");

            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);

            // Keyed by the settings' CompanyId rather than the event's; it supplies the user
            // timestamp and time-zone data used for dhEvento.
            _entidade = DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");

            _IsCancel = _eventProcess?.EventTypeEnum == EventTypeEnum.CancelamentoDoCanhotoDigital;
        }

        public TEnvEvento GetSendingEvent()
        {
            TEnvEvento evento = new TEnvEvento();
            // The invariant culture keeps the batch number free of culture-specific formatting.
            evento.idLote = _ComprovanteEntrega.BatchId.ToString(CultureInfo.InvariantCulture);
            evento.idLote = _ComprovanteEntrega.BatchId.ToString(CultureInfo.InvariantCulture);
            evento.evento = GetEventoComprovanteEntrega();

            return evento;
        }

        /// <summary>
        /// The returned array always holds exactly one event.
        /// </summary>
        private TEvento[] GetEventoComprovanteEntrega()
        {
            List<TEvento> list = new List<TEvento>();

                TEvento evento = new TEvento
                {
                    infEvento = GetInfoEvento()
                };
            list.Add(evento);
            return (list.ToArray());

        }

        private TEventoInfEvento GetInfoEvento()
        {
            TEventoInfEvento eventoInfo = new TEventoInfEvento();

            // Runs before GetOrgaoIbge, which reads the first two characters of IbgeCode.
            _companySource.CheckIbgeCodeIsEmpty();

            eventoInfo.tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId);
            eventoInfo.cOrgao = GetOrgaoIbge();
            eventoInfo.nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture);
            eventoInfo.tpEvento = _IsCancel ? TEventoInfEventoTpEvento.Item110131 : TEventoInfEventoTpEvento.Item110130;
            eventoInfo.dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao);
            eventoInfo.ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ;
            // A person is identified by TaxIdCpf capped at 11 characters and a company by TaxId1
            // capped at 14, each passed through NoSimbols before MaxLength.
            eventoInfo.Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14);
            eventoInfo.chNFe = _process.KeyNfe;
            eventoInfo.detEvento = _IsCancel ? GetDetCancelComprovanteEntrega() : GetDetEventComprovanteEntrega();

            return eventoInfo;
        }

        private TCOrgaoIBGE GetOrgaoIbge()
        {
            // The organ code is the first two characters of the IBGE code, so a code of "3550308"
            // yields "35" before parsing into TCOrgaoIBGE.
            return _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode);
        }

        private detEvento GetDetEventComprovanteEntrega()
        {
            var detEvento = new detEvento
            {
                dhEntrega = _ComprovanteEntrega.DateTimeProofDelivery,
                nDoc = _ComprovanteEntrega.ResponsibleDocumentNumber.GetNullIfIsEmpty(),
                xNome = _ComprovanteEntrega.ResponsibleReceipt.GetNullIfIsEmpty(),
                tpAutor = detEventoTpAutor.Remetente_Motorista,
                latGPS = _ComprovanteEntrega.LatGps.GetNullIfIsEmpty(),
                longGPS = _ComprovanteEntrega.LongGps.GetNullIfIsEmpty(),
                descEvento = detEventoDescEvento.ComprovanteentregadeNFedetransporte,
                cOrgaoAutor = GetOrgaoIbge(),
                versao = detEventoVersao.Item100,
                verAplic = "TaxPlus NFE",
                dhHashComprovante = _ComprovanteEntrega.HashDateTimeProofDelivery,
                hashComprovante = GetHashComprovante(),
            };

            return detEvento;
        }

        private detEvento GetDetCancelComprovanteEntrega()
        {
            // The cancellation carries only its description, the author organ, the application
            // version and the protocol number of the event being cancelled; the delivery fields
            // stay unset.
            var detEvento = new detEvento
            {
                descEvento = detEventoDescEvento.Cancelamentodecomprovanteentregadeno,
                cOrgaoAutor = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),
                verAplic = "TaxPlus NFE",
                nProtEvento = _ComprovanteEntrega.NProt
            };

            return detEvento;

        }

        private byte[] GetHashComprovante()
        {
            if (_ComprovanteEntrega.ImageFile == null)
            {
                throw new ArgumentNullException("Imagem não anexada no evento, é preciso anexar a imagem do comprovante de entrega no evento");
            }
            var imageString = Convert.ToBase64String(_ComprovanteEntrega.ImageFile);
            // SHA-1 over the NF-e key concatenated with the Base64 text of the image bytes, so the
            // same image under a different key hashes differently.
            return HashServiceComparer.GetHashSha1(_process.KeyNfe + imageString);
        }
    }
}
