using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Nampula.UI
{
    public class SupportTextSource
    {
        public TextModificationPopulationModeEnum PopulationMode { get; set; }
        public bool AllowPrePopulate { get; set; }
        public int KeyDataColumnIndex { get; set; }
        public string KeyDataSourceFormID { get; set; }
        public string KeyDataSourceFormUniqueID { get; set; }
    }

    public class Button : DevExpress.XtraEditors.SimpleButton
    {
        public Button()
        {
            // 7.5 pt: Mono draws no caption when the text does not fit the 21-pixel height SAP's buttons have
            Font = new Font("Tahoma", 7.5F);
            Size = new Size(75, 21);
            // o Mono (TextBoxControl) não desenha a linha de texto que não cabe inteira na área do botão, como nos
            // botões de 19 pixels das telas: sem essa opção o texto é desenhado centrado, mesmo que passe da área
            var formato = typeof(ButtonBase).GetField("text_format_flags", BindingFlags.Instance | BindingFlags.NonPublic);
            formato?.SetValue(this, (TextFormatFlags)formato.GetValue(this) & ~TextFormatFlags.TextBoxControl);
        }

        /// <summary>When false the button does not take the focus when clicked (like SAP's buttons).</summary>
        public bool WantFocus
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        public SupportTextSource SupportTextSource { get; } = new SupportTextSource();
    }

    /// <summary>The small button beside a field that opens a choose-from-list.</summary>
    public class ChooseButton : Button
    {
    }

    /// <summary>The orange arrow beside a field that opens the linked SAP object.</summary>
    public class LinkedButton : Button
    {
        public LinkedButton()
        {
            Size = new Size(18, 18);
            Text = "→";
        }

        public Control LinkedTo { get; set; }

        public BoLinkedObject LinkedObjectType { get; set; }
    }
}
