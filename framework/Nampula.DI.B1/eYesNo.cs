namespace Nampula.DI.B1
{
    // as colunas sim/não do SAP Business One guardam "Y" ou "N"
    public enum eYesNo
    {
        No = 0,
        Yes = 1,
        // Outros nomes de sim e não
        ynNo = No,
        ynYes = Yes,
        tYES = Yes,
        eYES = Yes,
        cYes = Yes,
        yYes = Yes,
    }

    public static class YesNoClass
    {
        public static string ToYesNoString(this eYesNo pValue)
        {
            return pValue == eYesNo.Yes ? "Y" : "N";
        }

        internal static eYesNo ToYesNo(this string pValue)
        {
            return pValue == "Y" || pValue == "y" ? eYesNo.Yes : eYesNo.No;
        }
    }
}
