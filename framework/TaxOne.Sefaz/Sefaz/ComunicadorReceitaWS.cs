namespace TaxOne.Sefaz
{
    // Client of the CNPJ consultation (ReceitaWS) that LoadServices binds in the SEFAZ kernel; the first commit calls
    // none of its members, so it has none.
    public interface IComunicadorReceitaWS
    {
    }

    public class ComunicadorReceitaWS : IComunicadorReceitaWS
    {
    }
}
