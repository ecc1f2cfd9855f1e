/*
 * Checks a measured quantity against a band around a set value, where each edge of the band is
 * given as a non-negative percentage, and reports a failure as localized text. The three data
 * members are the whole state. Their setters validate the new value, compare it with the stored
 * one and call Changed, so the dirty flag and PropertyChanged of MeasurementValidatorBase follow
 * each real change. Validate and GetConfiguration format for display with the current culture,
 * while WriteToXml exports with the invariant culture. The temperature and resistance subclasses
 * only add CreateDeepCopy.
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
/// Accepts a measured value within a lower and an upper deviation (in percent of the set value's
/// magnitude) around the set value, both inclusive. The measured value is compared in the set
/// value's unit.
/// </summary>
[DataContract(IsReference = true)]
public abstract class PercentageValidatorBase<T> : MeasurementValidatorBase<T> where T : IQuantity, IComparable<T>, IEquatable<T>
{
    /// <summary>
    /// Its unit also fixes the unit in which Validate compares the measured value and in which both
    /// values are printed.
    /// </summary>
    [DataMember]
    private T setValue;

    [DataMember]
    private double lowerPercentage;

    [DataMember]
    private double upperPercentage;

    public T SetValue
    {
        get => setValue;
        set
        {
            // A change of unit counts as a change even when CompareTo finds the magnitudes equal,
            // because the unit decides how Validate converts and how the value is shown.
            if (setValue.CompareTo(value) != 0 || !Equals(setValue.Unit, value.Unit))
            {
                setValue = value;
                Changed();
            }
        }
    }

    public double LowerPercentage
    {
        get => lowerPercentage;
        set
        {
            // The range check runs before the comparison, so NaN or a negative value throws even
            // when it would match the stored value.
            ThrowOnInvalidPercentage(value, nameof(value));
            // Only a difference that Helper.ApproximateEquals does not absorb marks the validator
            // dirty and raises PropertyChanged.
            if (!Helper.ApproximateEquals(lowerPercentage, value))
            {
                lowerPercentage = value;
                Changed();
            }
        }
    }

    public double UpperPercentage
    {
        get => upperPercentage;
        set
        {
            // Same order and rule as in LowerPercentage.
            ThrowOnInvalidPercentage(value, nameof(value));
            if (!Helper.ApproximateEquals(upperPercentage, value))
            {
                upperPercentage = value;
                Changed();
            }
        }
    }

    protected PercentageValidatorBase(T setValue, double lowerPercentage, double upperPercentage)
    {
        // The constructor writes the fields directly, so a new validator starts clean and raises
        // no PropertyChanged.
        ThrowOnInvalidPercentage(lowerPercentage, nameof(lowerPercentage));
        ThrowOnInvalidPercentage(upperPercentage, nameof(upperPercentage));

        this.setValue = setValue;
        this.lowerPercentage = lowerPercentage;
        this.upperPercentage = upperPercentage;
    }

    private static void ThrowOnInvalidPercentage(double percentage, string paramName)
    {
        // Zero is allowed and puts that edge exactly on the set value; NaN needs its own test
        // because every comparison with it is false.
        if (double.IsNaN(percentage) || percentage < 0)
        {
            throw new ArgumentOutOfRangeException(paramName, percentage, ExceptionMessages.DoubleNotValidPercentage);
        }
    }

    public override string Validate(IMeasurementResultResponse<T> measurementResult)
    {
        ArgumentNullException.ThrowIfNull(measurementResult);

        double nominal = setValue.As(setValue.Unit);
        // A measured 0.1 kΩ against a set value in ohms is compared as 100.
        double measured = measurementResult.MeasuredValue.As(setValue.Unit);
        // Example: set value 100 Ω with lower 5 and upper 10 gives limits 95 and 110 Ω. Math.Abs
        // keeps the lower limit below a negative set value: -20 °C with 10 each way gives -22 to
        // -18.
        double lowerLimit = nominal - Math.Abs(nominal) * lowerPercentage / 100;
        double upperLimit = nominal + Math.Abs(nominal) * upperPercentage / 100;
        string measuredText = measurementResult.MeasuredValue.ToString(null, CultureInfo.CurrentCulture);
        string setValueText = setValue.ToString(null, CultureInfo.CurrentCulture);

        // Both limits are inclusive: 110 Ω passes in the example above and 94 Ω is reported as too
        // low.
        if (measured < lowerLimit)
        {
            // The message names the percentage and the set value, not the computed limit.
            return string.Format(CultureInfo.CurrentCulture, StringLUT.ExportValidationPercentageResultsValueToLowFormat, measuredText, lowerPercentage, setValueText);
        }

        if (measured > upperLimit)
        {
            return string.Format(CultureInfo.CurrentCulture, StringLUT.ExportValidationPercentageResultsValueToHighFormat, measuredText, upperPercentage, setValueText);
        }

        return string.Empty;
    }

    public override void GetConfiguration(StringBuilder sb)
    {
        ArgumentNullException.ThrowIfNull(sb);
        string properties = string.Format(CultureInfo.CurrentCulture, StringLUT.ExportValidationPercentagePropertiesFormat, setValue.ToString(null, CultureInfo.CurrentCulture), lowerPercentage, upperPercentage);
        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}" + Environment.NewLine, StringLUT.Validation, properties);
    }

    /// <summary>
    /// Set values are matched by CompareTo alone, so unlike the SetValue setter the unit is not
    /// compared here; the exact runtime type must also match.
    /// </summary>
    public override bool Equals(IMeasurementValidator<T>? other) =>
        other is PercentageValidatorBase<T> otherValidator
        && other.GetType() == GetType()
        && setValue.CompareTo(otherValidator.setValue) == 0
        && Helper.ApproximateEquals(lowerPercentage, otherValidator.lowerPercentage)
        && Helper.ApproximateEquals(upperPercentage, otherValidator.upperPercentage);

    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        // The null check comes before the base call, so a null exporter throws
        // ArgumentNullException even when cancellation was already requested.
        ArgumentNullException.ThrowIfNull(exporter);
        base.WriteToXml(decider, parameters, exporter, cancellationToken);
        // The invariant culture keeps exported values independent of the user's locale, unlike the
        // text built by GetConfiguration.
        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(SetValue), StringLUT.SetValue, setValue.ToString(null, CultureInfo.InvariantCulture), cancellationToken);
        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(LowerPercentage), StringLUT.LowerPercentageValue, lowerPercentage.ToString(CultureInfo.InvariantCulture), cancellationToken);
        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(UpperPercentage), StringLUT.UpperPercentageValue, upperPercentage.ToString(CultureInfo.InvariantCulture), cancellationToken);
    }
}
