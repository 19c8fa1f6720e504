namespace InvoiceOne.DI.Importers.Infra
{
    // The DUIMP user fields of a document line (U_TX_nDI, U_TX_nSeqAdic), as DuimpService reads them.
    public class CamposDuimp
    {
        public string U_TX_nDI { get; set; }
        public string U_TX_nSeqAdic { get; set; }
    }
}
