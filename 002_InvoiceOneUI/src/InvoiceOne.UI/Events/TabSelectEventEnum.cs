/*
 * Names selectable event tabs; None is zero, so the default.
 */
namespace InvoiceOne.UI.Events
{
    public enum TabSelectEventEnum
    {
        None,
        LetterCorrection,
        ExtensionIcms,
        AtorInteressado,
        DeliveryFailure,
        Econf,
        ProofDelivery
    }
}
