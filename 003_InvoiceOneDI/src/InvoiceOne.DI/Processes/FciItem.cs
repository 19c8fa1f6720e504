/*
 * Plain data holder pairing a document line (ObjType, DocEntry, LineNum, ItemCode) with CodigoFci
 * and UltimoFci strings.
 */
using System;

namespace InvoiceOne.DI.Processes
{
    public class FciItem
    {
        public String ItemCode { get; set; }
        public int ObjType { get; set; }
        public int DocEntry { get; set; }
        public int LineNum { get; set; }
        public String CodigoFci { get; set; }
        public String UltimoFci { get; set; }
    }
}
