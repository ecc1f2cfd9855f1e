/*
 * Builds the root command of the test bench CLI. It creates every option once, registers only the
 * version and help options as global options, and then passes itself and the plugin loader to the
 * execute and export-hardware-mapper subcommands, which can read the options through the public
 * properties. A static list of reserved argument names backs HasCollission, so other code can
 * check whether a name clashes with a built-in one. The version option checks during parsing that
 * it stands alone on the root command.
 */
using Pelterix.EmbeddedTestBench.CLI.Helper.SubCommands;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Parsing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Pelterix.EmbeddedTestBench.CLI.Helper
{
    internal sealed class TestBenchRootCommand : RootCommand
    {
        /// <summary>
        /// Filled once by the static constructor. HasCollission reports only names in this list, so
        /// a new built-in option name must be added here to be detected.
        /// </summary>
        private static readonly List<string> alreadyUsedArgumentNames;

        public Option VersionOption { get; }
        public Option HelpOption { get; }
        public Option<FileInfo> TestPlanOption { get; }
        public Option<DirectoryInfo> OutputFolderOption { get; }
        public Option<FileInfo> TemplateFileNameOption { get; }
        public Option<FileInfo> XsdFileNameOption { get; }
        public Option<ExportOptions> ExportOption { get; }
        public Option<FileInfo> JsonMapperFileExportOption { get; }
        /// <summary>
        /// Uses the same names, "--JsonMapper" and "-j", as JsonMapperFileExportOption. Unlike that
        /// one, it is not required.
        /// </summary>
        public Option<FileInfo> JsonMapperTestExecutionOption { get; }
        /// <summary>
        /// Takes the 1-based number shown in the option description, not a language code.
        /// </summary>
        public Option<int> LanguageOption { get; }

        static TestBenchRootCommand()
        {
            alreadyUsedArgumentNames = new List<string>();
            alreadyUsedArgumentNames.Add("-o");
            alreadyUsedArgumentNames.Add("--OutputFolder");
            alreadyUsedArgumentNames.Add("-t");
            alreadyUsedArgumentNames.Add("--TestPlan");
            alreadyUsedArgumentNames.Add("--version");
            alreadyUsedArgumentNames.Add("--ExportAs");
            alreadyUsedArgumentNames.Add("-h");
            alreadyUsedArgumentNames.Add("/h");
            alreadyUsedArgumentNames.Add("--help");
            alreadyUsedArgumentNames.Add("-?");
            alreadyUsedArgumentNames.Add("/?");
            alreadyUsedArgumentNames.Add("--JsonMapper");
            alreadyUsedArgumentNames.Add("-j");
            alreadyUsedArgumentNames.Add("--Language");
            alreadyUsedArgumentNames.Add("-lang");
        }

        /// <summary>
        /// The null check runs before any option is built. The subcommands are created last, so
        /// every option property is already set when they receive this instance.
        /// </summary>
        public TestBenchRootCommand(IInternalPluginLoader internalPluginLoader) : base(Resources.Texts.RootDescription)
        {
            if (internalPluginLoader is null)
            {
                throw new ArgumentNullException(nameof(internalPluginLoader));
            }

            VersionOption = CreateVersionOption();
            HelpOption = CreateHelpOption();
            TestPlanOption = CreateTestPlanOption();
            OutputFolderOption = CreateOutputFolderOption();
            TemplateFileNameOption = CreateTemplateFileNameOption();
            XsdFileNameOption = CreateXsdFileNameOption();
            ExportOption = CreateExportOption();
            JsonMapperFileExportOption = CreateJsonMapperFileExportOption();
            JsonMapperTestExecutionOption = CreateJsonMapperTestExecutionOption();
            LanguageOption = CreateLanguageOption();

            // Only these two are attached to the root. The other options are not added here and
            // stay reachable only through the properties.
            AddGlobalOption(VersionOption);
            AddGlobalOption(HelpOption);

            AddCommand(new ExecuteCommand(this, internalPluginLoader));
            AddCommand(new ExportHardwareMapperCommand(this, internalPluginLoader));
        }

        private Option CreateVersionOption()
        {
            // This is an instance method because VersionOptionAction needs this command to find
            // the root result. With isDefault false, the custom parser runs only when --version is
            // actually given.
            return new Option<bool>("--version",
                    parseArgument: VersionOptionAction,
                    isDefault: false,
                    description: Resources.Texts.VersionDescription);
        }

        private static Option CreateHelpOption()
        {
            // A plain Option with no argument, reachable under five aliases.
            return new Option(new string[] { "-h", "/h", "--help", "-?", "/?" },
                    description: Resources.Texts.HelpDescription);
        }

        private static Option<FileInfo> CreateTestPlanOption()
        {
            // IsRequired makes parsing fail when a command that carries this option is run without
            // it.
            var option = new Option<FileInfo>("--TestPlan", Resources.Texts.TestPlanArgumentDescription)
            {
                AllowMultipleArgumentsPerToken = false,
                IsRequired = true
            };
            option.AddAlias("-t");

            return option;
        }

        private static Option<DirectoryInfo> CreateOutputFolderOption()
        {
            var option = new Option<DirectoryInfo>("--OutputFolder", Resources.Texts.OutputFolderArgumentDescription)
            {
                AllowMultipleArgumentsPerToken = false,
                IsRequired = true
            };
            option.AddAlias("-o");

            return option;
        }

        private static Option<FileInfo> CreateTemplateFileNameOption()
        {
            // Not required by the parser: the parameter check asks for it only for the FastReport
            // exports.
            var option = new Option<FileInfo>("--FastReportTemplate", Resources.Texts.TemplateFileNameArgumentDescription)
            {
                AllowMultipleArgumentsPerToken = false,
                IsRequired = false
            };
            option.AddAlias("-frt");

            return option;
        }

        private static Option<FileInfo> CreateXsdFileNameOption()
        {
            var option = new Option<FileInfo>("--Xsd", Resources.Texts.XsdFileNameArgumentDescription)
            {
                AllowMultipleArgumentsPerToken = false,
                IsRequired = false
            };
            option.AddAlias("-xsd");

            return option;
        }

        private static Option<ExportOptions> CreateExportOption()
        {
            // Without --ExportAs on the command line, the value is Html | Pdf, taken from
            // DefaultExportAsOption.
            return new Option<ExportOptions>("--ExportAs", getDefaultValue: DefaultExportAsOption, description: Resources.Texts.ExportOptionArgumentDescription)
            {
                AllowMultipleArgumentsPerToken = true
            };
        }

        private static Option<FileInfo> CreateJsonMapperFileExportOption()
        {
            var option = new Option<FileInfo>("--JsonMapper", Resources.Texts.MapperJsonFileExportArgumentDescription)
            {
                AllowMultipleArgumentsPerToken = false,
                IsRequired = true
            };
            option.AddAlias("-j");

            return option;
        }

        private static Option<FileInfo> CreateJsonMapperTestExecutionOption()
        {
            var option = new Option<FileInfo>("--JsonMapper", Resources.Texts.MapperJsonFileTestExecutionArgumentDescription)
            {
                AllowMultipleArgumentsPerToken = false
            };
            option.AddAlias("-j");

            return option;
        }

        private static Option<int> CreateLanguageOption()
        {
            // Builds the numbered list of languages that goes into the option's help text.
            var builder = new StringBuilder();
            var i = 1;

            foreach (var language in SupportedLanguages.Languages)
            {
                var format = " {0} - {1}" + Environment.NewLine;
                // The counter starts at 1. With two supported languages the list reads " 1 -
                // <first DisplayName>" and " 2 - <second DisplayName>", each on its own line.
                builder.AppendFormat(Thread.CurrentThread.CurrentCulture, format, i++, language.DisplayName);
            }

            var args = builder.ToString();
            // The list is inserted into the resource text at its {0} placeholder, using the
            // current culture.
            var msg = string.Format(Thread.CurrentThread.CurrentCulture, Resources.Texts.LanguageArgumentDescription, args);
            var option = new Option<int>("--Language", msg)
            {
                AllowMultipleArgumentsPerToken = false
            };
            option.AddAlias("-lang");

            return option;
        }

        private static ExportOptions DefaultExportAsOption()
        {
            return ExportOptions.Html | ExportOptions.Pdf;
        }

        /// <summary>
        /// Matching ignores case. For example, "--testplan" and "-O" both return true, while a name
        /// not in the list, or null, returns false.
        /// </summary>
        public static bool HasCollission(string name)
        {
            return alreadyUsedArgumentNames.Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Accepts --version only when it is the sole token on the root command. For "app
        /// --version", the root result has one child and the option result's parent is that root
        /// result, so the method returns true.
        /// </summary>
        private bool VersionOptionAction(ArgumentResult result)
        {
            // no other argument allowed
            var symbolResult = result.FindResultFor(this);
            // The result for the root command has more than one child when anything else is given
            // with --version. In that case parsing fails with the version error message.
            // A --version given after a subcommand is not on its own either.
            if (symbolResult?.Children.Count > 1 || result.Parent?.Parent != symbolResult)
            {
                // Setting ErrorMessage makes the parse report this text. The false returned is
                // then the value of the option.
                result.ErrorMessage = Resources.Texts.VersionErrorMessage;
                return false;
            }

            return true;
        }
    }
}
