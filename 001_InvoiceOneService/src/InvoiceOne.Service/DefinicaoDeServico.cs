using System;

namespace InvoiceOne.Service
{
    /// <summary>
    /// Um serviço do Windows do InvoiceOne.Service.exe: seu nome no SC, a classe que o executa e o comando que o escolhe.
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

        /// <summary>Nome do serviço no gerenciador de serviços (sc create NOME).</summary>
        public string NomeDoServico { get; set; }

        public Type ClasseDoServico { get; set; }

        /// <summary>Argumento da linha de comando que executa este serviço (--send1_nfe, ...).</summary>
        public string Commando { get; set; }

        /// <summary>Nome de exibição; o trecho entre [ ] dá nome à sua aba na tela de administração e termina o nome do seu arquivo de log.</summary>
        public string NomeDeExibicao { get; set; }

        public string NomeDeUsuario { get; set; }

        /// <summary>Serviço do qual este depende (sc create ... depend=).</summary>
        public string ServicoDependencia { get; set; }

        /// <summary>Um dos serviços das filas de autorização (mostrado na aba "Autorização").</summary>
        public bool ServicoDeAutorizacao { get; set; }

        /// <summary>Continua executando quando o banco não responde (o monitor).</summary>
        public bool NaoPararParaBancoDeDados { get; set; }

        public StatusServico Status { get; set; }

        /// <summary>Espera entre duas execuções quando o serviço não tem parâmetros próprios.</summary>
        public TimeSpan? Intervalo { get; set; }

        public DateTime UltimaExecucao { get; set; }
    }
}
