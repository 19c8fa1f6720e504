using System.Globalization;
using System.Resources;

namespace InvoiceOne.UI.Language
{
    /// <summary>Translates the texts of a screen by its resource set (Strings.resx); a key with no text is shown as is.</summary>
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
