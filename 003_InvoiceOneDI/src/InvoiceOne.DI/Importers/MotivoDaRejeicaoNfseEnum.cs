namespace InvoiceOne.DI.Importers
{
    // Valores da tabela MotivoDaRejeicaoNfse (MotivoDaRejeicaoNfse.cs os semeia nesta ordem).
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
