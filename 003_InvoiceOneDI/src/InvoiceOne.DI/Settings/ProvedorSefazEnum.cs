namespace InvoiceOne.DI.Settings
{
    // Valores da tabela ProvedorSefaz (ProvedorSefaz.cs os semeia nesta ordem).
    public enum ProvedorSefazEnum
    {
        ApiRest = 0,
        Sefaz = 1,
        ApiRestPersonalizado = 2,
        CloudFiori = 3,
        SefazEmMassaSoap = 4,
        // Outros nomes dos mesmos provedores nas telas e serviços do add-on (002)
        TecnoSpeed = ApiRest,
        Da4i = ApiRest,
        Oobj = ApiRest,
        Oobj2 = ApiRestPersonalizado,
        ApiConfigurada = ApiRestPersonalizado,
        InvoisedCloud = CloudFiori,
        CloudInvent = CloudFiori,
        Cloud = CloudFiori,
        SemProvedor = Sefaz,
        InHouse = Sefaz,
        AvalaraBrasil = Sefaz,
        TaxPlusEsferizado = Sefaz
    }
}
