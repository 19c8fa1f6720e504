/*
 * Carries an Entidade, a ReceiptSetting, two boolean flags and a NumeroDoPedido string between
 * callers, with no logic of its own.
 */
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.DFe
{
    public class DadosDeValidacao
    {
        public bool DeveAtualizaDocumento { get; set; }

        public Entidade Entidade { get; set; }

        public ReceiptSetting ReceiptSetting { get; set; }

        public bool AtualizarPorBplId { get; set; }

        public string NumeroDoPedido { get; set; }
    }
}
