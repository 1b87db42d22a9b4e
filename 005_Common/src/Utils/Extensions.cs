using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;

namespace Common.Utils
{
    /// <summary>
    /// Small conversions shared by the app, the tasks and the common library.
    /// </summary>
    public static class Extensions
    {
        private const string DefaultKeyValueSeparator = "=";
        private const string DefaultPairSeparator = "|";

        /// <summary>
        /// Reads a Bluetooth address written in hex, with or without ':' between the bytes, e.g.
        /// "00:1A:7D:DA:71:13" or "001a7dda7113". Gives 0 when the text is no such address.
        /// </summary>
        public static ulong ToUlongFromBtAddress(this string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return 0;
            }

            ulong result;
            string hex = address.Trim().Replace(":", string.Empty);
            if (!ulong.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result))
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Writes a Bluetooth address as six hex bytes separated by ':', e.g. "00:1a:7d:da:71:13".
        /// </summary>
        public static string ToStringFromBtAddress(this ulong address)
        {
            var bytes = new string[6];
            for (int i = 0; i < 6; i++)
            {
                bytes[i] = ((address >> (8 * (5 - i))) & 0xFF).ToString("x2", CultureInfo.InvariantCulture);
            }

            return string.Join(":", bytes);
        }

        /// <summary>
        /// Parses a number written with '.' as the decimal point, whatever the phone's culture.
        /// </summary>
        public static double ToDoubleValue(this string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses "key=value|key=value" text.
        /// </summary>
        public static IDictionary<string, string> ToDictionary(this string text)
        {
            return text.ToDictionary(DefaultKeyValueSeparator, DefaultPairSeparator);
        }

        /// <summary>
        /// Parses pairs separated by pairSeparator, each split at its first keyValueSeparator.
        /// Empty text gives an empty dictionary; a pair without the separator is skipped and a
        /// repeated key keeps its last value.
        /// </summary>
        public static IDictionary<string, string> ToDictionary(this string text, string keyValueSeparator, string pairSeparator)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }

            foreach (var pair in text.Split(new[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = pair.IndexOf(keyValueSeparator, StringComparison.Ordinal);
                if (index <= 0)
                {
                    continue;
                }

                result[pair.Substring(0, index)] = pair.Substring(index + keyValueSeparator.Length);
            }

            return result;
        }

        /// <summary>
        /// Writes a dictionary as "key=value|key=value", the text ToDictionary() reads.
        /// </summary>
        public static string ToKeyValuePairString(this IDictionary<string, string> dictionary)
        {
            return string.Join(DefaultPairSeparator, dictionary.Select(i => i.Key + DefaultKeyValueSeparator + i.Value));
        }

        /// <summary>
        /// The UTF-8 bytes of the text.
        /// </summary>
        public static byte[] GetBytes(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Whether the folder holds a file of this name.
        /// </summary>
        public static async Task<bool> FileExists(this StorageFolder folder, string fileName)
        {
            try
            {
                await folder.GetFileAsync(fileName);
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Traces the text, naming the calling file and member.
        /// </summary>
        public static void Trace(this string message, [CallerFilePath] string file = "", [CallerMemberName] string methodName = "")
        {
            Tracer.Trace(message, TRACE_ZONE.ALL, file, methodName);
        }
    }
}
