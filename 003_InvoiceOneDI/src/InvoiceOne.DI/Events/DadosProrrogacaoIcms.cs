/*
 * Plain data holder with settable properties only: request, query and cancellation identifiers, a
 * state code, protocol, event type, description and sequence numbers, a cancellation flag and a
 * list of ItemProrrogacaoIcms entries.
 */
using System.Collections.Generic;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;

namespace InvoiceOne.DI.Events
{
    public class DadosProrrogacaoIcms
    {
        public string IdDoPedido { get; set; }
        public string IdParaConsulta { get; set; }
        public string IdDoPedidoCancelamento { get; set; }
        public int TipoRespostaEvento { get; set; }
        public short Uf { get; set; }
        public string Protocolo { get; set; }
        public int TipoEvento { get; set; }
        public int DescEvento { get; set; }
        public int NumSeqEvento { get; set; }
        public bool EhEnvioCancel { get; set; }
        public List<ItemProrrogacaoIcms> ItensProrrogacaoIcms { get; set; }
    }
}
