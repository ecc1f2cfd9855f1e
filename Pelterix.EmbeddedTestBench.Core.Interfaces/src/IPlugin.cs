/*
 * Contract that each plugin implements. It covers identity (display name, vendor, version and
 * Guid), an Initialize call, the plugin's settings and a version compatibility check. It also has
 * getters for the providers the plugin contributes: hardware types, test-step types, data-contract
 * types, serialization surrogates, and command-line arguments and options. Plugins are disposable
 * and can be compared for equality.
 */
using System;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface IPlugin : IEquatable<IPlugin>, IDisposable
{
    [Localizable(true)]
    string DisplayName { get; }
    string Vendor { get; }
    Version Version { get; }
    Guid Identifier { get; }

    void Initialize();

    IPluginSettings RetrieveSettings();

    bool IsCompatibleWith(Version version);

    IHardwareTypeProvider GetHardwareTypeProvider();

    ITestStepTypeProvider GetTestStepTypeProvider();

    IAdditionalDataContractTypeProvider GetAdditionalDataContractTypeProvider();

    ICustomSerializationSurrogateProvider GetSerializationSurrogateProvider();

    ICliArgumentsOptionsProvider GetCliProvider();
}
