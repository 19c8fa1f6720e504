namespace Nampula.DI.B1.AdditionalExpenses
{
    // kind of an additional expense in the nota fiscal (OEXD.ExpnsType)
    public enum ExpensesFreightTypeEnum
    {
        expFreight = 1,
        expInsurance = 2,
        expTotalExpns = 3,
        Ipi = 4,
    }
}
