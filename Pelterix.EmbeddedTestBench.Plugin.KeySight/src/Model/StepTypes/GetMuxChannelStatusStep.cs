/*
 * Defines a test step that reads the state of every multiplexer channel into Modules, which its
 * metadata exposes as an output. Assigning non-null hardware always replaces Modules with a fresh
 * set built from that hardware, and the DataMember order on Modules lets a loaded step keep the
 * states it read. Execution hands all channels of all modules to the hardware in one call on a
 * worker thread. Export writes the per-module states only for test-plan exports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes
{
    [System.Runtime.Serialization.DataContract(IsReference = true)]
    public sealed class GetMuxChannelStatusStep : TestStepTypeBase
    {
        IMuxHardwareType? muxHardware;

        /// <summary>
        /// EmitDefaultValue = false leaves a null hardware out of the serialized data.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public IMuxHardwareType? MultiplexerHardware
        {
            get => muxHardware;
            set
            {
                // Any non-null assignment, even the same hardware again, discards previously read
                // channel states. Assigning null leaves Modules as it is.
                if (value != null)
                {
                    Modules = new(value.CreateNewModules());
                }
                SetProperty(ref muxHardware, value);
            }
        }

        // Order 1: read after MultiplexerHardware, whose setter rebuilds Modules, so a loaded result
        // keeps the channel states that were read.
        [System.Runtime.Serialization.DataMember(Order = 1)]
        public ObservableCollection<Mux34970AModule> Modules
        {
            get;
            private set;
        } = new();

        public GetMuxChannelStatusStep(ITestStep testStep) : base(testStep)
        {
        }

        /// <summary>
        /// Sets the field directly, so no property-change notification is raised, but still builds
        /// modules for the given hardware.
        /// </summary>
        public GetMuxChannelStatusStep(IMuxHardwareType? muxHardware, ITestStep testStep)
            : base(testStep)
        {
            this.muxHardware = muxHardware;
            if (muxHardware != null)
            {
                Modules = new(muxHardware.CreateNewModules());
            }
        }

        protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            if (MultiplexerHardware == null)
            {
                throw new InvalidOperationException(StringLUT.EXEC_NoHardware);
            }

            // Flattens the modules into one list, module by module and channel by channel, so the
            // hardware receives a single request.
            var channels = new List<Mux34970AChannel>(Modules.SelectMany(module => module.Channels));

            // The token only prevents the work from starting; once the hardware call runs, it is
            // not observed here.
            await Task.Run(() =>
            {
                var progressEvent = new TestExecutionProgress(0.7f, StringLUT.STEP_STATUS_GetMuxChannelStatusStep_RetrieveStatus);
                progress.Report(progressEvent);

                MultiplexerHardware.RequestAndSetChannelStatus(channels);
            }, cancellationToken).ConfigureAwait(false);
        }

        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }
            // The copy gets the same hardware and freshly created modules, so channel states read
            // by this step are not carried over.
            return new GetMuxChannelStatusStep(MultiplexerHardware, parent);
        }

        public override IHardwareType? GetReferencedHardwareType() => muxHardware;

        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata? propMetadata)
        {
            // A null propMetadata is not rejected here; it skips this branch and goes to the base
            // class. Modules has no special display text.
            if (propMetadata?.Name == nameof(MultiplexerHardware))
            {
                // A step without hardware yet shows an empty name.
                return MultiplexerHardware?.HardwareContainer?.DisplayName ?? string.Empty;
            }

            return base.GetPropertyDisplayValue(propMetadata);
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));
            ArgumentNullException.ThrowIfNull(decider, nameof(decider));
            cancellationToken.ThrowIfCancellationRequested();

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(MultiplexerHardware), StringLUT.Hardware, MultiplexerHardware?.HardwareContainer?.DisplayName, cancellationToken);

            // For other export types, only the hardware entry is written.
            if (decider.CurrentExportType != Core.Enums.Enums.ExportType.TestPlan)
            {
                return;
            }

            foreach (var module in Modules)
            {
                var strBuilder = new StringBuilder();

                int i = 0;
                foreach (var channel in module.Channels)
                {
                    // Unlike the change step, an unlisted status is written with the ignore
                    // caption rather than '?'.
                    string stepProperty = channel.Status switch
                    {
                        Enums.ChannelStatus.Unknown => StringLUT.Channel_Ignore,
                        Enums.ChannelStatus.Closed => StringLUT.Channel_Close,
                        Enums.ChannelStatus.Opened => StringLUT.Channel_Open,
                        _ => StringLUT.Channel_Ignore
                    };

                    strBuilder.Append(stepProperty);
                    i++;

                    // Two spaces follow every fifth caption, so twelve channels give groups of 5,
                    // 5 and 2.
                    if ((i % 5) == 0)
                    {
                        strBuilder.Append("  ");
                    }
                }

                exporter.CreateStepPropertyKeyValueCaptionEntries("Module", StringLUT.Module, strBuilder.ToString(), cancellationToken);
            }
        }

        public override string GetTestStepTypeName() => StringLUT.STEP_GetMuxChannelStatusStep_DisplayName;
    }
}
