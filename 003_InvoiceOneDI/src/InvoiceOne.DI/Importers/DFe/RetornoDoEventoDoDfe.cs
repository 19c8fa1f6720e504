/*
 * Holds the outcome of an event: a success flag, event and status enums, the numeric cStat, the
 * xMotivo text and a protocol; Criar fills all of them in one call.
 */
namespace InvoiceOne.DI.Importers.DFe
{
    public class RetornoDoEventoDoDfe
    {
        public bool Sucesso { get; set; }

        public DocReceivedEventEnum Evento { get; set; }

        public DocReceivedStatusEnum StatusEnum { get; set; }

        public short cStat { get; set; }

        public string xMotivo { get; set; }

        public string Protocolo { get; set; }

        /// <summary>
        /// A null or empty xMotivo or protocolo is stored as string.Empty, so these two properties
        /// never hold null; protocolo is empty when it is omitted.
        /// </summary>
        public static RetornoDoEventoDoDfe Criar(DocReceivedEventEnum evento, DocReceivedStatusEnum statusEnum, bool sucesso, short cStat, string xMotivo, string protocolo = "")
        {
            var retorno = new RetornoDoEventoDoDfe()
            {
                Evento = evento,
                StatusEnum = statusEnum,
                Sucesso = sucesso,
                cStat = cStat,
                xMotivo = string.IsNullOrEmpty(xMotivo) ? string.Empty : xMotivo,
                Protocolo = string.IsNullOrEmpty(protocolo) ? string.Empty : protocolo
            };

            return retorno;

        }
    }
}
