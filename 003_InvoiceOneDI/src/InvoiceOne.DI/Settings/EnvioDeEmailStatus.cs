/*
 * Domain table EnvioDeEmailStatus keyed by EnvioDeEmailStatusEnum. It lists the states of e-mail
 * sending: none, awaiting and sent pairs per kind of event, an error state and a generic
 * sent-event state. The constructor attaches a handler that adds seventeen rows to InicialValues
 * whenever the base class raises OnBeforeLoadValues. The copy constructor rebuilds an instance
 * from another one.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Settings
{
    public class EnvioDeEmailStatus : TableAdapterDomain<EnvioDeEmailStatusEnum>
    {
        public struct Definition
        {
            public readonly static string TableName = "EnvioDeEmailStatus";
        }
        public EnvioDeEmailStatus() : base(EnvioDeEmailStatus.Definition.TableName)
        {
            OnBeforeLoadValues += EnvioDeEmailStatus_OnBeforeLoadValues;
        }

        /// <summary>
        /// Appends to the existing InicialValues instead of assigning a new list. It therefore
        /// depends on that list already being non-null, and it does not clear earlier rows first.
        /// </summary>
        private void EnvioDeEmailStatus_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.Nenhum, Description = "Nenhum" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao, Description = "Aguardando Envio (Autorização)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.AguardandoEnvioDeCancelamento, Description = "Aguardando Envio (Cancelamento)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.AguardandoEnvioDaCartaDeCorrecao, Description = "Aguardando Envio (Carta de Correção)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.AguardandoEnvioDeInutilizacao, Description = "Aguardando Envio (Inutilização)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoAutorizacao, Description = "Enviado (Autorização)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoCancelamento, Description = "Enviado (Cancelamento)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoInutilizacao, Description = "Enviado (Inutilização)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoCartaDeCorrecao, Description = "Enviado (Carta de Correção)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.Erro, Description = "Erro ao enviar e-mail" });
            // Rows follow insertion order, not grouping: the awaiting and sent pairs for
            // Prorrogação, Ator Interessado and Insucesso come after the error row.
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.AguardandoEnvioDaProrrogacao, Description = "Aguardando Envio (Prorrogação)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.AguardandoEnvioAtorInteressado, Description = "Aguardando Envio (Ator Interessado)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoProrrogacao, Description = "Enviado (Prorrogação)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoAtorInteressado, Description = "Enviado (Ator Interessado)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.AguardandoEnvioInsucesso, Description = "Aguardando Envio (Insucesso Entrega)" });
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoInsucesso, Description = "Enviado (Insucesso Entrega)" });
            // The generic sent-event state has no matching awaiting row.
            InicialValues.Add(new EnvioDeEmailStatus() { ID = EnvioDeEmailStatusEnum.EnviadoEvento, Description = "Enviado (Evento)" });
        }

        /// <summary>
        /// Runs this() first so the copy has its own load handler, then CopyBy takes the values
        /// from the given instance.
        /// </summary>
        public EnvioDeEmailStatus(EnvioDeEmailStatus pApiDeUtilizacaoSefaz) : this()
        {
            CopyBy(pApiDeUtilizacaoSefaz);
        }
    }


}
