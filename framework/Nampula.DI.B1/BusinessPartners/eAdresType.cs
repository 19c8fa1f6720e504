namespace Nampula.DI.B1.BusinessPartners
{
    // tipo de endereço de um parceiro de negócios (CRD1.AdresType): "B" cobrança, "S" entrega
    public enum eAdresType
    {
        atBillTo,
        atShipTo,
        None,
        // Outros nomes dos tipos de endereço
        atB = atBillTo,
        BillTo = atBillTo,
        eatShipTo = atShipTo,
    }

    public static class AdresTypeClass
    {
        public static string ToString(eAdresType pType)
        {
            return pType == eAdresType.atShipTo ? "S" : "B";
        }

        internal static string ToCode(this eAdresType pType)
        {
            return ToString(pType);
        }

        internal static eAdresType ToeAdresType(this string pCode)
        {
            return pCode == "S" ? eAdresType.atShipTo : eAdresType.atBillTo;
        }
    }
}
