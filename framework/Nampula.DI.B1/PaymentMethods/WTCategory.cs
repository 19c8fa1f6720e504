namespace Nampula.DI.B1.PaymentMethods
{
    // quando um imposto retido é retido (OWHT/INV5 Category): "I" com a nota (o padrão), "P" com o pagamento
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
