namespace TaxOne.Dominio.ConfiguracoesGerais.Entidades
{
    // IND_ATIV dos registros do SPED (0000/0110): tipo de atividade da empresa.
    public enum AtividadeEnum
    {
        IndustrialOuEquiparado = 0,
        Outros = 1
    }

    // IND_NAT_PJ da EFD-Contribuições (0000): natureza da pessoa jurídica.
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
