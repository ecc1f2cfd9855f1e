using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using System.Diagnostics.CodeAnalysis;

namespace Pelterix.EmbeddedTestBench.Core
{
    /// <summary>
    /// Base for a plugin.
    /// </summary>
    public abstract class PluginBase : IDisposable, IPlugin
    {
        /// <summary>
        /// Only this base sets the flag. A derived class releases its own resources in an override
        /// and then calls the base.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The unique identifier for the plugin.
        /// It is used for identifiying plugins that contain the same type implementations.
        /// If someone writes a plugin from scratch and reuses some types from another plugin,
        /// but have the same identifier, it will clash two different plugins to seem a single plugin.
        /// There is no check implemented for the case so be aware of using a new <see cref="Guid"/> for the plugin.
        /// </summary>
        /// <seealso cref="IPlugin.Identifier"/>
        public abstract Guid Identifier { get; }

        /// <summary>
        /// The visible, non techical part of a plugin for nomenclature reasons.
        /// It should not be used for identifying but only non technical stuff.
        /// </summary>
        /// <seealso cref="IPlugin.DisplayName"/>
        public virtual string DisplayName => string.Empty;

        /// <summary>
        /// Describes the vendor that provides the plugin.
        /// For some UI purposes it can be used, otherwise it is ignored.
        /// </summary>
        /// <seealso cref="IPlugin.Vendor"/>
        public virtual string Vendor => string.Empty;

        /// <summary>
        /// Gets the version of the plugin.
        /// </summary>
        /// <seealso cref="IPlugin.Version"/>
        public virtual Version Version => new Version(1, 0);

        /// <summary>
        /// Frees, releases or resets unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs first, so the finalizer is suppressed only after cleanup has
            // finished without throwing.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees, releases or resets unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing here.
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }

        /// <summary>
        /// Frees, releases or resets unmanaged resources.
        /// </summary>
        ~PluginBase() => this.Dispose(false);

        /// <summary>
        /// Initializes the plugin for further usage.
        /// Can be used after e.g. serialization.
        /// </summary>
        /// <seealso cref="IPlugin.Initialize"/>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Retrieves the settings of the plugin.
        /// </summary>
        /// <seealso cref="IPlugin.RetrieveSettings"/>
        public virtual IPluginSettings RetrieveSettings() => null;

        /// <summary>
        /// Check whether a plugin version is compatible with another plugin version.
        /// </summary>
        /// <param name="version">
        /// The plugin version which is to be checked.
        /// </param>
        /// <remarks>
        /// Compatible means that a version is able to replace the other version so that the system
        /// will work in the usual way.
        /// </remarks>
        public virtual bool IsCompatibleWith(Version version)
        {
            if (version is null)
            {
                // A null version is rejected rather than treated as incompatible.
                throw new ArgumentNullException(nameof(version));
            }

            // The major versions must match and the other minor must not be above this one. With
            // this plugin at 1.2, versions 1.1 and 1.2 pass, while 1.3 and 2.0 fail. Build and
            // revision are ignored.
            return this.Version.Major == version.Major
                && !(version.Minor > this.Version.Minor);
        }

        /// <summary>
        /// Get the <see cref="IHardwareTypeProvider"/> for this plugin.
        /// </summary>
        /// <seealso cref="IPlugin.GetHardwareTypeProvider"/>
        public virtual IHardwareTypeProvider GetHardwareTypeProvider() => null;

        /// <summary>
        /// Get the <see cref="ITestStepTypeProvider"/> for the plugin.
        /// </summary>
        /// <seealso cref="IPlugin.GetTestStepTypeProvider"/>
        public virtual ITestStepTypeProvider GetTestStepTypeProvider() => null;

        /// <summary>
        /// Gets the <see cref="IAdditionalDataContractTypeProvider"/>.
        /// </summary>
        /// <seealso cref="IPlugin.GetAdditionalDataContractTypeProvider"/>
        public virtual IAdditionalDataContractTypeProvider GetAdditionalDataContractTypeProvider() => null;

        /// <summary>
        /// Gets the additional serialization surrogates.
        /// </summary>
        /// <seealso cref="IPlugin.GetSerializationSurrogateProvider"/>
        public virtual ICustomSerializationSurrogateProvider GetSerializationSurrogateProvider() => null;

        /// <summary>
        /// Gets the <see cref="ICliArgumentsOptionsProvider"/>.
        /// </summary>
        /// <seealso cref="IPlugin.GetCliProvider"/>
        public virtual ICliArgumentsOptionsProvider GetCliProvider() => null;

        /// <summary>
        /// Determines whether another plugin equals this plugin.
        /// </summary>
        /// <param name="other">The plugin to compare with.</param>
        /// <returns>
        /// <c>true</c> if display name and vendor match and the other version is compatible; otherwise <c>false</c>.
        /// </returns>
        public virtual bool Equals([AllowNull] IPlugin other)
        {
            if (other is null)
            {
                return false;
            }

            // Identifier plays no part in this test. Since IsCompatibleWith is one-sided,
            // a.Equals(b) can differ from b.Equals(a). A plugin at 1.2 against one at 1.3 gives
            // false, and the reverse gives true. Plugins that keep the empty default name and
            // vendor match on those two.
            return string.Equals(this.DisplayName, other.DisplayName, StringComparison.Ordinal)
                && string.Equals(this.Vendor, other.Vendor, StringComparison.Ordinal)
                && this.IsCompatibleWith(other.Version);
        }
    }
}
