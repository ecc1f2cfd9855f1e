/*
 * Checks a measured value against a lower and an upper border. It returns an empty string when the
 * value lies within them, or a localized message naming the value and the border it crossed. The
 * border setters call Changed on any change of magnitude or unit. The configuration text uses the
 * current culture, while the XML export writes both borders with the invariant culture.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;

/// <summary>
/// Accepts a measured value between two borders (both inclusive). UnitsNet compares across units,
/// so the borders may be given in another unit than the measurement. Serialized through
/// AbsoluteValuesValidatorSurrogated.
/// </summary>
[DataContract(IsReference = true)]
public sealed class AbsoluteValuesValidator<T> : MeasurementValidatorBase<T> where T : IQuantity, IComparable<T>, IEquatable<T>
{
    private T lowerBorder;
    private T upperBorder;

    public T LowerBorder
    {
        get => lowerBorder;
        set
        {
            // A change of unit alone also counts. Replacing 1 V by 1000 mV compares as 0, but the
            // units differ, so the border is replaced and Changed runs.
            if (lowerBorder.CompareTo(value) != 0 || !Equals(lowerBorder.Unit, value.Unit))
            {
                lowerBorder = value;
                Changed();
            }
        }
    }

    public T UpperBorder
    {
        get => upperBorder;
        set
        {
            if (upperBorder.CompareTo(value) != 0 || !Equals(upperBorder.Unit, value.Unit))
            {
                upperBorder = value;
                Changed();
            }
        }
    }

    public AbsoluteValuesValidator(T lowerBorder, T upperBorder)
    {
        this.lowerBorder = lowerBorder;
        this.upperBorder = upperBorder;
    }

    public override string Validate(IMeasurementResultResponse<T> measurementResult)
    {
        ArgumentNullException.ThrowIfNull(measurementResult);

        T measuredValue = measurementResult.MeasuredValue;
        // The lower border is checked first, so a value that is too low is never tested against
        // the upper border. A value equal to a border passes, since only strictly smaller or
        // larger values fail.
        if (measuredValue.CompareTo(lowerBorder) < 0)
        {
            return string.Format(CultureInfo.CurrentCulture, StringLUT.ExportValidationAbsoluteValueResultsValueToLowFormat, measuredValue.ToString(null, CultureInfo.CurrentCulture), lowerBorder.ToString(null, CultureInfo.CurrentCulture));
        }

        if (measuredValue.CompareTo(upperBorder) > 0)
        {
            return string.Format(CultureInfo.CurrentCulture, StringLUT.ExportValidationAbsoluteValueResultsValueToHighFormat, measuredValue.ToString(null, CultureInfo.CurrentCulture), upperBorder.ToString(null, CultureInfo.CurrentCulture));
        }

        // The empty string stands for a passed check.
        return string.Empty;
    }

    private string PropertiesText() => string.Format(CultureInfo.CurrentCulture, StringLUT.ExportValidationAbsoluteValuesPropertiesFormat, lowerBorder.ToString(null, CultureInfo.CurrentCulture), upperBorder.ToString(null, CultureInfo.CurrentCulture));

    public override void GetConfiguration(StringBuilder sb)
    {
        ArgumentNullException.ThrowIfNull(sb);
        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}" + Environment.NewLine, StringLUT.Validation, PropertiesText());
    }

    public override IMeasurementValidator<T> CreateDeepCopy() => new AbsoluteValuesValidator<T>(lowerBorder, upperBorder);

    /// <summary>
    /// Unlike the setters, equality uses CompareTo alone, so borders of 1 V and 1000 mV count as
    /// equal here.
    /// </summary>
    public override bool Equals(IMeasurementValidator<T>? other) =>
        other is AbsoluteValuesValidator<T> otherValidator
        && lowerBorder.CompareTo(otherValidator.lowerBorder) == 0
        && upperBorder.CompareTo(otherValidator.upperBorder) == 0;

    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(exporter);
        base.WriteToXml(decider, parameters, exporter, cancellationToken);
        // The invariant culture keeps the exported border text independent of the user's culture,
        // unlike GetConfiguration, which uses the current culture.
        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(LowerBorder), StringLUT.LowerBorder, lowerBorder.ToString(null, CultureInfo.InvariantCulture), cancellationToken);
        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(UpperBorder), StringLUT.UpperBorder, upperBorder.ToString(null, CultureInfo.InvariantCulture), cancellationToken);
    }
}
