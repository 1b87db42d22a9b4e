using System.Diagnostics.Tracing;

namespace Common.Utils
{
    /// <summary>
    /// Two values sent as one telemetry payload, as fields First and Second.
    /// </summary>
    [EventData]
    public class TelemetryPair<T1, T2>
    {
        public TelemetryPair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }
}
