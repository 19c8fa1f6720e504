namespace InvoiceOne.DI.Importers.Infra
{
    // Os campos de usuário da DUIMP de uma linha de documento (U_TX_nDI, U_TX_nSeqAdic), como o DuimpService os lê.
    public class CamposDuimp
    {
        public string U_TX_nDI { get; set; }
        public string U_TX_nSeqAdic { get; set; }
    }
}
