using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;

/// <summary>
/// Percentage validation for ElectricPotential values; a closed type so the data contract can name it.
/// </summary>
[DataContract(IsReference = true)]
public sealed class ElectricPotentialPercentageValidator : PercentageValidatorBase<ElectricPotential>
{
    public ElectricPotentialPercentageValidator(ElectricPotential setValue, double lowerPercentage, double upperPercentage)
        : base(setValue, lowerPercentage, upperPercentage)
    {
    }

    public override IMeasurementValidator<ElectricPotential> CreateDeepCopy() => new ElectricPotentialPercentageValidator(SetValue, LowerPercentage, UpperPercentage);
}
