/*
 * Describes the Digistant plugin to the test bench host. The constructor reads the title, company
 * and version from the plugin's own assembly once, and the name, vendor and version properties
 * then return those stored values. A fixed GUID serves as the identifier. Four factory methods
 * give the host providers for hardware types, test step types, additional data-contract types and
 * serialization surrogates, and each call builds a fresh instance, so callers never share provider
 * state.
 */
using System;
using System.Reflection;

using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Providers;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant;

/// <summary>
/// <see cref="PluginBase"/> for the Digistant instruments.
/// </summary>
public class DigistantPlugin : PluginBase
{
    private readonly Assembly thisAssembly;
    private readonly AssemblyTitleAttribute assemblyTitleAttribute;
    private readonly AssemblyCompanyAttribute assemblyCompanyAttribute;
    /// <summary>
    /// Hard-coded so Identifier returns the same value in every build and run, unlike the name,
    /// vendor and version, which come from assembly metadata.
    /// </summary>
    private readonly Guid identifier = new Guid("{04210f99-4167-453b-b6d6-d997d0134a99}");

    /// <inheritdoc/>
    public override string DisplayName => assemblyTitleAttribute.Title;

    /// <inheritdoc/>
    public override string Vendor => assemblyCompanyAttribute.Company;

    /// <inheritdoc/>
    public override Version Version { get; }

    /// <inheritdoc/>
    public override Guid Identifier => identifier;

    /// <summary>
    /// Initializes a new instance of the <see cref="DigistantPlugin"/> class.
    /// </summary>
    public DigistantPlugin()
    {
        // GetExecutingAssembly resolves to the assembly that holds this class even when the host
        // calls the constructor, so all metadata below is read from the plugin's assembly rather
        // than the host's.
        thisAssembly = Assembly.GetExecutingAssembly();
        assemblyTitleAttribute = thisAssembly.GetCustomAttribute<AssemblyTitleAttribute>()!;
        assemblyCompanyAttribute = thisAssembly.GetCustomAttribute<AssemblyCompanyAttribute>()!;
        Version = thisAssembly.GetName().Version!;
    }

    /// <inheritdoc/>
    public override IHardwareTypeProvider GetHardwareTypeProvider()
    {
        // The plugin's own assembly is passed for both arguments.
        return new SingleAssemblyHardwareTypeProvider(thisAssembly, thisAssembly);
    }

    /// <inheritdoc/>
    public override DigistantTestStepTypeProvider GetTestStepTypeProvider()
    {
        return new DigistantTestStepTypeProvider();
    }

    /// <inheritdoc/>
    public override IAdditionalDataContractTypeProvider GetAdditionalDataContractTypeProvider()
    {
        return new DigistantDataContractTypeProvider();
    }

    /// <inheritdoc/>
    public override ICustomSerializationSurrogateProvider GetSerializationSurrogateProvider()
    {
        return new MeasurementResultSurrogateProvider();
    }
}
