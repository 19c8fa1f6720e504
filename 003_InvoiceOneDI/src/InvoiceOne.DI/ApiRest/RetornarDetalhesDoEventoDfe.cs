/*
 * Response for a single event, holding its key, content, description, sequence number and protocol
 * data. Unlike the issuing responses, its failure test reads Codigo and not a status field, and
 * Status here is a string rather than an int.
 */
using System;

namespace InvoiceOne.DI.ApiRest
{
    public class RetornarDetalhesDoEventoDfe
    {
        public string Timestamp { get; set; }
        public int Codigo { get; set; }
        public string Error { get; set; }
        public string Exception { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
        public int TempoMedioMs { get; set; }
        public string Mensagem { get; set; }
        public string ChaveAcesso { get; set; }
        public int CodigoEvento { get; set; }
        public string Conteudo { get; set; }
        public string DescricaoEvento { get; set; }
        public int Sequencial { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Any Codigo of 400 or more is an error: 422 and 500 fail, while 200 and the default 0
        /// pass.
        /// </summary>
        public bool WithError => Codigo >= 400;
        public string RetornoSefaz { get; set; }
        public short cStat { get; set; }

        public string numeroProtocolo { get; set; }
        /// <summary>
        /// This is a raw long; ParseFromTimeStaump can convert a millisecond value into a DateTime.
        /// </summary>
        public long dataRecebimento { get; set; }
    }
}
