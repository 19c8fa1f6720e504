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
            // 7,5 pt: o Mono não desenha o texto quando ele não cabe nos 21 pixels de altura dos botões do SAP
            Font = new Font("Tahoma", 7.5F);
            Size = new Size(75, 21);
            // o Mono (TextBoxControl) não desenha a linha de texto que não cabe inteira na área do botão, como nos
            // botões de 19 pixels das telas: sem essa opção o texto é desenhado centrado, mesmo que passe da área
            var formato = typeof(ButtonBase).GetField("text_format_flags", BindingFlags.Instance | BindingFlags.NonPublic);
            formato?.SetValue(this, (TextFormatFlags)formato.GetValue(this) & ~TextFormatFlags.TextBoxControl);
        }

        /// <summary>Quando false o botão não recebe o foco ao ser clicado (como os botões do SAP).</summary>
        public bool WantFocus
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        public SupportTextSource SupportTextSource { get; } = new SupportTextSource();
    }

    /// <summary>O botão pequeno ao lado de um campo que abre uma lista de escolha.</summary>
    public class ChooseButton : Button
    {
    }

    /// <summary>A seta laranja ao lado de um campo que abre o objeto do SAP ligado.</summary>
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
