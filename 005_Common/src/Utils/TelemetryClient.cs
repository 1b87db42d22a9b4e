/*
 * Holds one shared telemetry event source, created on first read. Assigning Current replaces it,
 * and assigning null makes the next read create a new one.
 */
namespace Common.Utils
{
    public class TelemetryClient
    {
        private static TelemetryEventSource _eventSource;

        public static TelemetryEventSource Current
        {
            get
            {
                return _eventSource ??
                       (_eventSource =
                           new TelemetryEventSource("Microsoft.Lumia.ASW.DeviceHub.App"));
            }
            set { _eventSource = value; }
        }


    }
}
