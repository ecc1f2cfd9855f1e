/*
 * Caches test step types the same way the hardware type provider caches hardware types. At
 * construction it reflects over the plugin assembly, pairs each sealed TestStepTypeMetadataBase
 * subclass with the step type of the matching name, and keys the pair by metadata ID. The cache
 * never changes afterwards; ID queries use the dictionary, while Type queries scan all values.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.Metadata
{
    /// <summary>
    /// Defines the test step type caches.
    /// </summary>
    public sealed class SamplePluginTestStepTypeProvider : ITestStepTypeProvider
    {
        private static readonly Assembly samplePluginAssembly = Assembly.GetExecutingAssembly();
        private readonly Dictionary<Guid, (ITestStepTypeMetadata, Type)> cache;

        /// <inheritdoc/>
        public IEnumerable<ITestStepTypeMetadata> CachedValues => this.cache.Values.Select(t => t.Item1);

        /// <summary>
        /// Initializes a new instance of the <see cref="SamplePluginTestStepTypeProvider"/> class.
        /// </summary>
        public SamplePluginTestStepTypeProvider()
        {
            this.cache = new Dictionary<Guid, (ITestStepTypeMetadata, Type)>();
            this.InitializeCache();
        }

        private void InitializeCache()
        {
            // The filter checks for TestStepTypeMetadataBase rather than an interface, so only
            // metadata derived from that base class is found, and the sealed check excludes the
            // abstract SamplePluginTestStepTypeMetadataBase.
            var types = samplePluginAssembly.DefinedTypes.Cast<Type>().Where(type => typeof(TestStepTypeMetadataBase).IsAssignableFrom(type) && type.IsSealed);

            foreach (var type in types)
            {
                // For example, DoSampleWithDetailStepMetadata maps to
                // Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.DoSampleWithDetailStep;
                // if no such type exists, GetType throws because throwOnError is true.
                var pluginTestStepTypeName = "Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes." + type.Name.Replace("Metadata", string.Empty, StringComparison.Ordinal);

                var pluginTestStepType = samplePluginAssembly.GetType(pluginTestStepTypeName, true, true);
                // Requires a public parameterless constructor listed first; metadata derived from
                // SamplePluginTestStepTypeMetadataBase gets its ID from the string that
                // constructor passes to its base.
                var metadata = (ITestStepTypeMetadata)type.GetConstructors()[0].Invoke(null);

                // A repeated ID makes Dictionary.Add throw ArgumentException, so duplicate IDs
                // fail construction.
                this.cache.Add(metadata.ID, (metadata, pluginTestStepType));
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
            // No match gives the default tuple with a null Item1, which is reported as false with
            // Guid.Empty.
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
        public ITestStepTypeMetadata GetFromCache(Guid key)
        {
            if (this.cache.TryGetValue(key, out var value))
            {
                return value.Item1;
            }

            throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
        }

        /// <inheritdoc/>
        public IPlugin? SourcePlugin(IPluginResolver pluginResolver)
        {
            ArgumentNullException.ThrowIfNull(pluginResolver);
            // The resolver maps this assembly back to its loaded plugin, and the nullable return
            // allows for no plugin being found.
            return pluginResolver.GetPluginFromLoadedAssembly(samplePluginAssembly);
        }
    }
}
