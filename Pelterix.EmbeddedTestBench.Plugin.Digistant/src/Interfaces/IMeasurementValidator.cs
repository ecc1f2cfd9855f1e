/*
 * Validator for a measured quantity that must be comparable and equatable with its own type; the
 * validator itself is copyable, dirty-trackable, observable, comparable and XML-exportable.
 * Validate checks a measurement result and returns a string. GetConfiguration appends the
 * validator's settings to a StringBuilder.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using System;
using System.ComponentModel;
using System.Text;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    public interface IMeasurementValidator<T> : IDeepCopyable<IMeasurementValidator<T>>, ICanBeDirty, INotifyPropertyChanged, IEquatable<IMeasurementValidator<T>>, IXmlExportable where T : IQuantity, IComparable<T>, IEquatable<T>
    {
        bool PropertyChangedNotSubscribed { get; }

        string Validate(IMeasurementResultResponse<T> measurementResult);

        void GetConfiguration(StringBuilder sb);
    }
}
