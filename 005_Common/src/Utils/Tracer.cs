/*
 * Formats a trace line from timestamp, managed thread id, zone and caller file and member, then
 * hands it to the service wrapper's tracer. Discovery, telemetry and location zones are dropped
 * before any formatting.
 */
using System;
using System.Runtime.CompilerServices;

namespace Common.Utils
{

    public class Tracer
    {
        public static void Trace(string str = "", TRACE_ZONE zone = TRACE_ZONE.ALL, [CallerFilePath] string file = "", [CallerMemberName] string methodName = "")
        {
            if (TRACE_ZONE.BT_DISCOVER == zone ||
                TRACE_ZONE.TELEMETRY == zone ||
                TRACE_ZONE.LOCATION == zone)
            {
                return;
            }

            string dateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:fff");
            int threadId = Environment.CurrentManagedThreadId;
            // Takes the text between the last backslash and the last dot: for C:\src\Tracer.cs the
            // indices are 6 and 13, giving start 7 and length 6, which is Tracer.
            string fileName = file.Substring(file.LastIndexOf("\\") + 1, file.LastIndexOf(".") - file.LastIndexOf("\\") - 1);
            // The ALL zone prints no bracketed tag.
            string zoneName = zone == TRACE_ZONE.ALL ? " " : " [" + zone + "] ";
            string strongName = dateTime + "-TID:" + threadId + zoneName + fileName + "::" + methodName + "::" + str;

            DeviceHub.ServiceWrapper.TracerS.Trace(strongName + "\n");

        }
    }
}
