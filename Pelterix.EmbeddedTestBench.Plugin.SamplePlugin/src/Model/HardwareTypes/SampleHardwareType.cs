using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.HardwareTypes
{
    /// <summary>
    /// Defines the sample hardware type.
    /// A port must be available, even if it is emulated using virtual software like com0com. The port must be named, configured and opened.
    /// </summary>
    [DataContract(IsReference = true)]
    [HardwareType(referenceName: "{00d37293-83f8-4228-8b4a-3b3e5e36185d}", DisplayNameResourceType = typeof(StringLUT), DisplayNameResourceKey = "HWTYPE_Sample_DisplayName", DescriptionResourceKey = "HWTYPE_Sample_Description")]
    public sealed class SampleHardwareType : HardwareTypeBase, ISampleHardwareType
    {
        /// <summary>
        /// Applies only to reads; writes keep the serial port's default timeout.
        /// </summary>
        private const int ReadTimeoutMilliseconds = 3000;

        private string comPortName = string.Empty;
        private SerialPort? comPort;
        private bool disposed;

        /// <summary>
        /// Gets or sets the COM port that should be used.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ComPortName
        {
            get
            {
                return this.comPortName;
            }

            set
            {
                ArgumentNullException.ThrowIfNull(value);

                // Renaming the port while it is open would leave the open handle pointing at the
                // old port, so this is refused.
                if (this.comPort is not null && this.comPort.IsOpen)
                {
                    throw new InvalidOperationException();
                }

                base.SetProperty(ref this.comPortName, value);
            }
        }

        /// <inheritdoc/>
        public override bool IsDirty
        {
            get
            {
                return base.IsDirty;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleHardwareType"/> class.
        /// </summary>
        /// <param name="hardwareContainer">The hardware that hosts the test step type.</param>
        public SampleHardwareType(IHardware hardwareContainer)
           : this(hardwareContainer, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleHardwareType"/> class.
        /// </summary>
        /// <param name="hardwareContainer">The hardware that hosts the test step type.</param>
        /// <param name="comPortName">The COM port that should be used.</param>
        public SampleHardwareType(IHardware hardwareContainer, string comPortName)
            : base(hardwareContainer)
        {
            this.comPortName = comPortName ?? throw new ArgumentNullException(nameof(comPortName));
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed before the port is closed here, so base cleanup must not rely
            // on the port.
            base.Dispose(disposing);

            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.comPort is not null && this.comPort.IsOpen)
                    {
                        this.comPort.Close();
                    }

                    this.comPort?.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Opens the COM port.
        /// </summary>
        public void OpenComPort()
        {
            if (this.comPort is null)
            {
                // The port is created lazily with a fixed 115200 baud, 8 data bits, no parity, one
                // stop bit and software flow control; the name is taken only at creation, so a
                // later ComPortName change needs a close first.
                this.comPort = new SerialPort(this.ComPortName, 115200, Parity.None, 8, StopBits.One)
                {
                    Handshake = Handshake.XOnXOff,
                    ReadTimeout = SampleHardwareType.ReadTimeoutMilliseconds,
                };
            }

            // Calling open twice is harmless because an already open port is left as is.
            if (!this.comPort.IsOpen)
            {
                Trace.TraceWarning("Open ComPort for Sample Hardware: " + this.comPort.PortName);
                try
                {
                    this.comPort.Open();
                }
                catch
                {
                    // A port that failed to open is dropped so the next open uses the current ComPortName.
                    this.comPort.Dispose();
                    this.comPort = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Closes the COM port.
        /// </summary>
        public void CloseComPort()
        {
            if (this.comPort is not null)
            {
                if (this.comPort.IsOpen)
                {
                    Trace.TraceWarning("Close ComPort for Sample Hardware: " + this.comPort.PortName);
                    this.comPort.Close();
                }

                // The port is disposed and cleared so that the next open builds a new instance
                // using the current ComPortName.
                this.comPort.Dispose();
                this.comPort = null;
            }
        }

        /// <summary>
        /// Writes the specified data to the open COM port.
        /// </summary>
        /// <param name="data">The date to write.</param>
        public void WriteData(string data)
        {
            // Throws ArgumentNullException rather than InvalidOperationException when the port was
            // never opened or was closed.
            ArgumentNullException.ThrowIfNull(this.comPort);

            // WriteLine appends the port's NewLine sequence after the data.
            this.comPort.WriteLine(data);
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            this.OpenComPort();
        }

        /// <inheritdoc/>
        public override void Shutdown()
        {
            this.CloseComPort();
        }

        /// <inheritdoc/>
        public override HardwareComPortMapper? CreateMapperIfAvailable()
        {
            return new HardwareComPortMapper(this.HardwareContainer.ID, this.HardwareContainer.DisplayName, this.comPortName ?? string.Empty);
        }

        /// <inheritdoc/>
        public override void OverwriteFromMapper(HardwareComPortMapper mapper)
        {
            if (mapper is null)
            {
                throw new ArgumentNullException(nameof(mapper));
            }

            if (this.HardwareContainer.ID == mapper.HardwareID)
            {
                // Sets the field directly, bypassing the open-port check and change notification
                // of the ComPortName setter; a mapper for another hardware is ignored.
                this.comPortName = mapper.ComPortName;
            }
        }

        /// <inheritdoc/>
        public override IHardwareType CreateDeepCopy(IHardware parent)
        {
            return new SampleHardwareType(parent, this.ComPortName);
        }

        /// <inheritdoc/>
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(exporter);

            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            // Written after the base entries so the port name follows the common hardware data in
            // the export.
            exporter.CreateHardwareKeyValueCaptionEntries(nameof(ComPortName), StringLUT.HWTYPE_PROPERTY_ComPortName_DisplayName, this.ComPortName, cancellationToken);
        }
    }
}
