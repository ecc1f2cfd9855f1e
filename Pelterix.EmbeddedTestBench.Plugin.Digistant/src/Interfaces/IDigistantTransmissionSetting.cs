/*
 * Describes a transmission setting that can be deep-copied, tracked as dirty, observed for
 * property changes, compared for equality and exported as XML. Each setting reports the
 * transmission function it stands for and appends its configuration text to a StringBuilder. It
 * also runs its transmission asynchronously against a given hardware, reporting progress and
 * honouring cancellation.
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
    public interface IDigistantTransmissionSetting : IDeepCopyable<IDigistantTransmissionSetting>, ICanBeDirty, INotifyPropertyChanged, IEquatable<IDigistantTransmissionSetting>, IXmlExportable
    {
        #region Methods

        DigistantTransmissionFunction RepresentingFunction { get; }

        void GetConfiguration(StringBuilder sb);

        Task PerformTransmissionAsync(IDigistantHardwareType digistantHardware, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken);

        #endregion
    }
}
