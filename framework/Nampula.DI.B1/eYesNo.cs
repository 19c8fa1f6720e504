namespace Nampula.DI.B1
{
    // SAP Business One's yes/no columns hold "Y" or "N"
    public enum eYesNo
    {
        No = 0,
        Yes = 1,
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
