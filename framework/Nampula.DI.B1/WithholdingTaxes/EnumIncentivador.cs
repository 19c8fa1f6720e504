namespace Nampula.DI.B1.WithholdingTaxes
{
    // se o ISS tem incentivo fiscal (indicador de incentivo fiscal)
    public enum EnumIncentivador
    {
        Sim = 1,
        Nao = 2,
    }
}
