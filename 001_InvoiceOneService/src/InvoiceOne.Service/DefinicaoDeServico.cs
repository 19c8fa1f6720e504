using System;

namespace InvoiceOne.Service
{
    /// <summary>
    /// One Windows service of InvoiceOne.Service.exe: its SC name, the class that runs it and the command that picks it.
    /// </summary>
    public class DefinicaoDeServico
    {
        public enum StatusServico
        {
            Parado,
            Executando
        }

        public DefinicaoDeServico()
        {
        }

        public DefinicaoDeServico(string nome, string descricao, StatusServico status, TimeSpan intervalo)
        {
            NomeDoServico = nome;
            NomeDeExibicao = descricao;
            Status = status;
            Intervalo = intervalo;
        }

        /// <summary>Name of the service in the service control manager (sc create NAME).</summary>
        public string NomeDoServico { get; set; }

        public Type ClasseDoServico { get; set; }

        /// <summary>Command line argument that runs this service (--send1_nfe, ...).</summary>
        public string Commando { get; set; }

        /// <summary>Display name; the part between [ ] names its tab in the admin screen and ends its log file name.</summary>
        public string NomeDeExibicao { get; set; }

        public string NomeDeUsuario { get; set; }

        /// <summary>Service this one depends on (sc create ... depend=).</summary>
        public string ServicoDependencia { get; set; }

        /// <summary>One of the authorization queue services (shown on the "Autorização" tab).</summary>
        public bool ServicoDeAutorizacao { get; set; }

        /// <summary>Keeps running when the database can't be reached (the monitor).</summary>
        public bool NaoPararParaBancoDeDados { get; set; }

        public StatusServico Status { get; set; }

        /// <summary>Wait between two passes when the service has no parameters of its own.</summary>
        public TimeSpan? Intervalo { get; set; }

        public DateTime UltimaExecucao { get; set; }
    }
}
