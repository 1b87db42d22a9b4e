/*
 * Declares paired encode and decode operations that read an input and write the result to an
 * output, over streams or strings.
 */
using System.IO;
using Windows.Storage;
using Common.Utils;

namespace DeviceHub.ServiceUpdater
{
    public interface IEncoder
    {
        void Decode(Stream input, Stream output);
        void Encode(Stream input, Stream output);
        void Decode(string input, string output);
        void Encode(string input, string output);
    }
}
