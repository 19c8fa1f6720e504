/*
 * Adapts one ITEM of a DSF batch NOTA_FISCAL to IXmlItem. It mixes note-level fields (rate,
 * activity, place, withheld ISS, tax situation) with the item's own description, deduction, values
 * and quantity. Text amounts are parsed again on each read.
 */
namespace InvoiceOne.DI.Importers.Xmls.NFSe.DSFLote
{
    using TaxOne.Tipos;

    // Um ITEM de uma nota de lote DSF; o código do serviço é o código de atividade da nota (CODIGO_ATIVIDADE).
    public class DsfItensDaNota : IXmlItem
    {
        private readonly NOTA_FISCAL _nota;
        private readonly ITEM _item;

        public DsfItensDaNota(NOTA_FISCAL nota, int indice)
        {
            _nota = nota;
            // An index at or past the end, or a null ITENS, yields an empty ITEM, so the
            // item-level getters then read its default fields.
            _item = nota.ITENS != null && indice < nota.ITENS.Length ? nota.ITENS[indice] : new ITEM();
        }

        public decimal AliquotaServico => _nota.ALIQUOTA.ParseDecimalXml();
        public string CodigoServico => _nota.CODIGO_ATIVIDADE;
        public string CodigoUnidade => string.Empty;
        /// <summary>
        /// Falls back to the note's activity description when the item's description is null or
        /// empty.
        /// </summary>
        public string DescricaoServico => string.IsNullOrEmpty(_item.DESCRICAO) ? _nota.DESCRICAO_ATIVIDADE : _item.DESCRICAO;
        public string LocalPrestacaoServico => _nota.CIDADE_PRESTACAO;
        public bool ObterItemPeloCodAtividade => true;
        public string SituacaoTributaria => _nota.TRIBUTACAO_PRESTACAO;
        public string TributadoMunPrestador => _item.TRIBUTAVEL;
        public decimal ValorDeducao => _item.DEDUCAO.ParseDecimalXml();
        public decimal ValorIssrf => _nota.VALOR_ISS_RET.ParseDecimalXml();
        public decimal ValorTributavel => _item.VALOR_TOTAL.ParseDecimalXml();
        public decimal ValorUnitario => _item.VALOR_UNITARIO.ParseDecimalXml();
        /// <summary>
        /// QUANTIDADE is parsed as a decimal and then converted with To&lt;int&gt;; the setter
        /// discards any value.
        /// </summary>
        public int QuantidadeUnidade { get => _item.QUANTIDADE.ParseDecimalXml().To<int>(); set { } }
    }
}
