using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Enums;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.Serialization;
using System.Text;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.HardwareTypes;

/// <summary>
/// Defines the base for all multiplexer hardware types.
/// </summary>
[DataContract(IsReference = true)]
public abstract class MuxHardwareTypeBase : HardwareTypeBase, IMuxHardwareType
{
    /// <summary>
    /// A status query that gets no line back within three seconds ends in a TimeoutException from
    /// ReadLine.
    /// </summary>
    private const int ReadTimeoutMilliseconds = 3000;
    private const int MultiplexerBaudRate = 115200;
    /// <summary>
    /// Null until OpenComPort runs; CloseComPort disposes it and sets it back to null, so the next
    /// open builds a new port.
    /// </summary>
    private SerialPort? comPort;
    private bool disposed;
    private string comPortName = string.Empty;
    private Mux34970AModuleConfig moduleConfiguration = new Mux34970AModuleConfig();

    /// <summary>
    /// Gets or sets a property that defines the modules and there respective names and definitions.
    /// </summary>
    [HardwareProperty("{62E57D3D-70D8-4132-A5A3-CD12BFA87CC3}", "{E8C966CB-5BD1-4AB9-82D0-AA43652E9D92}", DisplayNameResourceType = typeof(StringLUT), DisplayNameResourceKey = nameof(StringLUT.HWTYPE_PROPERTY_ModuleConfig_DisplayName), DescriptionResourceKey = nameof(StringLUT.HWTYPE_PROPERTY_ModuleConfig_Description))]
    [DataMember]
    public Mux34970AModuleConfig ModuleConfiguration
    {
        get => moduleConfiguration;
        set
        {
            ArgumentNullException.ThrowIfNull(value);

            SetProperty(ref moduleConfiguration, value);
        }
    }

    /// <summary>
    /// Gets or sets a property that defines the COM port name that is used when communicating with the hardware.
    /// </summary>
    [HardwareProperty("{E5F10F53-9FDD-4C17-88FF-460AFCE8703B}", "{498C8342-8B7C-455A-A57A-BFEA7E0B029F}", DisplayNameResourceType = typeof(StringLUT), DisplayNameResourceKey = nameof(StringLUT.HWTYPE_PROPERTY_ComPortName_DisplayName), DescriptionResourceKey = nameof(StringLUT.HWTYPE_PROPERTY_ComPortName_Description))]
    [DataMember(EmitDefaultValue = false)]
    public string ComPortName
    {
        get => comPortName;
        set
        {
            ArgumentNullException.ThrowIfNull(value);

            // A changed name would not reach a port that is already open, so the change is refused
            // while it is open.
            if (comPort?.IsOpen == true)
            {
                throw new InvalidOperationException(ExceptionMessages.CannotChangeComPortWhileOpened);
            }

            SetProperty(ref comPortName, value);
        }
    }

    /// <inheritdoc/>
    public override bool IsDirty => ModuleConfiguration.IsDirty || base.IsDirty;

    /// <summary>
    /// Initializes a new instance of the <see cref="MuxHardwareTypeBase"/> class.
    /// </summary>
    /// <param name="hardwareContainer">The hardware container the hardware type instance is used in.</param>
    protected MuxHardwareTypeBase(IHardware hardwareContainer)
        : base(hardwareContainer)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MuxHardwareTypeBase"/> class during create deep copy.
    /// </summary>
    /// <param name="hardwareContainer">The hardware container the hardware type instance is used in.</param>
    /// <param name="moduleConfiguration"> The configuration of the Keysight multiplexer modules.</param>
    /// <param name="comPortName">The name of the COM port to use communication and settings.</param>
    /// <exception cref="ArgumentNullException"><paramref name="comPortName"/> is null.</exception>
    protected MuxHardwareTypeBase(IHardware hardwareContainer, Mux34970AModuleConfig moduleConfiguration, string comPortName)
        : this(hardwareContainer)
    {
        this.moduleConfiguration = moduleConfiguration;
        this.comPortName = comPortName ?? throw new ArgumentNullException(nameof(comPortName));
    }

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // Guards against a second Dispose call closing an already disposed port.
        if (!disposed)
        {
            if (disposing && comPort is not null)
            {
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
                comPort.Dispose();
            }

            disposed = true;
        }
    }

    /// <summary>
    /// Writes the given command to the COM port.
    /// </summary>
    private void WriteComPort(string stringToWrite)
    {
        // The command is logged as hex so the trailing newline and other control characters show
        // up, e.g. "AB\n" logs as "41420A".
        string hexValue = BitConverter.ToString(Encoding.ASCII.GetBytes(stringToWrite)).Replace("-", string.Empty, StringComparison.OrdinalIgnoreCase);
        Trace.TraceInformation("Written to the serial port: " + hexValue);

        // Throws NullReferenceException if OpenComPort has not been called.
        comPort!.Write(stringToWrite);
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="channels"/> is null.</exception>
    public void OpenChannels(IEnumerable<Mux34970AChannel> channels)
    {
        ArgumentNullException.ThrowIfNull(channels);

        // An empty list sends nothing, since "(@)" would be an empty channel list.
        if (!channels.Any())
        {
            return;
        }

        // Channel names are joined by commas, e.g. 101 and 102 give "ROUT:OPEN (@101,102)\n".
        string channelNames = string.Join(",", channels.Select(channel => channel.Name));
        string command = $"ROUT:OPEN (@{channelNames})\n";

        WriteComPort(command);
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="channels"/> is null.</exception>
    public void CloseChannels(IEnumerable<Mux34970AChannel> channels)
    {
        ArgumentNullException.ThrowIfNull(channels);

        if (!channels.Any())
        {
            return;
        }

        string channelNames = string.Join(",", channels.Select(channel => channel.Name));
        string command = $"ROUT:CLOS (@{channelNames})\n";

        WriteComPort(command);
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="channels"/> is null.</exception>
    /// <exception cref="InvalidOperationException">
    /// Unexpected response format.
    /// </exception>
    public void RequestAndSetChannelStatus(IReadOnlyList<Mux34970AChannel> channels)
    {
        ArgumentNullException.ThrowIfNull(channels);
        string channelNames = string.Join(",", channels.Select(channel => channel.Name));
        // No newline here, unlike the open and close commands, because WriteLine appends the
        // port's NewLine.
        string command = $"ROUT:CLOS? (@{channelNames})";

        comPort!.WriteLine(command);
        string answer = comPort.ReadLine();
        Trace.TraceInformation("Received the answer from the ComPort: " + answer);

        // Only the first character of each field counts, and fields not starting with 0 or 1 are
        // dropped; "1" means closed and "0" open. An empty field makes splitElement[0] throw.
        List<ChannelStatus> channelStatusValues = new(answer.Split(',')
                                                             .Where(splitElement => splitElement[0] is '0' or '1')
                                                             .Select(splitElement => splitElement[0])
                                                             .Select(currentChannelPrimitiveValue => currentChannelPrimitiveValue is '1')
                                                             .Select(result => result ? ChannelStatus.Closed : ChannelStatus.Opened));

        // Statuses are matched to channels by position, so the count must equal the number
        // requested.
        if (channelStatusValues.Count != channels.Count)
        {
            throw new InvalidOperationException(ExceptionMessages.MultiplexerChannelStatusResponseNotCorrectNumber);
        }

        for (int channelIndex = 0; channelIndex < channels.Count; channelIndex++)
        {
            channels[channelIndex].Status = channelStatusValues[channelIndex];
        }
    }

    /// <inheritdoc/>
    public void OpenComPort()
    {
        // The port is created once and reused; later changes to ComPortName only take effect after
        // CloseComPort drops it.
        comPort ??= new SerialPort(ComPortName, MultiplexerBaudRate, Parity.None, 8, StopBits.One)
        {
            Handshake = Handshake.XOnXOff,
            ReadTimeout = ReadTimeoutMilliseconds
        };

        // Calling this again while the port is open does nothing.
        if (!comPort.IsOpen)
        {
            Trace.TraceWarning("Open ComPort for Mux: " + comPort.PortName);
            try
            {
                comPort.Open();
            }
            catch
            {
                // A port that failed to open is dropped so the next open uses the current ComPortName.
                comPort.Dispose();
                comPort = null;
                throw;
            }
        }
    }

    /// <inheritdoc/>
    public void CloseComPort()
    {
        if (comPort?.IsOpen == true)
        {
            Trace.TraceWarning("Close ComPort for Mux: " + comPort.PortName);
            comPort.Close();
            // Disposed and nulled here so the next OpenComPort builds the port from the current
            // ComPortName.
            comPort.Dispose();
            comPort = null;
        }
    }

    /// <inheritdoc/>
    public override void Initialize()
    {
        OpenComPort();
    }

    /// <inheritdoc/>
    public override void Shutdown()
    {
        CloseComPort();
    }

    /// <inheritdoc/>
    public IEnumerable<Mux34970AModule> CreateNewModules()
    {
        return ModuleConfiguration.CreateNewModules();
    }

    /// <inheritdoc/>
    public override HardwareComPortMapper CreateMapperIfAvailable()
    {
        return new HardwareComPortMapper(HardwareContainer.ID, HardwareContainer.DisplayName, this.comPortName ?? string.Empty);
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="mapper"/> is null.</exception>
    public override void OverwriteFromMapper(HardwareComPortMapper mapper)
    {
        ArgumentNullException.ThrowIfNull(mapper);

        // A mapper for another hardware ID is ignored.
        if (HardwareContainer.ID == mapper.HardwareID)
        {
            // Writes the field directly, so the open-port check and change notification of the
            // ComPortName setter are skipped.
            comPortName = mapper.ComPortName;
        }
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="exporter"/> is null.</exception>
    /// <exception cref="ObjectDisposedException">The provided cancellation token has been disposed.</exception>
    /// <exception cref="OperationCanceledException">The cancellation token was canceled.</exception>
    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(exporter);

        base.WriteToXml(decider, parameters, exporter, cancellationToken);

        exporter.CreateHardwareKeyValueCaptionEntries(nameof(ComPortName), StringLUT.HWTYPE_PROPERTY_ComPortName_DisplayName, ComPortName, cancellationToken);

        foreach (Mux34970AModuleDefinition? module in ModuleConfiguration.Modules)
        {
            module.WriteToXml(exporter, decider, cancellationToken);
        }
    }
}
