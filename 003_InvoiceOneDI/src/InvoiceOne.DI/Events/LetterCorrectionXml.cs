/*
 * Builds the send envelope for a correction-letter event on an NF-e from a stored
 * EventProcessLetterCorrectionNfe record. The constructor loads every related record up front.
 * GetSendingEvent then assembles a TEnvEvento that nests TEvento, TEventoInfEvento and detEvento,
 * each built by its own private method from those loaded fields. The setting service and the
 * time-zone formatter are static, so all instances share them.
 */
using System.Globalization;
using InvoiceOne.DI.Events.Schemes.CCe;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events
{
    public class LetterCorrectionXml
    {
        private readonly EventProcessLetterCorrectionNfe _letterCorrection;
        private readonly CompanySource _companySource;
        private readonly Entidade _entidade;
        private readonly Process _process;
        private readonly EventProcessNfe _eventProcess;
        private readonly SettingCompany _settingCompany;
        private static readonly SettingService SettService = new SettingService();
        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();

        public LetterCorrectionXml(EventProcessLetterCorrectionNfe letterCorrection)
        {
            _letterCorrection = letterCorrection;

            // Load order matters. The event row supplies the company and process-batch keys, and
            // the company settings must be read before the entity, whose key is the settings'
            // CompanyId rather than the event's.
            _eventProcess = DBInvOne.GetByKey<EventProcessNfe>(_letterCorrection.EventId, "Evento");
            _companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            _entidade = DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");
        }

        /// <summary>
        /// Obtém o evento de envio.
        /// </summary>
        /// <returns>Retorna um evento de envio preenchido para geração do xml.</returns>
        public TEnvEvento GetSendingEvent()
        {
            // idLote is the letter's own BatchId, formatted with the invariant culture so the text
            // does not depend on the current culture. tpAmb is parsed from the company's stored
            // environment id.
            var invCorrection = new TEnvEvento
            {
                idLote = _letterCorrection.BatchId.ToString(CultureInfo.InvariantCulture),
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId),
                tpAmbSpecified = true,
                evento = GetEventLetterCorrection()
            };

            return invCorrection;
        }

        /// <summary>
        /// Obtém o evento da carta de correção.
        /// </summary>
        /// <returns>Retorna um evento preenchido para geração do xml.</returns>
        private TEvento GetEventLetterCorrection()
        {
            var evento = new TEvento
            {
                infEvento = GetInfoEvento()
            };

            return evento;
        }


        /// <summary>
        /// Obtém informações do evento.
        /// </summary>
        /// <returns>Retorna o id e código do evento obtido.</returns>
        private TEventoInfEvento GetInfoEvento()
        {
            var infeEvent = new TEventoInfEvento();

            // This check comes first because the next line takes the first two characters of the
            // IBGE code, and those two characters select the cOrgao enum item.
            _companySource.CheckIbgeCodeIsEmpty();

            infeEvent.cOrgao = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode);
            infeEvent.nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture);
            infeEvent.tpEvento = EventTypeEnum.LetterCorrection.To<int>().ToString(CultureInfo.InvariantCulture);
            // The event time is built from the entity's logged-user date-time and its time-zone
            // settings: custom zone, zone id and daylight saving.
            infeEvent.dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao);
            // The choice and the value must agree: a natural person sends the CPF without symbols,
            // cut to 11 characters, and any other company sends the CNPJ, cut to 14.
            infeEvent.ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ;
            infeEvent.Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14);
            infeEvent.chNFe = _process.KeyNfe;
            infeEvent.detEvento = GetDetEventLetterCorrection();

            return infeEvent;
        }

        /// <summary>
        /// Obtém informações do tp evento.
        /// </summary>
        /// <returns>Retorna detalhes do evento.</returns>
        private detEvento GetDetEventLetterCorrection()
        {
            var infeEvent = new detEvento();


            // Each optional value is paired with its Specified flag set to true, which the
            // XmlSerializer pattern needs before it writes the element.
            infeEvent.descEventoSpecified = true;
            infeEvent.descEvento = detEventoDescEvento.CartadeCorrecao;
            infeEvent.xCondUsoSpecified = true;
            infeEvent.xCondUso = detEventoXCondUso.ACartadeCorrecaoedisciplinadapeloparagrafo1oAdoart7odoConvenioSNde15dedezembrode1970epodeserutilizadapararegularizacaodeerroocorridonaemissaodedocumentofiscaldesdequeoerronaoestejarelacionadocomIasvariaveisquedeterminamovalordoimpostotaiscomobasedecalculoaliquotadiferencadeprecoquantidadevalordaoperacaooudaprestacaoIIacorrecaodedadoscadastraisqueimpliquemudancadoremetenteoudodestinatarioIIIadatadeemissaooudesaida;
            // Each CRLF pair becomes the two characters backslash and n, so a line break in the
            // reason reaches the XML as a literal \n. A lone CR or LF is left as is, and the
            // result is trimmed.
            infeEvent.xCorrecao = _letterCorrection.Reason.Replace("\r\n", "\\n").SafeTrim();

            return infeEvent;
        }

    }
}
