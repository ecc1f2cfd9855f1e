/*
 * Decodes the reply to the error-buffer query into ErrorBufferContent. A leading 0x04 means an
 * empty buffer. Otherwise the text between the first 0x02 and the next 0x03 must be
 * "code,message". For example, 02 then 7,"Some text" then 03 yields code 7 and message Some text.
 * Every structural failure throws InvalidDataException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal sealed class ErrorBufferContentParser : IEnquiryResponseParser<ErrorBufferContent>
{
    public ErrorBufferContent Parse(byte[] receivedBytes)
    {
        if (receivedBytes is null)
        {
            throw new ArgumentNullException(nameof(receivedBytes));
        }

        const int endOfTransmission = 0x04;

        // Checked before any delimiter search, so a reply starting with 0x04 never needs 0x02 or
        // 0x03. An empty array makes this index throw IndexOutOfRangeException.
        if (receivedBytes[0] == endOfTransmission)
        {
            return new ErrorBufferContent();
        }

        const int startOfText = 0x02;
        const int endOfText = 0x03;

        int startOfTextIndex = Array.FindIndex(receivedBytes, singleByte => singleByte == startOfText);
        if (startOfTextIndex == -1)
        {
            throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NoStartOfTextInBytesToParseFormat, Helper.ToHexString(receivedBytes)));
        }

        int startIndex = startOfTextIndex + 1;

        int endIndex = Array.FindIndex(receivedBytes, startIndex, singleByte => singleByte == endOfText);
        if (endIndex == -1)
        {
            throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NoEndOfTextInBytesToParseFormat, Helper.ToHexString(receivedBytes)));
        }

        int count = endIndex - startIndex;

        string errorBufferContent = Encoding.ASCII.GetString(receivedBytes, startIndex, count);

        string[] items = errorBufferContent.Split(',');

        // Exactly one comma is required, so a message text that itself contains a comma is
        // rejected as an invalid structure.
        if (items.Length != 2)
        {
            throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.ParsingErrorBufferFailedInvalidStructureFormat, errorBufferContent));
        }

        string errorCodeString = items[0];

        // The code is parsed with the current thread culture, unlike the status-register parser,
        // which uses the invariant culture.
        if (int.TryParse(errorCodeString, NumberStyles.Integer, Thread.CurrentThread.CurrentCulture, out int errorCode))
        {
            string errorMessageString = items[1];

            // Strips quotes, CR and LF from both ends only. A message that becomes blank makes
            // ErrorBufferContent throw ArgumentException.
            string errorMessage = errorMessageString.Trim(new[] { '"', '\r', '\n' });

            return new ErrorBufferContent(errorCode, errorMessage);
        }

        throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.ParsingErrorBufferFailedInvalidErrorCodeFormat, errorCodeString, errorBufferContent));
    }
}
