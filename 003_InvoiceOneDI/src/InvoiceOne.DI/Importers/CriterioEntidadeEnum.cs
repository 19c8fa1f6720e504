namespace InvoiceOne.DI.Importers
{
    // Values of the CriterioDePesquisaEntidade table (CriterioDePesquisaEntidade.cs seeds them in this order); the last ones are used by the code only.
    public enum CriterioEntidadeEnum
    {
        Nenhum = 0,
        Xlog = 1,
        Cep = 2,
        Fone = 3,
        Cnpj = 4
    }
}
