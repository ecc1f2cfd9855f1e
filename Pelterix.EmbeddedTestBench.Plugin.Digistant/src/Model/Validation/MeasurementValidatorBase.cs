using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;

/// <summary>
/// Dirty tracking and change notification shared by the validators. Validate returns an empty
/// text when the measured value is accepted and the reason otherwise.
/// </summary>
[DataContract(IsReference = true)]
public abstract class MeasurementValidatorBase<T> : IMeasurementValidator<T> where T : IQuantity, IComparable<T>, IEquatable<T>
{
    private bool isDirty;

    [field: NonSerialized]
    public event PropertyChangedEventHandler? PropertyChanged;

    public bool PropertyChangedNotSubscribed => PropertyChanged is null;

    public bool IsDirty => isDirty;

    public void SetDirty()
    {
        isDirty = true;
    }

    public void RemoveDirtyState()
    {
        isDirty = false;
    }

    /// <summary>
    /// Marks the validator dirty and raises PropertyChanged for the calling property.
    /// </summary>
    protected void Changed([CallerMemberName] string propertyName = "")
    {
        SetDirty();
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public abstract string Validate(IMeasurementResultResponse<T> measurementResult);

    public abstract void GetConfiguration(StringBuilder sb);

    public abstract IMeasurementValidator<T> CreateDeepCopy();

    public abstract bool Equals(IMeasurementValidator<T>? other);

    public override bool Equals(object? obj) => obj is IMeasurementValidator<T> other && Equals(other);

    public override int GetHashCode() => GetType().GetHashCode();

    public virtual void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
    }
}
