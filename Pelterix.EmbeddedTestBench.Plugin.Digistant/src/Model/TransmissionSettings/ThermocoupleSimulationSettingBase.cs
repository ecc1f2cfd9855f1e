/*
 * Provides the shared base for thermocouple simulation settings, holding the thermocouple model
 * and the simulating temperature. The temperature is validated in both the setter and the
 * constructor. Commands are built as a template: a fixed prefix, then whatever the
 * AdditionalTransmissionSettingsCommands hook yields, then a fixed final temperature command.
 * Because TransmissionCommands is sealed, derived classes can only insert commands through that
 * hook. They extend InternalEquals, GetConfiguration and WriteToXml by calling the base versions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
/// Base settings for transmitting the value of the resistance case for a temperature one has measured via a thermocouple
/// </summary>
[DataContract(IsReference = true)]
public abstract class ThermocoupleSimulationSettingBase : DigistantTransmissionSettingBase
{
    private ThermocoupleModel thermocoupleModel;
    private Temperature simulatingTemperature;

    /// <summary>
    /// Used thermocouple model
    /// </summary>
    [DataMember]
    public ThermocoupleModel ThermocoupleModel
    {
        get => thermocoupleModel;
        set
        {
            // Only a real change marks the settings dirty and raises PropertyChanged.
            if (thermocoupleModel != value)
            {
                thermocoupleModel = value;
                SetDirty();
                InvokePropertyChanged(nameof(ThermocoupleModel));
            }
        }
    }

    /// <summary>
    /// The simulating temperature which is to be used for the transmission settings
    /// </summary>
    [DataMember]
    public Temperature SimulatingTemperature
    {
        get => simulatingTemperature;
        set
        {
            // Validation runs before the change test, so an invalid value throws even if it
            // matches the stored one.
            ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
            ThrowHelper.ThrowOnTemperatureOutOfRange(value);

            // The approximate comparison treats values that AlmostEquals accepts as unchanged, so
            // they cause no notification.
            if (!simulatingTemperature.AlmostEquals(value))
            {
                simulatingTemperature = value;
                SetDirty();
                InvokePropertyChanged(nameof(SimulatingTemperature));
            }
        }
    }

    /// <summary>
    /// Constructor used when reading from file or for deserialization
    /// </summary>
    /// <param name="simulatingTemperature">value of the simulating temperature</param>
    /// <param name="thermocoupleModel">used thermocouple model</param>
    protected ThermocoupleSimulationSettingBase(Temperature simulatingTemperature, ThermocoupleModel thermocoupleModel)
    {
        // The constructor checks before assigning, then writes the fields directly so construction
        // triggers neither SetDirty nor PropertyChanged.
        ThrowHelper.ThrowOnInvalidTemperatureUnit(simulatingTemperature, nameof(simulatingTemperature));
        ThrowHelper.ThrowOnTemperatureOutOfRange(simulatingTemperature, nameof(simulatingTemperature));

        this.simulatingTemperature = simulatingTemperature;
        this.thermocoupleModel = thermocoupleModel;
    }

    /// <summary>
    /// These commands are yielded lazily, so each enumeration reads the field values current at
    /// that moment.
    /// </summary>
    private IEnumerable<ICommand> DefaultTransmissionCommands()
    {
        yield return new ChangeoverCommand(true);
        // The reference junction type comes from the derived class's RepresentingFunction, so each
        // subclass sends its own type without overriding this sequence.
        yield return new SetThermocoupleTransmissionReferenceJunctionTypeCommand(RepresentingFunction);
        yield return new SwitchThermocoupleModelCommand(thermocoupleModel);
    }

    private IEnumerable<ICommand> CommandsAfterAdditionalCommands()
    {
        // The simulating temperature goes last, after the model and any subclass-specific settings
        // have been sent.
        yield return new SimulateThermocoupleTemperatureCommand(simulatingTemperature);
    }

    /// <summary>
    /// All additional <see cref="ICommand" />s needed for the particular transmission settings
    /// </summary>
    /// <returns>enumeration of <see cref="ICommand" />s</returns>
    protected virtual IEnumerable<ICommand> AdditionalTransmissionSettingsCommands()
    {
        // By default nothing is inserted, giving 4 commands: changeover, junction type, model,
        // temperature. A subclass that yields one command makes it 5, with its command placed
        // before the temperature.
        yield break;
    }

    /// <inheritdoc />
    protected override bool InternalEquals(DigistantTransmissionSettingBase? other) =>
        other is ThermocoupleSimulationSettingBase settings &&
        (thermocoupleModel == settings.thermocoupleModel) &&
        simulatingTemperature.AlmostEquals(settings.simulatingTemperature);

    /// <inheritdoc />
    protected sealed override IEnumerable<ICommand> TransmissionCommands()
    {
        // Concat defers all work, so no commands are built until the result is enumerated.
        return DefaultTransmissionCommands()
            .Concat(AdditionalTransmissionSettingsCommands())
            .Concat(CommandsAfterAdditionalCommands());
    }

    /// <inheritdoc />
    protected override string DetailedTransmissionDescription()
    {
        // The format string and the temperature text both use the current thread culture.
        return string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportSettings_SimulatedTemperatureFormat,
            simulatingTemperature.ToString(Thread.CurrentThread.CurrentCulture));
    }

    /// <inheritdoc />
    public override void GetConfiguration(StringBuilder sb)
    {
        // Checking sb first means a null builder throws before anything is appended.
        ArgumentNullException.ThrowIfNull(sb);

        var prop = "{0}: {1}" + Environment.NewLine;

        // Each known model maps to its localized name. Any other value falls through to an empty
        // string, so the type line is still written but without a name.
        var tcModel = ThermocoupleModel switch
        {
            ThermocoupleModel.TcTypeK => StringLUT.ThermocoupleModel_TcTypeK,
            ThermocoupleModel.TcTypeL => StringLUT.ThermocoupleModel_TcTypeL,
            ThermocoupleModel.TcTypeT => StringLUT.ThermocoupleModel_TcTypeT,
            ThermocoupleModel.TcTypeM => StringLUT.ThermocoupleModel_TcTypeM,
            ThermocoupleModel.TcTypeN => StringLUT.ThermocoupleModel_TcTypeN,
            ThermocoupleModel.TcTypeR => StringLUT.ThermocoupleModel_TcTypeR,
            ThermocoupleModel.TcTypeS => StringLUT.ThermocoupleModel_TcTypeS,
            ThermocoupleModel.TcTypeG2 => StringLUT.ThermocoupleModel_TcTypeG2,
            ThermocoupleModel.TcTypeB => StringLUT.ThermocoupleModel_TcTypeB,
            ThermocoupleModel.TcTypeC => StringLUT.ThermocoupleModel_TcTypeC,
            ThermocoupleModel.TcTypeD => StringLUT.ThermocoupleModel_TcTypeD,
            ThermocoupleModel.TcTypeU => StringLUT.ThermocoupleModel_TcTypeU,
            ThermocoupleModel.TcTypeJ => StringLUT.ThermocoupleModel_TcTypeJ,
            ThermocoupleModel.TcTypeE => StringLUT.ThermocoupleModel_TcTypeE,
            _ => string.Empty
        };

        // The temperature is passed unformatted, so AppendFormat formats it with the invariant
        // culture given here.
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_SimulatedTemperature, SimulatingTemperature);
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_TcType, tcModel);
    }

    /// <inheritdoc />
    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters,
        IExporter exporter, CancellationToken cancellationToken)
    {
        // Both arguments and cancellation are checked before any entry is written. Derived classes
        // call this first and then append their own entries after it.
        ArgumentNullException.ThrowIfNull(decider);
        ArgumentNullException.ThrowIfNull(exporter);

        cancellationToken.ThrowIfCancellationRequested();

        // The model is exported via ToString() rather than the localized name chosen in
        // GetConfiguration.
        exporter.CreateStepPropertyKeyValueCaptionEntries("ThermocoupleModel", StringLUT.TcType, ThermocoupleModel.ToString(), cancellationToken);
        exporter.CreateStepPropertyKeyValueCaptionEntries("SimulatingTemperature", StringLUT.ExportSettings_SimulatedTemperature, SimulatingTemperature.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
    }
}
