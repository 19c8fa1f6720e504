namespace TaxOne.Sefaz.Enums
{
    // The element that carries the signature of an NF-e and the element signed (IAssinador.Assinar).
    public enum NFSignatureElementEnum
    {
        NFe,
        infNFe
    }
}
