/*
 * Trace categories with implicit numbers, from ALL at zero to User last.
 */
namespace Common.Utils
{
    public enum TRACE_ZONE
    {
        ALL,
        BT_DISCOVER,
        LOCATION,
        TELEMETRY,
        NFT,
        EXCEPTION,
        ERROR,
        GENERAL_INFO,
        GENERAL_ERROR,
        ERRORS,
        None,
        User
    }
}
