namespace Nampula.DI.B1.BusinessPartners
{
    // kind of a business partner (OCRD.CardType): "C" customer, "S" supplier, "L" lead
    public enum eCardType
    {
        cCustomer,
        cSupplier,
        cLid,
    }

    public static class CardTypeClass
    {
        public static string ToStringEnum(this eCardType pType)
        {
            switch (pType)
            {
                case eCardType.cSupplier:
                    return "S";
                case eCardType.cLid:
                    return "L";
                default:
                    return "C";
            }
        }

        internal static string ToCode(this eCardType pType)
        {
            return ToStringEnum(pType);
        }

        internal static eCardType ToeCardType(this string pCode)
        {
            switch (pCode)
            {
                case "S":
                    return eCardType.cSupplier;
                case "L":
                    return eCardType.cLid;
                default:
                    return eCardType.cCustomer;
            }
        }
    }
}
