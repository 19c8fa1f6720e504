using System;
using System.Collections.Generic;
using System.Linq;
using Nampula.DI;
using TaxOne.Tipos.Log;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Settings;

namespace InvoiceOne.DI.Processes
{
    // The queue calls of the send/return services of 001 (notes, cancel requests): they pick the processes by
    // status and hand each one to the SEFAZ channel of its company (FabricaDeServicosDaSefaz).
    public partial class ProcessService
    {
        public ProcessService()
        {
        }

        // The services hand their own log; this class logs through its own logger (as FabricaDeServicosDaSefaz).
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

        // Sends a process as its status asks: the note, its cancel, charge-back or disabling.
        public void SendXml(long batchId)
        {
            var process = GetProcess(batchId);
            var setting = SettingService.GetSettingByCompanyId(process.CompanyId);
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(setting).EnvioParaSefaz(batchId, setting);
        }

        // Replies of SEFAZ to the notes waiting for their return, for ProcessReturn to apply. The API channels only
        // download the reply (somenteDownload); the SEFAZ web-service channel applies it itself, so it is not handed back.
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

        // Cancel and disabling requests waiting for their return: the channel reads SEFAZ's answer and applies it
        // (history, status, cancel of the SAP document), so nothing is left for ProcessReturn.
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
