/*
 * A type description provider that makes data binding see each TableAdapter's Collumns as
 * properties named after the fields, typed from their DbType through TypeOf. Register adds it
 * once, chained to the provider already in place for TableAdapter. GetTypeDescriptor wraps the
 * parent's descriptor in Descriptor, which puts one FieldDescriptor per field ahead of the
 * remaining ordinary properties. FieldDescriptor reads and writes the field values by name on
 * whatever object binding passes in.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Nampula.DI;

namespace Nampula.UI.Helpers.Extentions
{
    /// <summary>
    /// Deixa as grades e ligações verem os campos de um TableAdapter (suas Collumns) como propriedades com o nome dos campos,
    /// para que uma lista de objetos de tabela mostre (e edite) as colunas nomeadas por FieldsName.
    /// </summary>
    public class TableAdapterTypeDescriptor : TypeDescriptionProvider
    {
        /// <summary>
        /// Set by the first Register call so that the provider is added only once.
        /// </summary>
        private static bool s_registered;

        private TableAdapterTypeDescriptor(TypeDescriptionProvider pParent)
            : base(pParent)
        {
        }

        public static void Register()
        {
            if (s_registered) return;
            s_registered = true;
            // The provider already in place for TableAdapter becomes the parent, so ordinary
            // properties, attributes and events still come from it.
            TypeDescriptor.AddProvider(new TableAdapterTypeDescriptor(TypeDescriptor.GetProvider(typeof(TableAdapter))), typeof(TableAdapter));
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type pType, object pInstance)
        {
            // pInstance may be null when binding asks about the type alone; Descriptor then builds
            // its own sample.
            return new Descriptor(base.GetTypeDescriptor(pType, pInstance), pType, pInstance as TableAdapter);
        }

        /// <summary>
        /// Maps a field's DbType to the CLR type used for grid and data table columns; any type not
        /// listed, such as DbType.String or DbType.Single, maps to string.
        /// </summary>
        internal static Type TypeOf(DbType pType)
        {
            switch (pType)
            {
                case DbType.Int16: return typeof(short);
                case DbType.Int32: return typeof(int);
                case DbType.Int64: return typeof(long);
                case DbType.Decimal:
                case DbType.Currency: return typeof(decimal);
                case DbType.Double: return typeof(double);
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2: return typeof(DateTime);
                case DbType.Boolean: return typeof(bool);
                default: return typeof(string);
            }
        }

        private class Descriptor : CustomTypeDescriptor
        {
            private readonly Type _type;
            private readonly TableAdapter _instance;

            public Descriptor(ICustomTypeDescriptor pParent, Type pType, TableAdapter pInstance)
                : base(pParent)
            {
                _type = pType;
                _instance = pInstance;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] pAttributes)
            {
                // These are the parent descriptor's properties, which are kept after the field
                // properties except for those replaced or hidden below.
                var baseProps = base.GetProperties(pAttributes).Cast<PropertyDescriptor>().ToList();
                var sample = _instance;
                // With no instance, a sample is made through the parameterless constructor to
                // learn the field list; if the constructor throws, the sample stays null.
                if (sample == null && !_type.IsAbstract && _type.GetConstructor(Type.EmptyTypes) != null)
                {
                    try
                    {
                        sample = (TableAdapter)Activator.CreateInstance(_type);
                    }
                    catch (Exception)
                    {
                        sample = null;
                    }
                }
                // When there is no sample or it has no Collumns, the ordinary properties are
                // returned unchanged.
                if (sample?.Collumns == null) return new PropertyDescriptorCollection(baseProps.ToArray());
                var fields = sample.Collumns.Select(f => (PropertyDescriptor)new FieldDescriptor(_type, f.Name, TypeOf(f.DbType))).ToList();
                var names = fields.Select(f => f.Name).ToList();
                // An ordinary property is dropped when a field has the same name ignoring case, or
                // when it is one of the three excluded collection properties. Example: fields Code
                // and Name plus a CLR property named code give Code and Name, followed by the
                // other CLR properties.
                var rest = baseProps.Where(p => !names.Contains(p.Name, StringComparer.OrdinalIgnoreCase)
                    && p.Name != "Collumns" && p.Name != "KeyFields" && p.Name != "InicialValues");
                return new PropertyDescriptorCollection(fields.Concat(rest).ToArray());
            }
        }

        /// <summary>
        /// A property over one named field; its value lives in the component's Collumns rather than
        /// in a CLR member, and it always reports itself writable.
        /// </summary>
        private class FieldDescriptor : PropertyDescriptor
        {
            private readonly Type _component;
            private readonly Type _type;

            public FieldDescriptor(Type pComponent, string pName, Type pType)
                : base(pName, null)
            {
                _component = pComponent;
                _type = pType;
            }

            public override Type ComponentType { get { return _component; } }
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return _type; } }

            public override bool CanResetValue(object pComponent)
            {
                return false;
            }

            public override void ResetValue(object pComponent)
            {
            }

            public override bool ShouldSerializeValue(object pComponent)
            {
                return false;
            }

            public override object GetValue(object pComponent)
            {
                // The field is looked up by exact, case-sensitive name on each call; a missing
                // field, or a null or DBNull value, reads as null.
                var field = ((TableAdapter)pComponent).Collumns.FirstOrDefault(f => f.Name == Name);
                var value = field?.Value;
                if (value == null || value is DBNull) return null;
                if (_type.IsInstanceOfType(value)) return value;
                try
                {
                    // Booleans go through the field's GetBool and other types through
                    // Convert.ChangeType. A string 12 on an Int32 field returns the int 12, while
                    // a value that fails to convert, such as abc, is returned unconverted.
                    if (_type == typeof(bool)) return field.GetBool();
                    return Convert.ChangeType(value, _type);
                }
                catch (Exception)
                {
                    return value;
                }
            }

            public override void SetValue(object pComponent, object pValue)
            {
                var field = ((TableAdapter)pComponent).Collumns.FirstOrDefault(f => f.Name == Name);
                // The value is stored as given, without conversion to the property type; an
                // unknown field is skipped, but ValueChanged is still raised.
                if (field != null) field.Value = pValue;
                OnValueChanged(pComponent, EventArgs.Empty);
            }
        }
    }
}
