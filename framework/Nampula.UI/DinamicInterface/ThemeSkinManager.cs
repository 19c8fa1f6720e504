using System.Drawing;

namespace Nampula.UI.DinamicInterface
{
    /// <summary>Names of the SAP Business One 10 (PL1 and above) colour schemes.</summary>
    public static class SAP10PL1AboveSkin
    {
        public const string FIORI_STYLE = "FIORI_STYLE";
    }

    /// <summary>The colour scheme the windows use (SAP's Fiori-like one by default).</summary>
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
