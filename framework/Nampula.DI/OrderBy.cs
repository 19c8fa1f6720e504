/*
 * Pairs a query column with a sort direction, ascending by default.
 */
namespace Nampula.DI
{
    public class OrderBy
    {
        public OrderBy(QueryParam pField, eOrder pOrder = eOrder.Asc)
        {
            Field = pField;
            Order = pOrder;
        }

        public QueryParam Field { get; set; }
        public eOrder Order { get; set; }
    }
}
