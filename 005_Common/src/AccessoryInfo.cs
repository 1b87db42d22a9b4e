/*
 * Classifies accessory ids: one check picks the three treasure-tag kinds, the other reports
 * whether an id counts as a Bluetooth device.
 */
using System;

namespace Common
{
  public class AccessoryInfo
  {
    public static Boolean IsTreasureTag(AccessoryId id)
    {
      return (id == AccessoryId.TreasureTag ||
              id == AccessoryId.TreasureTagMini ||
              id == AccessoryId.Valora);
    }
    /// <summary>
    /// Excluded ids give false, Unknown included; every other id, including ids added later, counts
    /// as Bluetooth.
    /// </summary>
    public static Boolean IsBluetoothDevice(AccessoryId id)
    {
      return !(id == AccessoryId.Unknown || 
               id == AccessoryId.WiredAudio ||
               id == AccessoryId.WiredAudioWithMic ||
               id == AccessoryId.Lulu ||
               id == AccessoryId.Pisa ||
               id == AccessoryId.Munchkin ||
               id == AccessoryId.Murano);
    }
  }

}
