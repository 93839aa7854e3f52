// Part of the stand-in for the maker's query helpers (shared database library): converts database values to the types rows map to.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Oblatix.ManicTime.Shared.Database
{
    public static class DbValueConverter
    {
        public static bool IsValue(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(byte[]);
        }

        // NULL gives the type's default; text is parsed ("1"/"true" for bool, "a,b" for arrays, JSON for other classes).
        public static object Convert(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            var culture = CultureInfo.InvariantCulture;
            var text = value as string;
            if (type == typeof(string))
            {
                return value is DateTime date ? date.ToString("o", culture) : System.Convert.ToString(value, culture);
            }

            if (type.IsEnum)
            {
                return text != null ? Enum.Parse(type, text, true) : Enum.ToObject(type, value);
            }

            if (type == typeof(bool))
            {
                return text != null ? text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToInt64(value, culture) != 0;
            }

            if (type == typeof(DateTimeOffset))
            {
                return text != null ? DateTimeOffset.Parse(text, culture) : new DateTimeOffset(System.Convert.ToDateTime(value, culture));
            }

            if (type == typeof(char))
            {
                return text != null ? text[0] : System.Convert.ToChar(value, culture);
            }

            if (type.IsArray && type != typeof(byte[]))
            {
                var items = text != null ? text.Split(',').Select(i => (object)i.Trim()).ToArray() : new[] { value };
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (var i = 0; i < items.Length; i++)
                {
                    array.SetValue(Convert(items[i], type.GetElementType()), i);
                }

                return array;
            }

            if (text != null && !IsValue(type) && !typeof(IEnumerable).IsAssignableFrom(type))
            {
                return JsonConvert.DeserializeObject(text, type);
            }

            return System.Convert.ChangeType(value, type, culture);
        }
    }
}
