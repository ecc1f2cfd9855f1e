using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI;

internal static class UiDefaults
{
    /// <summary>
    /// Decimal places: temperatures keep 2, electrical values 3, so 1.23456 V rounds to 1.235.
    /// </summary>
    public const int TemperatureRoundingDigits = 2;
    public const int ElectricalRoundingDigits = 3;

    public const ThermocoupleModel DefaultThermocouple = ThermocoupleModel.TcTypeK;

    public const RtdType DefaultRtdType = RtdType.Pt100;

    public const TemperatureUnit DefaultTemperatureUnit = TemperatureUnit.DegreeCelsius;
    public const ElectricPotentialUnit DefaultElectricPotentialUnit = ElectricPotentialUnit.Volt;
    public const ElectricCurrentUnit DefaultElectricCurrentUnit = ElectricCurrentUnit.Ampere;

    public const ElectricResistanceUnit DefaultElectricResistanceUnit =
        ElectricResistanceUnit.Ohm;

    /// <summary>
    /// static readonly instead of const because UnitsNet quantities are structs. Each default is
    /// zero in its default unit: 0 °C, 0 V, 0 A, 0 Ω.
    /// </summary>
    public static readonly global::UnitsNet.Temperature DefaultTemperature =
        global::UnitsNet.Temperature.FromDegreesCelsius( 0 );

    public static readonly global::UnitsNet.ElectricPotential DefaultElectricPotential =
        global::UnitsNet.ElectricPotential.FromVolts( 0 );

    public static readonly global::UnitsNet.ElectricCurrent DefaultElectricCurrent =
        global::UnitsNet.ElectricCurrent.FromAmperes( 0 );

    public static readonly global::UnitsNet.ElectricResistance DefaultElectricResistance =
        global::UnitsNet.ElectricResistance.FromOhms( 0 );
}
