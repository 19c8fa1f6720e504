namespace InvoiceOne.DI.Importers
{
    // Values of the MotivoDaRejeicaoNfse table (MotivoDaRejeicaoNfse.cs seeds them in this order).
    public enum MotivoDaRejeicaoNfseEnum
    {
        Nenhum = 0,
        NfseEmDuplicidade = 1,
        NfseJaEmitidaPeloTomador = 2,
        NaoOcorrenciaDoFatoGerador = 3,
        ErroQuantoResponsabilidadeTributaria = 4,
        ErroQuantoValorServicoOuDeducoesOuDataFatoGerador = 5,
        Outros = 6
    }
}
