/*
 * Holds the fields returned for an inutilização request: environment, issuer, number range,
 * protocol and content, plus error fields. Two derived properties turn Ambiente into an enum and
 * Codigo into an error flag.
 */
using System;

namespace InvoiceOne.DI.ApiRest
{
    public class RetornarDetalhesDoInutilizacao
    {
        public string Ambiente { get; set; }
        /// <summary>
        /// Any value beginning with "PROD" in any letter case, such as "producao", maps to
        /// Producao; every other value maps to Homologacao. A null Ambiente throws
        /// NullReferenceException.
        /// </summary>
        public EmitirDfeOptionsAmbiente AmbienteEnum => Ambiente.StartsWith("PROD", StringComparison.OrdinalIgnoreCase) ? EmitirDfeOptionsAmbiente.Producao : EmitirDfeOptionsAmbiente.Homologacao;
        public string Uf { get; set; }
        public int Ano { get; set; }
        public string CnpjEmitente { get; set; }
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public string NumeroInicial { get; set; }
        public string NumeroFinal { get; set; }
        public string Protocolo { get; set; }
        public string Justificativa { get; set; }
        public long DataRecebimento { get; set; }
        public string Conteudo { get; set; }
        public string Status { get; set; }
        public string Timestamp { get; set; }
        public int Codigo { get; set; }
        public string Error { get; set; }
        public string Exception { get; set; }
        public string Message { get; set; }
        public string Path { get; set; }
        public int TempoMedioMs { get; set; }
        /// <summary>
        /// True for any Codigo of 400 or more. The default Codigo of 0 reads as no error.
        /// </summary>
        public bool WithError => Codigo >= 400;
        public string Mensagem { get; set; }
    }
}
