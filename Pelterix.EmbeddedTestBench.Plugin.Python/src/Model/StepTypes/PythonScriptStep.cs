/*
 * Runs a Python script as a test step. It picks an installed interpreter that matches the
 * configured version and launches it with the script path, two newly named pipes and the quoted
 * arguments. While the script runs it reads both pipes: lines on one become live progress
 * messages, and lines on the other fill the detail result. When the process ends, the exit state
 * and any standard-error text become a final Passed, Cancelled or Failed report. Export writes the
 * step's settings and, for test-plan exports, renders the collected detail data as a table, graph
 * or plain text. The pipe readers read the static stream names, so ExecuteInternal must assign
 * them before StartPython opens the pipes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.Python.Enums;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Python.Resources;
using OxyPlot;
using OxyPlot.Series;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes
{
    [DataContract(IsReference = true)]
    public class PythonScriptStep : TestStepTypeBase
    {
        /// <summary>
        /// Prefix for the pipe that carries live progress lines; ExecuteInternal appends a new GUID
        /// on each run so every run uses its own pipe name.
        /// </summary>
        private const string ActualResultStreamNameConst = "ActualResultStream-";

        private const string DetailResultStreamNameConst = "DetailResultStream-";

        /// <summary>
        /// Static, so one value is shared by every instance; the pipe-opening methods read whatever
        /// the latest ExecuteInternal or copy constructor assigned.
        /// </summary>
        private static string actualResultStreamName;

        private static string detailResultStreamName;

        private string pythonScript;

        private string pythonExecutableParameters;

        /// <summary>
        /// Each entry's text is passed quoted on the script's command line, after the project
        /// folder, in list order.
        /// </summary>
        private ObservableArgumentList arguments;

        /// <summary>
        /// Filled from the detail pipe while the script runs, cleared by ResetAll before each run,
        /// and read by the export methods.
        /// </summary>
        private PythonDetailResult detailResult;

        private DetailViewType detailResultViewType;

        [DataMember(EmitDefaultValue = false)]
        public DetailViewType DetailResultViewType
        {
            get
            {
                return this.detailResultViewType;
            }

            set
            {
                // A changed view type is pushed into the detail result before it is stored, so
                // both agree on how the data is shown; assigning the same value again skips the
                // push.
                if (this.detailResultViewType != value)
                {
                    this.detailResult.DetailViewType = value;
                }

                this.SetProperty(ref this.detailResultViewType, value);
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string PythonExecutableParameters
        {
            get
            {
                return this.pythonExecutableParameters;
            }

            set
            {
                this.SetProperty(ref this.pythonExecutableParameters, value);
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string PythonScript
        {
            get
            {
                return this.pythonScript;
            }

            set
            {
                this.SetProperty(ref this.pythonScript, value);
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public ObservableArgumentList ArgumentList
        {
            get
            {
                return this.arguments;
            }

            set
            {
                this.SetProperty(ref this.arguments, value);
            }
        }

        /// <summary>
        /// Edits inside the argument list count as a change to the step even when the base reports
        /// nothing dirty.
        /// </summary>
        public override bool IsDirty => this.ArgumentList.IsDirty || base.IsDirty;

        [DataMember(EmitDefaultValue = false)]
        public PythonDetailResult DetailResult
        {
            get
            {
                return this.detailResult;
            }

            set
            {
                this.SetProperty(ref this.detailResult, value);
            }
        }

        public PythonScriptStep(ITestStep testStep)
            : base(testStep)
        {
            this.pythonScript = string.Empty;
            this.pythonExecutableParameters = string.Empty;

            this.arguments = new ObservableArgumentList();
            // The detail result must exist before the next line, because the DetailResultViewType
            // setter may write into it.
            this.detailResult = new PythonDetailResult();
            this.DetailResultViewType = DetailViewType.None;

            // This subscription lets edits to the argument list mark the whole step dirty through
            // ObservableArgumentOnPropertyChanged.
            this.arguments.PropertyChanged += this.ObservableArgumentOnPropertyChanged;
        }

        /// <summary>
        /// Used by CreateDeepCopy. The detail result is deep copied and each argument is rebuilt as
        /// a new wrapper with the same description, text and index, so editing the copy's entries
        /// leaves the source's entries as they are.
        /// </summary>
        private PythonScriptStep(IEnumerable<SingleArgumentWrapper> arguments, PythonDetailResult detailResult, string file, string parameter, DetailViewType viewType, ITestStep testStep)
        : base(testStep)
        {
            this.pythonScript = file;
            this.pythonExecutableParameters = parameter;
            this.detailResultViewType = viewType;
            this.detailResult = detailResult.CreateDeepCopy();
            this.arguments = new ObservableArgumentList(arguments.Select(singleArgument => new SingleArgumentWrapper(singleArgument.ArgumentDescription, singleArgument.ArgumentText, singleArgument.Index)));

            this.arguments.PropertyChanged += this.ObservableArgumentOnPropertyChanged;

            // Resets the shared names to the bare prefixes; ExecuteInternal appends GUIDs before
            // any pipe is opened.
            actualResultStreamName = ActualResultStreamNameConst;
            detailResultStreamName = DetailResultStreamNameConst;
        }

        /// <summary>
        /// The copy gets the same script, parameters, view type and arguments, plus a copy of the
        /// collected detail data, under the given parent.
        /// </summary>
        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            ArgumentNullException.ThrowIfNull(parent);

            return new PythonScriptStep(this.arguments, this.detailResult, this.pythonScript, this.pythonExecutableParameters, this.detailResultViewType, parent);
        }

        /// <summary>
        /// Builds display text from the property name: ArgumentList and DetailResultViewType go
        /// through their formatters, the two strings are returned as they are, and other names go
        /// to the base class.
        /// </summary>
        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
        {
            ArgumentNullException.ThrowIfNull(propMetadata, nameof(propMetadata));

            string result;

            switch (propMetadata.Name)
            {
                case nameof(this.PythonExecutableParameters):
                    result = this.PythonExecutableParameters;

                    break;

                case nameof(this.ArgumentList):
                    result = this.GetArgumentListInformation();

                    break;

                case nameof(this.DetailResultViewType):
                    result = this.GetDetailResultTypeAsString();

                    break;

                case nameof(this.PythonScript):
                    result = this.PythonScript;

                    break;

                default:
                    result = base.GetPropertyDisplayValue(propMetadata);

                    break;
            }

            return result;
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider, nameof(decider));
            ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));

            cancellationToken.ThrowIfCancellationRequested();

            // The view type is written by its enum name, not the localized text that
            // GetDetailResultTypeAsString gives.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.DetailResultViewType), StringLUT.DetailResultViewType, this.DetailResultViewType.ToString(), cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.PythonExecutableParameters), StringLUT.PythonExecutableParameters, this.PythonExecutableParameters, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.PythonScript), StringLUT.PythonScript, this.PythonScript, cancellationToken);

            StringBuilder builder = new StringBuilder();
            // An argument with index 1, description "Port" and text "COM3" gives "1. Port : COM3"
            // and a newline; invariant culture keeps the number format the same on every machine.
            string outStringWithIndexFormat = "{0}. {1} : {2}" + Environment.NewLine;

            foreach (SingleArgumentWrapper argument in this.ArgumentList)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, outStringWithIndexFormat, argument.Index, argument.ArgumentDescription, argument.ArgumentText);
            }

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.ArgumentList), StringLUT.ArgumentList, builder.ToString(), cancellationToken);

            // Write detailed result
            if (decider.CurrentExportType == Core.Enums.Enums.ExportType.TestPlan)
            {
                this.WriteResultsToXml(exporter, cancellationToken);
            }
        }

        public override string GetTestStepTypeName()
        {
            return StringLUT.STEP_PythonScriptStep_DisplayName;
        }

        protected override void RemoveDirtyStateFromChildElements()
        {
            base.RemoveDirtyStateFromChildElements();

            this.arguments.RemoveDirtyState();
        }

        /// <summary>
        /// Builds the command line, picks the interpreter, creates this run's pipe names and clears
        /// earlier results, then hands off to StartPython.
        /// </summary>
        protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            // format the command line arguments
            string argumentParameter = $"\"{context.ProjectFolder}\" " + string.Join(' ', this.arguments.Select(x => "\"" + x.ArgumentText + "\""));

            // find python version
            var pythonSetting = context.Settings.FirstOrDefault(pluginSettings => pluginSettings is IPythonPluginSettings) as IPythonPluginSettings;
            // pythonSetting is null when no settings object implements IPythonPluginSettings; a
            // null version then means any installed interpreter will do.
            Version pythonVersion = pythonSetting?.PythonVersion;
            if (pythonVersion == null)
            {
                Trace.TraceWarning("No python version set for the python test step. Choosing random version installed on the system.");
            }

            PythonInformationRetriever retriever = new PythonInformationRetriever();
            var pythonEnvironments = retriever.GetPythonEnvironments();

            // check install paths
            if (!pythonEnvironments.Any())
            {
                throw new InvalidOperationException(StringLUT.PythonNotFound);
            }

            // With no version set, the first environment found is used; otherwise SysVersion must
            // equal the configured version exactly, else the step throws and names the requested
            // version.
            IPythonInformation pythonToUse = pythonEnvironments.FirstOrDefault(information => pythonVersion == null || information.SysVersion == pythonVersion);

            if (pythonToUse == null)
            {
                throw new InvalidOperationException(string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.PythonVersionDoesNotExistFormat, pythonVersion));
            }

            // create stream name
            actualResultStreamName = ActualResultStreamNameConst + Guid.NewGuid();
            detailResultStreamName = DetailResultStreamNameConst + Guid.NewGuid();
            // Both pipe names reach the script as one token,
            // "[ActualResultStream-<guid>,DetailResultStream-<guid>]", which comes before the
            // project folder and user arguments.
            var parameterToForward = string.Format(CultureInfo.InvariantCulture, "[{0},{1}]", actualResultStreamName, detailResultStreamName);

            // The script path is relative to the project folder, and its separators are rewritten
            // for the current platform so that mixed slashes still resolve.
            string pythonScriptPath = Path.Combine(context.ProjectFolder, this.PythonScript);

            if (OperatingSystem.IsWindows())
            {
                pythonScriptPath = pythonScriptPath.Replace('/', '\\');
            }
            else
            {
                pythonScriptPath = pythonScriptPath.Replace('\\', '/');
            }

            // The argument order is: executable parameters, quoted script path, pipe-name token,
            // quoted project folder, then each quoted argument. For example, "-u" with script
            // run.py and argument a gives: -u "<folder>/run.py" [..,..] "<folder>" "a".
            var start = new ProcessStartInfo
            {
                FileName = pythonToUse.InstallPath,
                Arguments = this.pythonExecutableParameters + " \"" + pythonScriptPath + "\" " + parameterToForward + " " + argumentParameter,
                UseShellExecute = false,
            };

            // Without Python plugin settings the terminal stays hidden.
            if (pythonSetting == null || !pythonSetting.ShowTerminal)
            {
                // The terminal is hidden unless the settings ask to show it, and also when no
                // Python settings exist.
                start.WindowStyle = ProcessWindowStyle.Hidden;
                start.CreateNoWindow = true;
            }

            // Standard output is not captured, so the script's prints go to its own console;
            // standard error is captured so StartPython can add it to the final message.
            start.RedirectStandardOutput = false;
            start.RedirectStandardError = true;

            // Clears the previous run's data before the detail pipe starts adding lines.
            this.detailResult.ResetAll();

            await this.StartPython(start, progress, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs on a pool thread. It opens both pipe servers before starting the process so they
        /// are listening when the script connects. It then waits for the process to exit or for
        /// cancellation, stops the readers, sorts the outcome and reports final progress.
        /// </summary>
        private Task StartPython(ProcessStartInfo start, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            return Task.Run(
                () =>
                {
                    // A token separate from the caller's: it is cancelled once the wait loop ends,
                    // so the pipe readers stop when the script stops.
                    using var pipeCancellationTokenSource = new CancellationTokenSource();

                    Task actualResultReaderTask = OpenActualResultPipe(progress, pipeCancellationTokenSource.Token);
                    Task detailViewDataReaderTask = this.OpenDetailViewDataPipe(pipeCancellationTokenSource.Token);

                    PythonScriptExitCode exitCode;
                    using (Process exeProcess = Process.Start(start))
                    {
                        // Standard error is read asynchronously from the start, so the script can
                        // keep writing to it while this thread waits for the process.
                        Task<string> errorOutputTask = exeProcess.StandardError.ReadToEndAsync();

                        // Spins without sleeping until the process exits or the caller's token is
                        // cancelled.
                        do
                        {
                            // wait for process to terminate
                        }
                        while (!exeProcess.HasExited && !cancellationToken.IsCancellationRequested);

                        // Cancelling ends WaitForConnectionAsync for a pipe the script never
                        // connected to, and stops each read loop at its next check.
                        pipeCancellationTokenSource.Cancel();

                        try
                        {
                            // This wait uses the caller's token; if that token is cancelled,
                            // WaitAll throws OperationCanceledException, which this catch does not
                            // handle, but the finally block still runs.
                            Task.WaitAll(new Task[] { actualResultReaderTask, detailViewDataReaderTask }, cancellationToken);
                        }
                        catch (AggregateException exception)
                        {
                            // A reader that was cancelled before a client connected surfaces here
                            // as a wrapped exception; it is only logged, so it does not decide the
                            // step's result.
                            Trace.TraceInformation(exception.ToString());
                        }
                        finally
                        {
                            // kill process if still running
                            if (!exeProcess.HasExited)
                            {
                                exeProcess.Kill();
                                exitCode = PythonScriptExitCode.Abort;
                            }
                            else if (exeProcess.ExitCode != 0)
                            {
                                Trace.TraceWarning($"Python executable had exit code: {exeProcess.ExitCode}");
                                exitCode = PythonScriptExitCode.Error;
                            }
                            else
                            {
                                exitCode = PythonScriptExitCode.Successfull;
                            }
                        }

                        // The localized name comes from the DisplayNameResource attribute on the
                        // enum field; if the attribute is missing, the name is null and the
                        // message placeholder is left empty.
                        string exitCodeString = typeof(PythonScriptExitCode).GetField(exitCode.ToString()).GetCustomAttribute<DisplayNameResourceAttribute>()?.LocalizedDisplayName();
                        string finalMessage = string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.STEP_PythonScriptStep_ExecutionEndedWith, exitCodeString);
                        // Standard error is drained while the process runs, and its text is
                        // appended to the final progress message.
                        string errorContent = errorOutputTask.GetAwaiter().GetResult();

                        // Standard error that is only whitespace is ignored; any other text is
                        // logged and appended to the final message.
                        if (!string.IsNullOrWhiteSpace(errorContent))
                        {
                            Trace.TraceError("Error stream content from the python script:\r\n" + errorContent);
                            finalMessage += Environment.NewLine + errorContent;
                        }

                        // Abort reports Cancelled, Successfull reports Passed, and every other
                        // code reports Failed, all with progress 1.
                        switch (exitCode)
                        {
                            case PythonScriptExitCode.Successfull:
                                progress.Report(new TestExecutionProgress(1f, TestExecutionState.Passed, finalMessage));

                                break;

                            case PythonScriptExitCode.Abort:
                                progress.Report(new TestExecutionProgress(1f, TestExecutionState.Cancelled, finalMessage));

                                break;

                            default:
                                progress.Report(new TestExecutionProgress(1f, TestExecutionState.Failed, finalMessage));

                                break;
                        }
                    }
                },
                cancellationToken);
        }

        /// <summary>
        /// Returns the localized name of the view type; any value not listed falls through to the
        /// None text, because the default label shares that case.
        /// </summary>
        private string GetDetailResultTypeAsString()
        {
            switch (this.DetailResultViewType)
            {
                case DetailViewType.PlainText:

                    return StringLUT.ENUM_PlainText;
                case DetailViewType.GraphOnly:

                    return StringLUT.ENUM_GraphOnly;
                case DetailViewType.TableOnly:

                    return StringLUT.ENUM_TableOnly;
                case DetailViewType.TableAndGraph:

                    return StringLUT.ENUM_TableAndGraph;
                default:
                case DetailViewType.None:

                    return StringLUT.ENUM_None;
            }
        }

        private string GetArgumentListInformation()
        {
            StringBuilder builder = new StringBuilder();
            // Fields here are ordered index, text, description, for example "1 - COM3 - Port",
            // which differs from the order in the export format.
            string outStringWithIndexFormat = "{0} - {1} - {2}" + Environment.NewLine;

            foreach (SingleArgumentWrapper argument in this.ArgumentList)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, outStringWithIndexFormat, argument.Index, argument.ArgumentText, argument.ArgumentDescription);
            }

            // Trim end to remove mandatory linebreak at the end
            return builder.ToString().TrimEnd();
        }

        private void CreatePlainTextXElement(IExporter exporter, CancellationToken cancellationToken)
        {
            // Every collected line, joined by newlines, is written under the ArgumentList key and
            // caption.
            exporter.CreateResultTextKeyValueCaptionEntries(nameof(this.ArgumentList), StringLUT.ArgumentList, string.Join(Environment.NewLine, this.DetailResult.Data.Select(x => x.Line).ToList()), cancellationToken);
        }

        private void CreateTableAndGraphXElement(IExporter exporter, CancellationToken cancellationToken)
        {
            this.CreateTableXElement(exporter, cancellationToken);
            this.CreateGraphXElement(exporter, cancellationToken);
        }

        private void CreateTableXElement(IExporter exporter, CancellationToken cancellationToken)
        {
            // Header texts and raw data lines are passed to the exporter as they are; this method
            // does not split the lines into cells.
            List<string> headerList = new List<string>(this.DetailResult.Headers.Select(header => header.Header));
            exporter.CreateTable(headerList, this.DetailResult.Data.Select(x => x.Line).ToList(), cancellationToken);
        }

        /// <summary>
        /// Builds one line series per header, coloured from that header's GraphColor, fills the
        /// series from the data rows, and exports the plot as an SVG image entry.
        /// </summary>
        private void CreateGraphXElement(IExporter exporter, CancellationToken cancellationToken)
        {
            PlotModel model = new PlotModel();

            foreach (ColumnHeader columnHeader in this.detailResult.Headers)
            {
                var series = new LineSeries
                {
                    Title = columnHeader.Header,
                    Color = OxyColor.FromArgb(columnHeader.GraphColor.A, columnHeader.GraphColor.R, columnHeader.GraphColor.G, columnHeader.GraphColor.B),
                };

                model.Series.Add(series);
            }

            // The row index is the x value. A row with fewer values than headers, or with a value
            // that is no invariant-culture number, is left out of the graph; the table keeps it.
            for (int i = 0; i < this.detailResult.Data.Count; i++)
            {
                SinglePythonDataLine data = this.detailResult.Data[i];
                if (!data.HasGraphValues(model.Series.Count))
                {
                    continue;
                }

                string[] dataArray = data.IndividualLineValues();
                // Value j of a row goes into series j at x = i, so skipped rows leave gaps: rows 0
                // and 2 plotted with row 1 skipped give points at x=0 and x=2.
                for (int j = 0; j < model.Series.Count; j++)
                {
                    double value = Convert.ToDouble(dataArray[j], CultureInfo.InvariantCulture);
                    (model.Series[j] as LineSeries).Points.Add(new DataPoint(i, value));
                }
            }

            var svgExporter = new SvgExporter();
            string modelAsSvg = svgExporter.ExportToString(model);
            exporter.CreateResultImageKeyValueCaptionEntries(Core.Resources.StringLUT.Export_Image, StringLUT.Image, modelAsSvg, cancellationToken);
        }

        /// <summary>
        /// A single-instance server waits for the script to connect. After that, each non-blank
        /// line is reported as a Running progress message at progress 1.0.
        /// </summary>
        private static async Task OpenActualResultPipe(IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            using var actualResultStream = new NamedPipeServerStream(actualResultStreamName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await actualResultStream.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);

            // A cancel that arrives right after the connection stops here, before any line is
            // read.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            using (var reader = new StreamReader(actualResultStream))
            {
                while (actualResultStream.IsConnected && !cancellationToken.IsCancellationRequested)
                {
                    // The read is not cancellable, so the loop exits only after a line or end of
                    // stream arrives; at end of stream the null line is skipped and IsConnected
                    // ends the loop.
                    string line = await reader.ReadLineAsync(CancellationToken.None).ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        progress.Report(new TestExecutionProgress(1.0f, TestExecutionState.Running, line));
                    }
                }
            }
        }

        /// <summary>
        /// An instance method because it fills this step's DetailResult. It is otherwise the same
        /// single-instance, read-until-disconnect server as the progress pipe.
        /// </summary>
        private async Task OpenDetailViewDataPipe(CancellationToken cancellationToken)
        {
            using var detailViewDataStream = new NamedPipeServerStream(detailResultStreamName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await detailViewDataStream.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);

            bool headerReceived = false;

            using (var reader = new StreamReader(detailViewDataStream))
            {
                while (detailViewDataStream.IsConnected && !cancellationToken.IsCancellationRequested)
                {
                    string line = await reader.ReadLineAsync(CancellationToken.None).ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        // In PlainText view every non-blank line is data. In any other view the
                        // first non-blank line goes to ParseHeaderAndUnit and every later one to
                        // AddData.
                        if (headerReceived || this.detailResultViewType == DetailViewType.PlainText)
                        {
                            this.DetailResult.AddData(line);
                        }
                        else
                        {
                            this.DetailResult.ParseHeaderAndUnit(line);
                            headerReceived = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only IsDirty notifications from the argument list mark the step dirty; other property
        /// changes are ignored.
        /// </summary>
        private void ObservableArgumentOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(this.IsDirty), StringComparison.Ordinal))
            {
                this.SetDirty();
            }
        }

        /// <summary>
        /// Wraps the detail output in StartResults and EndResults. None writes an empty results
        /// section, and a view type not listed throws NotImplementedException.
        /// </summary>
        private void WriteResultsToXml(IExporter exporter, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            exporter.StartResults();

            switch (this.detailResultViewType)
            {
                case DetailViewType.TableOnly:
                    this.CreateTableXElement(exporter, cancellationToken);

                    break;

                case DetailViewType.GraphOnly:
                    this.CreateGraphXElement(exporter, cancellationToken);

                    break;

                case DetailViewType.TableAndGraph:
                    // Writes the table first and then the graph, each from the same collected
                    // data.
                    this.CreateTableAndGraphXElement(exporter, cancellationToken);

                    break;

                case DetailViewType.PlainText:
                    this.CreatePlainTextXElement(exporter, cancellationToken);

                    break;

                case DetailViewType.None:
                    break;

                default:
                    throw new NotImplementedException();
            }

            exporter.EndResults();
        }
    }
}
