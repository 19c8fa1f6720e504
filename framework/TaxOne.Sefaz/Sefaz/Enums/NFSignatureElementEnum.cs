namespace TaxOne.Sefaz.Enums
{
    // O elemento que leva a assinatura de uma NF-e e o elemento assinado (IAssinador.Assinar).
    public enum NFSignatureElementEnum
    {
        NFe,
        infNFe
    }
}
