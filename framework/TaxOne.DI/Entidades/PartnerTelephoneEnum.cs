namespace TaxOne.DI.Entidades
{
    // How the business partner's phone fields are read: phone 1 alone, or DDD and number split over phone 1 and 2.
    public enum PartnerTelephoneEnum
    {
        Telefone1 = 0,
        Ddd_Numero = 1,
        Numero_Ddd = 2,
        TelefoneOrigin1Telefone2 = Ddd_Numero,
        Telefone2Telefone1 = Numero_Ddd
    }
}
