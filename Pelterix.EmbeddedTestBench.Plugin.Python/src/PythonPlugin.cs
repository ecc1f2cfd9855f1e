/*
 * Plugin entry point that reports its name, vendor and version from the running assembly's
 * metadata and gives the host providers for hardware types, test step types, data contract types
 * and command-line options. Each provider method returns a new instance on every call.
 * RetrieveSettings queries the installed Python environments and builds default settings from the
 * one whose SysVersion orders highest.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Providers;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.CommandLine;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.Python;

public sealed class PythonPlugin : PluginBase
{
    public PythonPlugin()
    {
        // The attributes are read once here, so DisplayName and Vendor only return the cached
        // values.
        thisAssembly = Assembly.GetExecutingAssembly();
        assemblyTitleAttribute = thisAssembly.GetCustomAttribute<AssemblyTitleAttribute>();
        assemblyCompanyAttribute = thisAssembly.GetCustomAttribute<AssemblyCompanyAttribute>();
        Version = thisAssembly.GetName().Version;
    }

    private readonly Assembly thisAssembly;

    private readonly AssemblyTitleAttribute assemblyTitleAttribute;

    private readonly AssemblyCompanyAttribute assemblyCompanyAttribute;

    public override string DisplayName => assemblyTitleAttribute.Title;

    public override string Vendor => assemblyCompanyAttribute.Company;

    public override Version Version { get; }

    /// <summary>
    /// The identifier is a constant, so Identifier returns the same value on every instance and
    /// run.
    /// </summary>
    private readonly Guid identifier = new(@"{ced9b404-846f-4883-8da0-ac2ff566c736}");

    public override Guid Identifier => identifier;

    public override IPythonPluginSettings RetrieveSettings()
    {
        var information = new PythonInformationRetriever();
        // Sorting in ascending order and taking the last entry selects the environment whose
        // SysVersion orders highest; an empty list gives null.
        var pythonEnvironmentDesiredByDefault = information.GetPythonEnvironments()
            .OrderBy(pythonInformation => pythonInformation.SysVersion)
            .LastOrDefault();
        if (pythonEnvironmentDesiredByDefault is null)
        {
            Trace.TraceWarning(@"No python installation on the current system.");
            // When no environment is found, the method falls back to settings built without a
            // Python version, so the call still returns settings.
            return new PythonPluginSettings();
        }

        return new PythonPluginSettings(pythonEnvironmentDesiredByDefault.SysVersion);
    }

    public override IHardwareTypeProvider GetHardwareTypeProvider()
    {
        return new SingleAssemblyHardwareTypeProvider(thisAssembly, thisAssembly);
    }

    public override ITestStepTypeProvider GetTestStepTypeProvider()
    {
        return new PythonTestStepTypeProvider();
    }

    public override IAdditionalDataContractTypeProvider GetAdditionalDataContractTypeProvider()
    {
        return new PythonDetailDataContractTypeProvider();
    }

    public override ICliArgumentsOptionsProvider GetCliProvider()
    {
        return new PythonArgumentsOptionsProvider();
    }
}
