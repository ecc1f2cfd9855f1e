namespace Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;
using Pelterix.EmbeddedTestBench.Core.Resources;

/// <summary>
/// Data contract resolver for serializers that uses the plugin fallback resolver to handle plugin types.
/// </summary>
internal sealed class FileWriterPluginDataContractResolver : DataContractResolver
{
    /// <summary>
    /// The assembly this class is located in.
    /// </summary>
    private static readonly Assembly coreAssembly = Assembly.GetAssembly(typeof(TestStep));

    /// <summary>
    /// The assembly that contains general core interfaces.
    /// </summary>
    private static readonly Assembly commonInterfaceAssembly = Assembly.GetAssembly(typeof(IUniqueIdentifier));

    /// <summary>
    /// The assembly that contains global core interfaces.
    /// </summary>
    private static readonly Assembly normalInterfaceAssembly =
        Assembly.GetAssembly(typeof(ITestStep));

    /// <summary>
    /// An array of assemblies that contain core types.
    /// </summary>
    private static readonly Assembly[] coreTypeAssemblies =
        new Assembly[]
        {
            coreAssembly,
            commonInterfaceAssembly,
            normalInterfaceAssembly
        };

    /// <summary>
    /// The test step type interface.
    /// </summary>
    private static readonly Type testStepTypeInterface = typeof(ITestStepType);

    /// <summary>
    /// The hardware type interface.
    /// </summary>
    private static readonly Type hardwareTypeInterface = typeof(IHardwareType);

    /// <summary>
    /// The delimiter the XML namespaces for contract types should use.
    /// </summary>
    private const char Delimiter = '/';

    /// <summary>
    /// The prefix for all namespaces that are part of the EmbeddedTestBench's schemas.
    /// </summary>
    private const string BaseContractUriNamespaceString = "https://schemas.datacontract.pelterix.de/";

    /// <summary>
    /// The second-to-last segment of the URI for default types.
    /// </summary>
    private const string RelativeContractUriForDefaultTypes = "coreTypes/";

    /// <summary>
    /// The second-to-last segment of the URI for test step types.
    /// </summary>
    private const string RelativeContractUriForTestStepTypes = "testStepTypes/";

    /// <summary>
    /// The second-to-last segment of the URI for core test step types.
    /// </summary>
    private const string RelativeContractUriForCoreTestStepTypes = "coreTestStepTypes/";

    /// <summary>
    /// The second-to-last segment of the URI for hardware types.
    /// </summary>
    private const string RelativeContractUriForHardwareType = "hardwareTypes/";

    /// <summary>
    /// The second-to-last segment of the URI for core hardware types.
    /// </summary>
    private const string RelativeContractUriForCoreHardwareType = "coreHardwareTypes/";

    /// <summary>
    /// The second-to-last segment of the URI for additional types.
    /// </summary>
    private const string RelativeContractUriForAdditionalType = "additionalTypes/";

    /// <summary>
    /// The namespace of the URI for default types.
    /// </summary>
    private const string DefaultTypesContractUriNamespaceString =
        BaseContractUriNamespaceString + RelativeContractUriForDefaultTypes;

    /// <summary>
    /// The plugin loader.
    /// </summary>
    private readonly IInternalPluginLoader pluginLoader;

    /// <summary>
    /// The core test step type provider specifically for core test step types.
    /// </summary>
    private CoreTestStepTypeProvider CoreTestStepTypeProvider
        => pluginLoader.CoreTestStepTypeProvider;

    /// <summary>
    /// The core hardware type provider specifically for core hardware types.
    /// </summary>
    private CoreHardwareTypeProvider CoreHardwareTypeProvider
        => pluginLoader.CoreHardwareTypeProvider;

    /// <summary>
    /// The test step type providers from plugins.
    /// </summary>
    private IReadOnlyCollection<ITestStepTypeProvider> TestStepTypeProviders
        => pluginLoader.TestStepTypeProvidersFromPlugin;

    /// <summary>
    /// The hardware type providers from plugins.
    /// </summary>
    private IReadOnlyCollection<IHardwareTypeProvider> HardwareTypeProviders
        => pluginLoader.HardwareTypeProvidersFromPlugin;

    /// <summary>
    /// The additional type providers from plugins.
    /// </summary>
    private IReadOnlyCollection<IAdditionalDataContractTypeProvider> AdditionalDataContractTypeProviders
        => pluginLoader.AdditionalTypeProvidersFromPlugin;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileWriterPluginDataContractResolver"/> class.
    /// </summary>
    /// <param name="pluginLoader">The plugin loader.</param>
    /// <exception cref="ArgumentNullException"><paramref name="pluginLoader"/> is <see langword="null"/>.</exception>
    public FileWriterPluginDataContractResolver(IInternalPluginLoader pluginLoader)
    {
        this.pluginLoader = pluginLoader ?? throw new ArgumentNullException(nameof(pluginLoader));
    }

    /// <summary>
    /// Resolves a core type.
    /// </summary>
    /// <param name="fullTypeName">The full type name.</param>
    /// <returns>The core type.</returns>
    private static Type ResolveCoreType(string fullTypeName)
    {
        foreach (Assembly assembly in coreTypeAssemblies)
        {
            Type? foundType = assembly.GetType(fullTypeName, throwOnError: false, ignoreCase: true);
            if (foundType is not null)
            {
                return foundType;
            }
        }

        return coreAssembly.GetType(fullTypeName, throwOnError: true, ignoreCase: true)!;
    }

    /// <summary>
    /// Finds the plugin with the specified name.
    /// </summary>
    /// <param name="companyName">The name of the company that owns the plugin.</param>
    /// <param name="pluginName">The display name of the plugin.</param>
    /// <returns>The plugin, or <see langword="null"/> if none by that name exists.</returns>
    private IPlugin? FindPlugin(string companyName, string pluginName)
    {
        return pluginLoader.LoadedPlugins.FirstOrDefault(plugin =>
                                                             string.Equals(plugin.Vendor, companyName, StringComparison.Ordinal) &&
                                                             string.Equals(plugin.DisplayName, pluginName, StringComparison.Ordinal));
    }

    /// <summary>
    /// Escapes a string.
    /// </summary>
    /// <param name="stringToEscape">The string to escape.</param>
    /// <returns>The escaped string.</returns>
    private static string EscapeString(string stringToEscape) => Uri.EscapeDataString(stringToEscape);

    /// <summary>
    /// Reverses the <see cref="EscapeString(string)"/> method, unescaping the string.
    /// </summary>
    /// <param name="stringToUnescape">The string to unescape.</param>
    /// <returns>The unescaped string.</returns>
    private static string UnescapeString(string stringToUnescape) => Uri.UnescapeDataString(stringToUnescape);

    /// <summary>
    /// Determines if the type is a test step type.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <returns><see langword="true"/> if it is, otherwise <see langword="false"/>.</returns>
    private static bool IsTestStepType(Type type) => testStepTypeInterface.IsAssignableFrom(type);

    /// <summary>
    /// Determines if the type is a hardware type.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <returns><see langword="true"/> if it is, otherwise <see langword="false"/>.</returns>
    private static bool IsHardwareType(Type type) => hardwareTypeInterface.IsAssignableFrom(type);

    /// <summary>
    /// Determines if the type is an additional type.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <returns><see langword="true"/> if it is, otherwise <see langword="false"/>.</returns>
    private bool IsAdditionalType(Type type) => AdditionalDataContractTypeProviders.Any(provider => provider.CanMap(type));

    /// <summary>
    /// Gets the namespace to serialize a specified test step type with.
    /// </summary>
    /// <param name="testStepType">The test step type.</param>
    /// <returns>The namespace.</returns>
    private string GetNamespaceForTestStepType(Type testStepType)
    {
        // Core test step types get a fixed namespace with no vendor, plugin or version segments,
        // so on load they are identified by their GUID alone.
        if (InsideCoreAssembly(testStepType))
        {
            return BaseContractUriNamespaceString + RelativeContractUriForCoreTestStepTypes;
        }

        StringBuilder sb = new(BaseContractUriNamespaceString);

        // Plugin Types
        ITestStepTypeProvider provider = GetProviderForTestStepType(testStepType);

        // GetProviderForTestStepType throws InvalidOperationException when no plugin provider
        // holds the type's GUID, so an unregistered plugin type cannot be written.
        IPlugin sourcePlugin = provider.SourcePlugin(pluginLoader);

        string pluginVersion = sourcePlugin.Version.ToString(4);
        string companyName = sourcePlugin.Vendor;
        string pluginName = sourcePlugin.DisplayName;

        sb.Append(RelativeContractUriForTestStepTypes);
        // Each part is escaped so that a '/' or other reserved character in a vendor or plugin
        // name cannot add a path segment and shift the indices that
        // GetPluginAndAssertVersionFromSegments reads.
        sb.Append(EscapeString(companyName));
        sb.Append(Delimiter);
        sb.Append(EscapeString(pluginName));
        sb.Append(Delimiter);
        sb.Append(EscapeString(pluginVersion));
        // The trailing delimiter is required even after the version, because on load
        // GetUnescapedWithoutDelimiter strips the last character of every segment.
        sb.Append(Delimiter);
        return sb.ToString();
    }

    /// <summary>
    /// Gets the namespace to serialize a specified hardware type with.
    /// </summary>
    /// <param name="hardwareType">The hardware type.</param>
    /// <returns>The namespace.</returns>
    private string GetNamespaceForHardwareType(Type hardwareType)
    {
        // This follows the same layout as GetNamespaceForTestStepType, but under the
        // "hardwareTypes/" and "coreHardwareTypes/" segments.
        if (InsideCoreAssembly(hardwareType))
        {
            return BaseContractUriNamespaceString + RelativeContractUriForCoreHardwareType;
        }

        StringBuilder sb = new(BaseContractUriNamespaceString);

        // Plugin Types
        IHardwareTypeProvider provider = GetProviderForHardwareType(hardwareType);

        IPlugin sourcePlugin = provider.SourcePlugin(pluginLoader);

        string pluginVersion = sourcePlugin.Version.ToString(4);
        string companyName = sourcePlugin.Vendor;
        string pluginName = sourcePlugin.DisplayName;

        sb.Append(RelativeContractUriForHardwareType);
        sb.Append(EscapeString(companyName));
        sb.Append(Delimiter);
        sb.Append(EscapeString(pluginName));
        sb.Append(Delimiter);
        sb.Append(EscapeString(pluginVersion));
        sb.Append(Delimiter);
        return sb.ToString();
    }

    /// <summary>
    /// Gets the namespace to serialize a specified additional type with.
    /// </summary>
    /// <param name="otherType">The additional type.</param>
    /// <returns>The namespace.</returns>
    private string GetNamespaceForAdditionalType(Type otherType)
    {
        // Additional types have no core branch, so they always need a plugin provider that can map
        // them, or GetAdditionalTypeProviderForType throws.
        StringBuilder sb = new(BaseContractUriNamespaceString);

        // Plugin Types
        IAdditionalDataContractTypeProvider provider = GetAdditionalTypeProviderForType(otherType);

        IPlugin sourcePlugin = provider.SourcePlugin(pluginLoader);

        string pluginVersion = sourcePlugin.Version.ToString(4);
        string companyName = sourcePlugin.Vendor;
        string pluginName = sourcePlugin.DisplayName;

        sb.Append(RelativeContractUriForAdditionalType);
        sb.Append(EscapeString(companyName));
        sb.Append(Delimiter);
        sb.Append(EscapeString(pluginName));
        sb.Append(Delimiter);
        sb.Append(EscapeString(pluginVersion));
        sb.Append(Delimiter);
        return sb.ToString();
    }

    /// <summary>
    /// Gets the provider for a specified test step type.
    /// </summary>
    /// <param name="testStepType">The test step type.</param>
    /// <returns>The provider.</returns>
    /// <exception cref="InvalidOperationException">There is no provider for the specified test step type.</exception>
    private ITestStepTypeProvider GetProviderForTestStepType(Type testStepType)
    {
        // Providers are matched by whether their cache holds the GUID, not by the Type, so the
        // GUID has to be resolved first.
        Guid testStepTypeGuid = GetIDForTestStepType(testStepType);

        // If several plugin providers hold the same GUID, the first in collection order wins and
        // its plugin names the namespace.
        ITestStepTypeProvider? provider = TestStepTypeProviders.FirstOrDefault(provider =>
                                                                                provider.ExistsInCache(testStepTypeGuid));
        if (provider is null)
        {
            throw new InvalidOperationException(
                string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.TypeHasNoProviderFormat, testStepType.Name,
                              testStepType.Namespace, testStepType.AssemblyQualifiedName));
        }

        return provider;
    }

    /// <summary>
    /// Gets the provider for a specified hardware type.
    /// </summary>
    /// <param name="hardwareType">The hardware type.</param>
    /// <returns>The provider.</returns>
    /// <exception cref="InvalidOperationException">There is no provider for the specified hardware type.</exception>
    private IHardwareTypeProvider GetProviderForHardwareType(Type hardwareType)
    {
        Guid hardwareTypeGuid = GetIDForHardwareType(hardwareType);

        IHardwareTypeProvider? provider = HardwareTypeProviders.FirstOrDefault(provider =>
                                                                               provider.ExistsInCache(hardwareTypeGuid));
        if (provider is null)
        {
            throw new InvalidOperationException(
                string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.TypeHasNoProviderFormat,
                              hardwareType.Name, hardwareType.Namespace, hardwareType.AssemblyQualifiedName));
        }

        return provider;
    }

    /// <summary>
    /// Gets the provider for an additional type.
    /// </summary>
    /// <param name="otherType">The additional type.</param>
    /// <returns>The provider.</returns>
    /// <exception cref="InvalidOperationException">There is no provider for the specified additional type.</exception>
    private IAdditionalDataContractTypeProvider GetAdditionalTypeProviderForType(Type otherType)
    {
        IAdditionalDataContractTypeProvider? provider =
            AdditionalDataContractTypeProviders.FirstOrDefault(provider => provider.CanMap(otherType));

        if (provider is null)
        {
            throw new InvalidOperationException(
                string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.TypeHasNoAdditionalProviderFormat,
                              otherType.FullName));
        }

        return provider;
    }

    /// <summary>
    /// Gets the GUID for a test step type.
    /// </summary>
    /// <param name="testStepType">The test step type.</param>
    /// <returns>The GUID.</returns>
    /// <exception cref="InvalidOperationException">There is no GUID for the test step type.</exception>
    private Guid GetIDForTestStepType(Type testStepType)
    {
        // Core types are looked up only in the core provider; plugin providers are never consulted
        // for them.
        if (InsideCoreAssembly(testStepType))
        {
            if (CoreTestStepTypeProvider.TryResolveKey(testStepType, out Guid coreGuid))
            {
                return coreGuid;
            }

            throw new InvalidOperationException(
                string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.DataContractResolverUnknownType,
                              testStepType.FullName));
        }

        // The provider is chosen by HasType, and then asked for the key; a missing provider and a
        // missing key raise the same exception.
        ITestStepTypeProvider? provider =
            TestStepTypeProviders.FirstOrDefault(provider => provider.HasType(testStepType));

        if (provider is null || !provider.TryResolveKey(testStepType, out Guid pluginGuid))
        {
            throw new InvalidOperationException(
                string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.DataContractResolverUnknownType,
                              testStepType.FullName));
        }

        return pluginGuid;
    }

    /// <summary>
    /// Gets the GUID for a hardware type.
    /// </summary>
    /// <param name="hardwareType">The hardware type.</param>
    /// <returns>The GUID.</returns>
    /// <exception cref="InvalidOperationException">There is no GUID for the hardware type.</exception>
    private Guid GetIDForHardwareType(Type hardwareType)
    {
        if (InsideCoreAssembly(hardwareType))
        {
            if (CoreHardwareTypeProvider.TryResolveKey(hardwareType, out Guid coreGuid))
            {
                return coreGuid;
            }

            throw new InvalidOperationException(
                string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.DataContractResolverUnknownType,
                              hardwareType.FullName));
        }

        IHardwareTypeProvider? provider =
            HardwareTypeProviders.FirstOrDefault(provider => provider.HasType(hardwareType));

        if (provider is null || !provider.TryResolveKey(hardwareType, out Guid pluginGuid))
        {
            throw new InvalidOperationException(
                string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.DataContractResolverUnknownType,
                              hardwareType.FullName));
        }

        return pluginGuid;
    }

    /// <summary>
    /// Gets and escapes the GUID for a test step type.
    /// </summary>
    /// <param name="testStepType">The test step type.</param>
    /// <returns>The escaped GUID.</returns>
    private string GetEscapedIDForTestStepType(Type testStepType)
    {
        Guid guid = GetIDForTestStepType(testStepType);

        // The default Guid format has 36 characters of hex digits and hyphens
        // ("xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx"), which EscapeDataString leaves unchanged.
        return EscapeString(guid.ToString());
    }

    /// <summary>
    /// Gets and escapes the GUID for a hardware type.
    /// </summary>
    /// <param name="hardwareType">The hardware type.</param>
    /// <returns>The escaped GUID.</returns>
    private string GetEscapedIDForHardwareType(Type hardwareType)
    {
        Guid guid = GetIDForHardwareType(hardwareType);

        return EscapeString(guid.ToString());
    }

    /// <summary>
    /// Gets and escapes the GUID for a additional type.
    /// </summary>
    /// <param name="type">The additional type.</param>
    /// <returns>The escaped GUID.</returns>
    private string GetEscapedIDForAdditionalType(Type type)
    {
        // The first additional provider whose CanMap accepts the type supplies the GUID, the same
        // one that GetNamespaceForAdditionalType uses for the plugin segments.
        Guid guid = GetAdditionalTypeProviderForType(type).MapToGuid(type);

        return EscapeString(guid.ToString());
    }

    /// <summary>
    /// Determines if a type qualifies as a core type for serialization.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <returns><see langword="true"/> if it is, otherwise <see langword="false"/>.</returns>
    private static bool IsCoreType(Type type)
    {
        // Test step and hardware types are excluded even when they live in a core assembly, so
        // they are written by GUID under their own categories rather than by class name.
        if (IsTestStepType(type) || IsHardwareType(type))
        {
            return false;
        }

        return InsideCoreAssembly(type);
    }

    /// <summary>
    /// Determines if a type is contained in one of the core assemblies.
    /// </summary>
    /// <param name="type">The type to check.</param>
    /// <returns><see langword="true"/> if it is, otherwise <see langword="false"/>.</returns>
    private static bool InsideCoreAssembly(Type type) => coreTypeAssemblies.Contains(type.Assembly);

    /// <summary>
    /// Returns the string without the last character, unescaped.
    /// </summary>
    /// <param name="segmentToUnescape">The string to unescape.</param>
    /// <returns>The unescaped string.</returns>
    private static string GetUnescapedWithoutDelimiter(string segmentToUnescape)
    {
        // The range [..^1] drops the trailing '/' that Uri.Segments keeps; for example,
        // "Vendor%20A/" becomes "Vendor A".
        string truncatedSegment = segmentToUnescape[..^1];
        return UnescapeString(truncatedSegment);
    }

    /// <summary>
    /// Gets the plugin for a segment of a type namespace and checks whether it is compatible with a specific version.
    /// Throws if the plugin doesn't exist or isn't compatible.
    /// </summary>
    /// <param name="namespaceSegments">The segments of the type namespace.</param>
    /// <returns>The plugin.</returns>
    /// <exception cref="InvalidDataException">The plugin information isn't valid.</exception>
    private IPlugin GetPluginAndAssertVersionFromSegments(string[] namespaceSegments)
    {
        // Uri.Segments puts "/" at index 0 and the category at index 1, so vendor, plugin and
        // version are at indices 2 to 4, each still ending in '/'.
        string companyNameSegment = namespaceSegments[2];
        string pluginNameSegment = namespaceSegments[3];
        string versionSegment = namespaceSegments[4];

        string companyName = GetUnescapedWithoutDelimiter(companyNameSegment);
        string pluginName = GetUnescapedWithoutDelimiter(pluginNameSegment);
        string version = GetUnescapedWithoutDelimiter(versionSegment);

        // The version is parsed before the plugin lookup, so a malformed version reports a parse
        // error even when the plugin is also missing.
        if (!Version.TryParse(version, out Version? parsedVersion))
        {
            throw new InvalidDataException(
                string.Format(Thread.CurrentThread.CurrentCulture,
                              ExceptionMessages.DataContractResolverCannotParseVersionFormat, version));
        }

        // The match is ordinal and case-sensitive on both Vendor and DisplayName, as FindPlugin
        // compares them; the version segment plays no part in finding the plugin.
        IPlugin? requestedPlugin = FindPlugin(companyName, pluginName);
        if (requestedPlugin is null)
        {
            throw new InvalidDataException(
                string.Format(Thread.CurrentThread.CurrentCulture,
                              ExceptionMessages.DataContractResolverPluginDoesNotExistFormat, pluginName, companyName, version));
        }

        // The loaded plugin decides whether it accepts the version recorded in the file; the two
        // versions need not be equal.
        if (!requestedPlugin.IsCompatibleWith(parsedVersion))
        {
            throw new InvalidDataException(
                string.Format(Thread.CurrentThread.CurrentCulture,
                              ExceptionMessages.DataContractResolverOnlyIncompatiblePluginFoundFormat, requestedPlugin.DisplayName,
                              requestedPlugin.Version.ToString(4), parsedVersion.ToString(4)));
        }

        return requestedPlugin;
    }

    /// <summary>
    /// Resolves a type name to a plugin test step type, using namespace segments and a GUID string to identify the requested type.
    /// Throws on failure.
    /// </summary>
    /// <param name="namespaceSegments">The type namespace segments.</param>
    /// <param name="escapedGuidForTestStepType">The escaped GUID.</param>
    /// <returns>The resolved type.</returns>
    /// <exception cref="InvalidDataException">The plugin information isn't valid or it cannot resolve the type.</exception>
    private Type ResolveTestStepType(string[] namespaceSegments, string escapedGuidForTestStepType)
    {
        IPlugin plugin = GetPluginAndAssertVersionFromSegments(namespaceSegments);
        // A plugin without a test step type provider yields null here and ends in the
        // InvalidDataException below.
        ITestStepTypeProvider? provider = plugin.GetTestStepTypeProvider();

        // A type name that is not a GUID makes Guid.Parse throw FormatException rather than
        // InvalidDataException.
        Guid guidForTestStepType = Guid.Parse(UnescapeString(escapedGuidForTestStepType));

        if (provider is not null && provider.TryResolveType(guidForTestStepType, out Type? foundType))
        {
            return foundType;
        }

        throw new InvalidDataException(
            string.Format(Thread.CurrentThread.CurrentCulture,
                          ExceptionMessages.DataContractResolverPluginCouldntResolveTypeFormat, plugin.DisplayName, guidForTestStepType.ToString()));
    }

    /// <summary>
    /// Resolves a type name to a core test step type, using a GUID string to identify the requested type.
    /// Throws on failure.
    /// </summary>
    /// <param name="escapedGuidForTestStepType">The escaped GUID.</param>
    /// <returns>The resolved type.</returns>
    /// <exception cref="InvalidDataException">The type cannot be resolved.</exception>
    private Type ResolveCoreTestStepType(string escapedGuidForTestStepType)
    {
        // Core GUIDs are resolved without any plugin or version check, because their namespace
        // carries none.
        Guid guidForTestStepType = Guid.Parse(UnescapeString(escapedGuidForTestStepType));

        if (CoreTestStepTypeProvider.TryResolveType(guidForTestStepType, out Type? foundType))
        {
            return foundType;
        }

        throw new InvalidDataException(
            string.Format(Thread.CurrentThread.CurrentCulture,
                          ExceptionMessages.DataContractResolverCouldntResolveCoreTypeFormat, guidForTestStepType.ToString()));
    }

    /// <summary>
    /// Resolves a type name to a plugin hardware type, using namespace segments and a GUID string to identify the requested type.
    /// Throws on failure.
    /// </summary>
    /// <param name="namespaceSegments">The type namespace segments.</param>
    /// <param name="escapedGuidForHardwareType">The escaped GUID.</param>
    /// <returns>The resolved type.</returns>
    /// <exception cref="InvalidDataException">The plugin information isn't valid or it cannot resolve the type.</exception>
    private Type ResolveHardwareType(string[] namespaceSegments, string escapedGuidForHardwareType)
    {
        IPlugin plugin = GetPluginAndAssertVersionFromSegments(namespaceSegments);
        // A plugin without a hardware type provider yields null here and ends in the
        // InvalidDataException below.
        IHardwareTypeProvider? provider = plugin.GetHardwareTypeProvider();

        Guid guidForHardwareType = Guid.Parse(UnescapeString(escapedGuidForHardwareType));

        if (provider is not null && provider.TryResolveType(guidForHardwareType, out Type? foundType))
        {
            return foundType;
        }

        throw new InvalidDataException(
            string.Format(Thread.CurrentThread.CurrentCulture,
                          ExceptionMessages.DataContractResolverPluginCouldntResolveTypeFormat, plugin.DisplayName, guidForHardwareType.ToString()));
    }

    /// <summary>
    /// Resolves a type name to a core hardware type, using a GUID string to identify the requested type.
    /// Throws on failure.
    /// </summary>
    /// <param name="escapedGuidForHardwareType">The escaped GUID.</param>
    /// <returns>The resolved type.</returns>
    /// <exception cref="InvalidDataException">The type cannot be resolved.</exception>
    private Type ResolveCoreHardwareType(string escapedGuidForHardwareType)
    {
        Guid guidForHardwareType = Guid.Parse(UnescapeString(escapedGuidForHardwareType));

        if (CoreHardwareTypeProvider.TryResolveType(guidForHardwareType, out Type? foundType))
        {
            return foundType;
        }

        throw new InvalidDataException(
            string.Format(Thread.CurrentThread.CurrentCulture,
                          ExceptionMessages.DataContractResolverCouldntResolveCoreTypeFormat, guidForHardwareType.ToString()));
    }

    /// <summary>
    /// Resolves a type name to an additional type, using namespace segments and a GUID string to identify the requested type.
    /// Throws on failure.
    /// </summary>
    /// <param name="namespaceSegments">The type namespace segments.</param>
    /// <param name="escapedGuidForAdditionalType">The escaped GUID.</param>
    /// <returns>The resolved type.</returns>
    /// <exception cref="InvalidDataException">The plugin information isn't valid or it cannot resolve the type.</exception>
    private Type ResolveAdditionalType(string[] namespaceSegments, string escapedGuidForAdditionalType)
    {
        IPlugin plugin = GetPluginAndAssertVersionFromSegments(namespaceSegments);
        // A plugin without an additional type provider yields null here and ends in the
        // InvalidDataException below.
        IAdditionalDataContractTypeProvider? provider = plugin.GetAdditionalDataContractTypeProvider();

        Guid guidForAdditionalType = Guid.Parse(UnescapeString(escapedGuidForAdditionalType));

        if (provider is not null && provider.TryResolveType(guidForAdditionalType, out Type? foundType))
        {
            return foundType;
        }

        throw new InvalidDataException(
            string.Format(Thread.CurrentThread.CurrentCulture,
                          ExceptionMessages.DataContractResolverCouldntResolveCoreTypeFormat, guidForAdditionalType.ToString()));
    }

    /// <summary>
    /// Determines the type to deserialize from a type name and namespace using the plugin's fallback type resolution.
    /// </summary>
    /// <param name="typeName">The type name.</param>
    /// <param name="typeNamespace">The type namespace.</param>
    /// <param name="declaredType">The declared type.</param>
    /// <param name="knownTypeResolver">The resolver.</param>
    /// <returns>The resolved type.</returns>
    /// <exception cref="InvalidOperationException">The namespace segments of the URI don't match a known plugin type namespace.</exception>
    public override Type? ResolveName(string typeName, string? typeNamespace, Type declaredType,
                                      DataContractResolver? knownTypeResolver)
    {
        // The prefix test is ordinal; a null namespace or any other namespace goes to the
        // known-type resolver at the end.
        if (typeNamespace is not null && typeNamespace.StartsWith(BaseContractUriNamespaceString, StringComparison.Ordinal))
        {
            // A namespace that has the prefix but is not a valid absolute URI makes this
            // constructor throw UriFormatException.
            Uri namespaceUri = new(typeNamespace);

            string[] segments = namespaceUri.Segments;
            // For "coreTypes/", the CLR namespace is the final segment, with no trailing '/', and
            // typeName is the class name; for every other category, typeName is the escaped GUID.
            return segments[1] switch
            {
                RelativeContractUriForDefaultTypes => ResolveCoreType(segments[2] + "." + typeName),
                RelativeContractUriForTestStepTypes => ResolveTestStepType(segments, typeName),
                RelativeContractUriForCoreTestStepTypes => ResolveCoreTestStepType(typeName),
                RelativeContractUriForHardwareType => ResolveHardwareType(segments, typeName),
                RelativeContractUriForCoreHardwareType => ResolveCoreHardwareType(typeName),
                RelativeContractUriForAdditionalType => ResolveAdditionalType(segments, typeName),
                _ => throw new InvalidOperationException(
                    string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.DataContractResolverInvalidFirstSegmentFormat,
                                  segments[1]))
            };
        }

        // The known-type resolver is passed null as its own fallback, so it must resolve the name
        // by itself.
        return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
    }

    /// <summary>
    /// Creates the type name and type namespace that the specified type is mapped to.
    /// This method returns a value indicating whether a mapping succeeded. If no own mapping applies, we rely on known types.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <param name="declaredType">The declared type.</param>
    /// <param name="knownTypeResolver">The resolver.</param>
    /// <param name="typeName">When this method returns, contains the type name that <paramref name="type"/> maps to.</param>
    /// <param name="typeNamespace">When this method returns, contains the type namespace that <paramref name="type"/> maps to.</param>
    /// <returns><see langword="true"/> if a mapping exists, otherwise <see langword="false"/>.</returns>
    public override bool TryResolveType(Type type, Type? declaredType, DataContractResolver knownTypeResolver,
                                        [NotNullWhen(true)] out XmlDictionaryString? typeName,
                                        [NotNullWhen(true)] out XmlDictionaryString? typeNamespace)
    {
        // XmlDictionaryString instances must belong to a dictionary, so a new one is created for
        // each call and holds only the two strings returned.
        XmlDictionary dictionary = new();

        // The order of checks matters: core types first, then test step types, then hardware
        // types, then additional types. A type implementing both step and hardware interfaces is
        // written as a test step, and additional providers see only the types not claimed earlier.
        if (IsCoreType(type))
        {
            // The XML namespace needs to match the namespace URI, and the type name needs to match the class;
            // this is equal to the regular behavior, but we provide our own usable namespace.
            string useableTypeName = type.Name;
            if (type.IsInterface)
            {
                // The first character of an interface name is dropped; for example,
                // IUniqueIdentifier is written as "UniqueIdentifier".
                useableTypeName = useableTypeName[1..];
            }

            // For example, TestStep is written with the namespace ".../coreTypes/" plus its CLR
            // namespace, and ResolveName rebuilds the full name as that last segment, a dot, and
            // the type name.
            string serializationNamespaceString = DefaultTypesContractUriNamespaceString + type.Namespace;

            typeName = dictionary.Add(useableTypeName);
            typeNamespace = dictionary.Add(serializationNamespaceString);

            return true;
        }

        if (IsTestStepType(type))
        {
            // The namespace and the GUID are resolved separately, and each call throws
            // InvalidOperationException if the type has no key or no provider.
            string serializationNamespaceString = GetNamespaceForTestStepType(type);
            string escapedGuid = GetEscapedIDForTestStepType(type);

            typeName = dictionary.Add(escapedGuid);
            typeNamespace = dictionary.Add(serializationNamespaceString);

            return true;
        }

        if (IsHardwareType(type))
        {
            string serializationNamespaceString = GetNamespaceForHardwareType(type);
            string escapedGuid = GetEscapedIDForHardwareType(type);

            typeName = dictionary.Add(escapedGuid);
            typeNamespace = dictionary.Add(serializationNamespaceString);

            return true;
        }

        if (IsAdditionalType(type))
        {
            string serializationNamespaceString = GetNamespaceForAdditionalType(type);
            string escapedGuid = GetEscapedIDForAdditionalType(type);

            typeName = dictionary.Add(escapedGuid);
            typeNamespace = dictionary.Add(serializationNamespaceString);

            return true;
        }

        // For all other types we rely on the known type resolver
        return knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace);
    }
}
