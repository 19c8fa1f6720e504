/*
 * Builds the NF-e event batch of type _110110, which carries a single expected delivery date
 * instead of a list of items. As in the other event services, the constructor loads the company,
 * process, settings and entity. GetSendingEvent then nests TEnvEvento, TEvento, TEventoInfEvento
 * and detEvento. The author is the company, sent as CPF for an individual and CNPJ otherwise, with
 * tpAutor Item1.
 */
using InvoiceOne.DI.Settings;
using System.Globalization;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using static InvoiceOne.DI.Events.Schemes.EventoPrevisaoEntrega;

namespace InvoiceOne.DI.Events
{
    /// <summary>
    /// EventServicePrevisaoEntrega
    /// </summary>
    public class EventServicePrevisaoEntrega
    {
        private readonly EventProcessNfe _eventProcess;
        private readonly EventProcessPrevisaoEntrega _dados;
        private readonly Companies.CompanySource _companySource;
        private readonly Entidade _entidade;
        private readonly Processes.Process _process;
        private readonly Settings.SettingCompany _settingCompany;

        private static readonly SettingService SettService = new SettingService();
        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();

        /// <summary>
        /// Construtor principal da classe
        /// </summary>
        /// <param name="eventProcess"></param>
        /// <param name="dados"></param>
        public EventServicePrevisaoEntrega(EventProcessNfe eventProcess, EventProcessPrevisaoEntrega dados)
        {
            _eventProcess = eventProcess;
            // Stored as given, with no default value; GetDetEvento later reads DPrevEntrega from
            // it.
            _dados = dados;
            _companySource = new Companies.CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Processes.Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // Depends on _settingCompany, which must already be loaded to supply the entity key.
            _entidade = DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");
        }

        /// <summary>
        /// Gera o envio do evento
        /// </summary>
        /// <returns></returns>
        public TEnvEvento GetSendingEvent()
        {
            // The batch id is formatted with the invariant culture, and the rest of the tree is
            // built during this call.
            return new TEnvEvento
            {
                idLote = _eventProcess.BatchId.ToString(CultureInfo.InvariantCulture),
                evento = GetEvento()
            };
        }

        private TEvento GetEvento()
        {
            return new TEvento
            {
                infEvento = GetInfoEvento()
            };
        }

        private TEventoInfEvento GetInfoEvento()
        {
            // Checked first because GetDetEvento takes the first two characters of IbgeCode for
            // cOrgaoAutor.
            _companySource.CheckIbgeCodeIsEmpty();

            // The author document is chosen by PessoaFisica, stripped of symbols and capped at 11
            // or 14 characters.
            return new TEventoInfEvento
            {
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>(
                    "tpAmb", Settings.SettingCompany.Definition.TableName,
                    Settings.SettingCompany.FieldsName.EnviromentId),
                cOrgao = TCOrgaoIBGE.Item92,
                nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture),
                tpEvento = TEventoInfEventoTpEvento._110110,
                dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ,
                Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14),
                chNFe = _process.KeyNfe,
                detEvento = GetDetEvento()
            };
        }

        private detEvento GetDetEvento()
        {
            // Only the date part of DPrevEntrega is sent, as yyyy-MM-dd in the invariant culture,
            // so any time of day is dropped.
            return new detEvento
            {
                descEvento = default(detEventoDescEvento),
                versao = detEventoVersao._,
                verAplic = "TaxPlus NFE",
                cOrgaoAutor = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>(
                    "cOrgao", _companySource.TableName,
                    Companies.CompanySource.FieldsName.IbgeCode),
                tpAutor = detEventoTpAutor.Item1,
                dPrevEntrega = _dados.DPrevEntrega.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            };
        }
    }
}
