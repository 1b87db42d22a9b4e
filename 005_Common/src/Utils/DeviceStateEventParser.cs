/*
 * Turns a payload of newline-separated key|value lines into a dictionary, or returns null when the
 * payload cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Utils
{
    public class DeviceStateEventParser
    {
        public static IDictionary<string, string> Parse(string payload)
        {
            try
            {
                // Lines without exactly two non-empty parts are dropped, and the first of any
                // repeated keys wins. Keys are trimmed of whitespace, values only of '\r'. For
                // example, "eventname|nfc\r\nx|1|2" gives {eventname: nfc}.
                var dictionary = payload.Split(new[] {'\n'}, StringSplitOptions.RemoveEmptyEntries)
                                        .Select(field => field.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries))
                                        .Where(i => i.Length == 2)
                                        .GroupBy(pair => pair[0])
                                        .Select(group => group.First())
                                        .ToDictionary(keyValue => keyValue[0].Trim(),
                                                      keyValue => keyValue[1].Trim(new[] {'\r'}));
                return dictionary;
            }
            catch (Exception ex)
            {
                Tracer.Trace("Failed to parse " + payload + " Exception: " + ex, TRACE_ZONE.EXCEPTION);
            }

            return null;
        }
    }
}
