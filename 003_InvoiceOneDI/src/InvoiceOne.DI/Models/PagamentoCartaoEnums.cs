namespace InvoiceOne.DI.Models
{
    // Bandeira do cartão de um pagamento (tBand da NF-e); os parâmetros de cartão guardam estes números (BandeiraOperadoraId).
    public enum BandeiraCartaoEnum
    {
        Visa = 1,
        MasterCard = 2,
        AmericanExpress = 3,
        Sorocred = 4,
        DinersClub = 5,
        Elo = 6,
        Hipercard = 7,
        Aura = 8,
        Cabal = 9,
        Alelo = 10,
        BanesCard = 11,
        CalCard = 12,
        Credz = 13,
        Discover = 14,
        GoodCard = 15,
        GreenCard = 16,
        Hiper = 17,
        JcB = 18,
        Mais = 19,
        MaxVan = 20,
        Policard = 21,
        RedeCompras = 22,
        Sodexo = 23,
        ValeCard = 24,
        Verocheque = 25,
        VR = 26,
        Ticket = 27,
        Outros = 99
    }

    // Tipo de operação de cartão quando não é um simples cartão de crédito/débito (vira o tPag da NF-e).
    public enum TipoDaOperacaoEnum
    {
        ValeAlimentacao = 10,
        ValeRefeicao = 11,
        ValePresente = 12,
        ValeCombustivel = 13,
        Pix = 17
    }

    // tpIntegra do grupo de cartão da NF-e.
    public enum TipoIntegracaoEnum
    {
        PagamentoIntegradoSistemaEmpresa = 1
    }
}
