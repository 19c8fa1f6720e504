namespace TaxOne.DI.Entidades
{
    // Como os campos de telefone do parceiro de negócios são lidos: o telefone 1 sozinho, ou DDD e número divididos entre telefone 1 e 2.
    public enum PartnerTelephoneEnum
    {
        Telefone1 = 0,
        Ddd_Numero = 1,
        Numero_Ddd = 2,
        TelefoneOrigin1Telefone2 = Ddd_Numero,
        Telefone2Telefone1 = Numero_Ddd
    }
}
