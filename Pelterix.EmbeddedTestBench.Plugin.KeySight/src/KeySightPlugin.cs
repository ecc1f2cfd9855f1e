using System.Reflection;

using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.HardwareTypes.Metadata;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight
{
    /// <summary>
    /// Defines a <see cref="PluginBase" /> object for the KeySight plugin.
    /// </summary>
    /// <seealso cref="PluginBase" />
    public sealed class KeySightPlugin : PluginBase
    {
        /// <summary>
        /// <see cref="PluginBase.DisplayName" /> member.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return assemblyTitleAttribute.Title;
            }
        }

        /// <summary>
        /// <see cref="PluginBase.Vendor" /> member.
        /// </summary>
        public override string Vendor
        {
            get
            {
                return assemblyCompanyAttribute.Company;
            }
        }

        /// <summary>
        /// <see cref="Version" /> member.
        /// </summary>
        public override Version Version { get; }

        /// <summary>
        /// <see cref="PluginBase.Identifier" /> member.
        /// </summary>
        public override Guid Identifier
        {
            get
            {
                return identifier;
            }
        }

        /// <summary>
        /// This identifier is fixed, so every instance of the plugin reports the same value.
        /// </summary>
        private readonly Guid identifier = new Guid("{f3a6308b-16aa-4631-be96-49c7d067320e}");
        private readonly Assembly thisAssembly;
        private readonly AssemblyTitleAttribute assemblyTitleAttribute;
        private readonly AssemblyCompanyAttribute assemblyCompanyAttribute;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeySightPlugin"/> class.
        /// </summary>
        public KeySightPlugin()
        {
            // The title, company and version attributes are read once here, so the properties
            // below return these cached values for the life of the plugin.
            this.thisAssembly = Assembly.GetExecutingAssembly();

            // GetCustomAttribute returns null when the assembly has no such attribute, and
            // DisplayName would then throw on access.
            this.assemblyTitleAttribute = thisAssembly.GetCustomAttribute<AssemblyTitleAttribute>();
            this.assemblyCompanyAttribute = thisAssembly.GetCustomAttribute<AssemblyCompanyAttribute>();

            // The null-forgiving operator assumes the executing assembly's name always carries a
            // version.
            this.Version = thisAssembly.GetName().Version!;
        }

        /// <summary>
        /// <see cref="PluginBase.GetHardwareTypeProvider"/> member.
        /// </summary>
        public override IHardwareTypeProvider GetHardwareTypeProvider()
        {
            // Each call returns a new provider instance; nothing is cached.
            return new KeySightHardwareTypeProvider();
        }

        /// <summary>
        /// <see cref="PluginBase.GetTestStepTypeProvider"/> member.
        /// </summary>
        public override ITestStepTypeProvider GetTestStepTypeProvider()
        {
            return new KeySightTestStepTypeProvider();
        }
    }
}
