/*
 * Builds the cancellation event batch for one process's NF-e and serializes it to XML, and writes
 * the stored processed cancellation event back to disk. The constructor loads the company setting,
 * company source and entity by company id once, and the builders read them later.
 * ObterXmlDeCancelamento drives the chain through GetEvento and GetTEventoInfEvento, which pull
 * the sequence number, protocol and reason from ProcessHist rows filtered by the process's batch
 * id. Each of those lookups throws when its row is missing, so serialization fails instead of
 * emitting an incomplete event.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Settings;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{


    public class InvoiceMapperEventCancel
    {

        private static readonly FileService FileService = new FileService();

        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();

        private readonly Process _process;
        private readonly SettingCompany _settingCompany;
        private readonly TaxOne.DI.Entidades.Entidade _entidade;
        private readonly CompanySource _companySource;

        private static readonly SettingService SettService = new SettingService();
        /// <summary>
        /// All three lookups run here, so setting or company changes made after construction are
        /// not seen by this instance.
        /// </summary>
        public InvoiceMapperEventCancel(Process pProcess)
        {
            _process = pProcess;
            _settingCompany = SettService.GetSettingByCompanyId(pProcess.CompanyId);
            _companySource = new CompanySourceService().GetByKey(pProcess.CompanyId);
            _entidade = TaxOne.DI.DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(pProcess.CompanyId, "Entidade");
        }

        public NfeEventoCancel.Schemas.TEnvEvento ObterEventoDeCancelaneto()
        {
            return new NfeEventoCancel.Schemas.TEnvEvento
            {
                idLote = _process.BatchId.ToString(CultureInfo.InvariantCulture),
                evento = GetEvento(),
                versao = "1.00"
            };
        }

        /// <summary>
        /// The batch built by ObterEventoDeCancelaneto always carries exactly one event.
        /// </summary>
        private NfeEventoCancel.Schemas.TEvento[] GetEvento()
        {
            var eventos = new System.Collections.Generic.List<NfeEventoCancel.Schemas.TEvento>();

            var evento = new NfeEventoCancel.Schemas.TEvento
            {
                infEvento = GetTEventoInfEvento(),
                versao = "1.00"
            };
            eventos.Add(evento);
            return eventos.ToArray();
        }

        /// <summary>
        /// cOrgao takes the first two characters of the company IBGE code. Id is "ID", the event
        /// type with its "Item" prefix stripped, the access key and the sequence padded to two
        /// digits: for sequence 1 it ends in "01". nSeqEvento carries the same sequence unpadded,
        /// and GetSeqEvento runs its query once for each use.
        /// </summary>
        private NfeEventoCancel.Schemas.TEventoInfEvento GetTEventoInfEvento()
        {
            // ItemElementName and Item follow the same PessoaFisica flag, so the element name
            // matches the value: the CPF capped at 11 characters after NoSimbols, or TaxId1 capped
            // at 14 as CNPJ. dhEvento formats the entity's logged-user date and time with its
            // time-zone settings.
            return new NfeEventoCancel.Schemas.TEventoInfEvento()
            {
                cOrgao = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<NfeEventoCancel.Schemas.TCOrgaoIBGE>("cOrgao", _companySource.TableName, CompanySource.FieldsName.IbgeCode),
                Id = "ID" + NfeEventoCancel.Schemas.TEventoInfEventoTpEvento.Item110111.ToString().Replace("Item", "") + _process.KeyNfe + GetSeqEvento().PadLeft(2, '0'),
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<NfeEventoCancel.Schemas.TAmb>("tpAmb", SettingCompany.Definition.TableName, SettingCompany.FieldsName.EnviromentId),
                ItemElementName = (_companySource.PessoaFisica) ? NfeEventoCancel.Schemas.ItemChoiceType.CPF : NfeEventoCancel.Schemas.ItemChoiceType.CNPJ,
                Item = (_companySource.PessoaFisica) ? _companySource.TaxIdCpf.NoSimbols().MaxLength(11) : _companySource.TaxId1.NoSimbols().MaxLength(14),
                chNFe = _process.KeyNfe,
                dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                tpEvento = NfeEventoCancel.Schemas.TEventoInfEventoTpEvento.Item110111,
                nSeqEvento = GetSeqEvento(),
                verEvento = NfeEventoCancel.Schemas.TEventoInfEventoVerEvento.Item100,
                detEvento = GetDetEvento()
            };
        }

        /// <summary>
        /// Reads the first history row of this batch whose event type is Cancel and returns its
        /// NumSeq as invariant text. If there is no such row, the cancellation is not event-based
        /// and the exception stops the build.
        /// </summary>
        private string GetSeqEvento()
        {
            var evento = DBInvOne.GetAll<ProcessHist>(new System.Collections.Generic.KeyValuePair<string, object>(ProcessHist.FieldsName.BatchId, _process.BatchId), new System.Collections.Generic.KeyValuePair<string, object>(ProcessHist.FieldsName.EventType, EventTypeEnum.Cancel.To<int>())).FirstOrDefault();

            if (evento == null)
            {
                throw new Exception("Cancelamento de Nfe não é por evento!");
            }

            var seqEvent = evento.NumSeq;

            return seqEvent.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Line breaks in the stored reason become spaces and outer blanks are trimmed, so the
        /// justification stays on one line. Only Environment.NewLine sequences are replaced.
        /// </summary>
        private NfeEventoCancel.Schemas.TEventoInfEventoDetEvento GetDetEvento()
        {
            return new NfeEventoCancel.Schemas.TEventoInfEventoDetEvento
            {
                descEvento = NfeEventoCancel.Schemas.TEventoInfEventoDetEventoDescEvento.Cancelamento,
                nProt = GetProtocol(),
                xJust = GetCancelReason().Replace(Environment.NewLine, " ").Trim(),
                versao = NfeEventoCancel.Schemas.TEventoInfEventoDetEventoVersao.Item100
            };
        }

        /// <summary>
        /// Uses the last history row of the batch with SendCancel status, whose Hist text is the
        /// justification. If no such row exists, the null-coalescing throw fires instead of
        /// returning null.
        /// </summary>
        private string GetCancelReason()
        {
            var histProcesses = DBInvOne.GetAll<ProcessHist>(
                new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.BatchId, _process.BatchId),
                new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.StatusId, ProcessStatusEnum.SendCancel))
                .LastOrDefault() ?? throw new Exception(@"Não foi encontrado uma justificativa para o 
                    cancelamento, ela deve estar na linha de histórico onde o status de pedido de cancelmento estiver");

            return histProcesses.Hist;
        }

        /// <summary>
        /// Requires at least one Authorized history row for the batch, then takes the latest by
        /// DateAdd that has a non-blank protocol number.
        /// </summary>
        private string GetProtocol()
        {
            var histProcesses = DBInvOne.GetAll<ProcessHist>(
                new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.BatchId, _process.BatchId),
                new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.StatusId, ProcessStatusEnum.Authorized));

            if (histProcesses.IsEmpty())
            {
                throw new Exception("Não foi encontrado um número de protocolo para o cancelamento.");
            }

            var hist = histProcesses.OrderBy(c => c.DateAdd).LastOrDefault(c => !string.IsNullOrWhiteSpace(c.ProtocolNumber));

            // When no row has a protocol, an empty placeholder is used, so the case falls through
            // to the same exception as an empty list.
            if (hist == null)
            {
                hist = new ProcessHist();
                hist.ProtocolNumber = string.Empty;
            }

            if (string.IsNullOrEmpty(hist.ProtocolNumber))
            {
                throw new Exception("Não foi encontrado um número de protocolo para o cancelamento.");
            }

            return hist.ProtocolNumber;
        }

        /// <summary>
        /// Nothing is caught here, so any exception from the history lookups propagates to the
        /// caller.
        /// </summary>
        public string ObterXmlDeCancelamento()
        {
            var mapper = ObterEventoDeCancelaneto();

            var serializer = new XmlSerializer<NfeEventoCancel.Schemas.TEnvEvento>();
            return serializer.Serialize(mapper);
        }

        /// <summary>
        /// Takes the latest Canceled history row by DateAdd with non-empty XmlProcEvento and unzips
        /// it. An empty result returns an empty string and writes no file. Otherwise the XML is
        /// written as procEventoNFe plus the access key plus .xml in the given folder, and
        /// WriteFile's result is returned.
        /// </summary>
        public string ObterXmlCancelado(string caminhoDoEnvio)
        {
            var histProcess = DBInvOne.GetAll<ProcessHist>(
                    new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.BatchId, _process.BatchId),
                    new System.Collections.Generic.KeyValuePair<string, object>(Process.FieldsName.StatusId, ProcessStatusEnum.Canceled))
                .Where(c => c.XmlProcEvento != null && c.XmlProcEvento.Length != 0).OrderBy(c => c.DateAdd).LastOrDefault();

            if (histProcess == null) throw new Exception(@"Não encontrado XML de Cancelamento para o documento " + _process.KeyNfe + ".");

            string xmlProcEvento = histProcess.XmlProcEvento.UnZipStr();

            if (string.IsNullOrEmpty(xmlProcEvento))
            {
                return string.Empty;
            }

            string arquivo = Path.Combine(caminhoDoEnvio, @"procEventoNFe" + _process.KeyNfe + ".xml");

            return FileService.WriteFile(arquivo, xmlProcEvento);
        }
    }
}
