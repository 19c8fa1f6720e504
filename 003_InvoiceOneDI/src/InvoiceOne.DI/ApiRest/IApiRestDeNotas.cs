namespace InvoiceOne.DI.ApiRest
{
    // The REST provider's NF-e calls (ApiRest and its Oobj / Cloud variants), as the Api channel and 002's setting form use them.
    public interface IApiRestDeNotas
    {
        bool TestConnection();

        EmitirDfe EmitirDfe(EmitirDfeOptions options);

        RetornarDfePorSerieENumero RetornarDfePorSerieENumero(RetornarDfePorSerieENumeroOptions options);

        byte[] RetornarDanfeDfePorSerieENumero(RetornarDfePorSerieENumeroOptions options);

        EmitirEventoDfe EmitirEventoDfe(EmitirEventoDfeOptions options);

        EmitirInutilizacao EmitirInutilizacao(EmitirInutilizacaoOptions options);

        RetornarDetalhesDoEventoDfe RetornarDetalhesDoEvento(RetornarDetalhesDoEventoDfeOptions options);

        RetornarDetalhesDoInutilizacao RetornarDetalhesDaInutilizacao(RetornarDetalhesDoInutilizacaoOptions options);
    }
}
