/*
 * Describes a measurement setting that can be deep-copied, tracked as dirty, observed for property
 * changes, compared for equality and exported as XML. Each setting reports the measurement
 * function it stands for and appends its configuration text to a StringBuilder. It also runs its
 * measurement asynchronously against a given hardware, reporting progress and honouring
 * cancellation.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    public interface IDigistantMeasurementSetting : IDeepCopyable<IDigistantMeasurementSetting>, ICanBeDirty, INotifyPropertyChanged, IEquatable<IDigistantMeasurementSetting>, IXmlExportable
    {
        #region Methods

        DigistantMeasurementFunction RepresentingFunction { get; }

        void GetConfiguration(StringBuilder sb);

        Task PerformMeasurementAsync(IDigistantHardwareType digistantHardware, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken);

        #endregion
    }
}
