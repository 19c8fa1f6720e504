/*
 * Holds three shared ProdutoDeAtualizacao instances, one each for the NF-e, DF-e and NFCom
 * document families. Each is created once, when the class is first used, and each names its own
 * manifest JSON file.
 */
using Nampula.DI;

namespace InvoiceOne.DI.Atualizacao
{
    /// <summary>
    /// Each entry passes a lambda instead of DBInvOne.Instance itself, so that database object is
    /// read only when the lambda is invoked, not during static initialization. Only NFe passes true
    /// as the last argument.
    /// </summary>
    public static class ProdutosDeAtualizacao
    {
        /// <summary>
        /// Atualizações TaxPlus NFe
        /// </summary>
        public static readonly ProdutoDeAtualizacao NFe = new ProdutoDeAtualizacao("TaxPlus NFe", "TaxPlus NF-e", "manifesto-nfe.json", "TaxPlusNFe", "NFe/NFCe", () => DBInvOne.Instance, true);

        /// <summary>
        /// Atualizações TaxPlus DFe
        /// </summary>
        public static readonly ProdutoDeAtualizacao DFe = new ProdutoDeAtualizacao("TaxPlus DF-e", "TaxPlus DF-e", "manifesto-dfe.json", "TaxPlusDFe", "DFe", () => DBInvOne.Instance, false);

        /// <summary>
        /// Atualizações TaxPlus NFCom
        /// </summary>
        public static readonly ProdutoDeAtualizacao NFCom = new ProdutoDeAtualizacao("TaxPlus NFCom", "TaxPlus NFCom", "manifesto-nfcom.json", "TaxPlusNFCom", "NFCom", () => DBInvOne.Instance, false);
    }
}
