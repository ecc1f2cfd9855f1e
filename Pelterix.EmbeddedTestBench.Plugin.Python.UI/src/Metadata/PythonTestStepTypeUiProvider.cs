/*
 * Builds a cache at construction that maps each step type's GUID to its UI metadata and the model
 * type it describes, and answers lookups in both directions. InitializeCache scans this assembly
 * for sealed subclasses of TestStepTypeUiMetadataBase. For each one it derives the model type name
 * and instantiates the metadata. Lookups by GUID go through the dictionary, while lookups by Type
 * scan all cached values. The plugin lookups resolve whichever plugin loaded this UI assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes;
using System.Diagnostics.CodeAnalysis;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Metadata
{
    internal sealed class PythonTestStepTypeUiProvider : ITestStepTypeUiProvider
    {
        /// <summary>
        /// Each entry pairs the UI metadata (Item1) with the model step type it describes (Item2),
        /// keyed by the metadata's ID.
        /// </summary>
        private readonly Dictionary<Guid, (ITestStepTypeUiMetadata, Type)> cache;

        /// <summary>
        /// Projects only the metadata, lazily, on each enumeration.
        /// </summary>
        public IEnumerable<ITestStepTypeUiMetadata> CachedValues => this.cache.Values.Select(t => t.Item1);

        /// <summary>
        /// Exposes the same sequence under the non-UI metadata interface.
        /// </summary>
        IEnumerable<ITestStepTypeMetadata> IEnumerableCache<Guid, ITestStepTypeMetadata>.CachedValues => this.CachedValues;

        public PythonTestStepTypeUiProvider()
        {
            this.cache = new Dictionary<Guid, (ITestStepTypeUiMetadata, Type)>();
            this.InitializeCache();
        }

        private void InitializeCache()
        {
            var modelAssembly = typeof(PythonScriptStep).Assembly;
            // Only sealed subclasses are taken, so abstract or open intermediate metadata classes
            // are skipped.
            foreach (var type in uiAssembly.DefinedTypes.Cast<Type>().Where(type => typeof(TestStepTypeUiMetadataBase).IsAssignableFrom(type) && type.IsSealed))
            {
                // For example, a class named PythonScriptStepUiMetadata maps to
                // Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes.PythonScriptStep;
                // Replace removes every occurrence of the suffix, ordinally.
                var testStepTypeName = "Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes." + type.Name.Replace("UiMetadata", string.Empty, StringComparison.Ordinal);
                // The type is looked up case-insensitively, and a missing model type throws
                // instead of returning null.
                var testStepType = modelAssembly.GetType(testStepTypeName, true, true);
                // The first public constructor is invoked with no arguments, so it must be
                // parameterless, or Invoke throws.
                var testStepUiMetadata = (ITestStepTypeUiMetadata)type.GetConstructors()[0].Invoke(null);
                // A duplicate ID aborts construction with both display names in the message.
                if (this.cache.TryGetValue(testStepUiMetadata.ID, out var tuple))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.SameGuid, testStepUiMetadata.DisplayName, tuple.Item1.DisplayName));
                }
                this.cache.Add(testStepUiMetadata.ID, (testStepUiMetadata, testStepType));
            }
        }

        public bool HasType(Type value)
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Compares exact Type equality over all entries, so a subclass of a cached type is not
            // matched.
            return this.cache.Values.Any(t => t.Item2 == value);
        }

        public bool ExistsInCache(Guid key)
        {
            return this.cache.ContainsKey(key);
        }

        public bool TryResolveType(Guid key, [NotNullWhen(returnValue: true)] out Type? resolvedType)
        {
            if (this.cache.TryGetValue(key, out var value))
            {
                resolvedType = value.Item2;
                return true;
            }

            resolvedType = null;
            return false;
        }

        public bool TryResolveKey(Type type, out Guid resolvedKey)
        {
            if (type is null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // With no match, FirstOrDefault returns a default tuple whose Item1 is null, which the
            // next check detects.
            var item = this.cache.Values.FirstOrDefault(t => t.Item2 == type).Item1;
            if (item is null)
            {
                resolvedKey = Guid.Empty;
                return false;
            }

            resolvedKey = item.ID;
            return true;
        }

        public ITestStepTypeUiMetadata GetFromCache(Guid key)
        {
            if (this.cache.TryGetValue(key, out var value))
            {
                return value.Item1;
            }

            throw new KeyNotFoundException(Resources.StringLUT.ERROR_GuidCannotBeResolved);
        }

        ITestStepTypeMetadata ICache<Guid, ITestStepTypeMetadata>.GetFromCache(Guid key)
        {
            return this.GetFromCache(key);
        }

        /// <summary>
        /// As a static field, this is initialized before any instance constructor runs, so
        /// InitializeCache can use it.
        /// </summary>
        private static readonly Assembly uiAssembly = Assembly.GetExecutingAssembly();

        public IUiPlugin SourceUiPlugin(IUiPluginResolver pluginResolver)
        {
            if (pluginResolver is null)
            {
                throw new ArgumentNullException(nameof(pluginResolver));
            }

            return pluginResolver.GetUiPluginFromLoadedAssembly(uiAssembly);
        }

        public IPlugin SourcePlugin(IPluginResolver pluginResolver)
        {
            if (pluginResolver is null)
            {
                throw new ArgumentNullException(nameof(pluginResolver));
            }

            // A UI-capable resolver is routed through SourceUiPlugin, so the plugin is resolved as
            // a UI plugin.
            if (pluginResolver is IUiPluginResolver uiPluginResolver)
            {
                return this.SourceUiPlugin(uiPluginResolver);
            }

            return pluginResolver.GetPluginFromLoadedAssembly(uiAssembly);
        }
    }
}
