using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Metadata
{
    /// <summary>
    /// Provides access to the test step providers of the <see cref="KeySightUiPlugin"/>.
    /// </summary>
    /// <seealso cref="ITestStepTypeUiProvider"/>
    /// <seealso cref="Model.StepTypes.Metadata.KeySightTestStepTypeProvider"/>.
    internal sealed class KeySightTestStepTypeUiProvider :
        ITestStepTypeUiProvider
    {
        private static readonly Assembly uiAssembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Maps each step GUID to its UI metadata and the model step type that metadata describes.
        /// </summary>
        private readonly Dictionary<Guid, (ITestStepTypeUiMetadata uiType, Type type)> cache;

        /// <inheritdoc/>
        public IEnumerable<ITestStepTypeUiMetadata> CachedValues => cache.Values.Select(t => t.uiType);

        /// <inheritdoc/>
        IEnumerable<ITestStepTypeMetadata> IEnumerableCache<Guid, ITestStepTypeMetadata>.CachedValues => CachedValues;

        public KeySightTestStepTypeUiProvider()
        {
            cache = new Dictionary<Guid, (ITestStepTypeUiMetadata uiType, Type type)>();
            // Built eagerly. A naming mismatch, a missing model type or a duplicate GUID fails
            // construction.
            InitializeCache();
        }

        private void InitializeCache()
        {
            // The model assembly is found through one known step type.
            var businessAssembly = typeof(Model.StepTypes.ChangeMuxChannelsStep).Assembly;

            //get all types in the UI assembly, that derive from the base class TestStepTypeUiMetadataBase,
            //construct a new instance of this type and add it to the cache
            var uiMetadataTypes = uiAssembly.DefinedTypes.Cast<Type>().Where(type => typeof(TestStepTypeUiMetadataBase).IsAssignableFrom(type) && type.IsSealed);
            // Only sealed subclasses are instantiated, so abstract or open base classes are
            // skipped.
            foreach (var uiMetadataType in uiMetadataTypes)
            {
                // Naming rule: the UI class name minus "UiMetadata" must name a model step type.
                // For example, ChangeMuxChannelsStepUiMetadata maps to
                // Model.StepTypes.ChangeMuxChannelsStep.
                var typeName = "Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes." + uiMetadataType.Name.Replace("UiMetadata", string.Empty, StringComparison.Ordinal);
                // A missing model type throws here. Case differences in the name are ignored.
                var businessType = businessAssembly.GetType(typeName, throwOnError: true, ignoreCase: true);
                // The first public constructor is invoked with no arguments, so it must be
                // parameterless.
                var uiObject = (ITestStepTypeUiMetadata)uiMetadataType.GetConstructors()[0].Invoke(null);

                // Two UI metadata classes with the same GUID throw, naming both display names.
                if (cache.TryGetValue(uiObject.ID, out var uiTypeTypePair))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                        Core.Resources.ExceptionMessages.SameGuid, uiObject.DisplayName, uiTypeTypePair.uiType.DisplayName));
                }

                cache.Add(uiObject.ID, (uiObject, businessType));
            }
        }

        /// <summary>
        /// Determines whether the <see cref="ITestStepTypeUiProvider"/>
        /// contains a specific <see cref="ITestStepTypeUiMetadata"/> value.
        /// </summary>
        /// <param name="value">The object to locate the <see cref="ITestStepTypeUiProvider"/>.</param>
        /// <returns><c>true</c> if the <see cref="ITestStepTypeUiProvider"/> contains an element with the specified value; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/></exception>
        public bool HasType(Type value)
        {
            if (value is null)
                throw new ArgumentNullException(nameof(value));

            // Exact type match only; derived types do not count.
            return cache.Values.Any(t => t.type == value);
        }

        /// <inheritdoc/>
        public bool ExistsInCache(Guid key) => cache.ContainsKey(key);

        /// <inheritdoc/>
        public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
        {
            // Yields the model step type, not the UI metadata type.
            if (cache.TryGetValue(key, out var uiTypeTypePair))
            {
                resolvedType = uiTypeTypePair.type;
                return true;
            }

            resolvedType = null;
            return false;
        }

        /// <inheritdoc/>
        public bool TryResolveKey(Type type, out Guid resolvedKey)
        {
            if (type is null)
                throw new ArgumentNullException(nameof(type));

            // With no match, FirstOrDefault gives a default tuple whose uiType is null. That null
            // marks absence.
            var uiMetadata = cache.Values.FirstOrDefault(t => t.type == type).uiType;
            if (uiMetadata is null)
            {
                resolvedKey = Guid.Empty;
                return false;
            }
            resolvedKey = uiMetadata.ID;
            return true;
        }

        /// <inheritdoc/>
        /// <exception cref="KeyNotFoundException">{ExceptionMessages.GuidCannotBeResolved}</exception>
        public ITestStepTypeUiMetadata GetFromCache(Guid key)
        {
            if (cache.TryGetValue(key, out var uiTypeTypePair))
                return uiTypeTypePair.uiType;

            // An unknown key throws instead of returning null.
            throw new KeyNotFoundException(Resources.ExceptionMessages.GuidCannotBeResolved);
        }

        /// <inheritdoc/>
        ITestStepTypeMetadata ICache<Guid, ITestStepTypeMetadata>.GetFromCache(Guid key) => GetFromCache(key);

        /// <summary>
        /// Gets the <see cref="IUiPlugin"/> of this assembly.
        /// </summary>
        /// <param name="pluginResolver">The <see cref="IUiPluginResolver"/> instance resolving the <see cref="IUiPlugin"/>.</param>
        /// <returns>A <see cref="IUiPlugin"/> instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="pluginResolver"/></exception>
        public IUiPlugin SourceUiPlugin(IUiPluginResolver pluginResolver)
        {
            if (pluginResolver is null)
                throw new ArgumentNullException(nameof(pluginResolver));

            return pluginResolver.GetUiPluginFromLoadedAssembly(uiAssembly);
        }

        /// <inheritdoc/>
        public IPlugin SourcePlugin(IPluginResolver pluginResolver)
        {
            if (pluginResolver is null)
                throw new ArgumentNullException(nameof(pluginResolver));

            // UI-aware resolvers return the UI plug-in. Others fall back to a plain plug-in lookup
            // for the same assembly.
            if (pluginResolver is IUiPluginResolver resolver)
                return SourceUiPlugin(resolver);

            return pluginResolver.GetPluginFromLoadedAssembly(uiAssembly);
        }
    }
}
