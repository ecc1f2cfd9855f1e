using System;
using System.Threading;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant;

/// <summary>
/// Extension-method guards that check UnitsNet quantities and an integer for the Digistant model
/// and throw with localized messages. The unit checks accept a fixed set of units. The range checks
/// compare the input against minimum and maximum limits from Constants, with both ends inclusive,
/// and on failure they show those limits in the input's own unit through the private message
/// builders. Every range guard throws ArgumentOutOfRangeException carrying the parameter name and
/// the rejected value when a name is given, and a plain ArgumentException with only the message
/// when it is not.
/// </summary>
internal static class ThrowHelper
{
    /// <summary>
    /// Converts both limits to the caller's unit so the message matches the input: whatever unit
    /// the limits are stored in, a milliampere input has its limits shown in milliamperes. Each
    /// limit is then formatted with UnitsNet's "s2" format in the current thread culture and
    /// inserted into the shared range format.
    /// </summary>
    private static string ExceptionMessageForCurrentOutOfRange(ElectricCurrentUnit electricCurrentUnit,
        ElectricCurrent minimumCurrent, ElectricCurrent maximumCurrent)
    {
        var minimumValue = minimumCurrent.ToUnit(electricCurrentUnit);
        var maximumValue = maximumCurrent.ToUnit(electricCurrentUnit);

        var roundedMinimumValue = minimumValue.ToString("s2", Thread.CurrentThread.CurrentCulture);
        var roundedMaximumValue = maximumValue.ToString("s2", Thread.CurrentThread.CurrentCulture);

        return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat,
            roundedMinimumValue, roundedMaximumValue);
    }

    /// <summary>
    /// Same steps as the current message builder, applied to voltages and their unit.
    /// </summary>
    private static string ExceptionMessageForVoltageOutOfRange(ElectricPotentialUnit electricPotentialUnit,
        ElectricPotential minimumPotential, ElectricPotential maximumPotential)
    {
        var minimumValue = minimumPotential.ToUnit(electricPotentialUnit);
        var maximumValue = maximumPotential.ToUnit(electricPotentialUnit);

        var roundedMinimumValue = minimumValue.ToString("s2", Thread.CurrentThread.CurrentCulture);
        var roundedMaximumValue = maximumValue.ToString("s2", Thread.CurrentThread.CurrentCulture);

        return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat,
            roundedMinimumValue, roundedMaximumValue);
    }

    /// <summary>
    /// Same steps again, applied to resistances, so all three quantity types produce messages in
    /// one layout.
    /// </summary>
    private static string ExceptionMessageForResistanceOutOfRange(ElectricResistanceUnit electricResistanceUnit,
        ElectricResistance minimumResistance, ElectricResistance maximumResistance)
    {
        var minimumValue = minimumResistance.ToUnit(electricResistanceUnit);
        var maximumValue = maximumResistance.ToUnit(electricResistanceUnit);

        var roundedMinimumValue = minimumValue.ToString("s2", Thread.CurrentThread.CurrentCulture);
        var roundedMaximumValue = maximumValue.ToString("s2", Thread.CurrentThread.CurrentCulture);

        return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat,
            roundedMinimumValue, roundedMaximumValue);
    }

    public static void ThrowOnInvalidTemperatureUnit(this Temperature temperature, string? paramName = null)
    {
        // Only Celsius, Fahrenheit and Kelvin pass. Every other TemperatureUnit member is
        // rejected, and paramName is attached to the ArgumentException when one is supplied.
        switch (temperature.Unit)
        {
            case TemperatureUnit.DegreeCelsius:
            case TemperatureUnit.DegreeFahrenheit:
            case TemperatureUnit.Kelvin:
                break;
            default:
                throw new ArgumentException(ExceptionMessages.TemperatureUnitNotSupported, paramName);
        }
    }

    public static void ThrowOnTemperatureOutOfRange(this Temperature temperature, string? paramName = null)
    {
        // UnitsNet compares across units, so an input in Fahrenheit or Kelvin is checked against
        // the same limits. The limits are shown in the input's unit.
        if (temperature < Constants.MinimumTemperature || temperature > Constants.MaximumTemperature)
        {
            // Conversion and formatting run only after the check has failed, so a valid
            // temperature costs nothing beyond the two comparisons.
            Temperature minimumTemperatureInUnit = Constants.MinimumTemperature.ToUnit(temperature.Unit);
            Temperature maximumTemperatureInUnit = Constants.MaximumTemperature.ToUnit(temperature.Unit);

            string minimumTemperatureString = minimumTemperatureInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);
            string maximumTemperatureString = maximumTemperatureInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);

            string exceptionMessage = string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat, minimumTemperatureString, maximumTemperatureString);

            // Without a parameter name the exception carries only the message. With one,
            // ArgumentOutOfRangeException also records the rejected temperature for the caller.
            if (paramName is null)
                throw new ArgumentException(exceptionMessage);

            throw new ArgumentOutOfRangeException(paramName, temperature, exceptionMessage);
        }
    }

    public static void ThrowOnTransmissionVoltageOutOfRange(this ElectricPotential transmissionVoltage, string? paramName = null)
    {
        // Both bounds are inclusive, so a voltage equal to either limit passes. UnitsNet converts
        // between units before comparing, so an input in millivolts is checked against the same
        // limits as one in volts.
        if (transmissionVoltage < Constants.MinimumTransmissionVoltage
            || transmissionVoltage > Constants.MaximumTransmissionVoltage)
        {
            string message = ExceptionMessageForVoltageOutOfRange(transmissionVoltage.Unit,
                Constants.MinimumTransmissionVoltage, Constants.MaximumTransmissionVoltage);

            if (paramName is null)
                throw new ArgumentException(message);

            throw new ArgumentOutOfRangeException(paramName, transmissionVoltage, message);
        }
    }

    /// <summary>
    /// Same pattern as the transmission check, but against the separate range-transmission limits
    /// in Constants.
    /// </summary>
    public static void ThrowOnRangeTransmissionVoltageOutOfRange(this ElectricPotential rangeTransmissionVoltage, string? paramName = null)
    {
        if (rangeTransmissionVoltage < Constants.MinimumRangeTransmissionVoltage
            || rangeTransmissionVoltage > Constants.MaximumRangeTransmissionVoltage)
        {
            string message = ExceptionMessageForVoltageOutOfRange(rangeTransmissionVoltage.Unit,
                Constants.MinimumRangeTransmissionVoltage, Constants.MaximumRangeTransmissionVoltage);

            if (paramName is null)
                throw new ArgumentException(message);

            throw new ArgumentOutOfRangeException(paramName, rangeTransmissionVoltage, message);
        }
    }

    public static void ThrowOnInvalidCurrentUnit(this ElectricCurrent current, string? paramName = null)
    {
        var electricCurrentUnit = current.Unit;

        // Only the five units from microampere to megaampere are accepted. Any other member of
        // ElectricCurrentUnit fails, even if its value would be in range.
        if (electricCurrentUnit != ElectricCurrentUnit.Microampere
            && electricCurrentUnit != ElectricCurrentUnit.Milliampere
            && electricCurrentUnit != ElectricCurrentUnit.Ampere
            && electricCurrentUnit != ElectricCurrentUnit.Kiloampere
            && electricCurrentUnit != ElectricCurrentUnit.Megaampere)
        {
            throw new ArgumentException(ExceptionMessages.ElectricCurrentUnitNotSupported, paramName);
        }
    }

    public static void ThrowOnTransmissionCurrentOutOfRange(this ElectricCurrent transmissionCurrent, string? paramName = null)
    {
        // Inclusive bounds compared across units, and the message lists the limits in the unit of
        // the rejected current.
        if (transmissionCurrent < Constants.MinimumTransmissionCurrent
            || transmissionCurrent > Constants.MaximumTransmissionCurrent)
        {
            string message = ExceptionMessageForCurrentOutOfRange(transmissionCurrent.Unit,
                Constants.MinimumTransmissionCurrent, Constants.MaximumTransmissionCurrent);

            if (paramName is null)
                throw new ArgumentException(message);

            throw new ArgumentOutOfRangeException(paramName, transmissionCurrent, message);
        }
    }

    public static void ThrowOnRangeTransmissionCurrentOutOfRange(this ElectricCurrent rangeTransmissionCurrent, string? paramName = null)
    {
        // Uses the range-transmission current limits, which are distinct from the transmission
        // limits checked above.
        if (rangeTransmissionCurrent < Constants.MinimumRangeTransmissionCurrent
            || rangeTransmissionCurrent > Constants.MaximumRangeTransmissionCurrent)
        {
            string message = ExceptionMessageForCurrentOutOfRange(rangeTransmissionCurrent.Unit,
                Constants.MinimumRangeTransmissionCurrent, Constants.MaximumRangeTransmissionCurrent);

            if (paramName is null)
                throw new ArgumentException(message);

            throw new ArgumentOutOfRangeException(paramName, rangeTransmissionCurrent, message);
        }
    }

    public static void ThrowOnInvalidResistanceUnit(this ElectricResistance resistance, string? paramName = null)
    {
        // Only gigaohm is refused. Every other ElectricResistanceUnit passes this check unchanged.
        if (resistance.Unit == ElectricResistanceUnit.Gigaohm)
        {
            throw new ArgumentException(ExceptionMessages.ElectricResistanceUnitNotSupported, paramName);
        }
    }

    public static void ThrowOnTransmissionResistanceOutOfRange(this ElectricResistance electricResistance, string? paramName = null)
    {
        // Inclusive bounds compared across units, and the message shows the resistance limits
        // converted to the input's unit.
        if (electricResistance < Constants.MinimumTransmissionResistance
            || electricResistance > Constants.MaximumTransmissionResistance)
        {
            string message = ExceptionMessageForResistanceOutOfRange(electricResistance.Unit,
                Constants.MinimumTransmissionResistance, Constants.MaximumTransmissionResistance);

            if (paramName is null)
                throw new ArgumentException(message);

            throw new ArgumentOutOfRangeException(paramName, electricResistance, message);
        }
    }

    public static void ThrowOnRangeTransmissionResistanceOutOfRange(this ElectricResistance rangeTransmissionResistance, string? paramName = null)
    {
        // Same check against the range-transmission resistance limits in Constants.
        if (rangeTransmissionResistance < Constants.MinimumRangeTransmissionResistance
            || rangeTransmissionResistance > Constants.MaximumRangeTransmissionResistance)
        {
            string message = ExceptionMessageForResistanceOutOfRange(rangeTransmissionResistance.Unit,
                Constants.MinimumRangeTransmissionResistance, Constants.MaximumRangeTransmissionResistance);

            if (paramName is null)
                throw new ArgumentException(message);

            throw new ArgumentOutOfRangeException(paramName, rangeTransmissionResistance, message);
        }
    }

    public static void ThrowOnLeadResistanceOutOfRange(this int leadResistance, string? paramName = null)
    {
        // A plain integer, so no unit conversion takes place. Values 1 through 99 pass, while 0
        // and 100 both throw, and both exception forms use the same fixed message with no limits
        // formatted into it.
        if (leadResistance < 1 || leadResistance > 99)
        {
            if (paramName is null)
            {
                throw new ArgumentException(ExceptionMessages.LeadResistanceIsOutOfRange);
            }

            throw new ArgumentOutOfRangeException(paramName, leadResistance, ExceptionMessages.LeadResistanceIsOutOfRange);
        }
    }
}
