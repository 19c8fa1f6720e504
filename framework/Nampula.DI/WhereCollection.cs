using System.Collections.Generic;

namespace Nampula.DI
{
    /// <summary>Condições escritas juntas entre parênteses; Relation junta o grupo às condições anteriores.</summary>
    public class WhereCollection : List<QueryParam>
    {
        public WhereCollection()
        { }

        public WhereCollection(params QueryParam[] pParams) : base(pParams)
        { }

        public eRelationship Relation { get; set; }
    }
}
