/*
 * Defines a test step that drives a multiplexer into a stored set of channel states. The user
 * picks mux hardware, which supplies one Mux34970AModule per configured module, and marks each
 * channel opened, closed or unknown. Assigning hardware keeps the existing Modules only when they
 * still match the hardware's module configuration; otherwise it rebuilds them. The step also
 * subscribes to that configuration, so any later change drops both the hardware and the modules.
 * Execution walks the modules in order and sends open and close commands with fixed pauses. The
 * same module data is shown as a five-per-row text grid and exported as compact caption strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes
{
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public sealed class ChangeMuxChannelsStep : TestStepTypeBase
    {
        IMuxHardwareType? muxHardware;

        [System.Runtime.Serialization.DataMember]
        public IMuxHardwareType? MultiplexerHardware
        {
            get => muxHardware;

            set
            {
                // Detaching from the previous hardware before attaching to the new one means that
                // assigning the same instance again still leaves exactly one handler.
                if (muxHardware != null)
                {
                    muxHardware.ModuleConfiguration.Modules.CollectionChanged -= Modules_CollectionChanged;
                }
                // Modules are kept only when they already fit the new hardware, as for a loaded
                // step. A null Modules makes the check return false, so fresh modules are built
                // from the hardware.
                if (value != null &&
                    !ModuleConfigurationEquivalentToModules(value, Modules))
                {
                    Modules = new(value.CreateNewModules());
                }
                if (value != null)
                {
                    // Any edit to the hardware's module list runs Modules_CollectionChanged, which
                    // discards this step's channel selection.
                    value.ModuleConfiguration.Modules.CollectionChanged += Modules_CollectionChanged;
                }
                SetProperty(ref muxHardware, value);
            }
        }

        /// <summary>
        /// The step counts as dirty when any module has unsaved changes, even if the step's own
        /// state is clean.
        /// </summary>
        public override bool IsDirty => Modules.Any(x => x.IsDirty) || base.IsDirty;

        ObservableCollection<Mux34970AModule>? modules;

        [System.Runtime.Serialization.DataMember]
        public ObservableCollection<Mux34970AModule>? Modules
        {
            get => modules;
            set => SetProperty(ref modules, value);
        }

        /// <summary>
        /// Starts with an empty module list; modules are filled once hardware is assigned.
        /// </summary>
        public ChangeMuxChannelsStep(ITestStep testStep) : base(testStep)
        {
            Modules = new();
        }

        /// <summary>
        /// Hardware is assigned first while Modules is still null, so the setter builds fresh
        /// modules. The next line replaces them with deep copies of the source's modules. The copy
        /// therefore shares the hardware reference but keeps its own module objects with the
        /// source's channel states.
        /// </summary>
        ChangeMuxChannelsStep(ITestStep testStep, ChangeMuxChannelsStep changeMuxChannelsStep)
            : base(testStep)
        {
            MultiplexerHardware = changeMuxChannelsStep.MultiplexerHardware;
            Modules = new(changeMuxChannelsStep.Modules.Select(module => module.CreateDeepCopy()));
        }

        /// <summary>
        /// Returns true when both sides hold the same number of modules and every pair, matched by
        /// position, has the same channel count. For example, a definition of 20 and 40 channels
        /// matches modules with 20 and 40 channels, but not 20 and 22. Null arguments return false,
        /// and channel names and states are not compared.
        /// </summary>
        static bool ModuleConfigurationEquivalentToModules(IMuxHardwareType muxHardwareType, IReadOnlyCollection<Mux34970AModule> mux34970AModules)
        {
            if (muxHardwareType == null || mux34970AModules == null)
            {
                return false;
            }

            var muxHardwareTypeModulesDefinition = muxHardwareType.ModuleConfiguration.Modules;
            if (muxHardwareTypeModulesDefinition.Count != mux34970AModules.Count)
            {
                return false;
            }

            var modulesInfo = muxHardwareTypeModulesDefinition.Zip(mux34970AModules, (definition, currentModule) => (definition, currentModule));
            return modulesInfo.All(tuple => tuple.definition.NumberOfChannels == tuple.currentModule.Channels.Count);
        }

        /// <summary>
        /// Clears the hardware's dirty flag only when it implements ICanBeDirty, then clears every
        /// module's flag.
        /// </summary>
        protected override void RemoveDirtyStateFromChildElements()
        {
            (muxHardware as ICanBeDirty)?.RemoveDirtyState();
            foreach (var module in Modules)
            {
                module.RemoveDirtyState();
            }
        }

        /// <summary>
        /// Throws when no hardware is set. For each module in order, it opens the channels marked
        /// Opened, waits 250 ms, closes the channels marked Closed and waits again. Unknown
        /// channels get no command. A final 250 ms wait follows, so three modules take at least 7 ×
        /// 250 ms = 1.75 s. Cancellation surfaces from Task.Delay and skips the remaining modules.
        /// </summary>
        protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            if (MultiplexerHardware == null)
            {
                throw new InvalidOperationException(StringLUT.EXEC_NoHardware);
            }

            TimeSpan waitTimeBetweenActions = TimeSpan.FromMilliseconds(250);
            for (int moduleIndex = 0; moduleIndex < Modules.Count; moduleIndex++)
            {
                var module = Modules[moduleIndex];

                MultiplexerHardware.OpenChannels(module.Channels.Where(channel => channel.Status == Enums.ChannelStatus.Opened));
                await Task.Delay(waitTimeBetweenActions, cancellationToken).ConfigureAwait(false);

                MultiplexerHardware.CloseChannels(module.Channels.Where(channel => channel.Status == Enums.ChannelStatus.Closed));
                await Task.Delay(waitTimeBetweenActions, cancellationToken).ConfigureAwait(false);
            }

            await Task.Delay(waitTimeBetweenActions, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Each channel is rendered as its name, an arrow and its status caption padded to ten
        /// characters, with five channels per line joined by '  |  '. The counter restarts per
        /// module, so each module begins on a new line; a seven-channel module gives a line of five
        /// and a line of two. A module whose channel count is a multiple of five is followed by an
        /// empty line. TrimEnd strips the final line break and trailing spaces.
        /// </summary>
        string GetModulesData()
        {
            var modulesText = new StringBuilder();

            const string channelOutputFormat = "{0} -> {1,-10}";
            foreach (var module in Modules)
            {
                int currentChannel = 0;
                foreach (var channel in module.Channels)
                {
                    currentChannel = currentChannel + 1;

                    // Unknown and any unlisted status both show the ignore caption.
                    var statusString = channel.Status switch
                    {
                        Enums.ChannelStatus.Opened => StringLUT.Channel_Open,
                        Enums.ChannelStatus.Closed => StringLUT.Channel_Close,
                        Enums.ChannelStatus.Unknown => StringLUT.Channel_Ignore,
                        _ => StringLUT.Channel_Ignore,
                    };

                    modulesText.AppendFormat(CultureInfo.InvariantCulture, channelOutputFormat, channel.Name, statusString);

                    if (currentChannel == 5)
                    {
                        currentChannel = 0;
                        modulesText.AppendLine();
                    }
                    else
                    {
                        modulesText.Append("  |  ");
                    }
                }
                modulesText.AppendLine();
            }

            return modulesText.ToString().TrimEnd();
        }

        /// <summary>
        /// The setter runs while the old hardware is still stored, so the handler is detached from
        /// it. Modules is then emptied, and choosing hardware again rebuilds it.
        /// </summary>
        private void Modules_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            MultiplexerHardware = null;
            Modules.Clear();
        }

        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }
            return new ChangeMuxChannelsStep(parent, this);
        }

        public override IHardwareType? GetReferencedHardwareType() => muxHardware;

        /// <summary>
        /// A step without hardware yet shows an empty hardware name.
        /// </summary>
        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata? propMetadata)
        {
            ArgumentNullException.ThrowIfNull(propMetadata, nameof(propMetadata));
            // Modules is shown as the grid from GetModulesData; every other property name is
            // passed on to the base class.
            return propMetadata.Name switch
            {
                "MultiplexerHardware" => MultiplexerHardware?.HardwareContainer?.DisplayName ?? string.Empty,
                "Modules" => GetModulesData(),
                _ => base.GetPropertyDisplayValue(propMetadata),
            };
        }

        /// <summary>
        /// Writes one hardware entry, then one 'Module' entry per module. Each entry's value joins
        /// the channels' status captions with no separator and adds two spaces after every fifth
        /// one, so seven channels give five captions, two spaces, then two captions. A status
        /// outside the three known values is written as '?'.
        /// </summary>
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider, nameof(decider));
            ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));
            cancellationToken.ThrowIfCancellationRequested();

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(MultiplexerHardware), StringLUT.Hardware, MultiplexerHardware?.HardwareContainer?.DisplayName, cancellationToken);
            foreach (var module in Modules)
            {
                var strBuilder = new StringBuilder();

                int i = 0;
                foreach (var channel in module.Channels)
                {
                    string stepProperty = channel.Status switch
                    {
                        Enums.ChannelStatus.Unknown => StringLUT.Channel_Ignore,
                        Enums.ChannelStatus.Closed => StringLUT.Channel_Close,
                        Enums.ChannelStatus.Opened => StringLUT.Channel_Open,
                        _ => "?"
                    };

                    strBuilder.Append(stepProperty);
                    i++;

                    if ((i % 5) == 0)
                    {
                        strBuilder.Append("  ");
                    }
                }

                exporter.CreateStepPropertyKeyValueCaptionEntries("Module", StringLUT.Module, strBuilder.ToString(), cancellationToken);
            }
        }

        public override string GetTestStepTypeName() => StringLUT.STEP_ChangeMuxChannels_DisplayName;
    }
}
