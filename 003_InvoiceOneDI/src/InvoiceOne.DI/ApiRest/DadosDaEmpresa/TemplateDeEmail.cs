using System;

namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
    public class TemplateDeEmail
    {
        /// <summary>
        /// Retorna True se o email personalizado foi definido pelo cliente
        /// </summary>
        public bool Customizado { get; set; }
        /// <summary>
        /// Nome do template somente a extensão, ex: terceiro.html
        /// </summary>
        public string NomeDoArquivo { get; set; }
        /// <summary>
        /// Decrição do template
        /// </summary>
        public string Descricao { get; set; }
        /// <summary>
        /// Assunto do email a ser enviado
        /// </summary>
        public string Assunto { get; set; }
        /// <summary>
        /// Mensagem que será exibida no corpo do html
        /// </summary>
        public string Mensagem { get; set; }
        /// <summary>
        /// Data da ultima alteração realizada no template
        /// </summary>
        public DateTime UltimaAlteracao { get; set; }
        /// <summary>
        /// Usuario que realizou a ultima alteração no template.
        /// </summary>
        public string Usuario { get;  set; }

        /// <summary>
        /// Id do template
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Tipo do titulo
        /// </summary>
        public string Tipo { get; set; }

        public string Base64 { get; set; }
    }
}
