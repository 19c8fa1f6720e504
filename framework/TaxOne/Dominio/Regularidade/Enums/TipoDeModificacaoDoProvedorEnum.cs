namespace TaxOne.Dominio.Regularidade.Enums
{
    // Situação de um parceiro frente à última resposta dos provedores de regularidade guardada nos seus campos de usuário: nunca consultado
    // (Adicionado), alterado no SAP depois dessa resposta (Modificado), ou sem alteração desde então (SemModificacao).
    public enum TipoDeModificacaoDoProvedorEnum
    {
        Adicionado = 1,
        Modificado = 2,
        SemModificacao = 3
    }
}
