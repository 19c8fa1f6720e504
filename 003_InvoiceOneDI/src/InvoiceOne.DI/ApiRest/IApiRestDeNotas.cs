namespace InvoiceOne.DI.ApiRest
{
    // As chamadas de NF-e do provedor REST (ApiRest e suas variantes Oobj / Cloud), como o canal Api e a tela de parâmetros do 002 as usam.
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
