namespace InvoiceOne.DI.Processes
{
    // Uma linha do resumo por status do relatório resumo das NF-e: quantas notas do período estão num status.
    public class NotasPorStatus
    {
        public int Status { get; set; }

        public string StatusDescricao { get; set; }

        public int QuantidadeNotasPorStatus { get; set; }
    }
}
