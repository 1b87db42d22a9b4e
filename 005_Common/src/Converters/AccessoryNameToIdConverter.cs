/*
 * Maps an accessory's display name to an AccessoryId for XAML bindings. It tests a fixed list of
 * name patterns in order and returns the first match, or Unknown. Most tests are case-insensitive
 * substring searches, but the treasure-tag names must match in full. Mapping back from an id to a
 * name is not supported.
 */
using System;
using Common.Utils;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  public class AccessoryNameToIdConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, string language)
    {
      String name = value as String;

      // A null value, a non-string value and an empty name all give Unknown.
      if (String.IsNullOrEmpty(name))
      {
        return AccessoryId.Unknown;
      }
      // Tested first, so a name such as "Wireless Charger Dock" gives WirelessCharger and never
      // reaches the dock test below.
      if (-1 != name.IndexOf("Wireless Charger", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.WirelessCharger;
      }
      // CompareTo returns 0 only when the whole string matches under the current culture. "Nokia
      // Treasure Tag Mini" therefore fails here and is caught by the next test.
      if (name.CompareTo("Treasure Tag") == 0 || name.CompareTo("Nokia Treasure Tag") == 0 ||
          name.CompareTo("Nokia Tag") == 0)
      {
        return AccessoryId.TreasureTag;
      }
      if (name.CompareTo("Nokia Treasure Tag Mini") == 0)
      {
        return AccessoryId.TreasureTagMini;
      }
      if (name.CompareTo("Treasure Tag Plus") == 0)
      {
        return AccessoryId.Valora;
      }
      if (-1 != name.IndexOf("MD-12", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.Md12;
      }
      if (-1 != name.IndexOf("BH-121", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.Bh121;
      }
      // "Purity" alone is enough, so "Purity Pro" gives Bh940 even without a model code.
      if ((-1 != name.IndexOf("BH-940", StringComparison.OrdinalIgnoreCase)) ||
         (-1 != name.IndexOf("Purity", StringComparison.OrdinalIgnoreCase)))
      {
        return AccessoryId.Bh940;
      }
      if (-1 != name.IndexOf("BH-907", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.Bh907;
      }
      if (-1 != name.IndexOf("BH-222", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.Bh222;
      }
      if (-1 != name.IndexOf("JBL PlayUp", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.JblPlayUp;
      }
      if (-1 != name.IndexOf("JBL PowerUp", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.JblPowerUp;
      }
      // Catches the hyphenless spelling "Bh940", which the "BH-940" search above misses.
      if (-1 != name.IndexOf("Bh940", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.Bh940;
      }
      // The bare "Dock" test makes the two longer dock tests redundant: any name containing "dock"
      // in any case gives Munchkin, unless an earlier pattern matched.
      if ((-1 != name.IndexOf("Type-C dock", StringComparison.OrdinalIgnoreCase)) ||
          (-1 != name.IndexOf("Microsoft Display Dock", StringComparison.OrdinalIgnoreCase)) ||
          (-1 != name.IndexOf("Dock", StringComparison.OrdinalIgnoreCase)))
      {
        return AccessoryId.Munchkin;
      }
      if (-1 != name.IndexOf("Murano", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.Murano;
      }
      if ((-1 != name.IndexOf("Pisa", StringComparison.OrdinalIgnoreCase)) ||
          (-1 != name.IndexOf("DT-910", StringComparison.OrdinalIgnoreCase)) ||
          (-1 != name.IndexOf("DT910", StringComparison.OrdinalIgnoreCase)))
      {
        return AccessoryId.Pisa;
      }
      if ((-1 != name.IndexOf("Lulu", StringComparison.OrdinalIgnoreCase)) ||
          (-1 != name.IndexOf("CR-200", StringComparison.OrdinalIgnoreCase)) ||
          (-1 != name.IndexOf("CR200", StringComparison.OrdinalIgnoreCase)))
      {
        return AccessoryId.Lulu;
      }
      if (-1 != name.IndexOf("Iivana", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.Iivana;
      }
      // Must come before the "wiredheadset" test, which is a substring of this one and would
      // otherwise return WiredAudio.
      if (-1 != name.IndexOf("wiredheadsetwithmic", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.WiredAudioWithMic;
      }
      if (-1 != name.IndexOf("wiredheadset", StringComparison.OrdinalIgnoreCase))
      {
        return AccessoryId.WiredAudio;
      }
      return AccessoryId.Unknown;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      throw new NotImplementedException();
    }
  }
}
