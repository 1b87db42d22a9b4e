// Stand-in for the platform's Windows.Storage.Streams (buffers, random-access streams, DataReader and
// DataWriter) and the System.Runtime.InteropServices.WindowsRuntime byte-array extensions.
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    public sealed class Buffer : IBuffer
    {
        public Buffer(byte[] data)
        {
            Data = data ?? new byte[0];
        }

        internal byte[] Data { get; }

        public uint Length => (uint)Data.Length;
    }

    public interface IInputStream : IDisposable
    {
    }

    public interface IRandomAccessStream : IInputStream
    {
        ulong Size { get; }

        IInputStream GetInputStreamAt(ulong position);
    }

    /// <summary>A random-access stream over a .NET stream.</summary>
    public sealed class RandomAccessStream : IRandomAccessStream
    {
        public RandomAccessStream(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }

        public ulong Size => (ulong)Stream.Length;

        /// <summary>
        /// This returns the same object, moved to the position, so a reader made from it shares
        /// this stream's single position; the platform returns a separate input stream with its own
        /// position.
        /// </summary>
        public IInputStream GetInputStreamAt(ulong position)
        {
            Stream.Position = (long)position;
            return this;
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }

    public sealed class DataReader : IDisposable
    {
        private readonly Stream _source;
        private readonly MemoryStream _loaded = new MemoryStream();

        public DataReader(IInputStream inputStream)
        {
            _source = ((RandomAccessStream)inputStream).Stream;
        }

        private DataReader(byte[] data)
        {
            _loaded.Write(data, 0, data.Length);
            _loaded.Position = 0;
        }

        public static DataReader FromBuffer(IBuffer buffer)
        {
            return new DataReader(((Buffer)buffer).Data);
        }

        public IAsyncOperation<uint> LoadAsync(uint count)
        {
            return AsyncOperation<uint>.Run(async () =>
            {
                var bytes = new byte[count];
                var read = await _source.ReadAsync(bytes, 0, (int)count);
                var position = _loaded.Position;
                _loaded.Seek(0, SeekOrigin.End);
                _loaded.Write(bytes, 0, read);
                _loaded.Position = position;
                return (uint)read;
            });
        }

        public byte ReadByte()
        {
            var value = _loaded.ReadByte();
            if (value < 0) throw new InvalidOperationException("The operation attempted to access data outside the valid range.");
            return (byte)value;
        }

        public void ReadBytes(byte[] value)
        {
            if (_loaded.Length - _loaded.Position < value.Length) throw new InvalidOperationException("The operation attempted to access data outside the valid range.");
            _loaded.Read(value, 0, value.Length);
        }

        public string ReadString(uint codeUnitCount)
        {
            var bytes = new byte[codeUnitCount];
            ReadBytes(bytes);
            return global::System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Only the loaded bytes are freed and the source stream stays open, whereas the platform's
        /// DataReader closes the stream it reads from when it is disposed.
        /// </summary>
        public void Dispose()
        {
            _loaded.Dispose();
        }
    }

    public sealed class DataWriter
    {
        private MemoryStream _data = new MemoryStream();

        public void WriteByte(byte value)
        {
            _data.WriteByte(value);
        }

        public IBuffer DetachBuffer()
        {
            var buffer = new Buffer(_data.ToArray());
            _data = new MemoryStream();
            return buffer;
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    using global::Windows.Storage.Streams;

    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            return new global::Windows.Storage.Streams.Buffer(source);
        }

        public static byte[] ToArray(this IBuffer source)
        {
            return (byte[])((global::Windows.Storage.Streams.Buffer)source).Data.Clone();
        }
    }
}
