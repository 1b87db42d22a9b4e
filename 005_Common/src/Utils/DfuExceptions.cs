/*
 * Four exception types for DFU parsing failures: DfuFormatException for truncated or malformed
 * bytes, DfuVersionException for an unsupported prefix format version, plus not-supported and
 * content variants.
 */
using System;

namespace Common.Utils
{
    class DfuFormatException:Exception
    {
        public DfuFormatException() : base()
        {
        }

        public DfuFormatException(string message) : base(message)
        {
        }
    }

    class DfuNotSupportedException:Exception
    {
        public DfuNotSupportedException() : base()
        {
        }

        public DfuNotSupportedException(string message) : base(message)
        {
        }
    }

    class DfuVersionException : Exception
    {
        public DfuVersionException(string message) : base(message)
        {
        }
    }

    class DfuContentException : Exception
    {
        public DfuContentException(string message) : base(message)
        {
        }
    }
}
