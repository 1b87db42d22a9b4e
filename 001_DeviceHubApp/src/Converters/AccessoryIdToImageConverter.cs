/*
 * Maps an accessory identifier to the package URI of a picture, choosing among five image sets by
 * the binding's converter parameter. Convert reads the parameter's case-insensitive prefix to pick
 * a set, looks the identifier up in that set's static table, and returns the URI string. An
 * identifier missing from the chosen table gets a generic Bluetooth tile image instead. Only
 * one-way conversion is supported.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Linq;
using Windows.UI.Xaml.Data;

namespace DeviceHub.App.Converters
{
    /// <summary>
    /// XAML value converter that holds no per-instance state; every lookup reads the shared static
    /// tables, so one instance can serve any number of bindings.
    /// </summary>
    public class AccessoryIdToImageConverter : IValueConverter
    {
        private const string AssetPath = "ms-appx:///Assets/VisualAssets/";

        /// <summary>
        /// Tile image per accessory, used when the parameter is missing, not a string, or matches
        /// no known prefix. It has 16 entries and no GenericBluetooth key, so that identifier falls
        /// through to the generic fallback returned at the end of Convert.
        /// </summary>
        private static readonly Dictionary<object, string> TileImages = new Dictionary<object, string>
        {
            { AccessoryId.Myrsky, AssetPath + "Tile_Myrsky.png" },
            { AccessoryId.TreasureTag, AssetPath + "Tile_TreasureTag.png" },
            { AccessoryId.TreasureTagMini, AssetPath + "Tile_TreasureTagMini.png" },
            { AccessoryId.Valora, AssetPath + "Tile_Valora.png" },
            { AccessoryId.Amanda, AssetPath + "Tile_Amanda.png" },
            { AccessoryId.Guru, AssetPath + "Tile_Guru.png" },
            { AccessoryId.Peltori, AssetPath + "Tile_Peltori.png" },
            { AccessoryId.Kuikka, AssetPath + "Tile_Kuikka.png" },
            { AccessoryId.Angel, AssetPath + "Tile_Angel.png" },
            { AccessoryId.JblPlayUp, AssetPath + "Tile_JBLPlayUp.png" },
            { AccessoryId.JblPowerUp, AssetPath + "Tile_JBLPowerUp.png" },
            { AccessoryId.Munchkin, AssetPath + "Tile_Munchkin.png" },
            { AccessoryId.GenericAudioNoMic, AssetPath + "Tile_Generic_AudioNoMic.png" },
            { AccessoryId.GenericAudioWithMic, AssetPath + "Tile_Generic_AudioWithMic.png" },
            { AccessoryId.Lulu, AssetPath + "Tile_Lulu.png" },
            { AccessoryId.Pisa, AssetPath + "Tile_Pisa.png" },
        };

        /// <summary>
        /// Images for the "use" set, keyed by the same 16 identifiers as the tile table.
        /// </summary>
        private static readonly Dictionary<object, string> UseImages = new Dictionary<object, string>
        {
            { AccessoryId.Myrsky, AssetPath + "Use_Myrsky.png" },
            { AccessoryId.TreasureTag, AssetPath + "Use_TreasureTag.png" },
            { AccessoryId.TreasureTagMini, AssetPath + "Use_TreasureTagMini.png" },
            { AccessoryId.Valora, AssetPath + "Use_Valora.png" },
            { AccessoryId.Amanda, AssetPath + "Use_Amanda.png" },
            { AccessoryId.Guru, AssetPath + "Use_Guru.png" },
            { AccessoryId.Peltori, AssetPath + "Use_Peltori.png" },
            { AccessoryId.Kuikka, AssetPath + "Use_Kuikka.png" },
            { AccessoryId.Angel, AssetPath + "Use_Angel.png" },
            { AccessoryId.JblPlayUp, AssetPath + "Use_JBLPlayUp.png" },
            { AccessoryId.JblPowerUp, AssetPath + "Use_JBLPowerUp.png" },
            { AccessoryId.Munchkin, AssetPath + "Use_Munchkin.png" },
            { AccessoryId.GenericAudioNoMic, AssetPath + "Use_Generic_AudioNoMic.png" },
            { AccessoryId.GenericAudioWithMic, AssetPath + "Use_Generic_AudioWithMic.png" },
            { AccessoryId.Lulu, AssetPath + "Use_Lulu.png" },
            { AccessoryId.Pisa, AssetPath + "Use_Pisa.png" },
        };

        /// <summary>
        /// Images for the "conf" set, keyed by the same 16 identifiers as the tile table.
        /// </summary>
        private static readonly Dictionary<object, string> ConfigureImages = new Dictionary<object, string>
        {
            { AccessoryId.Myrsky, AssetPath + "Configure_Myrsky.png" },
            { AccessoryId.TreasureTag, AssetPath + "Configure_TreasureTag.png" },
            { AccessoryId.TreasureTagMini, AssetPath + "Configure_TreasureTagMini.png" },
            { AccessoryId.Valora, AssetPath + "Configure_Valora.png" },
            { AccessoryId.Amanda, AssetPath + "Configure_Amanda.png" },
            { AccessoryId.Guru, AssetPath + "Configure_Guru.png" },
            { AccessoryId.Peltori, AssetPath + "Configure_Peltori.png" },
            { AccessoryId.Kuikka, AssetPath + "Configure_Kuikka.png" },
            { AccessoryId.Angel, AssetPath + "Configure_Angel.png" },
            { AccessoryId.JblPlayUp, AssetPath + "Configure_JBLPlayUp.png" },
            { AccessoryId.JblPowerUp, AssetPath + "Configure_JBLPowerUp.png" },
            { AccessoryId.Munchkin, AssetPath + "Configure_Munchkin.png" },
            { AccessoryId.GenericAudioNoMic, AssetPath + "Configure_Generic_AudioNoMic.png" },
            { AccessoryId.GenericAudioWithMic, AssetPath + "Configure_Generic_AudioWithMic.png" },
            { AccessoryId.Lulu, AssetPath + "Configure_Lulu.png" },
            { AccessoryId.Pisa, AssetPath + "Configure_Pisa.png" },
        };

        /// <summary>
        /// Tutorial images mix two file-name patterns, FTU_ for most accessories and
        /// Tutorial_..._Medium for three of them. The table also has a GenericBluetooth entry,
        /// making 17 keys.
        /// </summary>
        private static readonly Dictionary<object, string> TutorialImages = new Dictionary<object, string>
        {
            { AccessoryId.Myrsky, AssetPath + "FTU_Myrsky.png" },
            { AccessoryId.TreasureTag, AssetPath + "Tutorial_TreasureTag_Medium.png" },
            { AccessoryId.TreasureTagMini, AssetPath + "Tutorial_TreasureTagMini_Medium.png" },
            { AccessoryId.Valora, AssetPath + "Tutorial_Valora_Medium.png" },
            { AccessoryId.Amanda, AssetPath + "FTU_Amanda.png" },
            { AccessoryId.Guru, AssetPath + "FTU_Guru.png" },
            { AccessoryId.Peltori, AssetPath + "FTU_Peltori.png" },
            { AccessoryId.Kuikka, AssetPath + "FTU_Kuikka.png" },
            { AccessoryId.Angel, AssetPath + "FTU_Angel.png" },
            { AccessoryId.JblPlayUp, AssetPath + "FTU_JBLPlayUp.png" },
            { AccessoryId.JblPowerUp, AssetPath + "FTU_JBLPowerUp.png" },
            { AccessoryId.Munchkin, AssetPath + "FTU_Munchkin.png" },
            { AccessoryId.GenericAudioNoMic, AssetPath + "FTU_Generic_AudioNoMic.png" },
            { AccessoryId.GenericAudioWithMic, AssetPath + "FTU_Generic_AudioWithMic.png" },
            { AccessoryId.Lulu, AssetPath + "FTU_Lulu.png" },
            { AccessoryId.Pisa, AssetPath + "FTU_Pisa.png" },
            { AccessoryId.GenericBluetooth, AssetPath + "FTU_Generic_Bluetooth.png" }
        };

        /// <summary>
        /// List icons for the "searchlist" set, with the same 17 keys as the tutorial table,
        /// GenericBluetooth included.
        /// </summary>
        private static readonly Dictionary<object, string> SearchListImages = new Dictionary<object, string>
        {
            { AccessoryId.Myrsky, AssetPath + "Ic_List_Myrsky.png" },
            { AccessoryId.TreasureTag, AssetPath + "Ic_List_TreasureTag.png" },
            { AccessoryId.TreasureTagMini, AssetPath + "Ic_List_TreasureTagMini.png" },
            { AccessoryId.Valora, AssetPath + "Ic_List_Valora.png" },
            { AccessoryId.Amanda, AssetPath + "Ic_List_Amanda.png" },
            { AccessoryId.Guru, AssetPath + "Ic_List_Guru.png" },
            { AccessoryId.Peltori, AssetPath + "Ic_List_Peltori.png" },
            { AccessoryId.Kuikka, AssetPath + "Ic_List_Kuikka.png" },
            { AccessoryId.Angel, AssetPath + "Ic_List_Angel.png" },
            { AccessoryId.JblPlayUp, AssetPath + "Ic_List_JBLPlayUp.png" },
            { AccessoryId.JblPowerUp, AssetPath + "Ic_List_JBLPowerUp.png" },
            { AccessoryId.Munchkin, AssetPath + "Ic_List_Munchkin.png" },
            { AccessoryId.GenericAudioNoMic, AssetPath + "Ic_List_Generic_AudioNoMic.png" },
            { AccessoryId.GenericAudioWithMic, AssetPath + "Ic_List_Generic_AudioWithMic.png" },
            { AccessoryId.Lulu, AssetPath + "Ic_List_Lulu.png" },
            { AccessoryId.Pisa, AssetPath + "Ic_List_Pisa.png" },
            { AccessoryId.GenericBluetooth, AssetPath + "Ic_List_Generic_Bluetooth.png" }
        };
        
        /// <summary>
        /// Selects which of the five tables Convert reads; Tile is the default.
        /// </summary>
        private enum ImageType
        {
            Tile,
            Use,
            Configure,
            Tutorial,
            SearchList
        }

        /// <summary>
        /// Called by the binding engine with the bound value. Example: value Guru with parameter
        /// "Configure" matches the "conf" prefix and returns AssetPath + "Configure_Guru.png"; the
        /// same value with parameter "Details" keeps Tile and returns AssetPath + "Tile_Guru.png".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The bound value must be an AccessoryId. Unboxing a null value throws
            // NullReferenceException, and unboxing any other type throws InvalidCastException,
            // before any fallback can apply.
            AccessoryId accessoryId = (AccessoryId)value;
            // Tile is kept whenever the parameter cannot select another set.
            ImageType imageType = ImageType.Tile;

            // Parameters of any other type, such as a boxed enum, are ignored and leave the Tile
            // default.
            if (parameter != null && parameter is string)
            {
                string imageTypeParam = parameter as string;

                // Matching is by prefix and ignores case, so "Use", "USE_LARGE" and "useful" all
                // pick the Use set. The four prefixes don't start one another, so the order of
                // these tests never changes the result.
                if (imageTypeParam.StartsWith("use", StringComparison.OrdinalIgnoreCase))
                {
                    imageType = ImageType.Use;
                }
                else if (imageTypeParam.StartsWith("conf", StringComparison.OrdinalIgnoreCase))
                {
                    imageType = ImageType.Configure;
                }
                else if (imageTypeParam.StartsWith("tutorial", StringComparison.OrdinalIgnoreCase))
                {
                    imageType = ImageType.Tutorial;
                }
                else if (imageTypeParam.StartsWith("searchlist", StringComparison.OrdinalIgnoreCase))
                {
                    imageType = ImageType.SearchList;
                }

            }


            // Each branch returns only when its table contains the identifier. A miss drops out of
            // the chain to the shared generic fallback below instead of throwing
            // KeyNotFoundException.
            if (imageType == ImageType.Tile)
            {
                if (TileImages.Keys.Contains(accessoryId))
                {
                    return TileImages[accessoryId];
                }
            }
            else if (imageType == ImageType.Use)
            {
                if (UseImages.Keys.Contains(accessoryId))
                {
                    return UseImages[accessoryId];
                }
            }
            else if (imageType == ImageType.Configure)
            {
                if (ConfigureImages.Keys.Contains(accessoryId))
                {
                    return ConfigureImages[accessoryId];
                }
            }
            else if (imageType == ImageType.Tutorial)
            {
                if (TutorialImages.Keys.Contains(accessoryId))
                {
                    return TutorialImages[accessoryId];
                }
            }
            else if (imageType == ImageType.SearchList)
            {
                if (TutorialImages.Keys.Contains(accessoryId))
                {
                    return SearchListImages[accessoryId];
                }
            }

            // Provide a generic image in all cases where we haven't found an image
            return AssetPath + "Tile_Generic_Bluetooth.png";
        }

        /// <summary>
        /// Converting a URI back to an identifier isn't possible, so this throws. Bindings using
        /// this converter must therefore be one-way or one-time.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
