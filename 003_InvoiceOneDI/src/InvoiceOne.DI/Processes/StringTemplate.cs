using System.Collections.Generic;
using System.Text;

namespace InvoiceOne.DI.Processes
{
    // A text of an e-mail template with {Campo} marks, filled with the values of the note (ServicoDeEmailDaNfe).
    public class StringTemplate
    {
        private readonly Dictionary<string, string> _campos;
        private readonly string _texto;

        public StringTemplate(Dictionary<string, string> campos, string texto)
        {
            _campos = campos ?? new Dictionary<string, string>();
            _texto = texto ?? string.Empty;
        }

        public string GetString()
        {
            var resultado = new StringBuilder(_texto);
            foreach (var campo in _campos)
            {
                resultado.Replace("{" + campo.Key + "}", campo.Value ?? string.Empty);
            }

            return resultado.ToString();
        }
    }
}
