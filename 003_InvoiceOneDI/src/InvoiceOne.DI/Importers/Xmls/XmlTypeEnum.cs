namespace InvoiceOne.DI.Importers.Xmls
{
    // Valores da tabela XmlType (XmlType.cs os semeia nesta ordem); os últimos são usados só pelo código.
    public enum XmlTypeEnum
    {
        None = 0,
        Nfe200 = 1,
        Cte104 = 2,
        Nfe310 = 3,
        NfSe = 4,
        Nfe400 = 5,
        Cte300 = 6,
        CteOs300 = 7,
        ResNfe400 = 8,
        NfeDI400 = 9,
        Cte400 = 10,
        Nf3e100 = 11,
        CteOs400 = 12,
        CteSimp = 13,
        Nfcom = 14,
        NfeDI400nNF = 15,
        EventCte = 16,
        EventNfe = 17,
        EventCte400 = 18,
        Unknown = 19
    }
}
