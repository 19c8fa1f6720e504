namespace Nampula.DI.B1.AdditionalExpenses
{
    // tipo de uma despesa adicional na nota fiscal (OEXD.ExpnsType)
    public enum ExpensesFreightTypeEnum
    {
        expFreight = 1,
        expInsurance = 2,
        expTotalExpns = 3,
        Ipi = 4,
    }
}
