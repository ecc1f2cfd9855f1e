using System.Runtime.Serialization;
using System.Text;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;

/// <summary>
/// No validation: every measured value is accepted. Serialized through EmptyValidatorSurrogated.
/// </summary>
[DataContract(IsReference = true)]
public sealed class EmptyValidator<T> : MeasurementValidatorBase<T> where T : IQuantity, IComparable<T>, IEquatable<T>
{
    public override string Validate(IMeasurementResultResponse<T> measurementResult) => string.Empty;

    /// <summary>
    /// Nothing to describe; the configuration text carries no validation line.
    /// </summary>
    public override void GetConfiguration(StringBuilder sb)
    {
    }

    public override IMeasurementValidator<T> CreateDeepCopy() => new EmptyValidator<T>();

    public override bool Equals(IMeasurementValidator<T>? other) => other is EmptyValidator<T>;
}
