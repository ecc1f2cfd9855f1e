using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Exceptions;

/// <summary>
/// Base type for failures while communicating with the device. The parameterless form uses the
/// resource default message.
/// </summary>
public class DigistantTransmissionException : Exception
{
    public DigistantTransmissionException() : base(ExceptionMessages.DigistantTransmissionDefaultMessage) { }

    public DigistantTransmissionException([Localizable(true)] string message) : base(message) { }

    public DigistantTransmissionException([Localizable(true)] string message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// Lets derived types restore state during runtime serialization.
    /// </summary>
    protected DigistantTransmissionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
