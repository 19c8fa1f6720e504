using Nampula.DI;
using SAPbouiCOM;

namespace InvoiceOne.UI.SboForms
{
    public struct DocumentUniqueIDType
    {
        public static readonly int InvoiceFormID = 133; // ID do form nativo Invoice.
        public static readonly int PurchaseInvoiceFormID = 141; // ID do form nativo Purchase Invoice.
        public static readonly int PurchaseInvoiceReserveFormID = 60092; // ID do form nativo de Entrada de Mercadoria (Reserva) do SAP.
        public static readonly int PurchaseDeliveryNotesFormID = 143; // ID do form nativo Entrada de Mercadoria do SAP.

        public static readonly int PurchaiseReturnFormID = 182; // ID do form nativo Aviso de Devolução de Mercadoria do SAP.
        public static readonly int invoiceNfeFormID = 180;
        public static readonly int PurchaseCreditNotesFormID = 181; // ID do form nativo Purchase Return Credit/Debito Note.
        public static readonly int DeliveryNotesFormID = 140; // ID do form nativo Nota de Saída.
        public static readonly int InvoiceReserveFormID = 60091; // ID do form nativo (Reserve Invoice)
        public static readonly int InvoicePaymentFormID = 60090; // ID do form nativo (Invoice down payment)
        public static readonly int CreditNoteFormID = 179;  

        public static readonly string TaxTab = "2013"; // Aba de impostos do documento.
        public static readonly string CardCodeTextEdit = "5";
        public static readonly string CardTypeComboBox = "40"; // Combo com o tipo do parceiro de negócio
        public static readonly string CardNameTextEdit = "7";
        public static readonly int AddressPartner = 13000000;
    }
}
