/*
 * Marks a Dfu update as Optional (0) or Mandatory (1).
 */
namespace Common.Utils
{
    public enum DfuUpdateType
    {
        Optional,
        Mandatory
    }
}
