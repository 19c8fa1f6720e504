using System.Drawing;

namespace Nampula.UI
{
    /// <summary>The grid of Nampula forms (a DevExpress GridControl with a GridView).</summary>
    public class DataGrid : DevExpress.XtraGrid.GridControl
    {
        static DataGrid()
        {
            Helpers.Extentions.TableAdapterTypeDescriptor.Register();
        }

        public DataGrid()
        {
            Font = new Font("Tahoma", 7.25F);
        }

        /// <summary>When false the grid keeps the focused row when its data is refreshed.</summary>
        public bool DontSavePosition { get; set; }
    }

    public class SpliContainer : DevExpress.XtraEditors.SplitContainerControl
    {
    }

    public class TabControl : DevExpress.XtraTab.XtraTabControl
    {
    }
}
