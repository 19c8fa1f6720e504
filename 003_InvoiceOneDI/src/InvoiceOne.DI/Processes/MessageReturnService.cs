using System;

namespace InvoiceOne.DI.Processes
{
    // O status a que um código de resposta da SEFAZ (cStat) leva, pela tabela MessageReturn (semeada com os códigos do
    // manual da NF-e); uma rejeição desconhecida fica registrada lá como Rejected para que a próxima seja conhecida.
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
