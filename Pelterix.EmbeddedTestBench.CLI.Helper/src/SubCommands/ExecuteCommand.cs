/*
 * Implements the "execute" subcommand: at construction it takes over the root command's shared
 * options and adds every collision-free argument and option that loaded plugins contribute. When
 * invoked, it picks the UI language, checks the parameters, runs the plugin options and then the
 * plugin arguments, and loads the test plan. It then checks the plan's version, applies an
 * optional JSON hardware mapping, and runs the plan. Afterwards it can save the plan and export a
 * PDF into the output folder. The two lists of plugin entries are filled during construction and
 * read again at invocation. Exit codes are 0 on success, -2 on an unsupported plan version and -1
 * on every other failure or cancellation.
 */
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.IO;
using System.CommandLine.Parsing;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.CLI.Resources;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Enums = Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.CLI.Helper.SubCommands
{
    internal sealed class ExecuteCommand : Command
    {
        /// <summary>
        /// Each plugin argument that was accepted, paired with the single-value string option
        /// created for it. Entries are added in plugin load order, and this list drives the
        /// required check, argument execution and later collision checks.
        /// </summary>
        private readonly List<(ICommandLineArgument commandLineArgument, Option<string> optionDefinition)> usedArgumentsList;
        /// <summary>
        /// Each plugin option that was accepted, paired with its value-less option definition.
        /// Whether a definition was parsed decides whether the plugin's ExecuteOption runs.
        /// </summary>
        private readonly List<(ICommandLineOption commandLineOption, Option optionDefinition)> usedOptionsList;
        private readonly TestBenchRootCommand rootCommand;
        private readonly IInternalPluginLoader internalPluginLoader;

        /// <summary>
        /// Compares case-insensitively against the main names and all declared aliases of entries
        /// already accepted, and against the root command's own check. Declared aliases of earlier
        /// entries count even if they were dropped themselves. For example, if one plugin registers
        /// "port", a later plugin's "PORT" or alias "Port" is rejected, because first come wins.
        /// </summary>
        private bool HasCollission(string name) =>
            this.usedArgumentsList.Any(tuple => string.Equals(name, tuple.Item1.Name, StringComparison.OrdinalIgnoreCase) || tuple.Item1.AdditionalAliases.Contains(name, StringComparer.OrdinalIgnoreCase)) ||
            this.usedOptionsList.Any(tuple => string.Equals(name, tuple.Item1.Name, StringComparison.OrdinalIgnoreCase) || tuple.Item1.AdditionalAliases.Contains(name, StringComparer.OrdinalIgnoreCase)) ||
            TestBenchRootCommand.HasCollission(name);

        public ExecuteCommand(
            TestBenchRootCommand rootCommand,
            IInternalPluginLoader internalPluginLoader)
            : base("execute", Texts.CommandExecuteDescription)
        {
            // Both dependencies are stored before the plugin scan below, which reads the plugin
            // loader indirectly through the handler later.
            this.rootCommand = rootCommand ?? throw new ArgumentNullException(nameof(rootCommand));
            this.internalPluginLoader = internalPluginLoader ?? throw new ArgumentNullException(nameof(internalPluginLoader));

            // These lists must exist before AddCommandsAndOptionsFromPlugins runs, since
            // HasCollission reads them for every name it tests.
            this.usedArgumentsList = new List<(ICommandLineArgument commandLineArgument, Option<string> optionDefinition)>();
            this.usedOptionsList = new List<(ICommandLineOption commandLineOption, Option optionDefinition)>();

            // System.CommandLine binds the parse result, the console and the cancellation token by
            // their parameter types. The handler's int result becomes the process exit code.
            this.Handler = CommandHandler.Create((ParseResult parseResult, IConsole console, CancellationToken cancellationToken) => this.MainCommandHandler(parseResult, console, cancellationToken));

            this.AddOption(rootCommand.LanguageOption);
            this.AddOption(rootCommand.TestPlanOption);
            this.AddOption(rootCommand.OutputFolderOption);
            this.AddOption(rootCommand.TemplateFileNameOption);
            this.AddOption(rootCommand.XsdFileNameOption);
            this.AddOption(rootCommand.ExportOption);
            this.AddOption(rootCommand.JsonMapperTestExecutionOption);

            this.AddCommandsAndOptionsFromPlugins(internalPluginLoader);
        }

        private void AddCommandsAndOptionsFromPlugins(ILoadedPluginsManager pluginsManager)
        {
            // Plugins are processed in LoadedPlugins order, so an earlier plugin keeps a name that
            // a later one also wants. Within one plugin, arguments are registered before options,
            // so an argument wins a name clash with an option of the same plugin.
            foreach (var loadedPlugin in pluginsManager.LoadedPlugins)
            {
                var cliProvider = loadedPlugin.GetCliProvider();
                // A plugin without a CLI provider contributes nothing to the command line but is
                // still listed by ShowUsedPlugins.
                if (cliProvider == null)
                {
                    continue;
                }

                this.AddCommands(cliProvider.GetCommandLineArguments(), loadedPlugin.DisplayName);
                this.AddOptions(cliProvider.GetCommandLineOptions(), loadedPlugin.DisplayName);
            }
        }

        private void AddCommands(IReadOnlyList<ICommandLineArgument> commandLineArguments, string pluginName)
        {
            foreach (var commandLineArgument in commandLineArguments)
            {
                // A clashing main name drops the whole argument, including any aliases it
                // declares. A clashing alias further down drops only that alias.
                var mainArgumentName = commandLineArgument.Name;
                if (this.HasCollission(mainArgumentName))
                {
                    Trace.TraceWarning($"The command {mainArgumentName} from plugin {pluginName} cannot be added because there's already a command or an option with the same name.");
                    continue;
                }

                // Each plugin argument becomes an option that takes exactly one string token.
                // IsRequired is also set here so that System.CommandLine's own required check
                // applies.
                var argument = new Option<string>(mainArgumentName, commandLineArgument.Description)
                {
                    IsRequired = commandLineArgument.IsRequired,
                    AllowMultipleArgumentsPerToken = false,
                };
                // The validator receives the value token (a.Token is the option's name), which is
                // null when the option was given without a value. A valid result still has its
                // message traced, and returning null tells the parser there is no error.
                argument.AddValidator(a =>
                {
                    var result = commandLineArgument.ValidateArgumentValue(a.Tokens.FirstOrDefault()?.Value);
                    if (result.IsValid)
                    {
                        Trace.TraceInformation(result.ValidationMessage);
                        return null;
                    }

                    return result.ValidationMessage;
                });
                // Each alias is tested on its own, so the argument can end up with only some of
                // its aliases. The entry is not yet in usedArgumentsList at this point, so its
                // aliases are compared only with earlier entries.
                foreach (var additionalAlias in commandLineArgument.AdditionalAliases)
                {
                    if (this.HasCollission(additionalAlias))
                    {
                        Trace.TraceWarning($"The alias {additionalAlias} of the command {mainArgumentName} from plugin {pluginName} cannot be added because there's already a command or an option with the same name.");
                        continue;
                    }

                    argument.AddAlias(additionalAlias);
                }

                // Once recorded, this entry's name and declared aliases become collision targets
                // for every entry that is added later.
                this.usedArgumentsList.Add((commandLineArgument, argument));

                this.AddOption(argument);
            }
        }

        /// <summary>
        /// Works like AddCommands, except the non-generic Option carries no value and no validator.
        /// A plugin option is therefore a presence flag, and its effect comes only from
        /// ExecuteOption.
        /// </summary>
        private void AddOptions(IReadOnlyList<ICommandLineOption> commandLineOptions, string pluginName)
        {
            foreach (var commandLineOption in commandLineOptions)
            {
                var optionName = commandLineOption.Name;
                if (this.HasCollission(optionName))
                {
                    Trace.TraceWarning($"The option {optionName} from plugin {pluginName} cannot be added because there's already a command or an option with the same name.");
                    continue;
                }

                // No argument type is given, so the parse result only tells whether the option
                // appeared. AllowMultipleArgumentsPerToken keeps it consistent with the arguments.
                var option = new Option(optionName, commandLineOption.Description)
                {
                    IsRequired = commandLineOption.IsRequired,
                    AllowMultipleArgumentsPerToken = false,
                };
                foreach (var additionalAlias in commandLineOption.AdditionalAliases)
                {
                    if (this.HasCollission(additionalAlias))
                    {
                        Trace.TraceWarning($"The alias {additionalAlias} of the option {optionName} from plugin {pluginName} cannot be added because there's already a command or an option with the same name.");
                        continue;
                    }

                    option.AddAlias(additionalAlias);
                }

                this.usedOptionsList.Add((commandLineOption, option));

                this.AddOption(option);
            }
        }

        /// <summary>
        /// Returns on the first missing item, checking all required arguments before any required
        /// option. The message uses the main name even when the user would normally type an alias.
        /// A pair of (false, empty string) means nothing is missing.
        /// </summary>
        private (bool missingOption, string missingOptionMessage) EnsureRequiredOptionsAreExisting(ParseResult parseResult)
        {
            foreach (var (commandLineArgument, optionDefinition) in this.usedArgumentsList.Where(tuple => tuple.Item1.IsRequired))
            {
                if (!parseResult.HasOption(optionDefinition))
                {
                    var message = string.Format(CultureInfo.CurrentCulture, Texts.RequiredArgumentMissingFormat, commandLineArgument.Name);
                    return (true, message);
                }
            }

            foreach (var (commandLineOption, optionDefinition) in this.usedOptionsList.Where(tuple => tuple.Item1.IsRequired))
            {
                if (!parseResult.HasOption(optionDefinition))
                {
                    var message = string.Format(CultureInfo.CurrentCulture, Texts.RequiredOptionMissingFormat, commandLineOption.Name);
                    return (true, message);
                }
            }

            return (false, string.Empty);
        }

        /// <summary>
        /// Each plugin option that appears is awaited one after another in registration order, so a
        /// slow option delays the ones after it. Every call gets the same settings list.
        /// </summary>
        private async Task ExecuteOptionsFromPlugins(ParseResult parseResult, IReadOnlyList<IPluginSettings> pluginSettings)
        {
            foreach (var (commandLineOption, optionDefinition) in this.usedOptionsList)
            {
                if (parseResult.HasOption(optionDefinition))
                {
                    await commandLineOption.ExecuteOption(pluginSettings).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Runs after ExecuteOptionsFromPlugins, so argument handlers see whatever the options
        /// changed in the shared settings. An argument that was not given yields null and is
        /// skipped. Required ones were already checked by ParameterCheck.
        /// </summary>
        private async Task ExecuteArgumentsFromPlugins(ParseResult parseResult, IReadOnlyList<IPluginSettings> pluginSettings)
        {
            foreach (var (commandLineArgument, optionDefinition) in this.usedArgumentsList)
            {
                var value = parseResult.ValueForOption(optionDefinition);
                if (value != null)
                {
                    await commandLineArgument.ExecuteArgument(value, pluginSettings).ConfigureAwait(false);
                }
            }
        }

        private async Task<int> MainCommandHandler(ParseResult parseResult, IConsole console, CancellationToken cancellationToken)
        {
            var testPlanFile = parseResult.ValueForOption(this.rootCommand.TestPlanOption);
            var outputFolder = parseResult.ValueForOption(this.rootCommand.OutputFolderOption);
            var templateFileName = parseResult.ValueForOption(this.rootCommand.TemplateFileNameOption);
            var xsdFileName = parseResult.ValueForOption(this.rootCommand.XsdFileNameOption);
            var exportOptions = parseResult.ValueForOption(this.rootCommand.ExportOption);
            var jsonMapperFile = parseResult.ValueForOption(this.rootCommand.JsonMapperTestExecutionOption);

            // The option is 1-based, and the nullable arithmetic keeps an absent value as null.
            // Example: 2 gives ordinal 1 and picks the second supported language. A value of 0, an
            // out-of-range value or null fails both comparisons, so the code falls back to the
            // language whose culture equals the current culture, and then to the first entry.
            int? languageOrdinal = parseResult.ValueForOption(this.rootCommand.LanguageOption) - 1;
            var language = languageOrdinal >= 0 && languageOrdinal < SupportedLanguages.Languages.Count ?
                SupportedLanguages.Languages[languageOrdinal.Value] :
                SupportedLanguages.Languages.FirstOrDefault(language => language.Culture == CultureInfo.CurrentCulture) ??
                SupportedLanguages.Languages.First();

            // Set before ParameterCheck and every later console output, so all messages from here
            // on use the chosen language.
            LanguageSelector.SetLanguage(language);

            var parameterCheckResult = this.ParameterCheck(testPlanFile, outputFolder, templateFileName, xsdFileName, exportOptions, jsonMapperFile, console, parseResult);
            // ParameterCheck has already printed the reason, so only the exit code remains to be
            // returned. Nothing has run and no plugin code has been called yet.
            if (parameterCheckResult != ParameterCheckResult.Ok)
            {
                return -1;
            }

            // Fetched once and handed to every plugin option and argument handler, so they all
            // work on the same settings objects.
            var pluginSettings = this.internalPluginLoader.GetPluginSettings();

            ShowUsedPlugins(this.internalPluginLoader, console);

            // Plugin options and arguments run before the test plan is even loaded, so they take
            // effect for the whole execution.
            await ExecuteOptionsFromPlugins(parseResult, pluginSettings).ConfigureAwait(false);
            await ExecuteArgumentsFromPlugins(parseResult, pluginSettings).ConfigureAwait(false);

            return await PerformMainExecution(
                    testPlanFile,
                    outputFolder,
                    templateFileName,
                    xsdFileName,
                    jsonMapperFile,
                    exportOptions,
                    console,
                    cancellationToken)
               .ConfigureAwait(false);
        }

        private static void ShowUsedPlugins(IInternalPluginLoader internalPluginLoader, IConsole console)
        {
            var loadedPlugins = internalPluginLoader.LoadedPlugins;
            console.Out.WriteLine(Texts.PluginsLoaded);
            foreach (var loadedPlugin in loadedPlugins)
            {
                // The invariant culture applies only to formatting the values. The format string
                // itself comes from the localized texts.
                var text = string.Format(CultureInfo.InvariantCulture, Texts.PluginVersionIdentifier, loadedPlugin.DisplayName, loadedPlugin.Version.ToString(), loadedPlugin.Identifier.ToString());
                console.Out.WriteLine(text);
            }

            console.Out.WriteLine(string.Empty);
        }

        /// <summary>
        /// Having no mapping file is not an error and leaves the plan unchanged. An invalid JSON
        /// file is only reported, and execution continues with the plan's own settings. A
        /// cancellation, or any exception other than JsonException (for example a file read error),
        /// propagates to PerformMainExecution.
        /// </summary>
        private static async Task PerformMapping(TestPlan testPlan, FileInfo jsonMapperFile, IConsole console, CancellationToken cancellationToken)
        {
            if (jsonMapperFile == null)
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();

            List<HardwareComPortMapper> hardwareComPortMappers;
            try
            {
                // Skipping comments lets the mapping file contain JSON comments, which the
                // serializer would otherwise reject.
                var options = new JsonSerializerOptions
                {
                    ReadCommentHandling = JsonCommentHandling.Skip,
                };

                using var jsonFileStream = jsonMapperFile.OpenRead();
                hardwareComPortMappers = await JsonSerializer.DeserializeAsync<List<HardwareComPortMapper>>(jsonFileStream, options, cancellationToken).ConfigureAwait(false);
            }
            catch (JsonException jsonException)
            {
                console.Out.WriteLine(Texts.MapperJsonFileTestExecutionInvalidFile);
                Trace.TraceWarning($"Won't use the provided mapping file, because it's invalid: {jsonException}");
                return;
            }

            // Deserializing the JSON literal null yields a null list instead of throwing, so that
            // case is handled here.
            if (hardwareComPortMappers == null)
            {
                Trace.TraceWarning($"No mapper in the provided JSON file: " + jsonMapperFile.FullName);
                return;
            }

            foreach (var referencedHardwareType in testPlan.GetReferencedHardwareTypes())
            {
                // Matches on HardwareID. If several mappers share an ID, only the first one is
                // applied. Hardware types without a match keep their original settings, and
                // mappers that match no referenced hardware are ignored.
                var hardwareComPortMapper = hardwareComPortMappers.FirstOrDefault(mapper => mapper.HardwareID == referencedHardwareType.HardwareContainer.ID);
                if (hardwareComPortMapper == null)
                {
                    Trace.TraceWarning($"No mapper in the provided JSON file (\"{jsonMapperFile.FullName}\") for the hardware type \"{referencedHardwareType.HardwareContainer.DisplayName} ({referencedHardwareType.HardwareContainer.ID})\".");
                }
                else
                {
                    referencedHardwareType.OverwriteFromMapper(hardwareComPortMapper);
                }
            }
        }

        /// <summary>
        /// ParameterCheck guarantees an output folder whenever any export flag is set, so
        /// outputFolder is not null here. It runs after the test execution has finished.
        /// </summary>
        private static void SaveTestPlanInOutputFolder(TestPlan testPlan, DirectoryInfo outputFolder, IInternalPluginLoader pluginLoader)
        {
            if (!outputFolder.Exists)
            {
                outputFolder.Create();
            }

            // The name uses the local time down to the second in invariant formatting, so two
            // saves in the same second into the same folder produce the same path.
            var filename = "Results_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture) + ".etbtpl";
            var filePath = Path.Combine(outputFolder.FullName, filename);

            // The using declaration disposes the reference when the method ends, including when
            // Save throws.
            using var fileReference = new OpenedItemReference<TestPlan>(testPlan, filePath, 0, pluginLoader);
            fileReference.Save(true, false);
        }

        private async Task ExportTestPlanAsPdf(TestPlan testPlan, DirectoryInfo outputFolder, FileInfo templateFileName, FileInfo xsdFileName, CancellationToken cancellationToken)
        {
            // Every value is passed as a string. Missing paths become empty strings, and the flag
            // becomes the text "False" from bool.ToString.
            var exportParameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(Enums.ExportParameterKey.ExportFilePath, outputFolder?.FullName ?? string.Empty),
                new KeyValuePair<string, string>(Enums.ExportParameterKey.ExportFileName, "export.pdf"),
                new KeyValuePair<string, string>(Enums.ExportParameterKey.FastReportTemplatePath, templateFileName?.FullName ?? string.Empty),
                new KeyValuePair<string, string>(Enums.ExportParameterKey.XmlFileName, "testplan_tmp.xml"),
                new KeyValuePair<string, string>(Enums.ExportParameterKey.XsdFileName, xsdFileName?.FullName ?? string.Empty),
                new KeyValuePair<string, string>(Enums.ExportParameterKey.CreateXsdFile, false.ToString())
            };

            var exportDecider = new PrimitiveExportElementDecider();

            // The timestamped path built here is only written to the trace. The exporter receives
            // the folder and file name through exportParameters.
            var filename = "Results_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture) + ".pdf";
            var fullPath = Path.Combine(outputFolder?.FullName ?? string.Empty, filename);

            Trace.TraceInformation("Exporting test plan as PDF to \"" + fullPath + "\".");

            await new SimpleExporter()
               .Export(
                    this.internalPluginLoader,
                    testPlan,
                    Enums.ExportFormat.Pdf,
                    exportDecider,
                    exportParameters,
                    cancellationToken)
               .ConfigureAwait(false);
        }

        /// <summary>
        /// The steps run strictly in order: load, version check, mapping, execution, optional save,
        /// then export. Each step that fails or is cancelled returns at once, so nothing later
        /// runs. Exceptions other than those caught below propagate to the caller.
        /// </summary>
        private async Task<int> PerformMainExecution(
            FileInfo testPlanFile,
            DirectoryInfo? outputFolder,
            FileInfo? templateFileName,
            FileInfo? xsdFileName,
            FileInfo? jsonMapperFile,
            ExportOptions exportOptions,
            IConsole console,
            CancellationToken cancellationToken)
        {
            var filePath = testPlanFile.FullName;

            var consoleWriter = new ConsoleProgressWriter(console);

            OpenedItemReference<TestPlan>? fileReference = null;
            TestPlan? testPlan;

            try
            {
                // Only ArgumentException and InvalidDataException from the constructor or Load are
                // turned into exit code -1 with the message printed to the error stream. The
                // finally block disposes the reference whether loading succeeded or not, and the
                // loaded plan is used after that disposal.
                fileReference = new OpenedItemReference<TestPlan>(filePath, this.internalPluginLoader);
                testPlan = fileReference.Load();
            }
            catch (ArgumentException ex)
            {
                Trace.TraceError(ex.ToString());
                console.Error.Write(ex.Message);
                return -1;
            }
            catch (InvalidDataException ex)
            {
                Trace.TraceError(ex.ToString());
                console.Error.Write(ex.Message);
                return -1;
            }
            finally
            {
                fileReference?.Dispose();
            }

            var errorReporter = new CliErrorReporter(console);
            // The reporter writes the reason to the console. An unsupported version is the only
            // failure that returns -2.
            if (!VersionInfo.CheckTestPlanVersion(errorReporter, testPlan.Version))
            {
                return -2;
            }

            try
            {
                // Cancellation is checked before the mapping file is read and is passed into
                // deserialization. A cancelled mapping stops the run before any test executes.
                await PerformMapping(testPlan, jsonMapperFile, console, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return -1;
            }

            // The engine receives both the loaded plan and its source file.
            var testExecutionEngine = new SlimTestExecutionEngine(testPlan, testPlanFile, this.internalPluginLoader);

            try
            {
                // The plan path is printed before execution starts. If execution is cancelled,
                // there is no save and no export.
                consoleWriter.WriteTestPlan(filePath);
                await testExecutionEngine.StartExecutionAsync(console, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return -1;
            }

            // The save depends only on this flag and runs before the PDF export. The saved file
            // therefore exists even if the export later fails.
            if (exportOptions.HasFlag(ExportOptions.SaveInputFileToOutputFolder))
            {
                SaveTestPlanInOutputFolder(testPlan, outputFolder, this.internalPluginLoader);
            }

            try
            {
                // This header is printed even when no PDF export is requested. In that case the
                // success line follows directly.
                consoleWriter.WriteExportTestResults(outputFolder);

                // Only this flag starts the PDF export here. ParameterCheck has already ensured a
                // template that exists and an XSD path.
                if (exportOptions.HasFlag(ExportOptions.FastReport))
                {
                    // An export failure prints what went wrong and that the export was cancelled,
                    // and the run exits with -1, as a cancelled export does.
                    int ExportFailed(string message)
                    {
                        console.Out.WriteLine(message);
                        consoleWriter.WriteExportTestResultsFailed();
                        return -1;
                    }

                    try
                    {
                        // Each of the four caught exception types maps to its own localized
                        // message and exit code -1. Any other exception from the exporter, apart
                        // from cancellation, leaves this method unhandled.
                        await this.ExportTestPlanAsPdf(testPlan, outputFolder, templateFileName, xsdFileName, cancellationToken).ConfigureAwait(false);
                    }
                    catch (IOException)
                    {
                        return ExportFailed(Texts.ExportFileNotAccessible);
                    }
                    catch (ArgumentNullException)
                    {
                        return ExportFailed(Texts.ExportFilePathMissing);
                    }
                    catch (InvalidOperationException)
                    {
                        return ExportFailed(Texts.ExportNotPossible);
                    }
                    catch (FastReport.Utils.DataTableException)
                    {
                        return ExportFailed(Texts.ExportDataSourceIncorrect);
                    }
                }

                consoleWriter.WriteExportTestResultsSucceeded();
            }
            catch (OperationCanceledException)
            {
                consoleWriter.WriteExportTestResultsFailed();

                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which prints its own message.
        /// The order is the test plan's presence and existence, the output folder for any export
        /// flag, the FastReport template and XSD, the mapping file, and finally the plugin entries
        /// marked required.
        /// </summary>
        private ParameterCheckResult ParameterCheck(FileInfo? testPlanFile, DirectoryInfo? outputFolder, FileInfo? templateFileName, FileInfo? xsdFileName, ExportOptions exportOptions, FileInfo? jsonMapperFile, IConsole console, ParseResult parseResult)
        {
            if (testPlanFile == null)
            {
                console.Out.WriteLine(Texts.TestPlanFileNotProvided);
                return ParameterCheckResult.FileNotProvided;
            }

            if (!testPlanFile.Exists)
            {
                console.Out.WriteLine(Texts.TestPlanDoesNotExist);
                return ParameterCheckResult.FileDoesNotExist;
            }

            // Any export flag, including saving alone, requires an output folder. With no flag,
            // outputFolder may stay null.
            if (exportOptions != ExportOptions.None && outputFolder == null)
            {
                console.Out.WriteLine(Texts.OutputFolderNotProvided);
                return ParameterCheckResult.FolderNotProvided;
            }

            // Either FastReport flag requires both a template and an XSD. The template must exist,
            // while the XSD is only required to be given.
            if (exportOptions.HasFlag(ExportOptions.FastReport) || exportOptions.HasFlag(ExportOptions.FastReportAndSave))
            {
                if (templateFileName == null)
                {
                    console.Out.WriteLine(Texts.TemplateFileNameNotProvided);
                    return ParameterCheckResult.FileNotProvided;
                }

                if (!templateFileName.Exists)
                {
                    console.Out.WriteLine(Texts.TemplateFileNameDoesNotExist);
                    return ParameterCheckResult.FileDoesNotExist;
                }

                if (xsdFileName == null)
                {
                    console.Out.WriteLine(Texts.XsdFileNameNotProvided);
                    return ParameterCheckResult.FileNotProvided;
                }
            }

            // A mapping file that was named but does not exist is reported with the
            // FileNotProvided result. Leaving the option out entirely is allowed.
            if (jsonMapperFile != null && !jsonMapperFile.Exists)
            {
                console.Out.WriteLine(Texts.MapperJsonFileExportNotProvided);
                return ParameterCheckResult.FileNotProvided;
            }

            // Plugin requirements are checked last, so a missing test plan is reported before any
            // missing plugin argument.
            var requiredOptionsAreNotExisting = this.EnsureRequiredOptionsAreExisting(parseResult);
            if (requiredOptionsAreNotExisting.missingOption)
            {
                console.Out.WriteLine(requiredOptionsAreNotExisting.missingOptionMessage);
                return ParameterCheckResult.RequiredOptionMissing;
            }

            return ParameterCheckResult.Ok;
        }
    }
}
