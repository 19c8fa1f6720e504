using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nampula.DI
{
    /// <summary>
    /// Base de tabelas e stored procedures: um nome dentro de um banco e os membros TableAdapterField
    /// que as classes derivadas declaram (achados por reflexão, classe base primeiro, na ordem de declaração).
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

        /// <summary>Banco (schema no HANA) que contém o objeto; vazio é o da própria conexão.</summary>
        public string DBName { get; set; }

        public TableAdapterFieldCollection Collumns { get; protected set; }

        /// <summary>Alias dado pela TableQuery em que o objeto está (T0, T1, ...).</summary>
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
