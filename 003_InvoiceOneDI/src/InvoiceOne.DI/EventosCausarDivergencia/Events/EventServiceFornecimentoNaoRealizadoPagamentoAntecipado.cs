/*
 * Builds the NF-e event batch of type _210160, with one group per item holding IBS, CBS and the
 * quantity not supplied. The constructor loads the company, process, settings and entity.
 * GetSendingEvent then nests TEnvEvento, TEvento, TEventoInfEvento and detEvento, each built by
 * its own method in that chain. The author is always the company itself, sent as CPF for an
 * individual and TaxId1 otherwise, with tpAutor fixed at Item1.
 */
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using static InvoiceOne.DI.Events.Schemes.EventoFornecimentoNaoRealizado;

namespace InvoiceOne.DI.Events
{
    /// <summary>
    /// EventServiceFornecimentoNaoRealizadoPagamentoAntecipado
    /// </summary>
    public class EventServiceFornecimentoNaoRealizadoPagamentoAntecipado
    {
        private readonly EventProcessNfe _eventProcess;
        private readonly List<EventProcessFornecimentoNaoRealizadoItem> _itens;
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
        public EventServiceFornecimentoNaoRealizadoPagamentoAntecipado(EventProcessNfe eventProcess, List<EventProcessFornecimentoNaoRealizadoItem> itens)
        {
            _eventProcess = eventProcess;
            // A null list becomes an empty one, so ObterGruposItemNaoFornecido returns an empty
            // array instead of failing.
            _itens = itens ?? new List<EventProcessFornecimentoNaoRealizadoItem>();
            _companySource = new Companies.CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Processes.Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // Depends on _settingCompany from the previous line, which supplies the entity key.
            _entidade = DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");
        }

        /// <summary>
        /// Gera o envio do evento
        /// </summary>
        /// <returns></returns>
        public TEnvEvento GetSendingEvent()
        {
            // The batch id is written with the invariant culture so that no locale separators
            // appear in idLote.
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
            // Checked before the initializer because GetDetEvento takes the first two characters
            // of IbgeCode.
            _companySource.CheckIbgeCodeIsEmpty();

            // Which element is used depends on PessoaFisica, not on the document's length. The
            // value is stripped of symbols and capped at 11 characters for CPF or 14 for CNPJ.
            return new TEventoInfEvento
            {
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>(
                    "tpAmb", Settings.SettingCompany.Definition.TableName,
                    Settings.SettingCompany.FieldsName.EnviromentId),
                cOrgao = TCOrgaoIBGE.Item92,
                nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture),
                tpEvento = TEventoInfEventoTpEvento._210160,
                dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ,
                Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14),
                chNFe = _process.KeyNfe,
                detEvento = GetDetEvento()
            };
        }

        private detEvento GetDetEvento()
        {
            // Schema version _2 and author Item1 are fixed for this event, whatever data is
            // loaded.
            return new detEvento
            {
                descEvento = default(detEventoDescEvento),
                versao = detEventoVersao._2,
                verAplic = "TaxPlus NFE",
                cOrgaoAutor = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>(
                    "cOrgao", _companySource.TableName,
                    Companies.CompanySource.FieldsName.IbgeCode),
                tpAutor = detEventoTpAutor.Item1,
                gItemNaoFornecido = ObterGruposItemNaoFornecido()
            };
        }

        private detEventogItemNaoFornecido[] ObterGruposItemNaoFornecido()
        {
            // Builds one group per item in NItem order. The quantity always has four decimals, so
            // 3.5 becomes 3.5000, and the unit is capped at six characters.
            return _itens.OrderBy(i => i.NItem).Select(item => new detEventogItemNaoFornecido
            {
                nItem = item.NItem.ToString(CultureInfo.InvariantCulture),
                vIBS = item.VIBS.ParseDecimalToStringF2(),
                vCBS = item.VCBS.ParseDecimalToStringF2(),
                gControleEstoque = new detEventogItemNaoFornecidogControleEstoque
                {
                    qNaoFornecida = item.QNaoFornecida.ToString("0.0000", CultureInfo.InvariantCulture),
                    uNaoFornecida = item.UNaoFornecida.MaxLength(6)
                }
            }).ToArray();
        }
    }
}
