using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.Helper;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.CommandLine;

internal sealed class SamplePluginExecutableArgument : ICommandLineArgument
{
    private const string ArgumentName = "--SamplePluginDemoExecutable";

    private const string ArgumentAliasName = "-spde";

    public string Name => ArgumentName;

    public string Description => StringLUT.ArgumentDescriptionSamplePluginDemoExecutable;

    public bool IsRequired => false;

    /// <summary>
    /// The short alias is accepted in addition to Name.
    /// </summary>
    public IReadOnlyCollection<string> AdditionalAliases => new[] { ArgumentAliasName };

    public IArgumentValidationResult ValidateArgumentValue(string argumentValue)
    {
        // Empty or whitespace-only values are rejected; any other text passes without further
        // checks.
        if (string.IsNullOrWhiteSpace(argumentValue))
        {
            return new ArgumentValidationResult(StringLUT.ArgumentValidationSamplePluginDemoExecutableNotProvided);
        }

        return new ArgumentValidationResult();
    }

    public Task ExecuteArgument(string argumentValue, IReadOnlyList<IPluginSettings> pluginSettings)
    {
        if (pluginSettings == null)
        {
            throw new ArgumentNullException(nameof(pluginSettings));
        }

        // The first SamplePluginSettings in the list is used; if there is none, the cast yields
        // null and the next line throws.
        var settings = (SamplePluginSettings)pluginSettings.FirstOrDefault(t => t is SamplePluginSettings)!;

        ArgumentNullException.ThrowIfNull(settings, "sampleSettings");

        // Fixed demo values overwrite whatever the settings held.
        settings.SamplePluginSettingBool = true;
        settings.SamplePluginSettingString = "string";
        settings.SamplePluginSettingNumber = 42;

        // All work is synchronous, so an already completed task is returned.
        return Task.CompletedTask;
    }
}
