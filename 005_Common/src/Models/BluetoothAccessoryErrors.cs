/*
 * Defines connection states and error kinds; Idle and None are zero, so each is its type's
 * default.
 */
using System.Diagnostics.CodeAnalysis;


namespace Common.Models
{
    public enum ConnectionState
    {
        Idle = 0,
        Disconnected,
        Connected,
        ManuallyDisconnected,
    }


    public enum ConnectionErrorState
    {
        None, 
        KeyPairMismatch,
        ReconnectLoopDetected
    }
}
