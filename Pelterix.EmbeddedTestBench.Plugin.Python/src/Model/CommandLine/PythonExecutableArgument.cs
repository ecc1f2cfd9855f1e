/*
 * Handles the optional "--PythonExecutable" or "-p" command-line argument. Validation requires a
 * non-blank path to an existing file. Execution looks that path up among the environments from
 * PythonInformationRetriever and, on a case-insensitive install-path match, copies that
 * environment's SysVersion into the first PythonPluginSettings in the list. ExecuteArgument relies
 * on ValidateArgumentValue having passed first.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.CommandLine
{
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Core.Interfaces;
    using Core.Interfaces.CommandLine;
    using Helper;
    using Resources;

    internal sealed class PythonExecutableArgument : ICommandLineArgument
    {
        private const string ArgumentName = "--PythonExecutable";
        private const string ArgumentAliasName = "-p";

        public string Name => ArgumentName;

        public string Description => StringLUT.ArgumentDescriptionPythonExecutable;

        public bool IsRequired => false;

        public IReadOnlyCollection<string> AdditionalAliases => new[] { ArgumentAliasName };

        public IArgumentValidationResult ValidateArgumentValue(string? argumentValue)
        {
            // Null, empty or whitespace-only values fail here, before any file-system check.
            if (string.IsNullOrWhiteSpace(argumentValue))
            {
                return new ArgumentValidationResult(StringLUT.ArgumentValidationPythonExecutableNotProvided);
            }

            var file = new FileInfo(argumentValue);
            if (!file.Exists)
            {
                return new ArgumentValidationResult(StringLUT.ArgumentValidationPythonExecutableDoesNotExist);
            }

            return new ArgumentValidationResult();
        }


        public Task ExecuteArgument(string? argumentValue, IReadOnlyList<IPluginSettings> pluginSettings)
        {
            if (pluginSettings == null)
            {
                throw new ArgumentNullException(nameof(pluginSettings));
            }

            //Do not care about argument null. Validation will be done before execution

            //Get PluginSettings
            var pythonPluginSettings = pluginSettings.FirstOrDefault(e => e is PythonPluginSettings) as PythonPluginSettings;

            // The null-forgiving operator relies on prior validation; a null value would make
            // FileInfo throw.
            var pythonExecutableFile = new FileInfo(argumentValue!);

            var pythonInformationRetriever = new PythonInformationRetriever();
            // The comparison uses FullName, so a relative argument is resolved against the current
            // directory before matching.
            var pythonInformation = pythonInformationRetriever.GetPythonEnvironments().FirstOrDefault(information =>
                string.Equals(information.InstallPath, pythonExecutableFile.FullName,
                    StringComparison.OrdinalIgnoreCase));

            // If no environment matches or no Python settings are present, nothing changes and no
            // error is raised.
            if (pythonInformation != null && pythonPluginSettings != null)
            {
                pythonPluginSettings.PythonVersion = pythonInformation.SysVersion;
            }

            return Task.CompletedTask;
        }
    }
}
