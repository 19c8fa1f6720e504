#region Usings
using Nampula.DI.B1.Documents;
using System;
#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///     Documentos Referenciados.
    /// </summary>
    public class NotaFiscalReferencia
    {
        /// <summary>
        ///     Tipo do documento referenciado.
        /// </summary>
        public eDocumentObjectType ObjType { get; set; }

        /// <summary>
        ///     Pega ou define o DocEntry do documento referenciado.
        /// </summary>
        public int DocEntry { get; set; }

        /// <summary>
        ///     Pega ou define o numero da nota fiscal eletronica.
        /// </summary>
        public string ChaveAcessoNfe { get; set; }

        /// <summary>
        ///     Pega ou define o numero do conhecimento de transporte eletronico.
        /// </summary>
        public string ChaveAcessoCte { get; set; }

        /// <summary>
        ///     Pega ou define a UF do emitente.
        /// </summary>
        public string UfEmitente { get; set; }

        /// <summary>
        ///     Pega ou define a data da emissao do documento referenciado.
        /// </summary>
        public DateTime DataEmissao { get; set; }

        /// <summary>
        ///     Pega ou define o numero do CPF do emitente.
        /// </summary>
        public string CpfEmitente { get; set; }

        /// <summary>
        ///     Pega ou define o numero do CNPJ do emitente.
        /// </summary>
        public string CnpjEmitente { get; set; }

        /// <summary>
        ///     Pega ou define o numero da IE do emitente.
        /// </summary>
        public string IeEmitente { get; set; }

        /// <summary>
        ///     Pega ou define o modelo fiscal.
        /// </summary>
        public string ModeloFiscal { get; set; }

        /// <summary>
        ///     Pega ou define a serie do documento.
        /// </summary>
        public int SerieDocumento { get; set; }

        /// <summary>
        ///     Pega ou define o numero da nota fiscal.
        /// </summary>
        public int NumeroDocumento { get; set; }

        /// <summary>
        ///     Pega ou define o id do modelo.
        /// </summary>
        public int ModeloId { get; set; }

        /// <summary>
        ///   Pega ou define se o documento e referente a uma nota fiscal antecipada.
        /// </summary>
        public bool DocumentoAntecipado { get; set; }

        /// <summary>
        /// Pega ou define o código IBGE da Uf do emitente do documento referenciado.
        /// </summary>
        public string CodigoIbgeDaUfEmitente { get; set; }
    }
}
