/*
 * Shared tag constants: initial color value, 5000 ms alert timeout, card color string.
 */
using Common.Models;

namespace Common.TreasureTag
{
    public class Definitions
    {
        public const uint InitialColor = 0xCCCCCCCC;

        public const int TagAlertTimeOut = 5000; // in ms

        public const string ValueCardColor = "#FFEF6950";
    }
}
