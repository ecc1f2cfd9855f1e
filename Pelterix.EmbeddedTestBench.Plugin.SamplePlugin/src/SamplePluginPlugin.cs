/*
 * Acts as the plugin's entry point. The constructor reads title, company and version from the
 * plugin's own assembly once. The overridden properties expose these along with a fixed
 * identifier, and the Get methods hand out providers for hardware types, test step types, settings
 * and command line options.
 */
using System;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin
{
    /// <summary>
    /// The main plugin entry class. Each plugin must declare one such class, inheriting from <see cref="PluginBase"/>.
    /// </summary>
    public sealed class SamplePluginPlugin : PluginBase
    {
        /// <summary>
        /// Fixed identifier that Identifier returns.
        /// </summary>
        private readonly Guid identifier = new("{592a14d9-fe84-4c16-93ea-d9c622efc561}");
        private readonly AssemblyTitleAttribute assemblyTitleAttribute;
        private readonly AssemblyCompanyAttribute assemblyCompanyAttribute;
        private readonly Assembly thisAssembly;

        public SamplePluginPlugin()
        {
            // GetExecutingAssembly returns the assembly containing this class, so the metadata
            // describes this plugin rather than the host.
            thisAssembly = Assembly.GetExecutingAssembly();

            // GetCustomAttribute returns null when the attribute is absent. DisplayName and Vendor
            // read these fields directly, so the assembly needs both attributes declared.
            assemblyTitleAttribute = thisAssembly.GetCustomAttribute<AssemblyTitleAttribute>();
            assemblyCompanyAttribute = thisAssembly.GetCustomAttribute<AssemblyCompanyAttribute>();
            // Version is get-only and is assigned only here.
            Version = thisAssembly.GetName().Version;
        }

        /// <inheritdoc />
        public override string DisplayName => assemblyTitleAttribute.Title;

        /// <inheritdoc />
        public override string Vendor => assemblyCompanyAttribute.Company;

        /// <inheritdoc />
        public override Version? Version { get; }

        /// <inheritdoc />
        public override Guid Identifier => identifier;

        /// <inheritdoc />
        public override Core.Interfaces.Hardwares.Types.IHardwareTypeProvider GetHardwareTypeProvider()
            => new Model.HardwareTypes.Metadata.SamplePluginHardwareTypeProvider();

        /// <inheritdoc />
        public override Core.Interfaces.Tests.Types.ITestStepTypeProvider GetTestStepTypeProvider()
            => new Model.StepTypes.Metadata.SamplePluginTestStepTypeProvider();

        /// <inheritdoc />
        public override Core.Interfaces.IPluginSettings RetrieveSettings()
             => new Model.Helper.SamplePluginSettings();

        /// <summary>
        /// Like the other provider methods, each call builds a new provider instance.
        /// </summary>
        public override Core.Interfaces.CommandLine.ICliArgumentsOptionsProvider? GetCliProvider()
            => new Model.CommandLine.SamplePluginArgumentsOptionsProvider();
    }
}
