using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;

/// <summary>
/// Percentage validation for ElectricCurrent values; a closed type so the data contract can name it.
/// </summary>
[DataContract(IsReference = true)]
public sealed class ElectricCurrentPercentageValidator : PercentageValidatorBase<ElectricCurrent>
{
    public ElectricCurrentPercentageValidator(ElectricCurrent setValue, double lowerPercentage, double upperPercentage)
        : base(setValue, lowerPercentage, upperPercentage)
    {
    }

    public override IMeasurementValidator<ElectricCurrent> CreateDeepCopy() => new ElectricCurrentPercentageValidator(SetValue, LowerPercentage, UpperPercentage);
}
