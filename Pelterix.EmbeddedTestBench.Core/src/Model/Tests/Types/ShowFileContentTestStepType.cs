using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TestExecutionState = Pelterix.EmbeddedTestBench.Core.Enums.Enums.TestExecutionState;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    /// <summary>
    /// Reads a text file and shows its content to the operator with an info text and an optional
    /// image; the content read is kept as output.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class ShowFileContentTestStepType : TestStepTypeBase
    {
        private string infoText;
        private string filePath;
        private Bitmap selectedImage;
        private string fileContent;

        [DataMember]
        public string InfoText
        {
            get => this.infoText;
            set => SetProperty(ref this.infoText, value);
        }

        [DataMember]
        public string FilePath
        {
            get => this.filePath;
            set => SetProperty(ref this.filePath, value);
        }

        [DataMember]
        public Bitmap SelectedImage
        {
            get => this.selectedImage;
            set => SetProperty(ref this.selectedImage, value);
        }

        /// <summary>
        /// The content read in the last run.
        /// </summary>
        [DataMember]
        public string FileContent
        {
            get => this.fileContent;
            // Only a run sets it. Being a data member, the last content read is saved with the
            // step.
            private set => SetProperty(ref this.fileContent, value);
        }

        public ShowFileContentTestStepType(ITestStep testStep)
            : this(string.Empty, string.Empty, null, testStep)
        {
        }

        public ShowFileContentTestStepType(string infoText, string filePath, Bitmap image, ITestStep testStep)
            : base(testStep)
        {
            this.infoText = infoText ?? throw new ArgumentNullException(nameof(infoText));
            this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            this.selectedImage = image;
            // A step that has not run yet exports an empty content rather than null.
            this.fileContent = string.Empty;
        }

        protected override Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // A blank path fails without touching the file system. On this path FileContent keeps
            // whatever an earlier run read.
            if (string.IsNullOrWhiteSpace(this.FilePath) || !File.Exists(this.FilePath))
            {
                progress.Report(new TestExecutionProgress(1.0f, TestExecutionState.Failed,
                    string.Format(CultureInfo.CurrentCulture, StringLUT.GEN_FileNotFound_Message, this.FilePath)));
                return Task.CompletedTask;
            }

            // The file is read before the dialog, so the text shown is the text kept. Read errors
            // such as denied access throw, and ExecuteAsync in the base class turns them into a
            // Failed report.
            this.FileContent = File.ReadAllText(this.FilePath);
            context.ShowFileContend(Name, this.InfoText, this.FileContent, this.SelectedImage, cancellationToken);

            progress.Report(new TestExecutionProgress(1.0f, TestExecutionState.Passed, StringLUT.Success));
            return Task.CompletedTask;
        }

        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            ArgumentNullException.ThrowIfNull(parent);
            // FileContent is not carried over, so the copy starts empty. The same Bitmap instance
            // is shared with the original.
            return new ShowFileContentTestStepType(this.InfoText, this.FilePath, this.SelectedImage, parent);
        }

        /// <summary>
        /// Without this, the base class would show the Bitmap's ToString result, which is its type
        /// name.
        /// </summary>
        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
            => propMetadata.Name == nameof(this.SelectedImage) ? StringLUT.NoDataAvailable : base.GetPropertyDisplayValue(propMetadata);

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.InfoText), StringLUT.ExportCaption_InfoText, this.InfoText, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.FilePath), StringLUT.ExportCaption_FilePath, this.FilePath, cancellationToken);

            if (this.SelectedImage != null)
            {
                // As in the radio button step, ExportFilePath is required only when an image is
                // exported.
                var exportFilePath = parameters.FirstOrDefault(x => x.Key == Enums.Enums.ExportParameterKey.ExportFilePath).Value;
                ArgumentNullException.ThrowIfNull(exportFilePath, nameof(Enums.Enums.ExportParameterKey.ExportFilePath));
                exporter.CreateKeyImageCaptionEntries(nameof(this.SelectedImage), exportFilePath, StringLUT.ExportCaption_Image, this.SelectedImage, cancellationToken);
            }

            // Written last. It holds the text of the last run that found the file, or is empty if
            // no run has.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.FileContent), StringLUT.ExportCaption_FileContent, this.FileContent, cancellationToken);
        }

        public override string GetTestStepTypeName() => StringLUT.Step_ShowFileContent_DisplayName;
    }
}
