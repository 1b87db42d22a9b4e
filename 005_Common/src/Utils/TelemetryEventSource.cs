using System.Diagnostics.Tracing;

namespace Common.Utils
{
    /// <summary>
    /// The app's telemetry provider: self-describing events written by name, with an optional
    /// payload (an anonymous type or a TelemetryPair). Events reach whatever EventListener or
    /// trace session listens to the provider; with none they cost nothing.
    /// </summary>
    public sealed class TelemetryEventSource : EventSource
    {
        private static readonly EventSourceOptions StartOptions = new EventSourceOptions { Level = EventLevel.Informational, Opcode = EventOpcode.Start };
        private static readonly EventSourceOptions StopOptions = new EventSourceOptions { Level = EventLevel.Informational, Opcode = EventOpcode.Stop };
        private static readonly EventSourceOptions InfoOptions = new EventSourceOptions { Level = EventLevel.Informational, Opcode = EventOpcode.Info };
        private static readonly EventSourceOptions ErrorOptions = new EventSourceOptions { Level = EventLevel.Error, Opcode = EventOpcode.Info };

        public TelemetryEventSource(string provider)
            : base(provider, EventSourceSettings.EtwSelfDescribingEventFormat)
        {
        }

        /// <summary>
        /// Marks the start of a measured operation.
        /// </summary>
        [NonEvent]
        public void WriteStart(string eventName)
        {
            Write(eventName, StartOptions);
        }

        /// <summary>
        /// Marks the end of the operation started with WriteStart, with its results.
        /// </summary>
        [NonEvent]
        public void WriteStop<T>(string eventName, T data)
        {
            Write(eventName, StopOptions, data);
        }

        [NonEvent]
        public void WriteInfo(string eventName)
        {
            Write(eventName, InfoOptions);
        }

        [NonEvent]
        public void WriteInfo<T>(string eventName, T data)
        {
            Write(eventName, InfoOptions, data);
        }

        [NonEvent]
        public void WriteError<T>(string eventName, T data)
        {
            Write(eventName, ErrorOptions, data);
        }
    }
}
