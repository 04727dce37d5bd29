/*
 * Exception with a caller-supplied message, plus the constructor that rebuilds it from
 * SerializationInfo.
 */
using System.Runtime.Serialization;

namespace MellaNo.ImageCaptureService.Exceptions;

[Serializable]
public sealed class TcpPortNotAvailableException : Exception
{
    public TcpPortNotAvailableException(string message) : base(message)
    {
    }

    private TcpPortNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
