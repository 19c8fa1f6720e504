namespace TaxOne.Dominio.ConfiguracoesGerais.Entidades
{
    // IND_ATIV of the SPED registers (0000/0110): kind of activity of the company.
    public enum AtividadeEnum
    {
        IndustrialOuEquiparado = 0,
        Outros = 1
    }

    // IND_NAT_PJ of the EFD-Contribuições (0000): nature of the legal person.
    public enum IndicadorDaNaturezaDaPessoaJuridicaEnum
    {
        SociedadeEmpresariaEmGeral = 0,
        SociedadeCooperativa = 1,
        EntidadeSujeitaAoPisSobreAFolha = 2,
        ParticipanteDeScp = 3,
        CooperativaParticipanteDeScp = 4,
        ScpDePessoaJuridica = 5
    }
}
