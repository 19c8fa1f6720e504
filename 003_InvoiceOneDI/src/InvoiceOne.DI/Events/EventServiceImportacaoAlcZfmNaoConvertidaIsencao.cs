/*
 * Builds the outgoing NF-e event envelope of type 110112 for a batch of items. The constructor
 * loads the company source, process, company settings and entity once into readonly fields.
 * GetSendingEvent then descends GetEvento, GetInfoEvento, GetDetEvento and ObterGruposConsumo,
 * each filling one nested level from that shared state. The result carries one consumption group
 * per item, sorted by item number, with IBS and CBS values and the stock quantity.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Events {
    using static InvoiceOne.DI.Events.Schemes.EventoImportacaoAlcZfm;

    public class EventServiceImportacaoAlcZfmNaoConvertidaIsencao {
        private static readonly SettingService SettService = new SettingService();
        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();
        private readonly EventProcessNfe _eventProcess;
        private readonly List<EventProcessImportacaoAlcZfmItem> _itens;
        private readonly CompanySource _companySource;
        private readonly Entidade _entidade;
        private readonly Process _process;
        private readonly SettingCompany _settingCompany;
        public EventServiceImportacaoAlcZfmNaoConvertidaIsencao(EventProcessNfe eventProcess, List<EventProcessImportacaoAlcZfmItem> itens) {
            _eventProcess = eventProcess;
            // A null list becomes empty, so the event is still built, with an empty gConsumo
            // array.
            _itens = itens ?? new List<EventProcessImportacaoAlcZfmItem>();
            _companySource = new CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // The entity is keyed by the settings' CompanyId, so the settings must be loaded on
            // the line above first.
            _entidade = DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");
        }
        public TEnvEvento GetSendingEvent() {
            var result = new TEnvEvento();
            // Invariant culture keeps the numeric text free of culture-specific separators.
            result.idLote = _eventProcess.BatchId.ToString(CultureInfo.InvariantCulture);
            result.evento = GetEvento();
            return result;
        }
        private TEvento GetEvento() {
            var result = new TEvento();
            result.infEvento = GetInfoEvento();
            return result;
        }
        private TEventoInfEvento GetInfoEvento() {
            // Runs before any use of the IBGE code, because both cOrgao values take its first two
            // characters and Substring(0, 2) needs at least two.
            _companySource.CheckIbgeCodeIsEmpty();
            var result = new TEventoInfEvento();
            result.tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId);
            // The first two digits of an IBGE municipality code are the state code, so 3550308
            // yields "35".
            result.cOrgao = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode);
            result.nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture);
            result.tpEvento = TEventoInfEventoTpEvento.Item110112;
            // The timestamp comes from the entity's logged-user clock and time zone settings,
            // rendered in W3C format.
            result.dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao);
            // ItemElementName must agree with the Item filled in on the next line: an 11-character
            // CPF for individuals, otherwise a 14-character CNPJ, each stripped of symbols.
            result.ItemElementName = _companySource.PessoaFisica ? ItemChoiceType.CPF : ItemChoiceType.CNPJ;
            result.Item = _companySource.PessoaFisica
                ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11)
                : _companySource.TaxId1.NoSimbols().MaxLength(14);
            result.chNFe = _process.KeyNfe;
            result.detEvento = GetDetEvento();
            return result;
        }
        private detEvento GetDetEvento() {
            return new detEvento() {
                descEvento = detEventoDescEvento.OperaçãoComImportaçãoAlíquotaZeroCarta,
                versao = detEventoVersao.Item100,
                verAplic = "TaxPlus NFE",
                cOrgaoAutor = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),
                tpAutor = detEventoTpAutor.Item1,
                gConsumo = ObterGruposConsumo()
            };
        }
        private detEventogConsumo[] ObterGruposConsumo() {
            // Items are ordered ascending by NItem, and each quantity is written with four
            // decimals, so 2.5 becomes "2.5000". The unit is cut to 6 characters.
            return _itens.OrderBy(i => i.NItem).Select(item => new detEventogConsumo() {
                nItem = item.NItem.ToString(CultureInfo.InvariantCulture),
                vIBS = item.VIBS.ParseDecimalToStringF2(),
                vCBS = item.VCBS.ParseDecimalToStringF2(),
                gControleEstoque = new detEventogConsumogControleEstoque() {
                    qtde = item.Qtde.ToString("0.0000", CultureInfo.InvariantCulture),
                    unidade = item.Unidade.MaxLength(6)
                }
            }).ToArray();
        }
    }
}
