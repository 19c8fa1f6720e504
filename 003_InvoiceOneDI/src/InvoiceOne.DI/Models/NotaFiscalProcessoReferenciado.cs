#region Usings

#endregion

namespace InvoiceOne.DI.Models
{
    /// <summary>
    ///   Processos Referenciados.
    /// </summary>
    public class NotaFiscalProcessoReferenciado
    {
        /// <summary>
        ///     Pega ou define o DocNum do Processo Referenciado.
        /// </summary>
        public int DocNum { get; set; }

        /// <summary>
        ///     Pega ou define o DocEntry do Processo Referenciado.
        /// </summary>
        public int DocEntry { get; set; }

        /// <summary>
        ///     Pega ou define o ObjType do Processo Referenciado.
        /// </summary>
        public int ObjType { get; set; }

        /// <summary>
        ///     Pega ou define o Codigo do Processo Referenciado.
        /// </summary>
        public string NProc { get; set; }

        /// <summary>
        ///    Pega ou define  preenchido com o codigo indicador da origem do processo
        /// </summary>
        public string IndProc { get; set; }

        /// <summary>
        ///     Pega ou define o TpAto
        /// </summary>
        public string TpAto { get; set; }
    }
}
