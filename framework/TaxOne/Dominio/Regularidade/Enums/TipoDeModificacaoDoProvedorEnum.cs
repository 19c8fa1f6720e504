namespace TaxOne.Dominio.Regularidade.Enums
{
    // Where a partner stands against the regularity providers' last answer kept in its user fields: never consulted
    // (Adicionado), changed in SAP after that answer (Modificado), or unchanged since (SemModificacao).
    public enum TipoDeModificacaoDoProvedorEnum
    {
        Adicionado = 1,
        Modificado = 2,
        SemModificacao = 3
    }
}
