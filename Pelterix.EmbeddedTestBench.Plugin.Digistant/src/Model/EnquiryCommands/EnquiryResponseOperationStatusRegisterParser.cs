/*
 * Turns a status-register reply into EnquiryOperationStatusRegister. It locates the first 0x02 and
 * the first 0x03 after it, decodes the bytes between them as ASCII, parses that text as an
 * invariant-culture integer and casts the result to the flags enum. A missing delimiter or
 * non-integer text throws InvalidDataException with the reply as a hex dump. For example, 02 35 31
 * 32 03 decodes to "512" and yields the value 512. Bytes before 0x02 and after 0x03, such as a
 * block-check byte, are ignored.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal sealed class EnquiryResponseOperationStatusRegisterParser : IEnquiryResponseParser<EnquiryOperationStatusRegister>
{
    public EnquiryOperationStatusRegister Parse(byte[] receivedBytes)
    {
        if (receivedBytes is null)
        {
            throw new ArgumentNullException(nameof(receivedBytes));
        }

        const int startOfText = 0x02;
        const int endOfText = 0x03;

        int startOfTextIndex = Array.FindIndex(receivedBytes, singleByte => singleByte == startOfText);
        if (startOfTextIndex == -1)
        {
            throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NoStartOfTextInBytesToParseFormat, Helper.ToHexString(receivedBytes)));
        }

        int startIndex = startOfTextIndex + 1;

        // The search starts past the 0x02 byte, so the end marker is always found after the start
        // marker.
        int endIndex = Array.FindIndex(receivedBytes, startIndex, singleByte => singleByte == endOfText);
        if (endIndex == -1)
        {
            throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NoEndOfTextInBytesToParseFormat, Helper.ToHexString(receivedBytes)));
        }

        int count = endIndex - startIndex;

        string operationStatusRegisterString = Encoding.ASCII.GetString(receivedBytes, startIndex, count);

        if (int.TryParse(operationStatusRegisterString, NumberStyles.Integer, CultureInfo.InvariantCulture, out int operationStatusRegisterNumeric))
        {
            // The cast keeps every bit as received, including bits with no named flag.
            return new EnquiryOperationStatusRegister((Model.StatusRegisters.OperationStatusRegisters)operationStatusRegisterNumeric);
        }

        throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.EnquiryOperationStatusRegisterIntParsingFailedFormat, operationStatusRegisterString, Helper.ToHexString(receivedBytes)));
    }
}
