/*
 * Holds four decimal values, two integer codes and one string as plain settable properties;
 * nothing here derives vICMSRet from vBCRet and pICMSRet, or checks any of them.
 */
namespace InvoiceOne.DI.Models
{
    public class NotaFiscalRetencaoTransp 
    {
        public decimal vServ { get; set; }
        
        public decimal vBCRet { get; set; }
    
        public decimal pICMSRet { get; set; }
    
        public decimal vICMSRet { get; set; }
    
        /// <summary>
        /// CFOP and cMunFG are int, so any leading zeros in a source code are not kept.
        /// </summary>
        public int CFOP { get; set; }
    
        public int cMunFG { get; set; }
    
        public string xMun  { get; set; }            
    }
}
