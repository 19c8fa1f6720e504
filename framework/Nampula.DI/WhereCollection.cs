using System.Collections.Generic;

namespace Nampula.DI
{
    /// <summary>Conditions written together in parentheses; Relation joins the group to the conditions before it.</summary>
    public class WhereCollection : List<QueryParam>
    {
        public WhereCollection()
        { }

        public WhereCollection(params QueryParam[] pParams) : base(pParams)
        { }

        public eRelationship Relation { get; set; }
    }
}
