using System;
using System.Collections.Generic;
using System.Linq;
using Nampula.DI;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Processes
{
    // As chamadas de fila dos serviços de envio/retorno do 001 (notas, pedidos de cancelamento): escolhem os processos pelo
    // status e entregam cada um ao canal da SEFAZ da sua empresa (FabricaDeServicosDaSefaz).
    public partial class ProcessService
    {
        public ProcessService()
        {
        }

        // Os serviços passam o seu próprio log; esta classe registra pelo seu próprio logger (como a FabricaDeServicosDaSefaz).
        public ProcessService(ILog log)
        {
        }

        public List<Process> GetByStatus(params ProcessStatusEnum[] pStatus)
        {
            var process = DBInvOne.CreateObject<Process>();
            var tableQuery = new TableQuery(process, false);

            tableQuery.Where.Add(new QueryParam(process.Collumns[Process.FieldsName.StatusId], eCondition.In, pStatus));

            return process.FillCollection<Process>(tableQuery)
                .ToList();
        }

        // Tira a marca de envio manual: o processo volta às filas dos serviços de envio e retorno.
        public void AtualizarEnvioManual(Process process)
        {
            AtualizarEnvioManual(process, false);
        }

        // Envia um processo como o seu status pede: a nota, seu cancelamento, estorno ou inutilização.
        public void SendXml(long batchId)
        {
            var process = GetProcess(batchId);
            var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(setting).EnvioParaSefaz(batchId, setting);
        }

        // Respostas da SEFAZ às notas aguardando retorno, para o ProcessReturn aplicar. Os canais de API só
        // baixam a resposta (somenteDownload); o canal de web service da SEFAZ a aplica ele mesmo, então ela não é devolvida.
        public List<ProcessHist> GetProcessReturn()
        {
            var hists = new List<ProcessHist>();
            foreach (var process in GetByStatus(ProcessStatusEnum.AwaintingReturn, ProcessStatusEnum.AwaitingChargeBackRequest))
            {
                try
                {
                    var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
                    var hist = new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(setting).LerORetornoEnvio(process, setting, true);
                    if (hist != null && setting.ProvedorSefazIdEnum != ProvedorSefazEnum.Sefaz)
                    {
                        hist.BatchId = process.BatchId;
                        hists.Add(hist);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"Erro ao ler o retorno do lote [{process.BatchId}]", ex);
                }
            }
            return hists;
        }

        // Pedidos de cancelamento e de inutilização aguardando retorno: o canal lê a resposta da SEFAZ e a aplica
        // (histórico, status, cancelamento do documento do SAP), então nada sobra para o ProcessReturn.
        public List<ProcessHist> GetProcessCancelReturn()
        {
            var hists = new List<ProcessHist>();
            foreach (var process in GetByStatus(ProcessStatusEnum.WaitingCancel, ProcessStatusEnum.WaitingDisabling))
            {
                try
                {
                    var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
                    new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(setting).LeiaORetornoDaSefaz(process.BatchId, setting);
                }
                catch (Exception ex)
                {
                    Log.Error($"Erro ao ler o retorno do cancelamento do lote [{process.BatchId}]", ex);
                }
            }
            return hists;
        }
    }
}
