using System.Globalization;
using System.Resources;

namespace InvoiceOne.UI.Language
{
    /// <summary>Traduz os textos de uma tela pelo seu conjunto de recursos (Strings.resx); uma chave sem texto é mostrada como está.</summary>
    public class Tradutor
    {
        private readonly ResourceManager _recursos;

        public Tradutor(ResourceManager recursos)
        {
            _recursos = recursos;
        }

        public string T(string chave)
        {
            if (string.IsNullOrEmpty(chave) || _recursos == null)
                return chave;
            try
            {
                return _recursos.GetString(chave, CultureInfo.InvariantCulture) ?? chave;
            }
            catch (MissingManifestResourceException)
            {
                return chave;
            }
        }
    }
}
