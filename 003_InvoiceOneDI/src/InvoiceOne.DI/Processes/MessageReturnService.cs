using System;

namespace InvoiceOne.DI.Processes
{
    // The status a SEFAZ answer code (cStat) leads to, from the MessageReturn table (seeded with the codes of the
    // NF-e manual); an unknown rejection is kept there as Rejected so the next one is known.
    public class MessageReturnService
    {
        public ProcessStatusEnum GetMessageOrAdd(int pMessageId, string pMessage)
        {
            var message = DBInvOne.CreateObject<MessageReturn>();
            message.Id = pMessageId;

            if (message.GetByKey())
            {
                return message.StatusId;
            }

            if (string.IsNullOrEmpty(pMessage)
                || (pMessage.IndexOf("Rejeição", StringComparison.OrdinalIgnoreCase) < 0
                    && pMessage.IndexOf("Rejeicao", StringComparison.OrdinalIgnoreCase) < 0))
            {
                return ProcessStatusEnum.None;
            }

            var novaMensagem = DBInvOne.CreateObject<MessageReturn>();
            novaMensagem.Id = pMessageId;
            novaMensagem.Message = pMessage.Length > 300 ? pMessage.Substring(0, 300) : pMessage;
            novaMensagem.StatusId = ProcessStatusEnum.Rejected;
            novaMensagem.Add();

            return ProcessStatusEnum.Rejected;
        }
    }
}
