using System.Drawing;

namespace Nampula.UI
{
    /// <summary>A grade das telas Nampula (um GridControl do DevExpress com uma GridView).</summary>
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

        /// <summary>Quando false a grade mantém a linha focada quando seus dados são atualizados.</summary>
        public bool DontSavePosition { get; set; }
    }

    public class SpliContainer : DevExpress.XtraEditors.SplitContainerControl
    {
    }

    public class TabControl : DevExpress.XtraTab.XtraTabControl
    {
    }
}
