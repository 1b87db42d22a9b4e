using System;
using System.IO;

namespace DeviceHub.ServiceUpdater
{
    /// <summary>
    /// Decodes the service content that the app package ships encoded. That content and its key
    /// are hidden from this tree (see the README), so no decoding is written here: every call
    /// fails, and the update stops at its copy step with CopyingNewFilesFailed.
    /// </summary>
    public class XorEncoder : IEncoder
    {
        public XorEncoder(IFile file)
        {
        }

        public void Decode(Stream input, Stream output)
        {
            throw Hidden();
        }

        public void Encode(Stream input, Stream output)
        {
            throw Hidden();
        }

        public void Decode(string input, string output)
        {
            throw Hidden();
        }

        public void Encode(string input, string output)
        {
            throw Hidden();
        }

        private static NotSupportedException Hidden()
        {
            return new NotSupportedException("hidden content: not decoded here");
        }
    }
}
