/*
 * Exposes the single service of a deserialized Bauru-SP NFS-e through IXmlItem. It reads the
 * service block from either of two places in the document and falls back to empty objects, so the
 * getters do not fail when that block is missing. Fields the layout does not carry return fixed
 * empty or zero values.
 */
using XsdBauru;

namespace InvoiceOne.DI.Importers.Xmls.NFSe.BauruSP
{
    // O único serviço de uma NFS-e de Bauru-SP (Servico do ABRASF 1.0, ou DeclaracaoPrestacaoServico do 2.0).
    public class XmlItem : IXmlItem
    {
        /// <summary>
        /// The whole deserialized composite NFS-e. Every getter reads it again, so later changes to
        /// the object show through.
        /// </summary>
        private readonly tcCompNfse _nfse;

        public XmlItem(tcCompNfse nfse)
        {
            _nfse = nfse;
        }

        /// <summary>
        /// The direct Servico of InfNfse is tried first. Next comes the one nested under
        /// DeclaracaoPrestacaoServico, and last a new empty instance. _nfse.Nfse.InfNfse itself is
        /// dereferenced without a null check.
        /// </summary>
        private tcDadosServico Servico => _nfse.Nfse.InfNfse.Servico
            ?? _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Servico
            ?? new tcDadosServico();

        /// <summary>
        /// Falls back to an empty tcValores when the service has no Valores, so the value getters
        /// below read default fields instead of throwing.
        /// </summary>
        private tcValores Valores => Servico.Valores ?? new tcValores();

        public decimal AliquotaServico => Valores.Aliquota;
        public string CodigoServico => Servico.ItemListaServico;
        public string CodigoUnidade => string.Empty;
        public string DescricaoServico => Servico.Discriminacao;
        public string LocalPrestacaoServico => string.Empty;
        public bool ObterItemPeloCodAtividade => false;
        public string SituacaoTributaria => string.Empty;
        public string TributadoMunPrestador => string.Empty;
        public decimal ValorDeducao => decimal.Zero;
        /// <summary>
        /// ISS counts as withheld when either the service-level or the values-level IssRetido
        /// equals 1. Any other value, such as 2, yields zero even when ValorIss is filled.
        /// </summary>
        public decimal ValorIssrf => Servico.IssRetido == 1 || Valores.IssRetido == 1 ? Valores.ValorIss : decimal.Zero;
        public decimal ValorTributavel => decimal.Zero;
        public decimal ValorUnitario => Valores.ValorServicos;
        /// <summary>
        /// Always reports one unit. Assignments are discarded.
        /// </summary>
        public int QuantidadeUnidade { get => 1; set { } }
    }
}
