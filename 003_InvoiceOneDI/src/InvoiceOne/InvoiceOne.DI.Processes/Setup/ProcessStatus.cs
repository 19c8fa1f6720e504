using Nampula.DI;

namespace InvoiceOne.DI.Processes
{
    public class ProcessStatus : TableAdapterDomain<ProcessStatusEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "ProcessStatus";
        }

        public ProcessStatus()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += ProcessStatus_OnBeforeLoadValues;
        }

        private void ProcessStatus_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new System.Collections.Generic.List<TableAdapter>()
            {
                new ProcessStatus(){ID = ProcessStatusEnum.None, Description = "Não informado"},
                new ProcessStatus(){ID = ProcessStatusEnum.Process, Description = "Em Processamento"},
                new ProcessStatus(){ID = ProcessStatusEnum.Sending, Description = "Enviando"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaintingReturn, Description = "Aguardando Retorno"},
                new ProcessStatus(){ID = ProcessStatusEnum.Authorized, Description = "Autorizado"},
                new ProcessStatus(){ID = ProcessStatusEnum.Rejected, Description = "Rejeitado"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaitingRetransmission, Description = "Aguardando Retransmissão"},
                new ProcessStatus(){ID = ProcessStatusEnum.Retransmitted, Description = "Retransmitido"},
                new ProcessStatus(){ID = ProcessStatusEnum.SendCancel, Description = "Pedido de Cancelamento"},
                new ProcessStatus(){ID = ProcessStatusEnum.WaitingCancel, Description = "Aguardando Retorno (Cancelamento)"},
                new ProcessStatus(){ID = ProcessStatusEnum.Canceled, Description = "Cancelado"},
                new ProcessStatus(){ID = ProcessStatusEnum.CancelRejected, Description = "Cancelamento Rejeitado"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaintingCancelRetransmission, Description = "Aguardando Retransmissão (Cancelamento)"},
                new ProcessStatus(){ID = ProcessStatusEnum.CancelRetransmitted, Description = "Retransmitido (Cancelamento)"},
                new ProcessStatus(){ID = ProcessStatusEnum.ErrorInternal, Description = "Erro Interno"},
                new ProcessStatus(){ID = ProcessStatusEnum.SendDisabling, Description = "Pedido de Inutilização"},
                new ProcessStatus(){ID = ProcessStatusEnum.WaitingDisabling, Description = "Aguardando Retorno (Inutilização)"},
                new ProcessStatus(){ID = ProcessStatusEnum.Disabled, Description = "Inutilizado"},
                new ProcessStatus(){ID = ProcessStatusEnum.DisablingRejected, Description = "Inutilização Rejeitada"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaintingDisablingRetransmission, Description = "Aguardando Retransmissão (Inutilização)"},
                new ProcessStatus(){ID = ProcessStatusEnum.DisablingRetransmitted, Description = "Retransmitido (Inutilização)"},
                new ProcessStatus(){ID = ProcessStatusEnum.ChargeBackRequest, Description = "Pedido de Estorno"},
                new ProcessStatus(){ID = ProcessStatusEnum.ChargeBackRejected, Description = "Rejeitado (Estorno)"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaitingChargeBackRequest, Description = "Pedido de Estorno (Aguardando Estorno)"},
                new ProcessStatus(){ID = ProcessStatusEnum.AuthorizedChargeBack, Description = "Estorno Autorizado"},
                new ProcessStatus(){ID = ProcessStatusEnum.Denegaded, Description = "Uso Denegado"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaitingChargeBackRetransmission, Description = "Aguardando Retransmissão (Estorno)"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaitingManualTransmission, Description = "Aguardando Transmissão Manual"},
                new ProcessStatus(){ID = ProcessStatusEnum.AuthorizedCancel, Description = "Cancelamento Autorizado"},
                new ProcessStatus(){ID = ProcessStatusEnum.NotProcessSefaz, Description = "Não Processada na SEFAZ"},
                new ProcessStatus(){ID = ProcessStatusEnum.MaintenanceFile, Description = "Manutenção de Arquivos"},
                new ProcessStatus(){ID = ProcessStatusEnum.AuthorizedEpec, Description = "Autorizado (EPEC)"},
                new ProcessStatus(){ID = ProcessStatusEnum.AwaintingReturnEpec, Description = "Aguardando Retorno (EPEC)"},
                new ProcessStatus(){ID = ProcessStatusEnum.RejectedEpec, Description = "Rejeitado (EPEC)"},
                new ProcessStatus(){ID = ProcessStatusEnum.Deferido, Description = "Deferido"},
                new ProcessStatus(){ID = ProcessStatusEnum.Indeferido, Description = "Indeferido"},
                new ProcessStatus(){ID = ProcessStatusEnum.Registrado, Description = "Registrado"},
                new ProcessStatus(){ID = ProcessStatusEnum.CancelamentoRegistrado, Description = "Cancelamento Registrado"},
                new ProcessStatus(){ID = ProcessStatusEnum.CancelamentoRegistradoSEFAZ, Description = "Cancelamento Registrado SEFAZ"},
                new ProcessStatus(){ID = ProcessStatusEnum.CancelamentoDeferido, Description = "Cancelamento Deferido"},
                new ProcessStatus(){ID = ProcessStatusEnum.CancelamentoIndeferido, Description = "Cancelamento Indeferido"},
                new ProcessStatus(){ID = ProcessStatusEnum.Impressao, Description = "Impressão"},
                new ProcessStatus(){ID = ProcessStatusEnum.EmTransmissao, Description = "Em Transmissão"},
            };
        }

        public ProcessStatus(ProcessStatus pProcessStatus)
            : this()
        {
            CopyBy(pProcessStatus);
        }
    }
}
