/*
 * Groups thirteen decimal values as settable properties and computes nothing from them. Each value
 * starts at zero until it is assigned, so an amount that was never set cannot be told apart from a
 * real zero.
 */
namespace InvoiceOne.DI.Processes
{
    public class IcmsEfetivoLinha
    {
        public decimal vBCSTRet { get; set; }
        public decimal pST { get; set; }
        public decimal vICMSSubst { get; set; }
        public decimal vICMSSTRet { get; set; }
        public decimal vBCFCPSTRet { get; set; }
        public decimal pFCPSTRet { get; set; }
        public decimal vFCPSTRet { get; set; }
        public decimal pRedBCEfet { get; set; }
        public decimal vBCEfet { get; set; }
        public decimal pICMSEfet { get; set; }
        public decimal vICMSEfet { get; set; }
        public decimal vBCSTDest { get; set; }
        public decimal vICMSSTDest { get; set; }
    }
}
