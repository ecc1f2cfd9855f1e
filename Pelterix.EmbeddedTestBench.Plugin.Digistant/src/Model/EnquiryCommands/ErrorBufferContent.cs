/*
 * Immutable pair of an error code and its message. The parameterless constructor yields code 0
 * with "NO ERROR". The message must be non-null and not blank, while the code may be any int,
 * including a negative one.
 */
using System;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal sealed class ErrorBufferContent
{
    public int ErrorCode
    {
        get;
    }

    public string ErrorMessage
    {
        get;
    }

    public ErrorBufferContent() : this(0, "NO ERROR")
    {
    }

    public ErrorBufferContent(int errorCode, string errorMessage)
    {
        if (errorMessage is null)
        {
            throw new ArgumentNullException(nameof(errorMessage));
        }

        if (string.IsNullOrWhiteSpace(errorMessage))
        {
            throw new ArgumentException(ExceptionMessages.StringIsEmptyOrContainsOnlyWhiteSpaces, nameof(errorMessage));
        }

        this.ErrorCode = errorCode;
        this.ErrorMessage = errorMessage;
    }
}
