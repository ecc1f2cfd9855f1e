using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Exceptions;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
/// IsReference keeps shared references and cycles as references when serialized.
/// </summary>
[DataContract(IsReference = true)]
public abstract class DigistantTransmissionSettingBase
    : IDigistantTransmissionSetting
{
    private bool isDirty;

    #region IDigistantTransmissionSetting Members
    public abstract DigistantTransmissionFunction RepresentingFunction { get; }
    protected abstract IEnumerable<ICommand> TransmissionCommands();
    protected abstract string DetailedTransmissionDescription();

    #endregion

    #region IEquatable 
    [ExcludeFromCodeCoverage]
    protected virtual bool InternalEquals([AllowNull] DigistantTransmissionSettingBase other)
    {
        return true;
    }

    #endregion


    #region INotifyPropertyChanged members

    /// <summary>
    /// Applies to the compiler-generated backing field, keeping subscribers out of serialization.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
        
    public bool IsDirty
    {
        get { return isDirty; }
        private set
        {
            // Raises PropertyChanged only on an actual change, so repeated SetDirty calls notify
            // once.
            if (isDirty != value)
            {
                isDirty = value;
                InvokePropertyChanged(nameof(IsDirty));
            }
        }
    }

    /// <summary>
    /// Passed to SendCommands. Derived settings may override it.
    /// </summary>
    protected virtual int NumberOfRetries => 3;

    protected void InvokePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public async Task PerformTransmissionAsync(IDigistantHardwareType digistantHardware, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
    {
        if (digistantHardware == null)
            throw new ArgumentNullException(nameof(digistantHardware));

        if (progress == null)
            throw new ArgumentNullException(nameof(progress));

        // Checked before the first report, so a run that is already cancelled reports no progress.
        cancellationToken.ThrowIfCancellationRequested();

        progress.Report(new TestExecutionProgress(0, StringLUT.ProgressMessage_PerformingTransmission));

        var commands = TransmissionCommands();

        try
        {
            await digistantHardware.SendCommands(commands, NumberOfRetries).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is DigistantTransmissionException or IOException or InvalidDataException or TimeoutException or UnauthorizedAccessException or InvalidOperationException)
        {
            // A device error (NAK with its error buffer), a missing acknowledgement or a serial
            // port that cannot be used fails the step with the reason.
            progress.Report(new TestExecutionProgress(1, Core.Enums.Enums.TestExecutionState.Failed, exception.Message));
            return;
        }

        string progressReport = StringLUT.ProgressMessage_TransmissionFinished + " " + DetailedTransmissionDescription();
        // Reached only if SendCommands completes without throwing, so a failed send never reports
        // finished.
        progress.Report(new TestExecutionProgress(1, Core.Enums.Enums.TestExecutionState.Passed, progressReport));
    }

    #region ICanBeDirty Members

    public void SetDirty()
    {
        IsDirty = true;
    }

    /// <summary>
    /// Writes the field directly, so clearing the dirty state raises no PropertyChanged, unlike
    /// SetDirty.
    /// </summary>
    public void RemoveDirtyState()
    {
        isDirty = false;
    }
    #endregion

    #region IEquatable<DigistantTransmissionSetting>

    /// <summary>
    /// Null or a setting not derived from this base is never equal. Otherwise InternalEquals
    /// decides, and its default returns true, so a derived type compares equal to any other derived
    /// setting unless it overrides that method.
    /// </summary>
    public bool Equals([AllowNull] IDigistantTransmissionSetting other)
    {
        return other is DigistantTransmissionSettingBase castedOther && 
               InternalEquals(castedOther);
    }
    #endregion

    #region ToString

    public virtual void GetConfiguration(StringBuilder sb)
    {
        throw new NotImplementedException();
    }

    #endregion
    #region Export
    public virtual void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        // check for cancellation
        cancellationToken.ThrowIfCancellationRequested();
    }
    #endregion

    #region IDeepCopyable
    public abstract IDigistantTransmissionSetting CreateDeepCopy();
    #endregion
}
