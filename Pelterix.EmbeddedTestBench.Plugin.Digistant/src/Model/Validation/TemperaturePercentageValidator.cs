using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;

/// <summary>
/// Percentage validation for Temperature values; a closed type so the data contract can name it.
/// </summary>
[DataContract(IsReference = true)]
public sealed class TemperaturePercentageValidator : PercentageValidatorBase<Temperature>
{
    public TemperaturePercentageValidator(Temperature setValue, double lowerPercentage, double upperPercentage)
        : base(setValue, lowerPercentage, upperPercentage)
    {
    }

    public override IMeasurementValidator<Temperature> CreateDeepCopy() => new TemperaturePercentageValidator(SetValue, LowerPercentage, UpperPercentage);
}
