/*
 * Result of a manifest event on a DFe document. The constructor sets every string to empty, while
 * the int fields start at zero.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class RetornoDeManifestoDfe
    {
        public RetornoDeManifestoDfe()
        {
            // Strings start empty, not null. DocumentoId, Evento, StatusId and CodigoDoRetorno
            // stay 0 until assigned, so 0 cannot tell "unset" from a real zero.
            this.Mensagem = string.Empty;
            this.Chave = string.Empty;
            this.DescricaoDoEvento = string.Empty;
            this.DataDoEvento = string.Empty;
            this.Status = string.Empty;
            this.Protocolo = string.Empty;
        }

        public string Mensagem { get; set; }

        public int DocumentoId { get; set; }

        public string Chave { get; set; }

        public int Evento { get; set; }

        public string DescricaoDoEvento { get; set; }

        public string DataDoEvento { get; set; }

        public int StatusId { get; set; }

        public string Status { get; set; }

        public int CodigoDoRetorno { get; set; }

        public string Protocolo { get; set; }
    }
}
