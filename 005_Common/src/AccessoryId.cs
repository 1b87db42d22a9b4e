using System.Diagnostics.CodeAnalysis;

namespace Common
{
    /// <summary>
    /// Stored or exchanged as integers, so existing numbers must never change. New accessories take
    /// new values after 19.
    /// </summary>
    public enum AccessoryId
    {
        /// <summary>
        /// Zero is the default of an uninitialized AccessoryId, so an unset value reads as Unknown.
        /// </summary>
        Unknown = 0,

        WirelessCharger = 1,

        TreasureTag = 2,

        TreasureTagMini = 3,

        Valora = 4,

        Md12 = 5,

        Bh121 = 6,

        Bh907 = 7,

        Bh940 = 8,

        Bh222 = 9,

        JblPlayUp = 10,

        JblPowerUp = 11,

        Munchkin = 12,

        Murano = 13,

        Pisa = 14,

        Lulu = 15,

        Iivana = 16,

        WiredAudio = 17,

        WiredAudioWithMic = 18,

        GenericGear = 19
    }
}
