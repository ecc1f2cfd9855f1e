using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System;
using System.ComponentModel;
using System.Text;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Exceptions;

/// <summary>
/// Raised for an error the device reported in its error buffer. It keeps the hardware, the failed
/// command and the buffer contents so that ToString can list them.
/// </summary>
public sealed class DigistantErrorException : DigistantTransmissionException
{
    private readonly IDigistantHardwareType digistantHardwareType;
    private readonly ICommandBase commandBase;
    private readonly ErrorBufferContent errorBufferContent;

    public DigistantErrorException() : base(ExceptionMessages.DigistantTransmissionDefaultMessage) { }

    public DigistantErrorException([Localizable(true)] string message) : base(message) { }

    public DigistantErrorException([Localizable(true)] string message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// The message is formatted in the current thread culture from the buffer's error message and
    /// error code.
    /// </summary>
    internal DigistantErrorException(IDigistantHardwareType digistantHardwareType, ICommandBase commandBase, ErrorBufferContent errorBufferContent)
        : base(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, ExceptionMessages.DigistantErrorBufferMessageFormat, errorBufferContent.ErrorMessage, errorBufferContent.ErrorCode))
    {
        this.digistantHardwareType = digistantHardwareType ?? throw new ArgumentNullException(nameof(digistantHardwareType));
        this.commandBase = commandBase ?? throw new ArgumentNullException(nameof(commandBase));
        this.errorBufferContent = errorBufferContent ?? throw new ArgumentNullException(nameof(errorBufferContent));
    }

    public override string ToString()
    {
        // The public constructors leave these fields null, so such instances use the base text
        // only.
        if (digistantHardwareType is null || commandBase is null || errorBufferContent is null) return base.ToString();
        StringBuilder sb = new();

        var hardwareString = string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, StringLUT.DigistantHardwareInformationFormat, digistantHardwareType.GroupAddress, digistantHardwareType.UserAddress);
        var commandString = commandBase.ToString();
        var errorString = $"{errorBufferContent.ErrorCode}: {errorBufferContent.ErrorMessage}";

        // The device code and text come first, then the base text with the stack trace, then the
        // group and user address, then the command.
        sb.AppendLine(errorString);
        sb.AppendLine(base.ToString());
        sb.AppendLine(hardwareString);
        sb.AppendLine(commandString);
        return sb.ToString();
    }
}
