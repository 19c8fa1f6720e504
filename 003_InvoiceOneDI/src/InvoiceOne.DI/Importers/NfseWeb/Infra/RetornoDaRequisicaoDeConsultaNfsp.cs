/*
 * Query result holding ServicosPrestados entries, each with a name, number, key and XML text, plus
 * an error flag and error text.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers.NfseWeb.Infra
{
    public class RetornoDaRequisicaoDeConsultaNfsp
    {
        /// <summary>
        /// Starts with an empty list, empty error text and no error, so callers can add entries and
        /// append errors without null checks.
        /// </summary>
        public RetornoDaRequisicaoDeConsultaNfsp()
        {
            NotasFiscais = new List<ServicosPrestados>();
            Erros = string.Empty;
            Erro = false;
        }

        public List<ServicosPrestados> NotasFiscais { get; set; }
        public bool Erro { get; set; }
        public string Erros { get; set; }
    }

    public class ServicosPrestados
    {
        public string Nome { get; set; }
        public string Numero { get; set; }
        public string Chave { get; set; }
        public string Xml { get; set; }
    }
}
