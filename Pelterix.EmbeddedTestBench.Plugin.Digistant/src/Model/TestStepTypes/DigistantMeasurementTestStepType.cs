/*
 * Runs one measurement on a DIGISTANT hardware reference through a pluggable measurement setting,
 * and exposes that configuration for display, copying and XML export. ExecuteInternal checks that
 * both the hardware and the setting are present; if either is missing it reports Failed progress
 * and returns. Otherwise it passes the hardware, the progress reporter and the token to the
 * setting's PerformMeasurementAsync. IsDirty combines the base state with both referenced objects,
 * and clearing the dirty state cascades to them. Deep copies duplicate the measurement setting but
 * keep the same hardware instance.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes;

/// <summary>
///     Represents a DIGISTANT measurement teststep.
/// </summary>
[DataContract(IsReference = true)]
public sealed class DigistantMeasurementTestStepType : TestStepTypeBase
{
    /// <summary>
    /// The hardware is shared rather than owned. CreateDeepCopy hands this same instance to the
    /// copy, and no copy of it is ever made here.
    /// </summary>
    private IDigistantHardwareType? digistantHardware;

    /// <summary>
    ///     Gets or sets a reference to the <see cref="IDigistantHardwareType" /> which shall be used to perform this test
    ///     step.
    /// </summary>
    [DataMember(EmitDefaultValue = false)]
    public IDigistantHardwareType? DigistantHardware
    {
        get => digistantHardware;
        set => SetProperty(ref digistantHardware, value);
    }

    /// <summary>
    ///   Gets or sets a reference to the <see cref="IDigistantMeasurementSetting"/> which shall be used to perform this test step.
    /// </summary>
    [DataMember(EmitDefaultValue = false)]
    public IDigistantMeasurementSetting? DigistantMeasurementSetting
    {
        get => digistantMeasurementSetting;
        set => SetProperty(ref digistantMeasurementSetting, value);
    }

    /// <inheritdoc />
    public override bool IsDirty => base.IsDirty
                                    || ((digistantHardware is not null && digistantHardware.IsDirty)
                                       || (digistantMeasurementSetting is not null && digistantMeasurementSetting.IsDirty)
                                       );

    /// <summary>
    /// A field initializer runs before the constructor body, so a step built with the one-argument
    /// constructor starts with a voltage setting in volts. The three-argument constructor
    /// overwrites this default, even with null.
    /// </summary>
    private IDigistantMeasurementSetting? digistantMeasurementSetting = new VoltageMeasurementSettings(UnitsNet.Units.ElectricPotentialUnit.Volt);

    /// <summary>
    ///     Initializes a new instance of the <see cref="DigistantMeasurementTestStepType" /> class.
    /// </summary>
    /// <param name="testStep">The test step this type shall be associated with.</param>
    public DigistantMeasurementTestStepType(ITestStep testStep) : base(testStep)
    {
    }

    /// <summary>
    ///     Initializes a new instance of the <see cref="DigistantMeasurementTestStepType" /> class.
    /// </summary>
    /// <param name="testStep">The test step this type shall be associated with.</param>
    /// <param name="digistantHardware">The DIGISTANT.</param>
    /// <param name="digistantMeasurementSetting">The DIGISTANT.</param>
    public DigistantMeasurementTestStepType(ITestStep testStep, [AllowNull] IDigistantHardwareType? digistantHardware,
                                            [AllowNull] IDigistantMeasurementSetting? digistantMeasurementSetting)
        : base(testStep)
    {
        // These assignments write the fields directly, not through the property setters. A null
        // setting passed here replaces the default voltage setting, and execution then fails with
        // the missing-settings message.
        this.digistantHardware = digistantHardware;
        this.digistantMeasurementSetting = digistantMeasurementSetting;
    }

    /// <inheritdoc />
    protected override void RemoveDirtyStateFromChildElements()
    {
        // The base children are cleared first, then the hardware and the setting. Each of these is
        // skipped when it is null.
        base.RemoveDirtyStateFromChildElements();

        digistantHardware?.RemoveDirtyState();
        digistantMeasurementSetting?.RemoveDirtyState();
    }

    /// <inheritdoc />
    protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
    {
        // The progress reporter is validated first, because both failure paths below report
        // through it.
        ArgumentNullException.ThrowIfNull(progress);

        // Cancellation is checked before the configuration, so a cancelled run throws instead of
        // reporting a missing hardware or setting.
        cancellationToken.ThrowIfCancellationRequested();

        // A missing reference is reported as a Failed progress with zero percent rather than
        // thrown. The step returns normally after the report.
        if (digistantHardware is null)
        {
            progress.Report(new TestExecutionProgress(0, Core.Enums.Enums.TestExecutionState.Failed, StringLUT.NoDigistant));
            return;
        }

        if (digistantMeasurementSetting is null)
        {
            progress.Report(new TestExecutionProgress(0, Core.Enums.Enums.TestExecutionState.Failed, StringLUT.NoDigistantMeasurementSettings));
            return;
        }
        
        // The setting performs the measurement and reports its own progress and result. Without
        // ConfigureAwait(false), the continuation would be marshalled back to any captured
        // synchronization context.
        await digistantMeasurementSetting.PerformMeasurementAsync(digistantHardware, progress, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public override ITestStepType CreateDeepCopy(ITestStep parent)
    {
        ArgumentNullException.ThrowIfNull(parent);

        // The copy stays null when this step has no setting, so the copy also fails at execution.
        IDigistantMeasurementSetting? digistantMeasurementSettingCopy = null;

        if (digistantMeasurementSetting is not null)
        {
            // The setting is deep-copied, so editing the copy's setting leaves this step
            // unchanged.
            digistantMeasurementSettingCopy = digistantMeasurementSetting.CreateDeepCopy();
        }

        // The hardware reference is passed as is, so the original and the copy point at the same
        // hardware object.
        return new DigistantMeasurementTestStepType(parent, digistantHardware, digistantMeasurementSettingCopy);
    }

    /// <inheritdoc />
    public override IHardwareType? GetReferencedHardwareType()
    {
        // This returns null when no hardware is assigned.
        return digistantHardware;
    }

    /// <inheritdoc />
    public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
    {
        ArgumentNullException.ThrowIfNull(propMetadata);

        // The builder is only filled in the measurement-setting branch. The hardware branch
        // returns without using it.
        StringBuilder sb = new();

        // Properties are matched by name. Any other name falls through to an empty string.
        if (propMetadata.Name == nameof(DigistantHardware))
        {
            // The result is empty when either the hardware or its container is missing.
            return DigistantHardware?.HardwareContainer?.DisplayName ?? string.Empty;
        }

        if (propMetadata.Name == nameof(DigistantMeasurementSetting))
        {
            GetDigistantMeasurementSetting(sb);
            return sb.ToString();
        }

        return string.Empty;
    }

    private void GetDigistantMeasurementSetting(StringBuilder sb)
    {
        // Unlike the hardware branch, a step with no setting throws ArgumentNullException here
        // instead of returning an empty display value.
        ArgumentNullException.ThrowIfNull(DigistantMeasurementSetting, nameof(DigistantMeasurementSetting));

        DigistantMeasurementSetting!.GetConfiguration(sb);
    }

    /// <inheritdoc />
    public override void WriteToXml(IExportElementDecider decider, System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, string>>? parameters, IExporter exporter,
                                    CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(decider);
        ArgumentNullException.ThrowIfNull(exporter);

        cancellationToken.ThrowIfCancellationRequested();

        // The hardware entry is always written, with an empty value when nothing is assigned. The
        // setting is exported afterwards, and only if it implements IXmlExportable.
        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(DigistantHardware), StringLUT.PropertyDigistantHardware, DigistantHardware?.HardwareContainer?.DisplayName ?? string.Empty, cancellationToken);

        (DigistantMeasurementSetting as IXmlExportable)?.WriteToXml(decider, parameters, exporter, cancellationToken);
    }

    /// <inheritdoc />
    public override string? GetTestStepTypeName()
    {
        // The step type name is the localized display name taken from the resources.
        return StringLUT.DigistantMeasurementStep_DisplayName;
    }
}
