using System.Collections.Generic;
using System.Text;

namespace InvoiceOne.DI.Processes
{
    // Um texto de modelo de e-mail com marcas {Campo}, preenchido com os valores da nota (ServicoDeEmailDaNfe).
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
