/*
 * Models a test step that makes a digistant perform a transmission, holding a hardware reference
 * and a transmission setting that both serialize as data members. Execution checks that both are
 * present and reports a failed progress entry if either is missing. Otherwise it hands the
 * hardware, progress and cancellation token to the setting's PerformTransmissionAsync. Dirty
 * state, display values and XML export combine the step's own data with what the hardware and the
 * setting supply. Deep copies duplicate the setting but keep the same hardware reference.
 */
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes;

/// <summary> Represents a transmission to be performed by a digistant. </summary>
[DataContract(IsReference = true)]
public sealed class DigistantTransmissionTestStepType : TestStepTypeBase
{
    private static readonly ElectricPotential defaultPotential = ElectricPotential.FromVolts(0);
    /// <summary>
    /// Every instance starts with a 0 V voltage setting, so the setting is null only if the
    /// three-argument constructor is given null.
    /// </summary>
    private IDigistantTransmissionSetting digistantTransmissionSetting = new VoltageTransmissionSettings(defaultPotential, false, true, defaultPotential);
    /// <summary>
    /// Null until assigned; ExecuteInternal reports failure while it stays null.
    /// </summary>
    private IDigistantHardwareType? digistantHardware;

    /// <summary> Gets or sets the digistant hardware. </summary>
    [DataMember(EmitDefaultValue = false)]
    public IDigistantHardwareType? DigistantHardware
    {
        get => digistantHardware;
        set => SetProperty(ref digistantHardware, value);
    }

    /// <summary> Gets or sets the configuration for the digistant transmission. </summary>
    [DataMember(EmitDefaultValue = false)]
    public IDigistantTransmissionSetting DigistantTransmissionSetting
    {
        get => digistantTransmissionSetting;
        set => SetProperty(ref digistantTransmissionSetting, value);
    }

    /// <inheritdoc />
    public override bool IsDirty => base.IsDirty ||
                                    (digistantHardware?.IsDirty ?? false) ||
                                    (digistantTransmissionSetting?.IsDirty ?? false);

    /// <inheritdoc cref="Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.DigistantTransmissionTestStepType"/>
    public DigistantTransmissionTestStepType(ITestStep testStep) : base(testStep)
    {
    }

    /// <inheritdoc cref="Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.DigistantTransmissionTestStepType" />
    public DigistantTransmissionTestStepType(ITestStep testStep, IDigistantHardwareType? digistantHardware, IDigistantTransmissionSetting? digistantTransmissionSetting) : this(testStep)
    {
        // Chains to the single-argument constructor first, then overwrites the defaults directly
        // without going through the property setters.
        this.digistantHardware = digistantHardware;
        // The null-forgiving operator lets a null setting replace the default, which is why the
        // methods below check for null.
        this.digistantTransmissionSetting = digistantTransmissionSetting!;
    }

    /// <inheritdoc />
    protected override void RemoveDirtyStateFromChildElements()
    {
        base.RemoveDirtyStateFromChildElements();
        // Children are cleared after the base state so the whole step, including hardware and
        // setting, ends up clean together.
        digistantHardware?.RemoveDirtyState();
        digistantTransmissionSetting?.RemoveDirtyState();
    }

    /// <inheritdoc />
    protected override Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(progress);

        // Cancellation is checked once before validation; later cancellation is left to the
        // setting's transmission.
        cancellationToken.ThrowIfCancellationRequested();

        if (digistantHardware is null)
        {
            // A missing prerequisite is reported as Failed at progress 0 and returns a completed
            // task, so the caller gets no exception.
            progress.Report(new TestExecutionProgress(0, Core.Enums.Enums.TestExecutionState.Failed, StringLUT.NoDigistant));
            return Task.CompletedTask;
        }

        if (digistantTransmissionSetting is null)
        {
            progress.Report(new TestExecutionProgress(0, Core.Enums.Enums.TestExecutionState.Failed, StringLUT.NoDigistantTransmissionSettings));
            return Task.CompletedTask;
        }

        // The setting's task is returned directly, so its faults and cancellation surface to the
        // caller unchanged.
        return digistantTransmissionSetting.PerformTransmissionAsync(digistantHardware, progress, cancellationToken);
    }

    /// <inheritdoc />
    public override ITestStepType CreateDeepCopy(ITestStep parent)
    {
        ArgumentNullException.ThrowIfNull(parent);

        if (digistantTransmissionSetting is null)
        {
            // A null setting stays null in the copy instead of falling back to the 0 V default.
            return new DigistantTransmissionTestStepType(parent, digistantHardware, null);
        }

        // Remark: We have to cast the ITestStepType explicitly (!) to an IDeepCopyable<IDigistantTransmissionSetting>, otherwise we'd call the wrong CreateDeepCopy method!
        var newDigistantTransmissionSetting = ((IDeepCopyable<IDigistantTransmissionSetting>) digistantTransmissionSetting).CreateDeepCopy();

        // Only the setting is deep-copied; the copy refers to the same hardware object as the
        // original.
        return new DigistantTransmissionTestStepType(parent, digistantHardware, newDigistantTransmissionSetting);
    }

    /// <inheritdoc />
    public override IHardwareType? GetReferencedHardwareType() => digistantHardware;

    /// <inheritdoc />
    public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
    {
        ArgumentNullException.ThrowIfNull(propMetadata);

        var sb = new System.Text.StringBuilder();

        // Dispatches on the property names that the metadata declares with nameof, so those names
        // must match exactly.
        if (propMetadata.Name == nameof(IDigistantTestStepType.DigistantHardware))
        {
            // Yields an empty string when the hardware or its container is missing.
            return DigistantHardware?.HardwareContainer?.DisplayName ?? string.Empty;
        }
        else if (propMetadata.Name == nameof(IDigistantTestStepType.DigistantTransmissionSetting))
        {
            GetDigistantTransmissionSetting(sb);
            return sb.ToString();
        }

        // Any other property name yields an empty string rather than an error.
        return string.Empty;
    }

    private void GetDigistantTransmissionSetting(System.Text.StringBuilder sb)
    {
        // A null setting throws ArgumentNullException here, so a display request for that property
        // fails instead of showing an empty value.
        ArgumentNullException.ThrowIfNull(DigistantTransmissionSetting);

        DigistantTransmissionSetting.GetConfiguration(sb);
    }

    /// <inheritdoc />
    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(decider);
        ArgumentNullException.ThrowIfNull(exporter);

        cancellationToken.ThrowIfCancellationRequested();

        // Properties:
        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(IDigistantTestStepType.DigistantHardware), StringLUT.PropertyDigistantHardware, DigistantHardware?.HardwareContainer?.DisplayName ?? string.Empty, cancellationToken);
        // With a null setting, only the hardware entry is written.
        digistantTransmissionSetting?.WriteToXml(decider, parameters, exporter, cancellationToken);
    }

    public override string GetTestStepTypeName() => StringLUT.DigistantTransmissionStep_DisplayName;
}
