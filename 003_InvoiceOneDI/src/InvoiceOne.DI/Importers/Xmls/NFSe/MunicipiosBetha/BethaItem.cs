/*
 * Adapts one deserialized Betha NFSe document to IXmlItem: service code, description, rate,
 * withheld ISS and service value come from the nested service declaration, other members return
 * fixed defaults, and every setter discards its value.
 */
using XsdBauru;

namespace InvoiceOne.DI.Importers.Xmls.NFSe.MunicipiosBetha
{
    public class BethaItem : IXmlItem
    {
        /// <summary>
        /// Read along its nested path on every getter call, so a null link anywhere in that chain
        /// surfaces when the property is read, not at construction.
        /// </summary>
        private readonly tcCompNfse _nfse;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="nfse"></param>
        public BethaItem(tcCompNfse nfse)
        {
            this._nfse = nfse;
        }

        public string LocalPrestacaoServico { get { return string.Empty; } set { } }

        public string CodigoServico { get { return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico
            .InfDeclaracaoPrestacaoServico.Servico.ItemListaServico; } set { } }

        public string DescricaoServico { get { return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico
            .InfDeclaracaoPrestacaoServico.Servico.Discriminacao; } set { } }

        public decimal AliquotaServico { get { return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico
            .InfDeclaracaoPrestacaoServico.Servico.Valores.Aliquota; } set { } }

        public string SituacaoTributaria { get { return string.Empty; } set { } }
        public decimal ValorTributavel { get { return decimal.Zero; } set { } }
        public decimal ValorDeducao { get { return decimal.Zero; } set { } }

        /// <summary>
        /// Reports ValorIss only when IssRetido equals 1; any other value, such as 2, yields zero.
        /// </summary>
        public decimal ValorIssrf { get { return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico
            .InfDeclaracaoPrestacaoServico.Servico.IssRetido == 1 ? _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico
            .InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIss : decimal.Zero; } set { } }

        public string TributadoMunPrestador { get { return string.Empty; } set { } }
        public string CodigoUnidade { get { return string.Empty; } set { } }
        /// <summary>
        /// With quantity fixed at 1, quantity times ValorUnitario equals the document's
        /// ValorServicos.
        /// </summary>
        public int QuantidadeUnidade { get { return 1; } set { } }

        public decimal ValorUnitario { get { return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico
            .InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos; } set { } }

        public bool ObterItemPeloCodAtividade { get { return false; } set { } }
    }
}
