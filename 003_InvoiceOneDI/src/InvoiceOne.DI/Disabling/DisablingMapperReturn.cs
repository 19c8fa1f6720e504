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
    // The SEFAZ answer to a disabling (inutilização) request, as a DisablingProcessHist: for a disabling of a range
    // (DisablingId) it goes to that DisablingProcess; for the number of an NF-e process (BatchId) to the process,
    // whose SAP document is cancelled once the number is disabled (cStat 102).
    // The answers are also kept as files respInut-<lote>.xml / respInutnfce-<lote>.xml in the company's SEFAZ folder.
    public class DisablingMapperReturn
    {
        private const int InutilizacaoHomologada = 102;

        public static void ProcessReturn(DisablingProcessHist hist)
        {
            if (hist.StatusIdEnum == ProcessStatusEnum.None)
            {
                hist.StatusIdEnum = hist.ReturnId == InutilizacaoHomologada
                    ? ProcessStatusEnum.Disabled
                    : new MessageReturnService().GetMessageOrAdd(hist.ReturnId, hist.Hist);
            }

            if (hist.StatusIdEnum == ProcessStatusEnum.None)
            {
                hist.StatusIdEnum = ProcessStatusEnum.DisablingRejected;
            }

            if (hist.DisablingId > 0)
            {
                var disabling = DBInvOne.GetByKey<DisablingProcess>(hist.DisablingId, "Inutilização");
                disabling.UpdateStatus(hist);
                return;
            }

            if (hist.BatchId <= 0)
            {
                throw new Exception("Retorno de inutilização sem inutilização ou lote.");
            }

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

        // Answers kept as files for the NF-e processes still waiting for their disabling.
        public List<DisablingProcessHist> GetRespInutFiles()
        {
            var aguardando = DBInvOne.GetAll<Process>(new KeyValuePair<string, object>(Process.FieldsName.IsDisabling, true))
                .Where(c => c.StatusIdEnum == ProcessStatusEnum.SendDisabling || c.StatusIdEnum == ProcessStatusEnum.WaitingDisabling)
                .ToList();

            var retornos = new List<DisablingProcessHist>();
            foreach (var process in aguardando)
            {
                var arquivo = ObterArquivosRetornoInut(process.BatchId);
                if (File.Exists(arquivo))
                {
                    retornos.Add(LerArquivo(process.BatchId, arquivo));
                }
            }
            return retornos;
        }

        public string ObterArquivosRetornoInut(long batchId)
        {
            var process = DBInvOne.GetByKey<Process>(batchId, "Processo");
            var setting = new SettingService().GetSettingByCompanyId(process.CompanyId);
            var nome = process.ModelId == "65" ? $"respInutnfce-{batchId}.xml" : $"respInut-{batchId}.xml";
            return Path.Combine(setting.GetPathToSefazXml(null), nome);
        }

        // retInutNFe: infInut/cStat, xMotivo, nProt, dhRecbto.
        private static DisablingProcessHist LerArquivo(long batchId, string arquivo)
        {
            var conteudo = File.ReadAllText(arquivo);
            var infInut = XDocument.Parse(conteudo).Descendants().FirstOrDefault(c => c.Name.LocalName == "infInut");
            string Valor(string tag) => infInut?.Elements().FirstOrDefault(c => c.Name.LocalName == tag)?.Value;

            var hist = DBInvOne.CreateObject<DisablingProcessHist>();
            hist.BatchId = batchId;
            hist.ReturnId = Valor("cStat").To<int>();
            hist.Hist = Valor("xMotivo");
            hist.ProtocolNumber = Valor("nProt");
            if (DateTime.TryParse(Valor("dhRecbto"), out var recebimento))
            {
                hist.DateReturn = recebimento;
            }
            hist.EventTypeEnum = EventTypeEnum.Inutilizacao;
            hist.XmlDeRetorno = conteudo.ZipStr();
            return hist;
        }
    }
}
