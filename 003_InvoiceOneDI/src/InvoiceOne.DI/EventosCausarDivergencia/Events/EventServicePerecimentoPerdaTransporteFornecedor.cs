/*
 * Builds the NF-e event batch of type _210170, with one perishment group per item. The constructor
 * loads the company, process, settings and entity, and GetSendingEvent assembles TEnvEvento
 * through GetEvento, GetInfoEvento and GetDetEvento in turn. The author is always the company,
 * sent as CPF for an individual and TaxId1 otherwise, with tpAutor Item1. Each item carries IBS
 * and CBS values plus a stock block with the quantity, the unit and the IBS and CBS reversal
 * amounts.
 */
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using static InvoiceOne.DI.Events.Schemes.EventoPerecimentoPerda;

namespace InvoiceOne.DI.Events
{
    /// <summary>
    /// EventServicePerecimentoPerdaTransporteFornecedor
    /// </summary>
    public class EventServicePerecimentoPerdaTransporteFornecedor
    {
        private readonly EventProcessNfe _eventProcess;
        private readonly List<EventProcessPerecimentoPerdaItem> _itens;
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
        public EventServicePerecimentoPerdaTransporteFornecedor(EventProcessNfe eventProcess, List<EventProcessPerecimentoPerdaItem> itens)
        {
            _eventProcess = eventProcess;
            // A null list becomes an empty one, so the perishment array is empty rather than the
            // build failing.
            _itens = itens ?? new List<EventProcessPerecimentoPerdaItem>();
            _companySource = new Companies.CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Processes.Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // The entity key comes from the settings loaded on the previous line, so these two
            // lines must stay in this order.
            _entidade = DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");
        }

        /// <summary>
        /// Gera o envio do evento
        /// </summary>
        /// <returns></returns>
        public TEnvEvento GetSendingEvent()
        {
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
            // Runs before the initializer because GetDetEvento takes the first two characters of
            // IbgeCode for cOrgaoAutor.
            _companySource.CheckIbgeCodeIsEmpty();

            // The author document follows PessoaFisica. It is stripped of symbols, then capped at
            // 11 characters for CPF or 14 for CNPJ.
            return new TEventoInfEvento
            {
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>(
                    "tpAmb", Settings.SettingCompany.Definition.TableName,
                    Settings.SettingCompany.FieldsName.EnviromentId),
                cOrgao = TCOrgaoIBGE.Item92,
                nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture),
                tpEvento = TEventoInfEventoTpEvento._210170,
                dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ,
                Item = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14),
                chNFe = _process.KeyNfe,
                detEvento = GetDetEvento()
            };
        }

        private detEvento GetDetEvento()
        {
            // Uses schema version _ and a fixed author Item1; only the perishment groups vary from
            // item to item.
            return new detEvento
            {
                descEvento = default(detEventoDescEvento),
                versao = detEventoVersao._,
                verAplic = "TaxPlus NFE",
                cOrgaoAutor = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>(
                    "cOrgao", _companySource.TableName,
                    Companies.CompanySource.FieldsName.IbgeCode),
                tpAutor = detEventoTpAutor.Item1,
                gPerecimento = ObterGruposPerecimento()
            };
        }

        private detEventogPerecimento[] ObterGruposPerecimento()
        {
            // Builds one group per item in NItem order. The quantity is written with four
            // decimals, so 2 becomes 2.0000, and the unit is capped at six characters. The
            // reversal amounts are formatted the same way as vIBS and vCBS.
            return _itens.OrderBy(i => i.NItem).Select(item => new detEventogPerecimento
            {
                nItem = item.NItem.ToString(CultureInfo.InvariantCulture),
                vIBS = item.VIBS.ParseDecimalToStringF2(),
                vCBS = item.VCBS.ParseDecimalToStringF2(),
                gControleEstoque = new detEventogPerecimentogControleEstoque
                {
                    qPerecimento = item.QPerecimento.ToString("0.0000", CultureInfo.InvariantCulture),
                    uPerecimento = item.UPerecimento.MaxLength(6),
                    vIBSEstorno = item.VIBSEstorno.ParseDecimalToStringF2(),
                    vCBSEstorno = item.VCBSEstorno.ParseDecimalToStringF2()
                }
            }).ToArray();
        }
    }
}
