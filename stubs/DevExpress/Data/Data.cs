// Small stand-in for DevExpress (DevExpress.Data): summary, sort and mask-manager types.
namespace DevExpress.Data
{
    public enum SummaryItemType { None, Count }

    public enum ColumnSortOrder { None, Ascending }

    public enum UnboundColumnType { Bound, Boolean, Object }
}

namespace DevExpress.Data.Mask
{
    public class NumericMaskManager
    {
    }

    public class RegExpMaskManager
    {
    }
}
