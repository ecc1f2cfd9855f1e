using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI
{
	/// <summary>
	/// Formatting, rounding and thermocouple range lookups shared by the UI code.
	/// </summary>
	internal static class Helper
	{
		#region Fields

		/// <summary>
		/// Inclusive temperature limits per thermocouple model, held in degrees Celsius. A model
		/// without an entry makes the lookups below throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ThermocoupleModel, (Temperature min, Temperature max)>
			thermocoupleTemperatureRange =
				new Dictionary<ThermocoupleModel, (Temperature min, Temperature max)>
				{
					{ ThermocoupleModel.TcTypeR, (Temperature.FromDegreesCelsius(-50), Temperature.FromDegreesCelsius(1766.9)) },
					{ ThermocoupleModel.TcTypeS, (Temperature.FromDegreesCelsius(-50), Temperature.FromDegreesCelsius(1766.9)) },
					{ ThermocoupleModel.TcTypeB, (Temperature.FromDegreesCelsius(99.5), Temperature.FromDegreesCelsius(1820)) },
					{ ThermocoupleModel.TcTypeJ, (Temperature.FromDegreesCelsius(-209.9), Temperature.FromDegreesCelsius(1200)) },
					{ ThermocoupleModel.TcTypeT, (Temperature.FromDegreesCelsius(-269.9), Temperature.FromDegreesCelsius(399.9)) },
					{ ThermocoupleModel.TcTypeE, (Temperature.FromDegreesCelsius(-269.9), Temperature.FromDegreesCelsius(999.9)) },
					{ ThermocoupleModel.TcTypeK, (Temperature.FromDegreesCelsius(-269.9), Temperature.FromDegreesCelsius(1371.9)) },
					{ ThermocoupleModel.TcTypeU, (Temperature.FromDegreesCelsius(-199.9), Temperature.FromDegreesCelsius(599.9)) },	
					{ ThermocoupleModel.TcTypeL, (Temperature.FromDegreesCelsius(-199.9), Temperature.FromDegreesCelsius(899.9)) },
					{ ThermocoupleModel.TcTypeN, (Temperature.FromDegreesCelsius(-269.9), Temperature.FromDegreesCelsius(1299.9)) },
					{ ThermocoupleModel.TcTypeM, (Temperature.FromDegreesCelsius(0), Temperature.FromDegreesCelsius(1400)) },
					{ ThermocoupleModel.TcTypeC, (Temperature.FromDegreesCelsius(0), Temperature.FromDegreesCelsius(2314.9)) },
					{ ThermocoupleModel.TcTypeD, (Temperature.FromDegreesCelsius(0), Temperature.FromDegreesCelsius(2315)) },
					{ ThermocoupleModel.TcTypeG2, (Temperature.FromDegreesCelsius(0), Temperature.FromDegreesCelsius(2315)) },
				};

		#endregion

		#region Methods

		/// <summary>
		/// Gives two uppercase hex digits per byte, e.g. 10 gives "0A".
		/// </summary>
		public static string ToHexString(byte value)
		{
			return BitConverter.ToString(new[] { value });
		}

		public static string ToHexString(IEnumerable<byte> byteCollection)
		{
			if (byteCollection == null)
			{
				throw new ArgumentNullException(nameof(byteCollection));
			}

			// Digits are joined without separators, e.g. {1, 171} gives "01AB".
			return string.Concat(byteCollection.Select(ToHexString));
		}

		/// <summary>
		/// Rounds in the value's own unit, away from zero at midpoints. For example, 1.25 mV to one
		/// digit gives 1.3 mV, where the default banker's rounding would give 1.2 mV. Negative
		/// digits get a localized message here. Digits above 15 are left to Math.Round, which
		/// throws.
		/// </summary>
		public static ElectricPotential Round(ElectricPotential electricPotential, int digits = UiDefaults.ElectricalRoundingDigits)
		{
			if (digits < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(digits), digits,
					ExceptionMessages.RoundingDigistsCannotBeNegative);
			}

			return new ElectricPotential(Math.Round(electricPotential.Value, digits, MidpointRounding.AwayFromZero),
				electricPotential.Unit);
		}

		/// <summary>
		/// Same rounding rule as the ElectricPotential overload.
		/// </summary>
		public static ElectricCurrent Round(ElectricCurrent electricCurrent, int digits = UiDefaults.ElectricalRoundingDigits)
		{
			if (digits < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(digits), digits,
					ExceptionMessages.RoundingDigistsCannotBeNegative);
			}

			return new ElectricCurrent(Math.Round(electricCurrent.Value, digits, MidpointRounding.AwayFromZero),
				electricCurrent.Unit);
		}

		/// <summary>
		/// Same rounding rule as the ElectricPotential overload.
		/// </summary>
		public static ElectricResistance Round(ElectricResistance electricResistance, int digits = UiDefaults.ElectricalRoundingDigits)
		{
			if (digits < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(digits), digits,
					ExceptionMessages.RoundingDigistsCannotBeNegative);
			}

			return new ElectricResistance(Math.Round(electricResistance.Value, digits, MidpointRounding.AwayFromZero), electricResistance.Unit);
		}

		/// <summary>
		/// Same rounding rule as the ElectricPotential overload.
		/// </summary>
		public static Temperature Round(Temperature temperature, int digits)
		{
			if (digits < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(digits), digits,
					ExceptionMessages.RoundingDigistsCannotBeNegative);
			}

			return new Temperature(Math.Round(temperature.Value, digits, MidpointRounding.AwayFromZero), temperature.Unit);
		}

		public static string QuantityWithOptionalNumberDecimalSeparator<TUnitType>(IQuantity<TUnitType> quantity,
			bool addNumberDecimalSeparator) where TUnitType : Enum
		{
			if (quantity == null)
			{
				throw new ArgumentNullException(nameof(quantity));
			}

			// As(quantity.Unit) yields the number in its own unit, so no conversion takes place.
			return NumberStringHelper.DoubleWithOptionalNumberDecimalSeparator(quantity.As(quantity.Unit), addNumberDecimalSeparator);
		}

		/// <summary>
		/// UnitsNet comparisons convert units, so these Celsius limits can be checked against
		/// values in any temperature unit.
		/// </summary>
		public static Temperature MinimumTemperature(ThermocoupleModel thermocoupleModel)
		{
			return thermocoupleTemperatureRange[thermocoupleModel].min;
		}

		public static Temperature MaximumTemperature(ThermocoupleModel thermocoupleModel)
		{
			return thermocoupleTemperatureRange[thermocoupleModel].max;
		}

		#endregion
	}
}
