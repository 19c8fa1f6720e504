using System.Drawing;

namespace Nampula.UI.DinamicInterface
{
    /// <summary>Nomes dos esquemas de cores do SAP Business One 10 (PL1 em diante).</summary>
    public static class SAP10PL1AboveSkin
    {
        public const string FIORI_STYLE = "FIORI_STYLE";
    }

    /// <summary>O esquema de cores que as janelas usam (o do SAP parecido com o Fiori por padrão).</summary>
    public class ThemeSkinManager
    {
        public static ThemeSkinManager Instance { get; } = new ThemeSkinManager();

        public string CurrentSchema { get; private set; } = SAP10PL1AboveSkin.FIORI_STYLE;

        public Color FormBackColor
        {
            get { return Color.FromArgb(247, 247, 247); }
        }

        public void SetCurrentSchema(string pSchema)
        {
            CurrentSchema = pSchema;
        }
    }
}
