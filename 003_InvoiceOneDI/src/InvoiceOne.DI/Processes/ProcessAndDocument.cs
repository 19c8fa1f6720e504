/*
 * Holds flat properties that pair a process record (batch, status, model, layout, key) with its
 * document (entry, serial, date, partner). It is a plain data holder with no logic.
 */
using System;

namespace InvoiceOne.DI.Processes
{
    public class ProcessAndDocument
    {
        public int BatchId { get; set; }
        public int StatusId { get; set; }
        public int CompanyId { get; set; }
        public int DocType { get; set; }
        public string KeyNfe { get; set; }
        public DateTime CreateDate { get; set; }
        public int ModelId { get; set; }
        public string LayoutVersion { get; set; }
        public int DocEntry { get; set; }
        public int Serial { get; set; }
        public DateTime DocDate { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
    }
}
