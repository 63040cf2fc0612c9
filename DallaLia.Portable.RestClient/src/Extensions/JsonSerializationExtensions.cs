/*
 * Turns objects into JSON text and back with Newtonsoft.Json. Deserialization first looks up the
 * requested type in a lazily built map of string parsers and falls back to JsonConvert when the
 * type has no entry. Both DeserializeJsonTo overloads follow the same steps and differ only in how
 * they hand back the result.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLia.Portable.RestClient.Extensions
{
    public static class JsonSerializationExtensions
    {
        /// <summary>
        /// Built on the first deserialization call and reused by every later call.
        /// </summary>
        private static IDictionary<Type, Delegate> JsonDeserializationFuncs;

        /// <summary>
        /// Each entry takes the raw text and returns the parsed value, with the delegate type
        /// matching the map key.
        /// </summary>
        private static IDictionary<Type, Delegate> NewJsonDeserializationFuncsMap()
        {
            var parsers = new Dictionary<Type, Delegate>();
            parsers.Add(typeof(string), 
                          new Func<string, string>((serializedData) => serializedData));
            parsers.Add(typeof(bool), 
                          new Func<string, bool>(bool.Parse));
            parsers.Add(typeof(short), 
                          new Func<string, short>(short.Parse));
            parsers.Add(typeof(int), 
                          new Func<string, int>(int.Parse));
            parsers.Add(typeof(long), 
                          new Func<string, long>(long.Parse));
            parsers.Add(typeof(float), 
                          new Func<string, float>(float.Parse));
            parsers.Add(typeof(double), 
                          new Func<string, double>(double.Parse));

            return parsers;
        }

        public static string SerializeToJson<T>(this T target) where T : class
        {
            return JsonConvert.SerializeObject(target);
        }

        public static T DeserializeJsonTo<T>(this string serializedData) where T : class
        {
            // Null or empty text yields null without touching the parser map or JsonConvert.
            if (string.IsNullOrEmpty(serializedData)) { return null; }
            if (JsonDeserializationFuncs == null)
            {
                JsonDeserializationFuncs = NewJsonDeserializationFuncsMap();
            }

            var type = typeof(T);
            if (JsonDeserializationFuncs.ContainsKey(type))
            {
                // For T string the text comes back as-is and is not parsed as JSON. For example, a
                // body of "abc", quotes included, keeps its quotes.
                return JsonDeserializationFuncs[type].DynamicInvoke(serializedData) as T;
            }

            // Every type without a map entry is deserialized by JsonConvert, which throws on text
            // that isn't valid JSON for T.
            return JsonConvert.DeserializeObject<T>(serializedData);
        }

        public static void DeserializeJsonTo<T>(this string serializedData, out T target) where T : class
        {
            if (string.IsNullOrEmpty(serializedData))
            {
                target = null;
                return;
            }

            if (JsonDeserializationFuncs == null)
            {
                JsonDeserializationFuncs = NewJsonDeserializationFuncsMap();
            }

            var type = typeof(T);
            if (JsonDeserializationFuncs.ContainsKey(type))
            {
                target = JsonDeserializationFuncs[type].DynamicInvoke(serializedData) as T;
            }
            else
            {
                target = JsonConvert.DeserializeObject<T>(serializedData);
            }
        }
    }
}
