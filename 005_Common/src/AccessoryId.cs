/*
 * Gives accessory kinds fixed integer ids in three blocks: distinct values 0 to 19, alias names
 * that reuse those values, then more distinct values 20 to 57.
 */
using System.Diagnostics.CodeAnalysis;

namespace Common
{
    public enum AccessoryId
    {
        /// <summary>
        /// Zero is the default of any unset AccessoryId, and None and GenericBluetooth also equal
        /// zero, so none of the three can be told apart at run time.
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

        GenericGear = 19,

        // The app's code names for the accessories above.
        None = Unknown,
        /// <summary>
        /// Each alias compares equal to its target, so a switch cannot have case labels for both,
        /// and ToString on a shared value may return either name.
        /// </summary>
        GenericBluetooth = Unknown,
        Myrsky = WirelessCharger,
        Amanda = Md12,
        Guru = Bh121,
        Kuikka = Bh907,
        Peltori = Bh940,
        Angel = Bh222,
        UsbDock = Munchkin,
        /// <summary>
        /// WiredAudio (17) and WiredAudioWithMic (18) each have two aliases; for example,
        /// WIRED_HEADSET_MONO is also 17.
        /// </summary>
        GenericAudioNoMic = WiredAudio,
        GenericAudioWithMic = WiredAudioWithMic,
        WIRED_HEADSET_MONO = WiredAudio,
        WIRED_HEADSET_STEREO = WiredAudioWithMic,

        // Accessories and headset services the app names that no name maps to here.
        TreasureTagAlpha = 20,
        TreasureTagAboveLock = 21,
        TreasureTagReal = 22,
        GenericHtcHeadset = 23,
        WhisperingStar = 24,
        Duduk = 25,
        VR_HS_BK_AND_SPK = 26,
        VR_HS_SERVICES_BASIC = 27,
        VR_HS_SERVICES_TILE_MANAGEMENT = 28,
        VR_HS_SERVICES_INPUT_DEVICE = 29,
        VR_HS_SERVICES_CONTROL = 30,
        VR_HS_SERVICES_PHONE_CONTROL = 31,
        VR_HS_SERVICES_PING = 32,
        VR_HS_SERVICES_NOTIFICATION = 33,
        VR_HS_SERVICES_MUSIC_CONTROL = 34,
        FMD = 35,
        SRID = 36,
        LoftOrTile = 37,
        Zigbee = 38,
        PartyPuck = 39,
        Headset = 40,
        Headset2017 = 41,
        BD5800 = 42,
        BladeV1 = 43,
        DU1903 = 44,
        Bend = 45,
        Snake = 46,
        Bow = 47,
        Bookmark = 48,
        H5X = 49,
        H5XP = 50,
        H6 = 51,
        KH06 = 52,
        KH06P = 53,
        ChargeCable = 54,
        FuelBand = 55,
        MicrosoftBand = 56,
        /// <summary>
        /// 57 is the highest value, so a new entry needs 58 or above; reusing a lower number turns
        /// it into an alias.
        /// </summary>
        VitalityActivityMonitor = 57
    }
}
