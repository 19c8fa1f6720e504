using System;
using InvoiceOne.DI.Impressao.Impressora;
using InvoiceOne.DI.Processes;

// Os chamadores nomeiam este namespace: AuxiliarDeImpressao e ServicoDeImpressora (aqui) o importam, e o serviço
// de impressão do InvoiceOne.Service o referencia como Impressao.DanfeParaImpressao a partir de InvoiceOne.Service.Servicos.
namespace InvoiceOne.Service.Servicos.Impressao
{
    // Um PDF de DANFE aguardando na fila de impressão, com as impressoras da sua empresa, série e modelo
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
