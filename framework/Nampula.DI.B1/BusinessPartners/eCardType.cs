/*
 * Converts between eCardType and the one-letter codes stored for a partner type, in both
 * directions.
 */
namespace Nampula.DI.B1.BusinessPartners
{
    // tipo de parceiro de negócios (OCRD.CardType): "C" cliente, "S" fornecedor, "L" cliente potencial
    public enum eCardType
    {
        cCustomer,
        cSupplier,
        cLid,
    }

    public static class CardTypeClass
    {
        /// <summary>
        /// Any member not listed, cCustomer included, falls to the default and yields "C".
        /// </summary>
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

        /// <summary>
        /// A null, empty or unknown code also falls to the default, so this always returns
        /// cCustomer for it; the three listed members round-trip unchanged.
        /// </summary>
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
