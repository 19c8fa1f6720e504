/*
 * Describes one joined TableQuery, the WhereCollection linking it, and the join kind.
 */
namespace Nampula.DI
{
    public class Join
    {
        public Join(TableQuery pQuery, WhereCollection pWhere)
        {
            Query = pQuery;
            Where = pWhere;
        }

        public TableQuery Query { get; set; }
        public WhereCollection Where { get; set; }
        /// <summary>
        /// Inner unless set, as the first enum member.
        /// </summary>
        public eJoinRelationShip RelationShip { get; set; }
    }
}
