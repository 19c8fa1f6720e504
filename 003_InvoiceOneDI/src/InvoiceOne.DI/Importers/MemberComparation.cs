/*
 * Compares two objects property by property and returns the differing readable public properties,
 * keyed by name, with both values.
 */
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Importers
{
    public class MemberComparation
    {
        public Dictionary<string, System.Tuple<object, object>> Compare<T>(T object1, T object2)
        {
            //Get the type of the object
            var type = typeof(T);

            var properties = type.GetProperties().Where(pi => pi.CanRead);
            var differences = new Dictionary<string, System.Tuple<object, object>>();

            // collect the properties that are not equal in both objects
            foreach (var pi in properties)
            {
                var object1Value = pi.GetValue(object1, null);
                var object2Value = pi.GetValue(object2, null);
                // Static Equals treats two nulls as equal and compares boxed values by value, so
                // Id 5 against 5 adds nothing, while 5 against 7 stores (5, 7) under Id.
                if (!Equals(object1Value, object2Value))
                    differences[pi.Name] = new System.Tuple<object, object>(object1Value, object2Value);
            }

            return differences;
        }
    }
}
