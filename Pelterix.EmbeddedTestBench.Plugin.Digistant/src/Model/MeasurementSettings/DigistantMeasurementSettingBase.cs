/*
 * Runs one measurement against a Digistant device and keeps what it needs for export. Derived
 * settings supply the commands, the reply parser, result storage and its description; the base
 * calls them in that order, then validates. The dirty state combines the setting's own flag with
 * its validator's, and a set of device and port errors is turned into a failed progress report
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Exceptions;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings
{
    /// <summary>
    /// Base of the measurement settings. A measurement sends the setting's commands in one
    /// selection, starts the measurement with INIT, polls STAT:OPER? until a value is available,
    /// fetches it with FETC?, records it and validates it with <see cref="Validator"/>.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class DigistantMeasurementSettingBase<T>
        : IDigistantMeasurementSetting where T : IQuantity, IComparable<T>, IEquatable<T>
    {
        /// <summary>
        /// Only this setting's own flag; IsDirty combines it with the validator's state.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Never null: both the constructor and the setter reject null.
        /// </summary>
        [DataMember]
        private IMeasurementValidator<T> validator;

        // the text of the last validation; empty when the last measured value was accepted
        [DataMember(EmitDefaultValue = false)]
        private string? validationResult;

        #region Properties

        public IMeasurementValidator<T> Validator
        {
            get => validator;
            set
            {
                // Assigning the same instance again changes nothing and raises no notification.
                ArgumentNullException.ThrowIfNull(value);
                if (!ReferenceEquals(validator, value))
                {
                    validator = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(Validator));
                }
            }
        }

        public bool IsDirty
        {
            // True when either this setting or its validator is dirty; the setter raises
            // PropertyChanged only when this setting's own flag changes, not when only the
            // validator becomes dirty.
            get => isDirty || validator.IsDirty;
            private set
            {
                if (isDirty != value)
                {
                    isDirty = value;
                    InvokePropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// Passed to every send. Derived settings may override it.
        /// </summary>
        protected virtual int NumberOfRetries => 3;

        public abstract DigistantMeasurementFunction RepresentingFunction { get; }

        #endregion

        /// <summary>
        /// Subscribers are kept out of serialization of the setting.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler? PropertyChanged;

        #region Constructor

        protected DigistantMeasurementSettingBase()
            : this(new EmptyValidator<T>())
        {
        }

        protected DigistantMeasurementSettingBase(IMeasurementValidator<T> validator)
        {
            this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
        }

        #endregion

        #region Members for derived settings

        /// <summary>
        /// Called once per measurement in this order: the commands are sent, the parser reads the
        /// fetched value, RecordResult stores it, then the description is built from the stored
        /// value.
        /// </summary>
        protected abstract IEnumerable<ICommand> MeasurementSettingsCommands();

        protected abstract IEnquiryResponseParser<IMeasurementResultResponse<T>> MeasurementResultParser();

        protected abstract void RecordResult(IMeasurementResultResponse<T> measurementResult);

        protected abstract string DetailedMeasurementResultsDescription();

        [ExcludeFromCodeCoverage]
        protected virtual bool InternalEquals([AllowNull] DigistantMeasurementSettingBase<T> other)
        {
            // Equals has already matched the quantity type, so without an override any two
            // settings of the same quantity compare equal.
            return true;
        }

        protected void InvokePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public async Task PerformMeasurementAsync(IDigistantHardwareType digistantHardware, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(digistantHardware);
            ArgumentNullException.ThrowIfNull(progress);

            // A cancelled token stops the step before anything is sent to the device.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // Exceptions outside the filter, including OperationCanceledException from the
                // cancellation checks, are not caught and reach the caller.
                await MeasureAndValidateAsync(digistantHardware, progress, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception) when (exception is DigistantTransmissionException or IOException or InvalidDataException or TimeoutException or UnauthorizedAccessException or InvalidOperationException)
            {
                // A device error (NAK with its error buffer), a missing acknowledgement, an
                // unreadable reply or a serial port that cannot be used fails the step with the
                // reason.
                progress.Report(new TestExecutionProgress(1, Core.Enums.Enums.TestExecutionState.Failed, exception.Message));
            }
        }

        private async Task MeasureAndValidateAsync(IDigistantHardwareType digistantHardware, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            // Progress moves 0, 0.25, 0.75 and 1 through the steps: settings, start, value
            // received, verdict.
            progress.Report(new TestExecutionProgress(0, StringLUT.ProgressMessage_SendingSettings));
            await digistantHardware.SendCommands(MeasurementSettingsCommands(), NumberOfRetries).ConfigureAwait(false);

            // Cancellation is checked between sending the settings and starting, so a cancel here
            // leaves the device configured but not measuring.
            cancellationToken.ThrowIfCancellationRequested();
            progress.Report(new TestExecutionProgress(0.25f, StringLUT.ProgressMessage_StartingMeasurement));
            await digistantHardware.SendCommand(new InitiateMeasurementCommand(), NumberOfRetries).ConfigureAwait(false);

            // The device sets "measurement value available" in its operation status register
            // once the measurement is done; until then it reports "measuring".
            EnquiryOperationStatusRegister status;
            // The loop ends only when the flag is set, when the token is cancelled or when the
            // enquiry throws.
            do
            {
                cancellationToken.ThrowIfCancellationRequested();
                status = await digistantHardware.SendEnquiryCommand(new ReadOperationStatusRegister(), NumberOfRetries).ConfigureAwait(false);
            }
            while (!status.IsMeasurementValueAvailable);

            // The derived parser turns the FETC? reply into the typed result.
            IMeasurementResultResponse<T> measurementResult = await digistantHardware.SendEnquiryCommand(new RequestMeasurementValueCommand<T>(MeasurementResultParser()), NumberOfRetries).ConfigureAwait(false);
            // Recording comes before the description so the description reports this value and not
            // the previous one.
            RecordResult(measurementResult);
            string measurementDescription = DetailedMeasurementResultsDescription();
            progress.Report(new TestExecutionProgress(0.75f, string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ProgressMessage_ReceivedMeasurementFormat, measurementDescription)));

            // Null or empty means accepted; the text is kept for export, and SetDirty follows
            // because the recorded result and this text have changed.
            validationResult = Validator.Validate(measurementResult);
            SetDirty();

            if (string.IsNullOrEmpty(validationResult))
            {
                // Without validation (EmptyValidator) there are no limits to mention.
                string validationText = Validator is EmptyValidator<T> ? string.Empty : " " + StringLUT.ExportValidationResultsValueCorrect;
                progress.Report(new TestExecutionProgress(1, Core.Enums.Enums.TestExecutionState.Passed,
                    StringLUT.ProgressMessage_MeasurementSucessfullyFinished + " " + measurementDescription + validationText));
            }
            else
            {
                // The failed message puts the measured value in front of the validator's reason.
                progress.Report(new TestExecutionProgress(1, Core.Enums.Enums.TestExecutionState.Failed,
                    measurementDescription + " " + validationResult));
            }
        }

        #region ICanBeDirty Members

        public void SetDirty()
        {
            IsDirty = true;
        }

        public void RemoveDirtyState()
        {
            // Clears the field directly, bypassing the IsDirty setter, so no PropertyChanged is
            // raised, and then clears the validator too.
            isDirty = false;
            validator.RemoveDirtyState();
        }

        #endregion

        #region IEquatable<IDigistantMeasurementSetting>

        /// <summary>
        /// Null or a setting of another quantity is never equal; otherwise InternalEquals decides.
        /// </summary>
        public bool Equals([AllowNull] IDigistantMeasurementSetting other)
        {
            // The pattern fails for null and for settings of another quantity, so InternalEquals
            // always receives a non-null setting of the same T.
            return other is DigistantMeasurementSettingBase<T> castedOther &&
                   InternalEquals(castedOther);
        }

        #endregion

        #region Configuration and export

        /// <summary>
        /// Derived settings write their own lines first and call this last; it adds the
        /// validator's line.
        /// </summary>
        public virtual void GetConfiguration(StringBuilder sb)
        {
            ArgumentNullException.ThrowIfNull(sb);
            Validator.GetConfiguration(sb);
        }

        public virtual void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            // The validator's elements come first, then one results block.
            Validator.WriteToXml(decider, parameters, exporter, cancellationToken);

            exporter.StartResults();
            exporter.CreateResultTextKeyValueCaptionEntries("MeasurementResult", ExportTexts.DigistantMeasurementDescription, DetailedMeasurementResultsDescription(), cancellationToken);
            // Null means no measurement has been validated yet; an empty text is shown as the
            // correct-value text, and settings with EmptyValidator export no validation line at
            // all.
            if (validationResult is not null && Validator is not EmptyValidator<T>)
            {
                exporter.CreateResultTextKeyValueCaptionEntries("ValidationResult", StringLUT.Validation,
                    validationResult.Length == 0 ? StringLUT.ExportValidationResultsValueCorrect : validationResult, cancellationToken);
            }

            exporter.EndResults();
        }

        #endregion

        #region IDeepCopyable

        /// <summary>
        /// Each derived setting returns a fully independent copy.
        /// </summary>
        public abstract IDigistantMeasurementSetting CreateDeepCopy();

        #endregion
    }
}
