/*
 * Reads and writes enum members by their XmlEnum text, falling back to member names. ParseEnumItem
 * and ParseEnum turn raw values into members through TentarObterItem. On a miss they throw an
 * ArgumentException that names the field and, when given, the table column. ParseEnumToString and
 * ParseEnumTo go the other way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace TaxOne.Tipos
{
    // Enums dos leiautes fiscais (classes do xsd): cada item leva o seu texto XML em [XmlEnum] ("35" -> Item35).
    public static class EnumExtention
    {
        // O item do enum cujo texto XML (ou nome) é o valor; senão um erro claro que nomeia o campo e de onde ele vem.
        public static T ParseEnumItem<T>(this object value, string campo = null, string tableName = null, string fieldName = null) where T : struct
        {
            T item;
            // Any value is read as trimmed invariant text, so the number 35 and the string " 35 "
            // look up the same member; null or blank text never matches.
            var texto = Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim();
            if (TentarObterItem(texto, out item))
            {
                return item;
            }

            throw new ArgumentException(MensagemDeValorInvalido<T>(texto, campo, tableName, fieldName));
        }

        public static T ParseEnum<T>(this string value, string campo = null, string tableName = null, string fieldName = null) where T : struct
        {
            return ParseEnumItem<T>(value, campo, tableName, fieldName);
        }

        public static string ParseEnumToString(this Enum value)
        {
            if (value == null)
            {
                return null;
            }

            // A value with no member of its own, such as an undefined number, yields no field, and
            // its ToString text is returned.
            var membro = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            var xmlEnum = membro?.GetCustomAttribute<XmlEnumAttribute>();
            return xmlEnum?.Name ?? value.ToString();
        }

        // O texto do [Description] do membro, ou o seu nome quando não tem.
        public static string GetDescription(this Enum value)
        {
            if (value == null)
            {
                return null;
            }

            var membro = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            var descricao = membro?.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();
            return descricao?.Description ?? value.ToString();
        }

        public static T ParseEnumTo<T>(this Enum value)
        {
            // The XML text is converted with To<T>, so a member with XmlEnum "35" gives 35 as int
            // or "35" as string.
            return value.ParseEnumToString().To<T>();
        }

        private static bool TentarObterItem<T>(string texto, out T item) where T : struct
        {
            item = default(T);
            if (string.IsNullOrEmpty(texto))
            {
                return false;
            }

            // Members are tried in the order GetFields returns them, against the XmlEnum text, the
            // exact name, and "Item" plus the text. The first member matching any of these wins.
            foreach (var membro in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var xmlEnum = membro.GetCustomAttribute<XmlEnumAttribute>();
                if ((xmlEnum != null && xmlEnum.Name == texto) || membro.Name == texto || membro.Name == "Item" + texto)
                {
                    item = (T)membro.GetValue(null);
                    return true;
                }
            }

            // Only the member name is compared case-insensitively here; XmlEnum texts must match
            // exactly.
            var porNome = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => string.Equals(m.Name, texto, StringComparison.OrdinalIgnoreCase));
            if (porNome != null)
            {
                item = (T)porNome.GetValue(null);
                return true;
            }

            return false;
        }

        private static string MensagemDeValorInvalido<T>(string texto, string campo, string tableName, string fieldName)
        {
            // Without campo, the type name fills both places in the message.
            var mensagem = string.Format("Valor [{0}] inválido para o campo [{1}] ({2}).", texto, campo ?? typeof(T).Name, typeof(T).Name);
            if (!string.IsNullOrEmpty(tableName) || !string.IsNullOrEmpty(fieldName))
            {
                mensagem += string.Format(" Verifique o valor da coluna [{0}] da tabela [{1}].", fieldName, tableName);
            }

            return mensagem;
        }
    }
}
