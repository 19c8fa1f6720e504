namespace InvoiceOne.DI.Importers
{
    // Valores da tabela CriterioDePesquisaEntidade (CriterioDePesquisaEntidade.cs os semeia nesta ordem); os últimos são usados só pelo código.
    public enum CriterioEntidadeEnum
    {
        Nenhum = 0,
        Xlog = 1,
        Cep = 2,
        Fone = 3,
        Cnpj = 4
    }
}
