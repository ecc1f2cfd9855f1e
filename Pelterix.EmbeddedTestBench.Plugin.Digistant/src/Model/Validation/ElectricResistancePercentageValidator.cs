using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;

/// <summary>
/// Percentage validation for ElectricResistance values; a closed type so the data contract can name it.
/// </summary>
[DataContract(IsReference = true)]
public sealed class ElectricResistancePercentageValidator : PercentageValidatorBase<ElectricResistance>
{
    public ElectricResistancePercentageValidator(ElectricResistance setValue, double lowerPercentage, double upperPercentage)
        : base(setValue, lowerPercentage, upperPercentage)
    {
    }

    public override IMeasurementValidator<ElectricResistance> CreateDeepCopy() => new ElectricResistancePercentageValidator(SetValue, LowerPercentage, UpperPercentage);
}
