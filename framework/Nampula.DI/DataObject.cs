using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nampula.DI
{
    /// <summary>
    /// Base of tables and stored procedures: a name inside a database and the TableAdapterField members
    /// the derived classes declare (found by reflection, base class first, in declaration order).
    /// </summary>
    public abstract class DataObject
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_fieldsByType = new ConcurrentDictionary<Type, FieldInfo[]>();

        protected DataObject(string pName)
        {
            Name = pName;
            Collumns = new TableAdapterFieldCollection();
            foreach (var info in GetFieldInfos(GetType()))
            {
                if (info.GetValue(this) is TableAdapterField field)
                {
                    field.Owner = this;
                    Collumns.Add(field);
                }
            }
        }

        public string Name { get; protected set; }

        /// <summary>Database (schema on HANA) that holds the object; empty means the connection's own.</summary>
        public string DBName { get; set; }

        public TableAdapterFieldCollection Collumns { get; protected set; }

        /// <summary>Alias given by the TableQuery the object is in (T0, T1, ...).</summary>
        internal string QueryAlias { get; set; }

        internal virtual void OnFieldChanged()
        { }

        static FieldInfo[] GetFieldInfos(Type pType)
        {
            return s_fieldsByType.GetOrAdd(pType, t =>
            {
                var chain = new List<Type>();
                for (var c = t; c != null && c != typeof(object); c = c.BaseType)
                    chain.Insert(0, c);
                return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken))
                    .Where(f => typeof(TableAdapterField).IsAssignableFrom(f.FieldType))
                    .ToArray();
            });
        }
    }
}
