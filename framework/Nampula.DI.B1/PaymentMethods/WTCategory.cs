namespace Nampula.DI.B1.PaymentMethods
{
    // when a withholding tax is withheld (OWHT/INV5 Category): "I" with the invoice (the default), "P" with the payment
    public enum WTCategoryEnum
    {
        wtificDefault,
        wtificPayment,
    }

    public static class WTCategory
    {
        public static string ToCatString(WTCategoryEnum pCategory)
        {
            return pCategory == WTCategoryEnum.wtificPayment ? "P" : "I";
        }

        internal static WTCategoryEnum ToCategory(string pCategory)
        {
            return pCategory == "P" ? WTCategoryEnum.wtificPayment : WTCategoryEnum.wtificDefault;
        }
    }
}
