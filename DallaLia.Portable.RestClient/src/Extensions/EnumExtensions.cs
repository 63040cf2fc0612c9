/*
 * Converts enum values to and from their integer value and parses strings into enum values.
 */
using System;

namespace DallaLia.Portable.RestClient.Extensions
{
    public static class EnumExtensions
    {
        public static int ToInt(this Enum source)
        {
            return Convert.ToInt32(source);
        }

        public static T ToEnum<T>(this int source) where T: struct
        {
            return source.ToString().ToEnum<T>();
        }

        public static T ToEnum<T>(this string source) where T: struct
        {
            // Parsing ignores case, and any string that fails to parse yields default(T), the
            // enum's zero value, rather than throwing.
            return Enum.TryParse(source, true, out T result) ? result : default(T);
        }
    }
}
