namespace Nampula.DI.B1.WithholdingTaxes
{
    // whether the ISS has a tax incentive (indicador de incentivo fiscal)
    public enum EnumIncentivador
    {
        Sim = 1,
        Nao = 2,
    }
}
