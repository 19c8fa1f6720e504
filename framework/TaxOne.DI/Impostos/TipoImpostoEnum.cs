/*
 * Numbers each tax type from 1 to 34 with no gaps; EntidadeCategoriaImposto stores the number, not
 * the name, in TipoImpostoId.
 */
namespace TaxOne.DI.Impostos
{
    // Os tipos de imposto do TaxOne; cada entidade liga categorias de imposto do SAP a eles (EntidadeCategoriaImposto).
    public enum TipoImpostoEnum
    {
        /// <summary>
        /// There is no member for 0, so a row whose TipoImpostoId was never set maps to no named
        /// type. Renumbering an existing member would change the meaning of rows already saved.
        /// </summary>
        Icms = 1,
        IcmsSt = 2,
        Ipi = 3,
        Pis = 4,
        PisSt = 5,
        Cofins = 6,
        CofinsSt = 7,
        ISS = 8,
        II = 9,
        Iof = 10,
        IcmsCide = 11,
        IcmsEfetivo = 12,
        ICMSFCombatePobreza = 13,
        ICMSFCombatePobrezaSt = 14,
        ICMSSimplesNacional = 15,
        CreditoPresumido = 16,
        OutrasRetencoes = 17,
        ValorTotalST = 18,
        ValorTotalIcmsST = 19,
        ValorTotalProdutosIpi = 20,
        ValorTotalProdutosPis = 21,
        ValorTotalProdutosPisST = 22,
        ValorTotalProdutosCofins = 23,
        ValorTotalBaseCalculoFcp = 24,
        PIS_PRECO_SERVICO = 25,
        COFINS_PREÇO_SERVICO = 26,
        CSLL_PRECO_SERVICO = 27,
        IRRF_PRECO_SERVICO = 28,
        ISSQN_PRECO_SERVICO = 29,
        IS = 30,
        IbsCbs = 31,
        CBS = 32,
        IbsUf = 33,
        IbsMun = 34
    }
}
