namespace InvoiceOne.DI.Processes
{
    // One line of the status summary of the NF-e summary report: how many notes of the period are in a status.
    public class NotasPorStatus
    {
        public int Status { get; set; }

        public string StatusDescricao { get; set; }

        public int QuantidadeNotasPorStatus { get; set; }
    }
}
