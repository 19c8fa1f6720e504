/*
 * ProcessReturn is static and works on a hist a caller has already filled, and GetRespInutFiles
 * produces such hists from response files on disk. GetRespInutFiles uses ObterArquivosRetornoInut
 * for each pending process's path and LerArquivo to parse it. LerArquivo sets BatchId and never
 * DisablingId, so those hists follow the process branch of ProcessReturn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using InvoiceOne.DI.Events;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Disabling
{
    // A resposta da SEFAZ a um pedido de inutilização, como DisablingProcessHist: numa inutilização de faixa
    // (DisablingId) vai para aquele DisablingProcess; para o número de um processo de NF-e (BatchId) vai para o processo,
    // cujo documento do SAP é cancelado assim que o número é inutilizado (cStat 102).
    // As respostas também ficam nos arquivos respInut-<lote>.xml / respInutnfce-<lote>.xml na pasta da SEFAZ da empresa.
    public class DisablingMapperReturn
    {
        private const int InutilizacaoHomologada = 102;

        public static void ProcessReturn(DisablingProcessHist hist)
        {
            // Only a None status is worked out here, and a status the caller already set is kept
            // as it is.
            if (hist.StatusIdEnum == ProcessStatusEnum.None)
            {
                // Example: a ReturnId of 102 becomes Disabled. Any other code is mapped by
                // MessageReturnService from the code and the motive text.
                hist.StatusIdEnum = hist.ReturnId == InutilizacaoHomologada
                    ? ProcessStatusEnum.Disabled
                    : new MessageReturnService().GetMessageOrAdd(hist.ReturnId, hist.Hist);
            }

            // If the mapping still yields None, the return is treated as a rejection.
            if (hist.StatusIdEnum == ProcessStatusEnum.None)
            {
                hist.StatusIdEnum = ProcessStatusEnum.DisablingRejected;
            }

            // The range branch comes first, so a hist carrying both ids updates only its
            // DisablingProcess.
            if (hist.DisablingId > 0)
            {
                var disabling = DBInvOne.GetByKey<DisablingProcess>(hist.DisablingId, "Inutilização");
                disabling.UpdateStatus(hist);
                return;
            }

            // A BatchId of zero or less, with no DisablingId, cannot be routed and throws.
            if (hist.BatchId <= 0)
            {
                throw new Exception("Retorno de inutilização sem inutilização ou lote.");
            }

            // The response is copied into a ProcessHist tagged as Inutilizacao, so ProcessService
            // handles it as an event of the NF-e process.
            var processHist = DBInvOne.CreateObject<ProcessHist>();
            processHist.BatchId = hist.BatchId;
            processHist.StatusIdEnum = hist.StatusIdEnum;
            processHist.ReturnId = hist.ReturnId;
            processHist.Hist = hist.Hist;
            processHist.ProtocolNumber = hist.ProtocolNumber;
            processHist.DateReturn = hist.DateReturn;
            processHist.EventTypeEnum = EventTypeEnum.Inutilizacao;
            processHist.XmlDeEnvio = hist.XmlDeEnvio;
            processHist.XmlDeRetorno = hist.XmlDeRetorno;

            new ProcessService().ProcessReturn(processHist);
        }

        // Respostas guardadas em arquivo para os processos de NF-e que ainda aguardam sua inutilização.
        public List<DisablingProcessHist> GetRespInutFiles()
        {
            // Pending means flagged IsDisabling with status SendDisabling or WaitingDisabling.
            var aguardando = DBInvOne.GetAll<Process>(new KeyValuePair<string, object>(Process.FieldsName.IsDisabling, true))
                .Where(c => c.StatusIdEnum == ProcessStatusEnum.SendDisabling || c.StatusIdEnum == ProcessStatusEnum.WaitingDisabling)
                .ToList();

            var retornos = new List<DisablingProcessHist>();
            foreach (var process in aguardando)
            {
                var arquivo = ObterArquivosRetornoInut(process.BatchId);
                // Processes whose file is not there yet are skipped, so the list may be shorter
                // than the pending set, or empty.
                if (File.Exists(arquivo))
                {
                    retornos.Add(LerArquivo(process.BatchId, arquivo));
                }
            }
            return retornos;
        }

        public string ObterArquivosRetornoInut(long batchId)
        {
            // The process is loaded again by key to find its company's settings and its model.
            var process = DBInvOne.GetByKey<Process>(batchId, "Processo");
            var setting = new SettingService().GetSettingByCompanyId(process.CompanyId);
            // Example: batch 42 with model 65 gives respInutnfce-42.xml, and batch 42 with any
            // other model gives respInut-42.xml.
            var nome = process.ModelId == "65" ? $"respInutnfce-{batchId}.xml" : $"respInut-{batchId}.xml";
            return Path.Combine(setting.GetPathToSefazXml(null), nome);
        }

        // retInutNFe: infInut/cStat, xMotivo, nProt, dhRecbto.
        private static DisablingProcessHist LerArquivo(long batchId, string arquivo)
        {
            var conteudo = File.ReadAllText(arquivo);
            // The match is by local name, so the file's namespace does not matter, and the first
            // infInut in document order is used.
            var infInut = XDocument.Parse(conteudo).Descendants().FirstOrDefault(c => c.Name.LocalName == "infInut");
            // Returns null when infInut or the requested child element is missing.
            string Valor(string tag) => infInut?.Elements().FirstOrDefault(c => c.Name.LocalName == tag)?.Value;

            var hist = DBInvOne.CreateObject<DisablingProcessHist>();
            hist.BatchId = batchId;
            hist.ReturnId = Valor("cStat").To<int>();
            hist.Hist = Valor("xMotivo");
            hist.ProtocolNumber = Valor("nProt");
            // A missing or unparseable dhRecbto leaves DateReturn as CreateObject set it.
            if (DateTime.TryParse(Valor("dhRecbto"), out var recebimento))
            {
                hist.DateReturn = recebimento;
            }
            hist.EventTypeEnum = EventTypeEnum.Inutilizacao;
            // The stored return is the whole file text passed through ZipStr, not just infInut.
            hist.XmlDeRetorno = conteudo.ZipStr();
            return hist;
        }
    }
}
