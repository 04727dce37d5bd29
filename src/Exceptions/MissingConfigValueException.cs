/*
 * Exception for a required configuration value that is absent; its message names the key, e.g.
 * "Config must contain Port".
 */
using System.Runtime.Serialization;

namespace MellaNo.ImageCaptureService.Exceptions;

[Serializable]
public sealed class MissingConfigValueException : Exception
{
    public MissingConfigValueException(string configName) : base($"Config must contain {configName}")
    {
    }

    private MissingConfigValueException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
