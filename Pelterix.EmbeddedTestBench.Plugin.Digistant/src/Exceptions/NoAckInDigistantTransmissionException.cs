/*
 * Exception for a Digistant transmission that received no acknowledgement; it can also carry the
 * retry count, the target hardware, the command and any bytes that came back. Only the
 * four-argument constructor fills in those details. The other constructors leave retries at -1 and
 * the references null. In that case the properties throw NotSupportedException and ToString falls
 * back to the base text. Otherwise ToString adds the hardware addresses, the received bytes in hex
 * (or a no-bytes note) and the command's own text.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Exceptions
{
    public sealed class NoAckInDigistantTransmissionException : DigistantTransmissionException
    {
        #region Data

        /// <summary>
        /// -1 marks a missing count. The detailed constructor rejects values below 1, so -1 never
        /// clashes with a real retry count.
        /// </summary>
        private readonly int retries = -1;
        private readonly IDigistantHardwareType digistantHardwareType;
        private readonly ICommandBase commandBase;
        /// <summary>
        /// ToArray copies the sequence once, so later changes to the caller's source do not show up
        /// here. An empty sequence is kept and printed as the no-bytes text.
        /// </summary>
        private readonly byte[] receivedAnswers;

        #endregion

        #region Properties

        public int Retries
        {
            get
            {
                if (retries == -1)
                {
                    throw new NotSupportedException(ExceptionMessages.InformationIsMissing);
                }

                return retries;
            }
        }

        public IDigistantHardwareType DigistantHardwareType
        {
            get => digistantHardwareType ?? throw new NotSupportedException(ExceptionMessages.InformationIsMissing);
        }

        public ICommandBase CommandBase
        {
            get => commandBase ?? throw new NotSupportedException(ExceptionMessages.InformationIsMissing);
        }

        #endregion

        #region Constructor

        public NoAckInDigistantTransmissionException() : base(ExceptionMessages.DigistantTransmissionNoAckDefaultMessage)
        {
        }

        public NoAckInDigistantTransmissionException([Localizable(true)] string message) : base(message)
        {
        }

        public NoAckInDigistantTransmissionException([Localizable(true)] string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Every argument is checked before any field is set. A retries value of 0 or less throws
        /// ArgumentOutOfRangeException, and a null reference throws ArgumentNullException. The
        /// message is always the default no-ack text.
        /// </summary>
        public NoAckInDigistantTransmissionException(int retries, IDigistantHardwareType digistantHardwareType, ICommandBase commandBase, IEnumerable<byte> receivedBytes) 
            : base(ExceptionMessages.DigistantTransmissionNoAckDefaultMessage)
        {
            if (retries <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(retries), retries, ExceptionMessages.RetriesNotPositive);
            }

            this.retries = retries;
            this.digistantHardwareType = digistantHardwareType ?? throw new ArgumentNullException(nameof(digistantHardwareType));
            this.commandBase = commandBase ?? throw new ArgumentNullException(nameof(commandBase));
            this.receivedAnswers = (receivedBytes ?? throw new ArgumentNullException(nameof(receivedBytes))).ToArray();
        }
        #endregion

        #region Overrides

        public override string ToString()
        {
            // Instances from the message-only constructors have null fields, so they print exactly
            // as the base exception does.
            if (digistantHardwareType is null || commandBase is null || receivedAnswers is null)
            {
                return base.ToString();
            }

            StringBuilder sb = new();

            string hw = string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.DigistantHardwareInformationFormat, digistantHardwareType.GroupAddress, digistantHardwareType.UserAddress);

            string answer;
            if (receivedAnswers.Any())
            {
                answer = string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ReceivedBytesFormat, Helper.ToHexString(receivedAnswers));
            }
            else
            {
                answer = StringLUT.NoBytesReceived;
            }

            string command = commandBase.ToString();

            sb.AppendLine(base.ToString());
            sb.AppendLine(hw);
            sb.AppendLine(answer);
            sb.Append(command);

            return sb.ToString();
        }

        #endregion
    }
}
