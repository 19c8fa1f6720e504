/*
 * Reads the range-disabling records waiting to go out, on a first send or a retransmission, and
 * returns them as a new list on each call, not as a live query.
 */
using System.Collections.Generic;
using System.Linq;
using Nampula.DI;
using InvoiceOne.DI.Processes;

namespace InvoiceOne.DI.Disabling
{
    public partial class DisablingProcess
    {
        // Inutilizações de faixa aguardando envio ou reenvio (a fila do serviço de envio de inutilização).
        public List<DisablingProcess> GetProcessPending()
        {
            var disabling = DBInvOne.CreateObject<DisablingProcess>();
            var tableQuery = new TableQuery(disabling, false);

            // Filtered only by status, so rows of every company come back together in one list.
            tableQuery.Where.Add(new QueryParam(disabling.Collumns[FieldsName.StatusId], eCondition.In,
                new[] { ProcessStatusEnum.SendDisabling, ProcessStatusEnum.AwaintingDisablingRetransmission }));

            return disabling.FillCollection<DisablingProcess>(tableQuery)
                .ToList();
        }
    }
}
