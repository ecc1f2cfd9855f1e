using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Exceptions;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Common;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.HardwareTypes;

/// <summary>
///     Describes a hardware type for the Digistant driver.
/// </summary>
[HardwareType("{B7A16C1C-5172-4F55-8415-6593B9908BB9}", DisplayNameResourceType = typeof(StringLUT),
              DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_DisplayName),
              DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Description))]
[DataContract(IsReference = true)]
public sealed class DigistantHardwareType : HardwareTypeBase, IDigistantHardwareType
{
    private const int MaximumBaudRate = 19200;
    private const int MinimumBaudRate = 300;
    private const int MaximumAddress = 15;
    private const int DefaultSendingDelay = 300;
    private const int MaximumSendingDelay = 4000;

    private Parity parity;

    private int groupAddress;

    private int userAddress;

    private bool characterDelay;

    private bool blockCheck;

    private SerialPort serialPort;

    private TimeSpan delayTimespan;

    private bool disposed;

    private string comPortName = String.Empty;

    private int baudRate = MaximumBaudRate;

    private int dataBits = 8;

    private StopBits stopBits = StopBits.One; //Set to One according to specification and Digistant remote software

    /// <summary>
    /// Gets the COM port name of the digistant hardware type.
    /// </summary>
    [HardwareProperty("{34733169-EBA0-4540-B8EF-817DE0038F1E}", "{498C8342-8B7C-455A-A57A-BFEA7E0B029F}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_COMPortName_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_COMPortName_Description))]
    [DataMember(EmitDefaultValue = false)]
    public String COMPortName
    {
        get => this.comPortName;
        set
        {
            ArgumentNullException.ThrowIfNull(value);

            // The field is updated before the port is touched, so CreateOrUpdateSerialPort sees
            // the new name when it decides whether to create the port.
            SetProperty(ref this.comPortName, value);
            CreateOrUpdateSerialPort(sp => sp.PortName = value);
        }
    }

    /// <summary>
    /// Gets the baud rate of the digistant hardware type.
    /// </summary>
    [HardwareProperty("{CCAE3C65-4A46-4710-9151-75148FD67598}", "{33BC91CE-5270-4A9F-8408-3881AFD8326E}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_BaudRate_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_BaudRate_Description))]
    [DataMember]
    public Int32 BaudRate
    {
        get => this.baudRate;
        set
        {
            // The allowed range is 300 to 19200 baud inclusive. 19200 is also the default.
            if (value is < MinimumBaudRate or > MaximumBaudRate)
            {
                throw new ArgumentException(ExceptionMessages.BaudRateOutOfRange);
            }

            SetProperty(ref this.baudRate, value);
            CreateOrUpdateSerialPort(sp => sp.BaudRate = value);
        }
    }

    /// <summary>
    /// Gets the databits of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{84844EA1-915E-4485-BD03-7792399B3F6B}", "{2D022A70-B144-45D3-8227-941EDA4159FE}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_DataBits_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_DataBits_Description))]
    [DataMember]
    public Int32 DataBits
    {
        get => this.dataBits;
        set
        {
            // Only 7 or 8 data bits are accepted.
            if (value is < 7 or > 8)
            {
                throw new ArgumentException(ExceptionMessages.DataBitsInvalid);
            }

            SetProperty(ref this.dataBits, value);
            CreateOrUpdateSerialPort(sp => sp.DataBits = value);
        }
    }

    /// <summary>
    /// Gets the stop bits of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{40AFF959-37AA-4794-B7C6-4A56853CA937}", "{ACA83FD9-1257-4EA1-B11C-DE7608911AA2}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_StopBits_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_StopBits_Description))]
    [DataMember]
    public StopBits StopBits
    {
        get => this.stopBits;
        set
        {
            // StopBits.None and OnePointFive are rejected. The default is One.
            if (value is not StopBits.One and not StopBits.Two)
            {
                throw new ArgumentException(ExceptionMessages.StopBitsInvalid);
            }

            SetProperty(ref this.stopBits, value);
            CreateOrUpdateSerialPort(sp => sp.StopBits = value);
        }
    }

    /// <summary>
    /// Gets the parity of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{B691229E-A359-48F8-BE0D-D96AA596D897}", "{ACA83FD9-1257-4EA1-B11C-DE7608911AA2}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_Parity_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_Parity_Description))]
    [DataMember]
    public Parity Parity
    {
        get => this.parity;
        set
        {
            // Mark and Space parity are rejected, and AreSerialPortPropertiesValid excludes them
            // as well.
            if (value is not Parity.Even and not Parity.Odd and not Parity.None)
            {
                throw new ArgumentException(ExceptionMessages.ParityInvalid);
            }

            SetProperty(ref this.parity, value);
            CreateOrUpdateSerialPort(sp => sp.Parity = value);
        }
    }

    /// <summary>
    /// Gets the group address of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{84844EA1-915E-4485-BD03-7792399B3F6B}", "{2D022A70-B144-45D3-8227-941EDA4159FE}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_GroupAddress_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_GroupAddress_Description))]
    [DataMember]
    public Int32 GroupAddress
    {
        get => this.groupAddress;
        set
        {
            // The group address must be in the range 0 to 15. It is not applied to the port, so no
            // port update follows.
            if (value < 0 || value > MaximumAddress)
            {
                throw new ArgumentException(ExceptionMessages.GroupAddressOutOfRange);
            }

            SetProperty(ref this.groupAddress, value);
        }
    }

    /// <summary>
    /// Gets the user address of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{40AFF959-37AA-4794-B7C6-4A56853CA937}", "{2D022A70-B144-45D3-8227-941EDA4159FE}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_UserAddress_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_UserAddress_Description))]
    [DataMember]
    public Int32 UserAddress
    {
        get => this.userAddress;
        set
        {
            // The user address must be in the range 0 to 15, just like the group address, and it
            // does not touch the port.
            if (value < 0 || value > MaximumAddress)
            {
                throw new ArgumentException(ExceptionMessages.UserAddressOutOfRange);
            }

            SetProperty(ref this.userAddress, value);
        }
    }

    /// <summary>
    /// Gets the character delay of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{AD68D8E0-3DE9-4D99-9B91-5E9FD98009B4}", "{561E3AF7-020D-47CC-B92F-9C099968375C}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_CharacterDelay_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_CharacterDelay_Description))]
    [DataMember]
    public Boolean CharacterDelay
    {
        get => this.characterDelay;
        set => SetProperty(ref this.characterDelay, value);
    }

    /// <summary>
    /// Gets the block check of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{602C45A3-ED1D-4DDD-A2CA-77A9AAD872EC}", "{561E3AF7-020D-47CC-B92F-9C099968375C}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_BlockCheck_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_BlockCheck_Description))]
    [DataMember]
    public Boolean BlockCheck
    {
        get => this.blockCheck;
        set => SetProperty(ref this.blockCheck, value);
    }

    /// <summary>
    /// Gets the command delay (in milliseconds) of the Digistant hardware type.
    /// </summary>
    [HardwareProperty("{B78D27AB-42C0-476E-8ABF-3271F22FAA61}", "{2D022A70-B144-45D3-8227-941EDA4159FE}",
                      DisplayNameResourceType = typeof(StringLUT),
                      DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_SendingDelay_DisplayName),
                      DescriptionResourceKey = nameof(StringLUT.HWTYPE_Digistant_Property_SendingDelay_Description))]
    [DataMember]
    public Int32 CommandDelayMilliseconds
    {
        // The delay is stored as a TimeSpan and shown in whole milliseconds. Values set through
        // the setter are always whole numbers in the range 0 to 4000, so nothing is lost by the
        // cast.
        get => (Int32)delayTimespan.TotalMilliseconds;
        set
        {
            // The accepted range is 0 to 4000 ms inclusive. Zero turns off the wait before each
            // send.
            if (value < 0 || value > MaximumSendingDelay)
            {
                throw new ArgumentException(ExceptionMessages.SendingDelayOutOfRange);
            }

            // The field is set directly instead of through SetProperty, because the stored type
            // differs from the property type. Dirty marking and change notification therefore have
            // to be raised by hand.
            this.delayTimespan = TimeSpan.FromMilliseconds(value);
            SetDirty();
            InvokePropertyChanged("CommandDelayMilliseconds");
        }
    }

    /// <summary>
    /// Creates a new <see cref="DigistantHardwareType" />.
    /// </summary>
    /// <param name="hardwareContainer">The hardware container, this hardware type belongs to.</param>
    public DigistantHardwareType(IHardware hardwareContainer) : base(hardwareContainer)
    {
        // The default delay of 300 ms is used until CommandDelayMilliseconds is set.
        this.delayTimespan = TimeSpan.FromMilliseconds(DefaultSendingDelay);
    }

    /// <inheritdoc />
    protected override void Dispose(Boolean disposing)
    {
        // The base class is disposed before the guard. That means it runs on every call, while the
        // serial port is closed only once.
        base.Dispose(disposing);
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            if (this.serialPort is not null)
            {
                this.serialPort.Close();
                this.serialPort.Dispose();
            }
        }

        this.disposed = true;
    }

    #region Private Methods

    /// <summary>
    /// Delays the task for the <see cref="CommandDelayMilliseconds" />.
    /// </summary>
    /// <returns>The delayed task.</returns>
    private Task Delay()
    {
        // Every handshake byte and every command waits this long before it is written, so the
        // delay adds up for each step of an exchange.
        return Task.Delay(this.delayTimespan);
    }

    /// <summary>
    /// Read a single byte from the serial port.
    /// </summary>
    /// <returns>Either -1 or the received byte.</returns>
    private Int32 ReadByteInternal()
    {
        // Only a timeout is turned into -1. Other port errors, such as a closed port, still throw.
        try
        {
            return this.serialPort.ReadByte();
        }
        catch (TimeoutException)
        {
            return -1;
        }
    }

    /// <summary>
    /// Sends a single byte.
    /// </summary>
    /// <param name="value">The value to send.</param>
    private async Task SendByte(Byte value)
    {
        await Delay().ConfigureAwait(false);
        Trace.TraceInformation($"Send single byte to Digistant: {Helper.ToHexString(value)}");
        // A one-element array is used because SerialPort.Write takes a buffer with an offset and a
        // count.
        Byte[] array = { value };
        this.serialPort.Write(array, 0, array.Length);
    }

    /// <summary>
    /// Sends the acknowledgment <see cref="TelegramCodes.ACK" /> to the Digistant.
    /// </summary>
    private Task SendAcknowledgment()
    {
        return SendByte((Byte)TelegramCodes.ACK);
    }

    /// <summary>
    /// Sends the end-of-transmission <see cref="TelegramCodes.EOT"/> to the Digistant.
    /// </summary>
    private Task SendEndOfTransmission()
    {
        return SendByte((Byte)TelegramCodes.EOT);
    }

    /// <summary>
    /// Sends a command to the Digistant.
    /// </summary>
    /// <param name="command">The command to send.</param>
    /// <param name="maximumRetries">Number of maximum retries. Must be positive.</param>
    /// <returns>The <see cref="Task" /> representing the send command operation.</returns>
    /// <exception cref="DigistantErrorException">
    ///     Digistant responds with a <see cref="TelegramCodes.NAK" />, indicating that an
    ///     error occurred while executing a command.
    /// </exception>
    /// <exception cref="NoAckInDigistantTransmissionException">
    ///     Digistant was not able to react to the command, i.e. no acknowledge is received.
    /// </exception>
    private async Task SendCommandInternal(ICommandBase command, Int32 maximumRetries)
    {
        // The command delay is waited once before the first attempt. It is not waited again
        // between retries.
        await Delay().ConfigureAwait(false);

        Byte[] messageBytes = command.GetCommandBytes(this);

        Boolean ackReceived = false;
        Collection<Byte> receivedBytes = new();
        // maximumRetries counts all transmissions, the first one included. For example, 3 means at
        // most three sends of the message, each followed by one read.
        for (Int32 currentTry = 0; currentTry < maximumRetries; currentTry++)
        {
            Trace.TraceInformation($"Attempt {currentTry}:");
            await TransmitBytesInternal(messageBytes).ConfigureAwait(false);
            // A read timeout comes back as -1, not as an exception. A silent device therefore uses
            // up one attempt and then leads to a resend.
            Int32 response = ReadByteInternal();
            if (response == (Byte)(TelegramCodes.ACK))
            {
                ackReceived = true;
                break;
            }

            // On NAK the selection is closed with EOT first. The error buffer is then read through
            // a full enquiry, so the exception can carry the device's own error status. This
            // enquiry uses the same retry budget and can throw on its own.
            if (response == (Byte)(TelegramCodes.NAK))
            {
                await SendEndOfTransmission().ConfigureAwait(false);
                ErrorBufferContent status = await SendEnquiryCommand(new EnquiryErrorBufferCommand(), maximumRetries).ConfigureAwait(false);
                throw new DigistantErrorException(this, command, status);
            }

            // Any byte other than ACK, NAK or a timeout is kept for the NoAck exception as a
            // diagnostic. The loop then retransmits the whole message.
            if (response != -1)
            {
                Byte receivedByte = (Byte)response;
                receivedBytes.Add(receivedByte);
            }
        }

        if (!ackReceived)
        {
            throw new NoAckInDigistantTransmissionException(maximumRetries, this, command, receivedBytes);
        }
    }

    /// <summary>
    /// Sends a command to the Digistant without checking any supervisory sequences or ACK etc.
    /// </summary>
    /// <param name="command">The command to send.</param>
    private Task SendCommandWithoutAckInternal(ICommand command)
    {
        // No delay is applied here. Callers that need the command gap wait before calling this.
        Byte[] messageBytes = command.GetCommandBytes(this);
        return TransmitBytesInternal(messageBytes);
    }

    /// <summary>
    /// Transmits a byte array through the serial connection and switches between normal and character delay transmit.
    /// </summary>
    /// <param name="bytesToTransfer">The bytes to transfer.</param>
    private Task TransmitBytesInternal(Byte[] bytesToTransfer)
    {
        Trace.TraceInformation($"Wrote to the serial port: {Helper.ToHexString(bytesToTransfer)}; {System.Text.Encoding.ASCII.GetString(bytesToTransfer)}");

        // With character delay on, every byte is written on its own, with a 1 ms pause after it.
        // For example, a 10-byte message then takes at least about 10 ms plus transmission time.
        if (this.characterDelay)
        {
            return TransmitBytesWithDelay(bytesToTransfer);
        }

        this.serialPort.Write(bytesToTransfer, 0, bytesToTransfer.Length);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Transmits a byte array through the serial connection and delays writing each byte.
    /// </summary>
    /// <param name="bytesToTransfer">The bytes to transfer.</param>
    private async Task TransmitBytesWithDelay(Byte[] bytesToTransfer)
    {
        for (Int32 i = 0; i < bytesToTransfer.Length; i++)
        {
            this.serialPort.Write(bytesToTransfer, i, 1);
            await Task.Delay(TimeSpan.FromMilliseconds(1)).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reads from the serial connection and stops reading when a specific byte is received.
    /// </summary>
    /// <param name="endByte">Byte that stops reading from connection.</param>
    /// <returns>All read bytes until (including) last reading.</returns>
    private Byte[] ReadUntil(Byte endByte)
    {
        List<Byte> readBytes = new();
        Byte readByte;
        do
        {
            // ReadByte returns -1 only at end of stream. Casting it to a byte would give 0xFF, so
            // the loop continues until endByte arrives or a timeout throws.
            readByte = (Byte)this.serialPort.ReadByte();
            readBytes.Add(readByte);
            Trace.TraceInformation($"Read single byte: {Helper.ToHexString(readByte)}");
        }
        while (readByte != endByte);

        return readBytes.ToArray();
    }

    /// <summary>
    /// Creates or updates a serial port, if a serial connection is not established.
    /// </summary>
    /// <param name="updateSerialPort"></param>
    private void CreateOrUpdateSerialPort(Action<SerialPort> updateSerialPort)
    {
        // Setters run during construction or deserialization, possibly before a port name exists.
        // With no name, the port is left alone, and the value is applied later when the port is
        // built from all fields.
        if (String.IsNullOrWhiteSpace(this.COMPortName))
        {
            Trace.TraceError("Comport name is empty.");
            return; //There will be no serial port yet, if no name is set
        }

        // When the port is created for the first time, it takes every current field value, so the
        // single update in updateSerialPort is only needed once the port exists.
        if (this.serialPort is null)
        {
            if (AreSerialPortPropertiesValid())
            {
                this.serialPort = new SerialPort(this.COMPortName, this.BaudRate, this.Parity, this.DataBits, this.StopBits)
                {
                    ReadTimeout = 5000
                };
            }
            else
            {
                Trace.TraceWarning($"Cannot create serial port for Digistant. COM port name {this.COMPortName}, Baud rate {BaudRate}, Data bits {DataBits}, Parity {Parity}, Stop bits {StopBits}.");
            }
        }
        else
        {
            updateSerialPort(this.serialPort);
        }
    }

    /// <summary>
    /// Returns, if the serial port has all valid properties.
    /// </summary>
    /// <returns>True, if is valid.</returns>
    private Boolean AreSerialPortPropertiesValid()
    {
        // These checks repeat the setter rules so that a port is not built from out-of-range
        // values, for example default values from deserialization that skip the setters.
        return this.COMPortName is not null && this.BaudRate is >= MinimumBaudRate and <= MaximumBaudRate &&
               this.DataBits is >= 7 and <= 8 &&
               this.Parity is not Parity.Mark and not Parity.Space &&
               this.StopBits is not StopBits.None;
    }

    #endregion

    #region IDigistantHardwareType Methods

    /// <inheritdoc />
    public async Task SendCommand(ICommand command, Int32 maximumRetries)
    {
        ArgumentNullException.ThrowIfNull(command);
        if (maximumRetries <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumRetries), maximumRetries, ExceptionMessages.RetriesNotPositive);
        }

        // The port is created on first use if no property setter created it before. The 5000 ms
        // read timeout matches the one used in CreateOrUpdateSerialPort.
        this.serialPort ??= new(this.COMPortName, this.BaudRate, this.Parity, this.DataBits, this.StopBits)
        {
            ReadTimeout = 5000
        };
        if (!this.serialPort.IsOpen)
        {
            this.serialPort.Open();
        }

        try
        {
            // Each call starts with a selection sequence that must be acknowledged before the
            // command is sent. The finally block sends EOT in every case, so a failed exchange
            // still closes the selection.
            SelectionSupervisorySequence selectionSs = new();
            await SendCommandInternal(selectionSs, maximumRetries).ConfigureAwait(false);
            await SendCommandInternal(command, maximumRetries).ConfigureAwait(false);
        }
        finally
        {
            await SendEndOfTransmission().ConfigureAwait(false);
        }
    }

    /// <inheritdoc />
    public async Task SendCommands(IEnumerable<ICommand> commands, Int32 maximumRetries)
    {
        ArgumentNullException.ThrowIfNull(commands);
        if (maximumRetries <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumRetries), maximumRetries, ExceptionMessages.RetriesNotPositive);
        }

        // Opens the port if no "open hardware" step or earlier send has opened it.
        Initialize();

        // Every command in the sequence shares one selection and one closing EOT. A failing
        // command stops the rest of the sequence, but EOT is still sent.
        try
        {
            SelectionSupervisorySequence selectionSs = new();
            await SendCommandInternal(selectionSs, maximumRetries).ConfigureAwait(false);

            foreach (ICommand command in commands)
            {
                await SendCommandInternal(command, maximumRetries).ConfigureAwait(false);
            }
        }
        finally
        {
            await SendEndOfTransmission().ConfigureAwait(false);
        }
    }

    /// <inheritdoc />
    public async Task<T> SendEnquiryCommand<T>(IEnquiryCommand<T> enquiryCommand, Int32 maximumRetries)
    {
        ArgumentNullException.ThrowIfNull(enquiryCommand);
        if (maximumRetries <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumRetries), maximumRetries, ExceptionMessages.RetriesNotPositive);
        }

        this.serialPort ??= new(this.COMPortName, this.BaudRate, this.Parity, this.DataBits, this.StopBits)
        {
            ReadTimeout = 5000
        };
        if (!this.serialPort.IsOpen)
        {
            this.serialPort.Open();
        }

        try
        {
            SelectionSupervisorySequence selectionSs = new();
            await SendCommandInternal(selectionSs, maximumRetries).ConfigureAwait(false);
            await SendCommandInternal(enquiryCommand, maximumRetries).ConfigureAwait(false);
        }
        finally
        {
            await SendEndOfTransmission().ConfigureAwait(false);
        }

        // Polling happens only after the selection phase has been closed with EOT. It is sent
        // without waiting for an ACK, because the Digistant answers a poll with the data block and
        // not with a single handshake byte.
        PollingSupervisorySequence pollingSupervisorySequence = new();
        // Polling skips SendCommandInternal, which has its own delay, so the command delay is
        // applied here by hand to keep the gap before this transmission.
        await Delay().ConfigureAwait(false);
        await SendCommandWithoutAckInternal(pollingSupervisorySequence).ConfigureAwait(false);

        // The reply is read up to and including the ETX byte, so the parser receives the whole
        // block with its end marker. ReadUntil has no overall limit: each byte read waits up to
        // the 5000 ms ReadTimeout, and a TimeoutException from the port is not caught here.
        Byte[] recievedBytesFromDigistant = ReadUntil((Byte)TelegramCodes.ETX);
        // The Digistant gets an ACK for the reply block first, and only then does it finish with
        // EOT. That trailing EOT is read and thrown away, so it is not left in the input buffer
        // for the next exchange.
        await SendAcknowledgment().ConfigureAwait(false);
        _ = ReadUntil((Byte)TelegramCodes.EOT);
        return enquiryCommand.GetResponseParser()
                             .Parse(recievedBytesFromDigistant);
    }

    /// <inheritdoc />
    public override void Initialize()
    {
        this.serialPort ??= new(this.COMPortName, this.BaudRate, this.Parity, this.DataBits, this.StopBits)
        {
            ReadTimeout = 5000
        };
        if (!this.serialPort.IsOpen)
        {
            this.serialPort.Open();
        }
    }

    /// <inheritdoc />
    public override void Shutdown()
    {
        // The port is dropped, so a later Initialize or send builds a new one from the current
        // settings.
        this.serialPort?.Dispose();
        this.serialPort = null;
    }

    /// <inheritdoc />
    public override IHardwareType CreateDeepCopy(IHardware parent)
    {
        ArgumentNullException.ThrowIfNull(parent);

        // The fields are copied directly so the setters do not run, and no port is created or
        // updated during the copy.
        return new DigistantHardwareType(parent)
        {
            comPortName = this.comPortName,
            baudRate = this.baudRate,
            parity = this.parity,
            dataBits = this.dataBits,
            stopBits = this.stopBits,
            groupAddress = this.groupAddress,
            userAddress = this.userAddress,
            characterDelay = this.characterDelay,
            blockCheck = this.blockCheck,
            delayTimespan = this.delayTimespan,
            serialPort = null
        };
    }

    /// <inheritdoc />
    public override HardwareComPortMapper CreateMapperIfAvailable()
    {
        // A null port name is mapped to an empty string so the mapper never holds null.
        return new HardwareComPortMapper(HardwareContainer.ID, HardwareContainer.DisplayName, this.comPortName ?? string.Empty);
    }

    /// <inheritdoc />
    public override void OverwriteFromMapper(HardwareComPortMapper mapper)
    {
        ArgumentNullException.ThrowIfNull(mapper);

        // Only a mapper for this hardware changes the name. The field is set directly, so no
        // property change is raised; a port already built from the old name takes the new one.
        if (HardwareContainer.ID == mapper.HardwareID)
        {
            this.comPortName = mapper.ComPortName;
            CreateOrUpdateSerialPort(sp => sp.PortName = mapper.ComPortName);
        }
    }

    /// <summary>
    /// Method to write the object to output.
    /// </summary>
    /// <param name="decider">
    /// An additional decider, if the content is to be written to a file.
    /// </param>
    /// <param name="parameters">Parameters that determine how the object should be exported.</param>
    /// <param name="exporter">Export formatter</param>
    /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
    public override void WriteToXml(
        IExportElementDecider decider,
        ICollection<KeyValuePair<String, String>> parameters,
        IExporter exporter,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(exporter);

        base.WriteToXml(decider, parameters, exporter, cancellationToken);

        exporter.CreateHardwareKeyValueCaptionEntries(nameof(COMPortName), StringLUT.HWTYPE_Digistant_Property_COMPortName_DisplayName, this.COMPortName, cancellationToken);
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(BaudRate), StringLUT.HWTYPE_Digistant_Property_BaudRate_DisplayName, this.BaudRate.ToString(CultureInfo.InvariantCulture), cancellationToken);
        // BlockCheck is exported as a localized yes or no, while CharacterDelay below is exported
        // as the invariant text of the Boolean.
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(BlockCheck), StringLUT.HWTYPE_Digistant_Property_BlockCheck_DisplayName, this.BlockCheck ? StringLUT.Yes : StringLUT.No, cancellationToken);
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(CharacterDelay), StringLUT.HWTYPE_Digistant_Property_CharacterDelay_DisplayName, this.CharacterDelay.ToString(CultureInfo.InvariantCulture), cancellationToken);
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(CommandDelayMilliseconds), StringLUT.HWTYPE_Digistant_Property_SendingDelay_DisplayName, this.CommandDelayMilliseconds.ToString(CultureInfo.InvariantCulture), cancellationToken);
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(DataBits), StringLUT.HWTYPE_Digistant_Property_DataBits_DisplayName, this.DataBits.ToString(CultureInfo.InvariantCulture), cancellationToken);
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(GroupAddress), StringLUT.HWTYPE_Digistant_Property_GroupAddress_DisplayName, this.GroupAddress.ToString(CultureInfo.InvariantCulture), cancellationToken);
        // Parity and StopBits are exported by enum name.
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(Parity), StringLUT.HWTYPE_Digistant_Property_Parity_DisplayName, this.Parity.ToString(), cancellationToken);
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(StopBits), StringLUT.HWTYPE_Digistant_Property_StopBits_DisplayName, this.StopBits.ToString(), cancellationToken);
        exporter.CreateHardwareKeyValueCaptionEntries(nameof(UserAddress), StringLUT.HWTYPE_Digistant_Property_UserAddress_DisplayName, this.UserAddress.ToString(CultureInfo.InvariantCulture), cancellationToken);
    }

    #endregion
}
