using System;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.DI.Processes;

// The callers name this namespace: AuxiliarDeImpressao and ServicoDeImpressora (here) import it, and the printing
// service of InvoiceOne.Service refers to it as Impressao.DanfeParaImpressao from InvoiceOne.Service.Servicos.
namespace InvoiceOne.Service.Servicos.Impressao
{
    // A DANFE PDF waiting in the print queue, with the printer settings of its company, series and model
    // (AuxiliarDeImpressao.ObterDanfeParaImpressao).
    public class DanfeParaImpressao
    {
        public long BatchId { get; set; }

        public int CompanyId { get; set; }

        public Process Processo { get; set; }

        public string CaminhoArquivo { get; set; }

        public DateTime DataEnfileiramento { get; set; }

        public string Serie { get; set; }

        public int ModeloDocumento { get; set; }

        public string NomeImpressora { get; set; }

        public short Copias { get; set; }

        public bool Agrupar { get; set; }

        public PrioridadeImpressaoEnum Prioridade { get; set; }

        public bool ImpressoraPdf { get; set; }

        public string CaminhoImpressoraPdf { get; set; }

        public Guid IdTrabalhoImpressao { get; set; }
    }
}
