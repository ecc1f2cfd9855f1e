/*
 * Extracts a measured value from a device reply. It takes the ASCII text between the first STX and
 * the next ETX, converts it with DeviceUnits.FromDeviceText and accepts it only when the result is
 * of the parser's quantity type T. Each failure throws InvalidDataException with the received
 * bytes as hex: no STX, no ETX after it, or a value that is not a T. The four sealed classes close
 * T for voltage, current, resistance and temperature.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.MeasurementResultParser
{
    /// <summary>
    /// Parses the reply to FETC?: 0x02, the measured value as invariant number, one space and the
    /// unit suffix (V, A, OHM, CEL, FAR or K), an optional LF, 0x03. For example "0.5 V" or
    /// "23.4 CEL". The suffix must denote a quantity of type T.
    /// </summary>
    internal abstract class MeasurementParserBase<T> : IEnquiryResponseParser<IMeasurementResultResponse<T>> where T : IQuantity
    {
        public IMeasurementResultResponse<T> Parse(byte[] receivedBytes)
        {
            if (receivedBytes is null)
            {
                throw new ArgumentNullException(nameof(receivedBytes));
            }

            int startOfTextIndex = Array.IndexOf(receivedBytes, (byte)TelegramCodes.STX);
            if (startOfTextIndex == -1)
            {
                throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NoStartOfTextInBytesToParseFormat, Digistant.Helper.ToHexString(receivedBytes)));
            }

            int startIndex = startOfTextIndex + 1;
            // The search starts just after the STX, so an earlier ETX is ignored; bytes before STX
            // and after ETX are dropped. For STX "0.5 V" ETX the indices are 0 and 6, so the five
            // characters between them are decoded.
            int endIndex = Array.IndexOf(receivedBytes, (byte)TelegramCodes.ETX, startIndex);
            if (endIndex == -1)
            {
                throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NoEndOfTextInBytesToParseFormat, Digistant.Helper.ToHexString(receivedBytes)));
            }

            string measuredValueText = Encoding.ASCII.GetString(receivedBytes, startIndex, endIndex - startIndex);

            // A null result fails this pattern and falls through to the throw. So does a quantity
            // of another type, such as an "A" reply given to the voltage parser.
            if (DeviceUnits.FromDeviceText(measuredValueText) is T measuredValue)
            {
                return new MeasurementResultResponse<T>(measuredValue);
            }

            throw new InvalidDataException(string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.ParsingOfMeasuredValueFailedFormat, measuredValueText.Trim(), Digistant.Helper.ToHexString(receivedBytes)));
        }
    }

    internal sealed class VoltageMeasurementParser : MeasurementParserBase<ElectricPotential>
    {
    }

    internal sealed class CurrentMeasurementParser : MeasurementParserBase<ElectricCurrent>
    {
    }

    internal sealed class ResistanceMeasurementParser : MeasurementParserBase<ElectricResistance>
    {
    }

    internal sealed class TemperatureMeasurementParser : MeasurementParserBase<Temperature>
    {
    }
}
