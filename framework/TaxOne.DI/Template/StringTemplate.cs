using System.Collections.Generic;

namespace TaxOne.DI.Template
{
    // um texto escrito pelo usuário com campos entre chaves ({CardName}) preenchidos com os valores informados
    public class StringTemplate
    {
        private readonly Dictionary<string, string> m_Campos;
        private readonly string m_Texto;

        public StringTemplate(Dictionary<string, string> pCampos, string pTexto)
        {
            m_Campos = pCampos ?? new Dictionary<string, string>();
            m_Texto = pTexto ?? string.Empty;
        }

        public string GetString()
        {
            var texto = m_Texto;
            foreach (var campo in m_Campos)
                texto = texto.Replace("{" + campo.Key + "}", campo.Value ?? string.Empty);
            return texto;
        }
    }
}
