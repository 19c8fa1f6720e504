/*
 * Reflection helpers that turn the differences between two objects of the same type into
 * LogDoCadastro entries, one per changed public property. PropriedadePublicaDiferente picks
 * properties through GetUnderlyingType and IsSimpleType, reads each value from both objects and
 * keeps the pairs that are not equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Log
{
    public static class Extensoes
    {
        /// <summary>
        /// self holds the new values and to the old ones; e.g. self.Tabela = 3 and to.Tabela = 5
        /// give one entry with Campo "Tabela", ValorAntigo "5" and ValorNovo "3". Null on either
        /// side returns an empty list.
        /// </summary>
        public static List<LogDoCadastro> PropriedadePublicaDiferente<T>(this T self, T to, params string[] ignorar) where T : class
        {
            if (self == null || to == null) return new List<LogDoCadastro>();

            // Properties come from the compile-time T while Classe uses self.GetType(), so a
            // derived object passed as its base type is compared only on base properties but
            // logged under the derived name.
            var type = typeof(T);
            var ignoreList = new List<string>(ignorar);

            // Boxed values are never the same reference unless both are null, so the != test only
            // drops null-null pairs; Equals then decides, and a null self with a non-null to is
            // kept. Indexers are skipped because GetValue is called with no index.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(pi => !ignoreList.Contains(pi.Name)
                             && pi.GetUnderlyingType().IsSimpleType()
                             && pi.GetIndexParameters().Length == 0)
                .Select(pi => new {pi, selfValue = type.GetProperty(pi.Name)?.GetValue(self, null)})
                .Select(a => new {a, toValue = type.GetProperty(a.pi.Name)?.GetValue(to, null)})
                .Where(a => a.a.selfValue != a.toValue && (a.a.selfValue == null || !a.a.selfValue.Equals(a.toValue)))
                .Select(a => new LogDoCadastro()
                {
                    Classe = self.GetType().Name,
                    Campo = a.a.pi.Name,
                    ValorAntigo = a.toValue?.ToString(),
                    ValorNovo = a.a.selfValue?.ToString()
                })
                .ToList();
        }

        /// <summary>
        /// Value types, including enums and Nullable&lt;T&gt;, and string count as simple; a
        /// class-typed property such as a List&lt;T&gt; does not, so collections are never
        /// compared.
        /// </summary>
        public static bool IsSimpleType(
            this Type type)
        {
            return
                type.IsValueType ||
                type.IsPrimitive ||
                new[]
                {
                typeof(string),
                typeof(decimal),
                typeof(DateTime),
                typeof(DateTimeOffset),
                typeof(TimeSpan),
                typeof(Guid)
                }.Contains(type) ||
                Convert.GetTypeCode(type) != TypeCode.Object;
        }

        /// <summary>
        /// Maps a member to the type it carries; constructors, nested types and any other member
        /// kind throw ArgumentException.
        /// </summary>
        public static Type GetUnderlyingType(this MemberInfo member)
        {
            switch (member.MemberType)
            {
                case MemberTypes.Event:
                    return ((EventInfo)member).EventHandlerType;
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType;
                case MemberTypes.Method:
                    return ((MethodInfo)member).ReturnType;
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType;
                default:
                    throw new ArgumentException
                    (
                        "Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo"
                    );
            }
        }
    }
}
