/*
 * Builds, once per instance, a lookup from metadata ID to the pair of metadata object and concrete
 * hardware type, found by reflecting over the plugin's own assembly. The constructor fills the
 * cache and nothing changes it afterwards, so every query method reads the same fixed dictionary.
 * Lookups by ID use the dictionary key, while lookups by Type scan all values linearly.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.HardwareTypes.Metadata
{
    /// <summary>
    /// Defines the hardware and hardware type caches.
    /// </summary>
    public class SamplePluginHardwareTypeProvider : IHardwareTypeProvider
    {
        private static readonly Assembly SamplePluginAssembly = Assembly.GetExecutingAssembly();
        private readonly Dictionary<Guid, (IHardwareTypeMetadata, Type)> cache;

        /// <inheritdoc/>
        public IEnumerable<IHardwareTypeMetadata> CachedValues => this.cache.Values.Select(t => t.Item1);

        /// <summary>
        /// Initializes a new instance of the <see cref="SamplePluginHardwareTypeProvider"/> class.
        /// </summary>
        public SamplePluginHardwareTypeProvider()
        {
            this.cache = new Dictionary<Guid, (IHardwareTypeMetadata, Type)>();
            this.InitializeCache();
        }

        private void InitializeCache()
        {
            // Only sealed implementations are picked up, so abstract or open metadata classes in
            // the assembly are left out.
            var types = SamplePluginAssembly.DefinedTypes.Cast<Type>().Where(type => typeof(IHardwareTypeMetadata).IsAssignableFrom(type) && type.IsSealed);

            foreach (var type in types)
            {
                // The hardware type name is derived from the metadata class name:
                // SampleHardwareTypeMetadata loses "Metadata" and becomes
                // Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.HardwareTypes.SampleHardwareType.
                var pluginHardwareTypeName = "Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.HardwareTypes." + type.Name.Replace("Metadata", string.Empty, StringComparison.Ordinal);

                // throwOnError is true and ignoreCase is true, so a metadata class with no
                // matching hardware type name in that namespace stops construction with an
                // exception.
                var pluginHardwareType = SamplePluginAssembly.GetType(pluginHardwareTypeName, true, true);
                // The first public constructor is invoked with no arguments, so it must be
                // parameterless.
                var metadata = (IHardwareTypeMetadata)type.GetConstructors()[0].Invoke(null);

                // Two metadata classes with the same ID make construction fail with a message
                // naming both display names, rather than the dictionary's own duplicate-key error.
                if (this.cache.TryGetValue(metadata.ID, out var existingValue))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.SameGuid, metadata.DisplayName, this.cache[metadata.ID].Item1.DisplayName));
                }

                this.cache.Add(metadata.ID, (metadata, pluginHardwareType));
            }
        }

        /// <inheritdoc/>
        public bool HasType(Type value)
        {
            ArgumentNullException.ThrowIfNull(value);

            return this.cache.Values.Any(t => t.Item2 == value);
        }

        /// <inheritdoc/>
        public bool ExistsInCache(Guid key)
        {
            return this.cache.ContainsKey(key);
        }

        /// <inheritdoc/>
        public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
        {
            if (this.cache.TryGetValue(key, out var value))
            {
                resolvedType = value.Item2;
                return true;
            }

            resolvedType = null;
            return false;
        }

        /// <inheritdoc/>
        public bool TryResolveKey(Type type, out Guid resolvedKey)
        {
            ArgumentNullException.ThrowIfNull(type);
            // When nothing matches, FirstOrDefault yields the default tuple, whose Item1 is null;
            // that is the not-found case below.
            var metadata = this.cache.Values.FirstOrDefault(t => t.Item2 == type).Item1;
            if (metadata is null)
            {
                resolvedKey = Guid.Empty;
                return false;
            }

            resolvedKey = metadata.ID;
            return true;
        }

        /// <inheritdoc/>
        public IHardwareTypeMetadata GetFromCache(Guid key)
        {
            if (this.cache.TryGetValue(key, out var value))
            {
                return value.Item1;
            }

            // Unknown IDs throw rather than return null.
            throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
        }

        /// <inheritdoc/>
        public virtual IPlugin? SourcePlugin(IPluginResolver pluginResolver)
        {
            ArgumentNullException.ThrowIfNull(pluginResolver);
            return pluginResolver.GetPluginFromLoadedAssembly(SamplePluginAssembly);
        }

        /// <inheritdoc/>
        public IHardwareTypeMetadata DefaultHardwareTypeMetadata()
        {
            // This provider names no default metadata and always throws here.
            throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
        }
    }
}
