/*
 * Response for a lookup by series and number, holding access key, content, protocol, both XML
 * payloads and an authorization DateTime. Several fields exist in two casings as separate
 * properties (Mensagem and mensagem), and its error flag never signals failure, so any outcome has
 * to be read from fields such as cStat or codigo.
 */
using System;

namespace InvoiceOne.DI.ApiRest
{
    public class RetornarDfePorSerieENumero
    {
        /// <summary>
        /// Constant false: this type never reports an error through this flag, whatever the body
        /// contains.
        /// </summary>
        public bool WithError => false;
        public string Timestamp { get; set; }
        public string Error { get; set; }
        public string Exception { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
        public int TempoMedioMs { get; set; }
        public string Mensagem { get; set; }
        public string ChaveAcesso { get; set; }
        public string Conteudo { get; set; }
        public string Status { get; set; }
        public long IdLote { get; set; }
        public short cStat { get; set; }
        public string xMotivo { get; set; }
        public short codigoUF { get; set; }

        public string numeroProtocolo { get; set; }
        public long dataRecebimento { get; set; }
        /// <summary>
        /// codigo is a string here, unlike the int Codigo of the other response types.
        /// </summary>
        public string codigo { get; set; }
        public string mensagem { get; set; }

        public string XmlDeEnvio { get; set; }

        public string XmlDeRetorno { get; set; }

        /// <summary>
        /// Already a DateTime, whereas dataRecebimento above stays a raw long.
        /// </summary>
        public DateTime DataHoraAutorizacao { get; set; }
    }
}
