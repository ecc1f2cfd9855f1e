using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using System;
using System.Threading;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI
{
	/// <summary>
	/// Argument checks for calibrator settings. Every range check treats its limits as inclusive.
	/// When paramName is null it throws a plain ArgumentException; otherwise it throws an
	/// ArgumentOutOfRangeException carrying the rejected value.
	/// </summary>
	internal static class ThrowHelper
	{
		#region Methods

		/// <summary>
		/// Limits are converted to the caller's unit so the message reads in the same unit as the
		/// input. For example, a 0.5 A limit for a value in milliamperes shows as 500 mA. The
		/// UnitsNet "s2" format appends the unit abbreviation and keeps two significant digits
		/// after the radix. Text follows the current thread culture.
		/// </summary>
		private static string ExceptionMessageForCurrentOutOfRange(ElectricCurrentUnit electricCurrentUnit, ElectricCurrent minimumCurrent, ElectricCurrent maximumCurrent)
		{
			ElectricCurrent minimumCurrentInUnit = minimumCurrent.ToUnit(electricCurrentUnit);
			ElectricCurrent maximumCurrentInUnit = maximumCurrent.ToUnit(electricCurrentUnit);

			string minimumCurrentString = minimumCurrentInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);
			string maximumCurrentString = maximumCurrentInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);

			return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat, minimumCurrentString, maximumCurrentString);
		}

		/// <summary>
		/// Same formatting as the current message, applied to voltages.
		/// </summary>
		private static string ExceptionMessageForVoltageOutOfRange(ElectricPotentialUnit electricPotentialUnit, ElectricPotential minimumPotential, ElectricPotential maximumPotential)
		{
			ElectricPotential minimumPotentialInUnit = minimumPotential.ToUnit(electricPotentialUnit);
			ElectricPotential maximumPotentialInUnit = maximumPotential.ToUnit(electricPotentialUnit);

			string minimumVoltageString = minimumPotentialInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);
			string maximumVoltageString = maximumPotentialInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);

			return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat, minimumVoltageString, maximumVoltageString);
		}

		/// <summary>
		/// Same formatting as the current message, applied to resistances.
		/// </summary>
		private static string ExceptionMessageForResistanceOutOfRange(ElectricResistanceUnit electricResistanceUnit, ElectricResistance minimumResistance, ElectricResistance maximumResistance)
		{
			ElectricResistance minimumResistanceInUnit = minimumResistance.ToUnit(electricResistanceUnit);
			ElectricResistance maximumResistanceInUnit = maximumResistance.ToUnit(electricResistanceUnit);

			string minimumResistanceString = minimumResistanceInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);
			string maximumResistanceString = maximumResistanceInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);

			return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat, minimumResistanceString, maximumResistanceString);
		}

		public static void ThrowOnInvalidTemperatureUnit(Temperature temperature, string paramName = null)
		{
			// Only Celsius, Fahrenheit and Kelvin pass. Every other TemperatureUnit is rejected.
			switch (temperature.Unit)
			{
				case (TemperatureUnit.DegreeCelsius):
				case TemperatureUnit.DegreeFahrenheit:
				case TemperatureUnit.Kelvin:
					return;
				default:
					throw new ArgumentException(ExceptionMessages.TemperatureUnitNotSupported, paramName);
			}
		}

		public static void ThrowOnTemperatureOutOfRange(Temperature temperature, string paramName = null)
		{
			// UnitsNet compares across units, so an input in Fahrenheit or Kelvin is checked
			// correctly whatever unit the constants are held in.
			if (temperature < Constants.MinimumTemperature || temperature > Constants.MaximumTemperature)
			{
				// Limits are printed in the input's unit, e.g. a Kelvin input gets its limits
				// shown in Kelvin.
				Temperature minimumTemperatureInUnit = Constants.MinimumTemperature.ToUnit(temperature.Unit);
				Temperature maximumTemperatureInUnit = Constants.MaximumTemperature.ToUnit(temperature.Unit);

				string minimumTemperatureString = minimumTemperatureInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);
				string maximumTemperatureString = maximumTemperatureInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);

				string exceptionMessage = string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.NumberNotInRangeFormat, minimumTemperatureString, maximumTemperatureString);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, temperature, exceptionMessage);
			}
		}

		/// <summary>
		/// Uses per-model limits from Helper instead of the device-wide constants. A model missing
		/// from that table throws KeyNotFoundException before any comparison.
		/// </summary>
		public static void ThrowOnThermocoupleTemperatureOutOfRange(ThermocoupleModel thermocoupleModel, Temperature temperature, string paramName = null)
		{
			Temperature minimumTemperature = Helper.MinimumTemperature(thermocoupleModel);
			Temperature maximumTemperature = Helper.MaximumTemperature(thermocoupleModel);

			if (temperature < minimumTemperature || temperature > maximumTemperature)
			{
				Temperature minimumTemperatureInUnit = minimumTemperature.ToUnit(temperature.Unit);
				Temperature maximumTemperatureInUnit = maximumTemperature.ToUnit(temperature.Unit);

				string minimumTemperatureString = minimumTemperatureInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);
				string maximumTemperatureString = maximumTemperatureInUnit.ToString("s2", Thread.CurrentThread.CurrentCulture);

				// Uses a separate message format from the device-wide temperature check.
				string exceptionMessage = string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.ThermocoupleTemperatureNotInRangeFormat, minimumTemperatureString, maximumTemperatureString);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, temperature, exceptionMessage);
			}
		}

		public static void ThrowOnTransmissionVoltageOutOfRange(ElectricPotential transmissionVoltage, string paramName = null)
		{
			if (transmissionVoltage < Constants.MinimumTransmissionVoltage || transmissionVoltage > Constants.MaximumTransmissionVoltage)
			{
				string exceptionMessage = ExceptionMessageForVoltageOutOfRange(transmissionVoltage.Unit, Constants.MinimumTransmissionVoltage, Constants.MaximumTransmissionVoltage);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, transmissionVoltage, exceptionMessage);
			}
		}

		/// <summary>
		/// Has its own limit pair, separate from the plain transmission voltage limits.
		/// </summary>
		public static void ThrowOnRangeTransmissionVoltageOutOfRange(ElectricPotential rangeTransmissionVoltage, string paramName = null)
		{
			if (rangeTransmissionVoltage < Constants.MinimumRangeTransmissionVoltage || rangeTransmissionVoltage > Constants.MaximumRangeTransmissionVoltage)
			{
				string exceptionMessage = ExceptionMessageForVoltageOutOfRange(rangeTransmissionVoltage.Unit, Constants.MinimumRangeTransmissionVoltage, Constants.MaximumRangeTransmissionVoltage);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, rangeTransmissionVoltage, exceptionMessage);
			}
		}

		public static void ThrowOnInvalidCurrentUnit(ElectricCurrent current, string paramName = null)
		{
			// Only microampere through megaampere pass. Smaller units such as nanoampere, and
			// every other ElectricCurrentUnit member, are rejected.
			switch (current.Unit)
			{
				case ElectricCurrentUnit.Microampere:
				case ElectricCurrentUnit.Milliampere:
				case ElectricCurrentUnit.Ampere:
				case ElectricCurrentUnit.Kiloampere:
				case ElectricCurrentUnit.Megaampere:
					return;
				default:
					throw new ArgumentException(ExceptionMessages.ElectricCurrentUnitNotSupported, paramName);
			}
		}

		public static void ThrowOnTransmissionCurrentOutOfRange(ElectricCurrent transmissionCurrent, string paramName = null)
		{
			if (transmissionCurrent < Constants.MinimumTransmissionCurrent || transmissionCurrent > Constants.MaximumTransmissionCurrent)
			{
				string exceptionMessage = ExceptionMessageForCurrentOutOfRange(transmissionCurrent.Unit, Constants.MinimumTransmissionCurrent, Constants.MaximumTransmissionCurrent);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, transmissionCurrent, exceptionMessage);
			}
		}

		/// <summary>
		/// Has its own limit pair, separate from the plain transmission current limits.
		/// </summary>
		public static void ThrowOnRangeTransmissionCurrentOutOfRange(ElectricCurrent rangeTransmissionCurrent, string paramName = null)
		{
			if (rangeTransmissionCurrent < Constants.MinimumRangeTransmissionCurrent || rangeTransmissionCurrent > Constants.MaximumRangeTransmissionCurrent)
			{
				string exceptionMessage = ExceptionMessageForCurrentOutOfRange(rangeTransmissionCurrent.Unit, Constants.MinimumRangeTransmissionCurrent, Constants.MaximumRangeTransmissionCurrent);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, rangeTransmissionCurrent, exceptionMessage);
			}
		}

		public static void ThrowOnInvalidResistanceUnit(ElectricResistance resistance, string paramName = null)
		{
			// Gigaohm is the only rejected unit. Every other ElectricResistanceUnit passes.
			if (resistance.Unit == ElectricResistanceUnit.Gigaohm)
			{
				throw new ArgumentException(ExceptionMessages.ElectricResistanceUnitNotSupported, paramName);
			}
		}

		public static void ThrowOnTransmissionResistanceOutOfRange(ElectricResistance electricResistance, string paramName = null)
		{
			if (electricResistance < Constants.MinimumTransmissionResistance || electricResistance > Constants.MaximumTransmissionResistance)
			{
				string exceptionMessage = ExceptionMessageForResistanceOutOfRange(electricResistance.Unit, Constants.MinimumTransmissionResistance, Constants.MaximumTransmissionResistance);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, electricResistance, exceptionMessage);
			}
		}

		/// <summary>
		/// Has its own limit pair, separate from the plain transmission resistance limits.
		/// </summary>
		public static void ThrowOnRangeTransmissionResistanceOutOfRange(ElectricResistance rangeTransmissionResistance, string paramName = null)
		{
			if (rangeTransmissionResistance < Constants.MinimumRangeTransmissionResistance || rangeTransmissionResistance > Constants.MaximumRangeTransmissionResistance)
			{
				string exceptionMessage = ExceptionMessageForResistanceOutOfRange(rangeTransmissionResistance.Unit, Constants.MinimumRangeTransmissionResistance, Constants.MaximumRangeTransmissionResistance);

				if (paramName == null)
				{
					throw new ArgumentException(exceptionMessage);
				}

				throw new ArgumentOutOfRangeException(paramName, rangeTransmissionResistance, exceptionMessage);
			}
		}

		/// <summary>
		/// Takes a plain integer with no unit. Accepted values are 1 to 99 inclusive, so 0 and 100
		/// fail. The message carries no formatted limits.
		/// </summary>
		public static void ThrowOnLeadResistanceOutOfRange(int leadResistance, string paramName = null)
		{
			if (leadResistance is < 1 or > 99)
			{
				if (paramName == null)
				{
					throw new ArgumentException(ExceptionMessages.LeadResistanceIsOutOfRange);
				}

				throw new ArgumentOutOfRangeException(paramName, leadResistance, ExceptionMessages.LeadResistanceIsOutOfRange);
			}
		}

		#endregion
	}
}
