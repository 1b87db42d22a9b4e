// Stand-in for the platform's Windows.Graphics.Imaging (PNG decoding and encoding of Bgra8 pixel data, with a
// scaling transform) on the BigGustave PNG package, and for Windows.Graphics.Display: the phone's screen at a
// scale of 1.0 (one raw pixel per view pixel).
using System;
using System.IO;
using System.Threading.Tasks;
using BigGustave;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Graphics.Imaging
{
    public enum BitmapPixelFormat
    {
        Bgra8 = 87,
    }

    public enum BitmapAlphaMode
    {
        Straight = 1,
    }

    public enum ExifOrientationMode
    {
        IgnoreExifOrientation = 0,
        RespectExifOrientation = 1,
    }

    public enum ColorManagementMode
    {
        DoNotColorManage = 0,
    }

    /// <summary>A scaling of the decoded frame; 0 keeps the frame's own size. Sampling is nearest-neighbor, the
    /// platform's default interpolation.</summary>
    public sealed class BitmapTransform
    {
        public uint ScaledWidth { get; set; }

        public uint ScaledHeight { get; set; }
    }

    public sealed class PixelDataProvider
    {
        private byte[] _pixels;

        internal PixelDataProvider(byte[] pixels)
        {
            _pixels = pixels;
        }

        public byte[] DetachPixelData()
        {
            var pixels = _pixels ?? throw new InvalidOperationException("The pixel data has already been detached.");
            _pixels = null;
            return pixels;
        }
    }

    public sealed class BitmapDecoder
    {
        private readonly Png _png;

        private BitmapDecoder(Png png)
        {
            _png = png;
        }

        /// <summary>Decodes the PNG held by the stream (read from its start).</summary>
        public static IAsyncOperation<BitmapDecoder> CreateAsync(IRandomAccessStream stream)
        {
            var source = (stream as RandomAccessStream)?.Stream ?? throw new ArgumentException("The stream is not a phone stream.", nameof(stream));
            return AsyncOperation<BitmapDecoder>.Run(async () =>
            {
                var bytes = new MemoryStream();
                source.Position = 0;
                await source.CopyToAsync(bytes);
                return new BitmapDecoder(Png.Open(bytes.ToArray(), (IChunkVisitor)null));
            });
        }

        /// <summary>The frame's pixels as Bgra8 with straight alpha, 4 bytes a pixel, row after row, scaled as the
        /// transform asks. A PNG carries no EXIF orientation and no colour profile is applied.</summary>
        public IAsyncOperation<PixelDataProvider> GetPixelDataAsync(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, BitmapTransform transform,
            ExifOrientationMode exifOrientationMode, ColorManagementMode colorManagementMode)
        {
            return AsyncOperation<PixelDataProvider>.Run(() => Task.FromResult(new PixelDataProvider(Pixels(transform))));
        }

        private byte[] Pixels(BitmapTransform transform)
        {
            int sourceWidth = _png.Width, sourceHeight = _png.Height;
            int width = transform != null && transform.ScaledWidth > 0 ? (int)transform.ScaledWidth : sourceWidth;
            int height = transform != null && transform.ScaledHeight > 0 ? (int)transform.ScaledHeight : sourceHeight;
            var pixels = new byte[width * height * 4];
            for (var y = 0; y < height; y++)
            {
                var sy = Math.Min(sourceHeight - 1, (int)((y + 0.5) * sourceHeight / height));
                for (var x = 0; x < width; x++)
                {
                    var sx = Math.Min(sourceWidth - 1, (int)((x + 0.5) * sourceWidth / width));
                    var pixel = _png.GetPixel(sx, sy);
                    var i = (y * width + x) * 4;
                    pixels[i] = pixel.B;
                    pixels[i + 1] = pixel.G;
                    pixels[i + 2] = pixel.R;
                    pixels[i + 3] = _png.HasAlphaChannel ? pixel.A : (byte)255;
                }
            }
            return pixels;
        }
    }

    public sealed class BitmapEncoder
    {
        private readonly Stream _target;
        private byte[] _pixels;
        private uint _width;
        private uint _height;

        private BitmapEncoder(Stream target)
        {
            _target = target;
        }

        public static Guid PngEncoderId { get; } = new Guid("27949969-876a-41d7-9447-568f6a35a4dc");

        /// <summary>An encoder writing to the stream; only the PNG encoder is here.</summary>
        public static IAsyncOperation<BitmapEncoder> CreateAsync(Guid encoderId, IRandomAccessStream stream)
        {
            if (encoderId != PngEncoderId) throw new ArgumentException("The component cannot be found.", nameof(encoderId));
            var target = (stream as RandomAccessStream)?.Stream ?? throw new ArgumentException("The stream is not a phone stream.", nameof(stream));
            return AsyncOperation<BitmapEncoder>.FromResult(new BitmapEncoder(target));
        }

        /// <summary>Keeps the frame's Bgra8 pixels (straight alpha), 4 bytes a pixel, row after row.</summary>
        public void SetPixelData(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, uint width, uint height, double dpiX, double dpiY, byte[] pixels)
        {
            if (pixels == null) throw new ArgumentNullException(nameof(pixels));
            if ((long)width * height * 4 != pixels.Length) throw new ArgumentException("The pixel data does not match the width and height.", nameof(pixels));
            _width = width;
            _height = height;
            _pixels = (byte[])pixels.Clone();
        }

        /// <summary>Writes the PNG to the stream from its start; the stream ends where the image ends.</summary>
        public IAsyncAction FlushAsync()
        {
            return AsyncAction.FromTask(Task.Run(async () =>
            {
                if (_pixels == null) throw new InvalidOperationException("No pixel data was set.");
                var builder = PngBuilder.Create((int)_width, (int)_height, true);
                for (var y = 0; y < (int)_height; y++)
                {
                    for (var x = 0; x < (int)_width; x++)
                    {
                        var i = (y * (int)_width + x) * 4;
                        builder.SetPixel(new Pixel(_pixels[i + 2], _pixels[i + 1], _pixels[i], _pixels[i + 3], false), x, y);
                    }
                }
                var png = builder.Save();
                _target.Position = 0;
                await _target.WriteAsync(png, 0, png.Length);
                _target.SetLength(png.Length);
                await _target.FlushAsync();
            }));
        }
    }
}

namespace Windows.Graphics.Display
{
    public sealed class DisplayInformation
    {
        private static readonly DisplayInformation Current = new DisplayInformation();

        private DisplayInformation()
        {
        }

        public static DisplayInformation GetForCurrentView() => Current;

        /// <summary>Raw pixels per view pixel: the phone's screen at scale 1.0.</summary>
        public double RawPixelsPerViewPixel => 1.0;
    }
}
