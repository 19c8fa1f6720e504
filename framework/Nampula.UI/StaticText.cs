using System.Drawing;
using System.Windows.Forms;

namespace Nampula.UI
{
    public class StaticText : Label
    {
        public StaticText()
        {
            Font = new Font("Tahoma", 8.25F);
            AutoSize = false;
        }

        /// <summary>O campo ao qual este rótulo pertence (o "ligado a" do SAP): um clique no rótulo o foca.</summary>
        public Control LinkedTo { get; set; }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            LinkedTo?.Focus();
        }
    }

    public class PictureBox : DevExpress.XtraEditors.PictureEdit
    {
    }
}
