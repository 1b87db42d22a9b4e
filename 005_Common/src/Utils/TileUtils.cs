/*
 * Builds accessory tile images as PNG files and returns their app-data URIs, and also maps battery
 * levels to icons and reads a Bluetooth address from tile launch parameters.
 * GetAccessorySpecificTileImage takes a packaged base image for the accessory, fades it through
 * ApplyAlphaReduction when disconnected, and copies it into LocalFolder\GeneratedTiles under a
 * name from GenerateFileName. EmbedElements then stamps state and centre icons onto that copy
 * through repeated EmbedElement calls. Every pixel step decodes to a 536x536 BGRA8 buffer with
 * straight alpha, edits the bytes, and writes a PNG back over the file. The file name encodes
 * every input, so an existing file serves as a cached result. GetGreyedOutUriPath and ApplyGreyOut
 * use the same decode-edit-encode pattern to make a grey copy.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using DeviceHub.ServiceWrapper;

namespace Common.Utils
{
    /// <summary>
    /// Every member is static, so the temp file written by ApplyAlphaReduction and the
    /// GeneratedTiles folder are shared by all callers.
    /// </summary>
    public class TileUtils
    {
        /// <summary>
        /// Top-left corner of the left state icon, in tile pixels; the right icon mirrors its X and
        /// reuses its Y.
        /// </summary>
        private static readonly Point _tileStateElementPosition = new Point( 40.0, 40.0 );
        /// <summary>
        /// State icons are scaled to 45x45 before they are copied into the tile.
        /// </summary>
        private static readonly Size _tileStateElementSize = new Size( 45.0, 45.0 );

        /// <summary>
        /// Centre icons are scaled to 72x72 and centred horizontally.
        /// </summary>
        private static readonly Size _tileCenterElementSize = new Size( 72.0, 72.0 );
        /// <summary>
        /// Y of the centre icon's top edge, so it spans rows 217 to 288 of the 536-pixel tile.
        /// </summary>
        private static readonly double _tileCenterElementUpperOffsetTreasureTag = 217.0;

        private const uint _greyOutColor = 0xFF56565B;
        /// <summary>
        /// Alpha factor for left and centre icons on a disconnected tile; 255 becomes 51.
        /// </summary>
        private const double _disconnectedNotificationAlpha = 0.2;
        /// <summary>
        /// Alpha factor for the whole base image when disconnected; 255 becomes 102.
        /// </summary>
        private const double _disconnectedCenterAlpha = 0.4;

        /// <summary>
        /// Every decode is scaled to this square size, so a tile buffer always holds 536*536*4 =
        /// 1,149,184 bytes and pixel (x, y) starts at byte (y*536 + x)*4.
        /// </summary>
        private const int _tileImageWidthAndHeight = 536;
        /// <summary>
        /// DPI written into every encoded PNG.
        /// </summary>
        private const double _tileImageDpi = 96.0;

        private static AccessoryId _currentAccessoryId { get; set; }

        private const string _appDataUri = "ms-appdata:///local/";
        private const string _savedTileFolderName = "GeneratedTiles";
        private const string _saveTileFolderPath = _appDataUri + _savedTileFolderName + "/";
        /// <summary>
        /// The separator and the pieces below are joined by GenerateFileName.
        /// </summary>
        private const char _fileNameElementSeparator = '_';
        private const string _fileNameConnectedElement = "Connected";
        private const string _fileNameDisconnectedElement = "Disconnected";
        private const string _fileNameType = ".png";
        /// <summary>
        /// Written to the LocalFolder root, not to GeneratedTiles, and replaced on every
        /// disconnected tile build.
        /// </summary>
        private const string _tempFileName = "TileImageTemp.png";

        /// <summary>
        /// Returns a URI to a cached tile PNG for this combination of accessory, connection state
        /// and icons, and builds the file only when it is missing. The order of steps is fixed:
        /// choose the base image, fade it if needed, copy it into GeneratedTiles, then overlay the
        /// icons onto that copy.
        /// </summary>
        public static async Task<Uri> GetAccessorySpecificTileImage( AccessoryId id,
                                                                     bool isConnected,
                                                                     LeftSideImageElement leftElement,
                                                                     RightSideImageElement rightElement,
                                                                     CenterImageElement centerImageElement = CenterImageElement.None )
        {
            _currentAccessoryId = id;

            // The name encodes every argument, so each distinct combination maps to its own file
            // and acts as the cache key.
            string fileName = GenerateFileName( id, isConnected, leftElement, rightElement, centerImageElement );

            // The check uses a file-system path with backslashes, while the return value uses the
            // ms-appdata URI form; both point at the same file.
            string folderPath = ApplicationData.Current.LocalFolder.Path + '\\' + _savedTileFolderName;
            string targetFilePath = folderPath + '\\' + fileName;

            // When the file exists, no image work happens and its URI is returned as is, so a
            // cached tile is not rebuilt.
            if ( CFileAccess.FileOrFolderExists( targetFilePath ) == false )
            {
                // Create a temp file based on the accessory ID's default tile image

                string baseImageUriPathString = GetBaseImageUriPath( id );

                // Loads the packaged image chosen by accessory ID; this asset is only read here
                // and never written.
                StorageFile sourceFile = await StorageFile.GetFileFromApplicationUriAsync( new Uri( baseImageUriPathString ) );

                if ( isConnected == false )
                {
                    // Replaces the source with the faded temp file, which the copy below
                    // duplicates into GeneratedTiles.
                    sourceFile = await ApplyAlphaReduction( sourceFile, _disconnectedCenterAlpha );
                }

                // Copy the temp file into the new storage file

                StorageFolder saveFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync( _savedTileFolderName, CreationCollisionOption.OpenIfExists );

                // ReplaceExisting overwrites any file already under this name.
                StorageFile targetFile = await sourceFile.CopyAsync( saveFolder, fileName, NameCollisionOption.ReplaceExisting );

                // With all three elements None, the tile is only the base image, or its faded form
                // when disconnected.
                if ( leftElement != LeftSideImageElement.None || rightElement != RightSideImageElement.None
                    || centerImageElement != CenterImageElement.None )
                {
                    // The icons are drawn into the copied file in place, so they must come after
                    // the copy.
                    await EmbedElements( targetFile, leftElement, rightElement, centerImageElement, isConnected );
                }
            }

            // Returned on both the cache hit and the build path.
            return new Uri( _saveTileFolderPath + fileName );
        }

        /// <summary>
        /// Overlays up to three icons onto targetFile in a fixed order: left, right, centre. Each
        /// EmbedElement call decodes, edits and rewrites the whole file, so each later icon is
        /// drawn over the result of the earlier ones.
        /// </summary>
        public static async Task EmbedElements( StorageFile targetFile,
                                                LeftSideImageElement leftElement,
                                                RightSideImageElement rightElement,
                                                CenterImageElement centerImageElement,
                                                bool isConnected )
        {
            // Stays empty for None and for any unlisted left value, which skips the left embed.
            String elementPath = String.Empty;

            switch ( leftElement )
            {
                case LeftSideImageElement.None:
                    break;
                case LeftSideImageElement.BatteryLow20:

                    elementPath = "ms-appx:///Assets/VisualAssets/Ic_TileState_LowBattery20.png";

                    break;
                case LeftSideImageElement.BatteryLow10:

                    elementPath = "ms-appx:///Assets/VisualAssets/Ic_TileState_LowBattery10.png";

                    break;
                case LeftSideImageElement.BatteryLow0:

                    elementPath = "ms-appx:///Assets/VisualAssets/Ic_TileState_LowBattery0.png";

                    break;
                default:
                    break;
            }

            if ( String.IsNullOrWhiteSpace( elementPath ) == false )
            {
                // Passing !isConnected means a disconnected tile draws the battery icon at 0.2
                // alpha.
                await EmbedElement( targetFile, elementPath, typeof( LeftSideImageElement ), !isConnected );
            }

            // Both cases assign elementPath, so the left icon's path cannot carry over into the
            // right embed.
            switch ( rightElement )
            {
                case RightSideImageElement.Muted:
                    elementPath = "ms-appx:///Assets/VisualAssets/Ic_TileState_NotificationOff.png";
                    break;
                case RightSideImageElement.None:
                default:
                    elementPath = String.Empty;
                    break;
            }

            if ( String.IsNullOrWhiteSpace( elementPath ) == false )
            {
                // The right-side branch in EmbedElement sets no alpha, so this icon is drawn at
                // full alpha whatever value is passed here.
                await EmbedElement( targetFile, elementPath, typeof( RightSideImageElement ), isConnected );
            }

            if ( centerImageElement != CenterImageElement.None )
            {
                // A centre value with no asset gets an empty path, which makes EmbedElement fail
                // inside its try block and return false.
                await EmbedElement( targetFile,
                                    GetCenterImageElementPath( centerImageElement ),
                                    typeof( CenterImageElement ),
                                    !isConnected);
            }
        }

        /// <summary>
        /// Maps a centre icon value to its packaged asset URI; None and any unlisted value return
        /// an empty string.
        /// </summary>
        private static string GetCenterImageElementPath( CenterImageElement centerImageElement )
        {
            string path = String.Empty;

            switch ( centerImageElement )
            {
                case CenterImageElement.Backpack:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Backpack.png";
                    break;
                case CenterImageElement.Bag:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Bag.png";
                    break;
                case CenterImageElement.Bicycle:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Bicycle.png";
                    break;
                case CenterImageElement.Car:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Car.png";
                    break;
                case CenterImageElement.Default:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Default.png";
                    break;
                case CenterImageElement.Heart:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Heart.png";
                    break;
                case CenterImageElement.Keys:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Keys.png";
                    break;
                case CenterImageElement.Star:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Star.png";
                    break;
                case CenterImageElement.Suitcase:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Suitcase.png";
                    break;
                case CenterImageElement.Toy:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Toy.png";
                    break;
                case CenterImageElement.Umbrella:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Umbrella.png";
                    break;
                case CenterImageElement.Wallet:
                    path = "ms-appx:///Assets/VisualAssets/Ic_UseFindConfigure_TreasureTag_Wallet.png";
                    break;
            }

            return path;
        }

        /// <summary>
        /// Decodes baseFile at 536x536 and multiplies the alpha of every non-transparent pixel by
        /// alpha. The result is written as a PNG to TileImageTemp.png in the LocalFolder root.
        /// Returns that file, or null when encoding fails.
        /// </summary>
        private static async Task<StorageFile> ApplyAlphaReduction( StorageFile baseFile, double alpha )
        {
            // An out-of-range value is only traced; the loop still runs with it.
            if ( alpha < 0.0 || alpha > 1.0 )
            {
                Tracer.Trace( "Alpha channel value out of range: " + alpha.ToString() );
            }

            using ( var sourceStream = await baseFile.OpenAsync( FileAccessMode.Read ) )
            {
                var decoder = await BitmapDecoder.CreateAsync( sourceStream );

                var transform = new BitmapTransform()
                {
                    ScaledWidth = Convert.ToUInt32( _tileImageWidthAndHeight ),
                    ScaledHeight = Convert.ToUInt32( _tileImageWidthAndHeight )
                };

                // Straight alpha keeps the colour bytes unpremultiplied, so changing byte 3 alone
                // fades a pixel without darkening it.
                var pixelDataProvider = await decoder.GetPixelDataAsync(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    transform,
                    ExifOrientationMode.RespectExifOrientation,
                    ColorManagementMode.DoNotColorManage
                    );

                byte[] sourcePixels = pixelDataProvider.DetachPixelData();

                // Four bytes per pixel in BGRA order; the alpha byte is at offset 3.
                int pixelsCount = sourcePixels.Length / 4;

                for ( int i = 0; i < pixelsCount; i++ )
                {
                    int j = i * 4;

                    // Fully transparent pixels are skipped because scaling zero leaves zero.
                    if ( sourcePixels[ j + 3 ] != 0 )
                    {
                        sourcePixels[ j ] = sourcePixels[ j ];
                        sourcePixels[ j + 1 ] = sourcePixels[ j + 1 ];
                        sourcePixels[ j + 2 ] = sourcePixels[ j + 2 ];
                        // The product is truncated by the byte cast: alpha 200 with factor 0.4
                        // gives 80.
                        sourcePixels[ j + 3 ] = (byte)( (float)( sourcePixels[ j + 3 ] ) * alpha );
                    }
                }

                // ReplaceExisting means every call overwrites the previous temp image.
                var saveFile = await ApplicationData.Current.LocalFolder.CreateFileAsync( _tempFileName, CreationCollisionOption.ReplaceExisting );

                using ( var stream = await saveFile.OpenAsync( FileAccessMode.ReadWrite ) )
                {
                    var encoder = await BitmapEncoder.CreateAsync( BitmapEncoder.PngEncoderId, stream );

                    encoder.SetPixelData( BitmapPixelFormat.Bgra8,
                        BitmapAlphaMode.Straight,
                        _tileImageWidthAndHeight,
                        _tileImageWidthAndHeight,
                        _tileImageDpi,
                        _tileImageDpi,
                        sourcePixels
                        );

                    try
                    {
                        await encoder.FlushAsync();

                        // The temp file is returned only after a successful flush.
                        return saveFile;
                    }
                    catch ( Exception ex )
                    {
                        Tracer.Trace( "Failed to flush encoder with greyed out tile image data. " + ex, TRACE_ZONE.EXCEPTION );
                    }
                }
            }

            // Also reached when the flush throws, because the catch only traces.
            return null;
        }

        /// <summary>
        /// Copies one icon into the 536x536 tile stored in sourceFile at a place set by its enum
        /// type, then re-encodes the file in place. Opaque icon pixels replace tile pixels outright
        /// rather than blending. Their alpha is scaled by 0.2 when isOpaque is true for left and
        /// centre icons. Returns true only when the icon file opened and the PNG flush succeeded.
        /// </summary>
        public static async Task<bool> EmbedElement( StorageFile sourceFile, string elementPath, Type type, bool isOpaque = false )
        {
            double alpha = 1.0;
            Point positionPoint = new Point();
            Size elementSize = new Size();
            bool isEmbeddingSuccesful = false;

            if ( type == typeof( LeftSideImageElement ) )
            {
                positionPoint = _tileStateElementPosition;
                elementSize = _tileStateElementSize;

                if ( isOpaque == true )
                {
                    alpha = _disconnectedNotificationAlpha;
                }
            }
            else if ( type == typeof( RightSideImageElement ) )
            {
                // The X is mirrored from the left icon: 536 - 40 - 45 = 451, so the right icon
                // spans columns 451 to 495 of row 40 onward.
                positionPoint = new Point( _tileImageWidthAndHeight - _tileStateElementPosition.X - _tileStateElementSize.Width,
                                           _tileStateElementPosition.Y);
                elementSize = _tileStateElementSize;
            }
            else if ( type == typeof( CenterImageElement ) )
            {
                // Centred horizontally: (536 - 72) / 2 = 232, giving the top-left corner (232,
                // 217).
                positionPoint = new Point( ( _tileImageWidthAndHeight - _tileCenterElementSize.Width ) / 2.0, _tileCenterElementUpperOffsetTreasureTag );
                elementSize = _tileCenterElementSize;

                if ( isOpaque == true )
                {
                    alpha = _disconnectedNotificationAlpha;
                }
            }

            byte[] sourcePixels = null;

            // The tile is fully decoded and the read stream is closed before the same file is
            // reopened for writing below.
            using ( var sourceStream = await sourceFile.OpenAsync( FileAccessMode.Read ) )
            {
                var decoder = await BitmapDecoder.CreateAsync( sourceStream );

                var transform = new BitmapTransform()
                {
                    ScaledWidth = Convert.ToUInt32( _tileImageWidthAndHeight ),
                    ScaledHeight = Convert.ToUInt32( _tileImageWidthAndHeight )
                };

                var pixelDataProvider = await decoder.GetPixelDataAsync(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    transform,
                    ExifOrientationMode.IgnoreExifOrientation,
                    ColorManagementMode.DoNotColorManage
                    );

                // The tile pixels are decoded without EXIF rotation, while the icon below respects
                // EXIF orientation.
                sourcePixels = pixelDataProvider.DetachPixelData();

                StorageFile elementFile = null;

                try
                {
                    // The Uri construction is inside the try as well, so an empty or malformed
                    // path is traced and ends with false.
                    elementFile = await StorageFile.GetFileFromApplicationUriAsync( new Uri( elementPath ) );
                }
                catch ( Exception ex )
                {
                    Tracer.Trace( "Failed to open state element file. Path: " + elementPath + ". " + ex, TRACE_ZONE.EXCEPTION );
                }

                if ( elementFile != null )
                {
                    using ( var elementStream = await elementFile.OpenReadAsync() )
                    {
                        var elementDecoder = await BitmapDecoder.CreateAsync( elementStream );

                        // The icon is resampled to its target size, so its buffer holds
                        // width*height pixels laid out row by row.
                        var elementTransform = new BitmapTransform()
                        {
                            ScaledWidth = Convert.ToUInt32( elementSize.Width ),
                            ScaledHeight = Convert.ToUInt32( elementSize.Height )
                        };

                        var elementPixelDataProvider = await elementDecoder.GetPixelDataAsync(
                            BitmapPixelFormat.Bgra8,
                            BitmapAlphaMode.Straight,
                            elementTransform,
                            ExifOrientationMode.RespectExifOrientation,
                            ColorManagementMode.DoNotColorManage
                            );

                        var elementPixels = elementPixelDataProvider.DetachPixelData();

                        // Pixel index (not byte index) of the icon's top-left corner in the tile;
                        // the left icon gives 40*536 + 40 = 21,480.
                        int startingIndex = (int)( positionPoint.Y ) * _tileImageWidthAndHeight + (int)( positionPoint.X );

                        for ( int i = 0; i < elementPixels.Length / 4; i++ )
                        {
                            // Column within the icon row, e.g. i = 47 with width 45 gives column
                            // 2.
                            int tileColumnNumberCorrection = i % (int)elementSize.Width;
                            // Row within the icon, scaled to a tile row stride, so for i = 47 the
                            // offset is 1*536 and the tile pixel is 21,480 + 2 + 536 = 22,018.
                            int tileRowNumberCorrection = (int)( i / elementSize.Width ) * _tileImageWidthAndHeight;

                            int tilePixelCorrectedIndex = startingIndex + tileColumnNumberCorrection + tileRowNumberCorrection;

                            int tileBytesIndex = tilePixelCorrectedIndex * 4;

                            int elementBytesIndex = i * 4;

                            // Transparent icon pixels leave the tile untouched, so the icon's
                            // outline shows the tile behind it.
                            if ( elementPixels[ elementBytesIndex + 3 ] != 0 )
                            {
                                sourcePixels[ tileBytesIndex ] = elementPixels[ elementBytesIndex ];
                                sourcePixels[ tileBytesIndex + 1 ] = elementPixels[ elementBytesIndex + 1 ];
                                sourcePixels[ tileBytesIndex + 2 ] = elementPixels[ elementBytesIndex + 2 ];
                                // The tile's own alpha at that pixel is discarded; with alpha 0.2
                                // an icon alpha of 255 becomes 51.
                                sourcePixels[ tileBytesIndex + 3 ] = (byte)( (float)( elementPixels[ elementBytesIndex + 3 ] ) * alpha );
                            }
                        }

                        isEmbeddingSuccesful = true;

                        Tracer.Trace( "Succesfully created embedded pixel data." );
                    }
                }
                else
                {
                    isEmbeddingSuccesful = false;
                }
            }

            // Nothing is written back when the icon could not be opened, so the file keeps its
            // previous content.
            if ( isEmbeddingSuccesful == false )
            {
                return false;
            }

            // Reset so the return value reflects only whether the flush below succeeds.
            isEmbeddingSuccesful = false;

            // Overwrites sourceFile with the edited pixels as a new PNG at the fixed tile size.
            using ( var stream = await sourceFile.OpenAsync( FileAccessMode.ReadWrite ) )
            {
                var encoder = await BitmapEncoder.CreateAsync( BitmapEncoder.PngEncoderId, stream );

                encoder.SetPixelData( BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    _tileImageWidthAndHeight,
                    _tileImageWidthAndHeight,
                    _tileImageDpi,
                    _tileImageDpi,
                    sourcePixels
                    );

                try
                {
                    await encoder.FlushAsync();

                    isEmbeddingSuccesful = true;
                }
                catch ( Exception ex )
                {
                    Tracer.Trace( "Failed to flush encoder with greyed out tile image data. " + ex, TRACE_ZONE.EXCEPTION );
                }
            }

            return isEmbeddingSuccesful;
        }

        /// <summary>
        /// Maps an accessory ID to its packaged base tile asset URI; Unknown and GenericGear share
        /// the generic Bluetooth image, and any unlisted ID is traced and yields an empty string.
        /// </summary>
        public static string GetBaseImageUriPath( AccessoryId id )
        {
            string uriString = string.Empty;

            switch ( id )
            {
                case AccessoryId.Bh121:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Guru.png";
                    break;
                case AccessoryId.Bh222:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Angel.png";
                    break;
                case AccessoryId.Bh907:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Kuikka.png";
                    break;
                case AccessoryId.Unknown:
                case AccessoryId.GenericGear:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Generic_Bluetooth.png";
                    break;
                case AccessoryId.JblPlayUp:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_JBLPlayUp.png";
                    break;
                case AccessoryId.JblPowerUp:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_JBLPowerUp.png";
                    break;
                case AccessoryId.Md12:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Amanda.png";
                    break;
                case AccessoryId.TreasureTag:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_TreasureTag.png";
                    break;
                case AccessoryId.TreasureTagMini:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_TreasureTagMini.png";
                    break;
                case AccessoryId.Valora:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Valora.png";
                    break;
                case AccessoryId.WirelessCharger:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Myrsky.png";
                    break;
                case AccessoryId.Bh940:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Peltori.png";
                    break;
                case AccessoryId.Lulu:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Lulu.png";
                    break;
                case AccessoryId.Munchkin:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Munchkin.png";
                    break;
                case AccessoryId.Iivana:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Iivana.png";
                    break;
                case AccessoryId.Murano:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Murano.png";
                    break;
                case AccessoryId.Pisa:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Pisa.png";
                    break;
                case AccessoryId.WiredAudio:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Generic_AudioNoMic.png";
                    break;
                case AccessoryId.WiredAudioWithMic:
                    uriString = "ms-appx:///Assets/VisualAssets/Tile_Generic_AudioWithMic.png";
                    break;
                default:
                    Tracer.Trace( "Unrecognized accessory ID: " + Enum.GetName( typeof( AccessoryId ), id ) );
                    break;
            }

            return uriString;
        }

        /// <summary>
        /// Returns greyout tile image uri path for the supplied accessory ID.
        /// Returns empty string on failure.
        /// </summary>
        public static async Task<string> GetGreyedOutUriPath( AccessoryId id, string uriPath, ulong bluetoothAddress )
        {
            string greyOutUriString = uriPath;

            try
            {
                StorageFile sourceFile = await StorageFile.GetFileFromApplicationUriAsync( new Uri( uriPath ) );
                StorageFolder saveFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync( _savedTileFolderName, CreationCollisionOption.OpenIfExists );

                // Enum.GetName gives the member name, e.g. TreasureTag becomes
                // "TreasureTag_greyout.png".
                string fileName = Enum.GetName( typeof( AccessoryId ), id ) + "_greyout.png";

                // ReplaceExisting means any earlier grey copy for this ID is overwritten before it
                // is greyed again.
                var saveFile = await sourceFile.CopyAsync( saveFolder, fileName, NameCollisionOption.ReplaceExisting );

                bool isGreyOutSuccessfull = await ApplyGreyOut( saveFile );

                if ( isGreyOutSuccessfull == true )
                {
                    greyOutUriString = _saveTileFolderPath + fileName;
                }
            }
            catch ( Exception ex )
            {
                // Any failure in loading, copying or greying ends here with an empty string, not
                // with uriPath.
                Tracer.Trace( "Failed to open file. Exception: " + ex );

                return String.Empty;
            }

            return greyOutUriString;
        }

        /// <summary>
        /// Rewrites sourceFile in place as a grey version at 536x536. Fully transparent pixels
        /// become all-zero bytes. Every other pixel becomes opaque, with each colour set to 0x4D
        /// plus 15% of its own value.
        /// </summary>
        public static async Task<bool> ApplyGreyOut( StorageFile sourceFile )
        {
            Tracer.Trace( "Applying greyout to tile image..." );

            bool isGreyOutSuccessfull = false;
            byte[] sourcePixels = null;

            using ( var sourceStream = await sourceFile.OpenAsync( FileAccessMode.Read ) )
            {
                var decoder = await BitmapDecoder.CreateAsync( sourceStream );

                var transform = new BitmapTransform()
                {
                    ScaledWidth = Convert.ToUInt32( _tileImageWidthAndHeight ),
                    ScaledHeight = Convert.ToUInt32( _tileImageWidthAndHeight )
                };

                var pixelDataProvider = await decoder.GetPixelDataAsync(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    transform,
                    ExifOrientationMode.IgnoreExifOrientation,
                    ColorManagementMode.DoNotColorManage
                    );

                sourcePixels = pixelDataProvider.DetachPixelData();

                for ( int i = 0; i < sourcePixels.Length / 4; i++ )
                {
                    // Source pixel byte values:
                    //   [ +0 ] = Blue
                    //   [ +1 ] = Green
                    //   [ +2 ] = Red
                    //   [ +3 ] = Alpha

                    int sourcePixelDataIndex = i * 4;

                    // Reads the four BGRA bytes as one Int32; on a little-endian machine byte 0
                    // lands in bits 0 to 7 and byte 3, the alpha, in bits 24 to 31.
                    int sourcePixel = BitConverter.ToInt32( sourcePixels, sourcePixelDataIndex );

                    // The colour bytes are zeroed as well, so a fully transparent pixel always
                    // ends up as four zero bytes.
                    if ( sourcePixels[ sourcePixelDataIndex + 3 ] == 0 ) // Fully transparent pixel is cleared.
                    {
                        sourcePixels[ sourcePixelDataIndex ] = 0x00; // Blue
                        sourcePixels[ sourcePixelDataIndex + 1 ] = 0x00; // Green
                        sourcePixels[ sourcePixelDataIndex + 2 ] = 0x00; // Red
                        sourcePixels[ sourcePixelDataIndex + 3 ] = 0x00; // Alpha
                    }
                    else
                    {
                        // Base value with alpha 0xFF and 0x4D (77) in each colour byte, so any
                        // pixel with non-zero alpha comes out fully opaque.
                        uint sourceBytes = 0xFF4D4D4D;

                        uint blueSourceBaseValue = 0x00ff0000 & (uint)( sourcePixel );

                        blueSourceBaseValue >>= 16;

                        // The scaled value is at most 255 * 0.15 = 38, and 77 + 38 = 115 fits in
                        // one byte, so the additions below never carry into the next byte.
                        blueSourceBaseValue = (uint)( (float)( blueSourceBaseValue ) * 0.15f );

                        blueSourceBaseValue <<= 16;

                        // Each of the three colour bytes is masked, scaled and shifted back to its
                        // own byte position before it is added, so the channels do not mix.
                        uint argbResultBytes = sourceBytes + blueSourceBaseValue;


                        uint greenSourceBaseValue = 0x0000ff00 & (uint)( sourcePixel );

                        greenSourceBaseValue >>= 8;

                        greenSourceBaseValue = (uint)( (float)( greenSourceBaseValue ) * 0.15f );

                        greenSourceBaseValue <<= 8;

                        argbResultBytes += greenSourceBaseValue;


                        uint redSourceBaseValue = 0x000000ff & (uint)( sourcePixel );

                        redSourceBaseValue = (uint)( (float)( redSourceBaseValue ) * 0.15f );

                        argbResultBytes += redSourceBaseValue;


                        // GetBytes reverses the packing on the same machine, so byte 0 receives
                        // the value built from bits 0 to 7. A white pixel gives 115 in each colour
                        // byte and 255 alpha.
                        byte[] argbValues = BitConverter.GetBytes( argbResultBytes );
                        sourcePixels[ sourcePixelDataIndex ] = argbValues[ 0 ];
                        sourcePixels[ sourcePixelDataIndex + 1 ] = argbValues[ 1 ];
                        sourcePixels[ sourcePixelDataIndex + 2 ] = argbValues[ 2 ];
                        sourcePixels[ sourcePixelDataIndex + 3 ] = argbValues[ 3 ];
                    }
                }
            }

            // The read stream above is closed before the file is reopened for writing.
            using ( var stream = await sourceFile.OpenAsync( FileAccessMode.ReadWrite ) )
            {
                var encoder = await BitmapEncoder.CreateAsync( BitmapEncoder.PngEncoderId, stream );

                encoder.SetPixelData( BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    _tileImageWidthAndHeight,
                    _tileImageWidthAndHeight,
                    _tileImageDpi,
                    _tileImageDpi,
                    sourcePixels
                    );

                try
                {
                    await encoder.FlushAsync();

                    isGreyOutSuccessfull = true;
                }
                catch ( Exception ex )
                {
                    Tracer.Trace( "Failed to flush encoder with greyed out tile image data. " + ex );
                }
            }

            return isGreyOutSuccessfull;
        }

        /// <summary>
        /// Builds the cache file name as Id_State_Left_Right[_Centre].png. For example,
        /// TreasureTag, disconnected, BatteryLow10, Muted and Keys give
        /// "TreasureTag_Disconnected_BatteryLow10_Muted_Keys.png".
        /// </summary>
        public static string GenerateFileName( AccessoryId id,
                                               bool isConnected,
                                               LeftSideImageElement leftElement,
                                               RightSideImageElement rightElement,
                                               CenterImageElement centerElement )
        {
            string fileName = Enum.GetName( typeof( AccessoryId ), id );

            if ( isConnected )
            {
                fileName = fileName + _fileNameElementSeparator + _fileNameConnectedElement;
            }
            else
            {
                fileName = fileName + _fileNameElementSeparator + _fileNameDisconnectedElement;
            }

            // The left and right parts are always present, even for None, e.g.
            // "Bh121_Connected_None_None.png".
            fileName = fileName + _fileNameElementSeparator + Enum.GetName( typeof( LeftSideImageElement ), leftElement );
            fileName = fileName + _fileNameElementSeparator + Enum.GetName( typeof( RightSideImageElement ), rightElement );

            // The centre part is left out when it is None, so tiles without a centre icon keep the
            // shorter name.
            if ( centerElement != CenterImageElement.None )
            {
                fileName = fileName + _fileNameElementSeparator + Enum.GetName( typeof( CenterImageElement ), centerElement );
            }

            fileName = fileName + _fileNameType;

            return fileName;
        }

        /// <summary>
        /// Maps a battery percentage to a left-side icon: below 5 gives BatteryLow0, 5 to 14 gives
        /// BatteryLow10, 15 to 24 gives BatteryLow20, and 25 or more gives None. For example, 12
        /// gives BatteryLow10.
        /// </summary>
        public static LeftSideImageElement GetBatteryLevelElement( int batteryLevel )
        {
            LeftSideImageElement element;

            // Negative levels also fall into this first branch.
            if ( batteryLevel < 5 )
            {
                element = LeftSideImageElement.BatteryLow0;
            }
            else if ( batteryLevel < 15 )
            {
                element = LeftSideImageElement.BatteryLow10;
            }
            else if ( batteryLevel < 25 )
            {
                element = LeftSideImageElement.BatteryLow20;
            }
            else
            {
                element = LeftSideImageElement.None;
            }

            return element;
        }

        /// <summary>
        /// Used only in the trace message below; the parsing itself just looks for "address=".
        /// </summary>
        private const string _legacySecondaryTileFormat = "/Pages/{0}SettingsView.xaml?address={1}";
        /// <summary>
        /// Returns the address as a decimal string, taken from either a plain decimal number or the
        /// text after "address=" in a legacy page URI. Returns an empty string when neither form
        /// matches.
        /// </summary>
        public static string ParseBluetoothAddressStringFromLegacySecondaryTileLaunch( string parameters )
        {
            Tracer.Trace( "Parameter: " + parameters );

            ulong newTileParameter = 0x0;
            // A null or non-numeric parameter fails here and falls through to the legacy check.
            bool isNewTileParameter = ulong.TryParse( parameters, out newTileParameter);

            string addressString = String.Empty;

            if ( isNewTileParameter == true )
            {
                // Formatting the parsed value normalises the text, e.g. "0012345" becomes "12345".
                addressString = newTileParameter.ToString();
            }
            else if ( String.IsNullOrWhiteSpace( parameters ) == false
                && parameters.IndexOf( "address=" ) != -1
                && parameters.Length > parameters.IndexOf( "address=" ) + 9 )
            {
                // Takes everything after the eight characters of "address="; the length check
                // above requires at least two characters there.
                string bluetoothAddressSubstring = parameters.Substring( parameters.IndexOf( "address=" ) + 8 );

                Tracer.Trace( "Substring (address): " + bluetoothAddressSubstring );

                // The text after "address=" is passed to ToUlongFromBtAddress, and that result is
                // formatted as a decimal string.
                addressString = bluetoothAddressSubstring.ToUlongFromBtAddress().ToString();

                Tracer.Trace( "Parsed Bluetooth address: " + addressString );
            }
            else
            {
                // Null, blank, and text without a usable "address=" part all end here with an
                // empty result.
                Tracer.Trace( "Parameter does not match format: " + _legacySecondaryTileFormat );
            }

            return addressString;
        }

        /// <summary>
        /// Returns the address as a number: a plain decimal parameter is parsed directly, and
        /// anything else goes through the legacy string parser. Returns 0 when neither yields a
        /// value.
        /// </summary>
        public static ulong ParseBluetoothAddressFromLegacySecondaryTileLaunch( string parameters )
        {
            ulong newTileAddress = 0x0;

            bool isNewTileParameter = ulong.TryParse( parameters, out newTileAddress );

            if ( isNewTileParameter == false )
            {
                // The string parser tries the plain-number form again first; it fails again here,
                // so the "address=" branch is the one that can succeed.
                string bluetoothAddress = ParseBluetoothAddressStringFromLegacySecondaryTileLaunch( parameters );
                if ( !string.IsNullOrEmpty( bluetoothAddress ) )
                {
                    // On failure TryParse sets newTileAddress to 0, which is then returned.
                    ulong.TryParse( bluetoothAddress, out newTileAddress );
                }
            }

            return newTileAddress;
        }
    }
}
