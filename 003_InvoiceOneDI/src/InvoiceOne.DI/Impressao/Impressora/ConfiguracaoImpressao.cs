namespace InvoiceOne.DI.Impressao.Impressora
{
    /// <summary>
    /// Estatísticas de impressão
    /// </summary>
    public class EstatisticasImpressao
    {
        internal long _trabalhosEnfileirados = 0;
        internal long _trabalhosProcessados = 0;
        internal long _trabalhosFalha = 0;
        internal long _tempoTotalProcessamento = 0; // em ms

        /// <summary>
        /// Quantidade de trabalhos enfileirados
        /// </summary>
        public long TrabalhosEnfileirados => _trabalhosEnfileirados;

        /// <summary>
        /// Quantidade de trabalhos processados com sucesso
        /// </summary>
        public long TrabalhosProcessados => _trabalhosProcessados;

        /// <summary>
        /// Quantidade de trabalhos com falha
        /// </summary>
        public long TrabalhosFalha => _trabalhosFalha;

        /// <summary>
        /// Quantidade de trabalhos cancelados
        /// </summary>
        public long TrabalhosCancelados { get; set; }

        /// <summary>
        /// Tempo total de processamento em ms
        /// </summary>
        public long TempoTotalProcessamento => _tempoTotalProcessamento;

        /// <summary>
        /// Tamanho total de arquivos impressos
        /// </summary>
        public long TamanhoTotalBytes { get; set; }

        /// <summary>
        /// Tempo médio por trabalho em ms
        /// </summary>
        public double TempoMedioProcessamento
        {
            get
            {
                if (TrabalhosProcessados <= 0)
                    return 0;

                return (double)TempoTotalProcessamento / TrabalhosProcessados;
            }
        }

        public EstatisticasImpressao()
        {
        }
    }
}
