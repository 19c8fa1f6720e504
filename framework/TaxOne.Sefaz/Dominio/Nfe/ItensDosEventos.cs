/*
 * Plain data holders with no behaviour: one class per kind of event item, plus the ECONF payment
 * row. Callers set the properties and other code reads them. Each item class keys its row by an
 * int NItem and holds its IBS and CBS amounts as decimals, so an amount never set reads as 0.
 * ItemApropriacaoCreditoPresumido is the one class that uses nullable decimals, so there null
 * stays distinct from zero. Quantities pair a decimal amount with a free string unit, and nothing
 * here checks that the two agree.
 */
namespace TaxOne.Dominio.Nfe
{
    // Itens dos eventos da reforma tributária (NT 2025.002) e os pagamentos do ECONF, como quem chama os preenche.
    public class ItemApropriacaoCreditoPresumido
    {
        public int NItem { get; set; }
        public decimal VBCCredPres { get; set; }
        public string CCredPres { get; set; }
        /// <summary>
        /// The six per-tax figures are decimal?, unlike VBCCredPres. A reader can therefore tell a
        /// figure left unset (null) from one explicitly set to 0.
        /// </summary>
        public decimal? PCredPresIBS { get; set; }
        public decimal? VCredPresIBS { get; set; }
        public decimal? VCredPresCondSusIBS { get; set; }
        public decimal? PCredPresCBS { get; set; }
        public decimal? VCredPresCBS { get; set; }
        public decimal? VCredPresCondSusCBS { get; set; }
    }

    public class ItemConsumoImportacaoAlcZfm
    {
        public int NItem { get; set; }
        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal Qtde { get; set; }
        public string Unidade { get; set; }
    }

    public class ItemPerecimentoPerdaTransporteFornecedor
    {
        public int NItem { get; set; }
        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal QPerecimento { get; set; }
        public string UPerecimento { get; set; }
        /// <summary>
        /// VIBSEstorno and VCBSEstorno appear only in this class. The sibling
        /// ItemPerecimentoPerdaTransporteAdquirente has the same first five members but no such
        /// pair.
        /// </summary>
        public decimal VIBSEstorno { get; set; }
        public decimal VCBSEstorno { get; set; }
    }

    public class ItemFornecimentoNaoRealizadoPagamentoAntecipado
    {
        public int NItem { get; set; }
        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal QNaoFornecida { get; set; }
        public string UNaoFornecida { get; set; }
    }

    public class ItemPerecimentoPerdaTransporteAdquirente
    {
        public int NItem { get; set; }
        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal QPerecimento { get; set; }
        public string UPerecimento { get; set; }
    }

    public class ItemImobilizacao
    {
        public int NItem { get; set; }
        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal QImobilizado { get; set; }
        public string UImobilizado { get; set; }
    }

    public class ItemApropriacaoCreditoCombustivel
    {
        public int NItem { get; set; }
        public decimal VIBS { get; set; }
        public decimal VCBS { get; set; }
        public decimal QComb { get; set; }
        public string UComb { get; set; }
    }

    /// <summary>
    /// Holds two credit amounts and no quantity or unit field, unlike most of the other item
    /// classes here.
    /// </summary>
    public class ItemApropriacaoCreditoBensServicos
    {
        public int NItem { get; set; }
        public decimal VCredIBS { get; set; }
        public decimal VCredCBS { get; set; }
    }

    // detPag do ECONF (110750).
    public class PagamentoEconf
    {
        public string IndicadorDePagamento { get; set; }
        public string MeioDePagamento { get; set; }
        public string DescricaoPagamento { get; set; }
        /// <summary>
        /// The amount is a string, not a decimal. Its format is whatever the caller writes, because
        /// nothing here parses or checks it.
        /// </summary>
        public string ValorPago { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so a payment whose date was never set reads as
        /// DateTime.MinValue rather than as absent.
        /// </summary>
        public System.DateTime DataPagamento { get; set; }
        public string CnpjQueProcessouOPagamento { get; set; }
        public string UfPagamentoProcessado { get; set; }
        public string CnpjInstituicaoFinanceira { get; set; }
        public string BandeiraDoCartao { get; set; }
        public string NumeroAutorizacao { get; set; }
        public string CnpjPagamentoRecebido { get; set; }
        public string UfPagamentoRecebido { get; set; }
    }
}
