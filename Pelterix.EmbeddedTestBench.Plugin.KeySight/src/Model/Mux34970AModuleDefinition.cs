using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model
{
    /// <summary>
    /// Defines the settings for a single multiplexer module that shall be used.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class Mux34970AModuleDefinition : ModelBase, IDeepCopyable<Mux34970AModuleDefinition>
    {
        private int numberOfChannels;

        /// <summary>
        /// Gets or sets the number of channels that a module needs.
        /// </summary>
        [DataMember]
        public int NumberOfChannels
        {
            get
            {
                return numberOfChannels;
            }
            set
            {
                SetProperty(ref numberOfChannels, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="Mux34970AModuleDefinition"/> object.
        /// </summary>
        public Mux34970AModuleDefinition() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="Mux34970AModuleDefinition"/> object.
        /// </summary>
        /// <param name="numberOfChannels">Number of channels.</param>
        public Mux34970AModuleDefinition(int numberOfChannels) : this()
        {
            // The field is set directly, so a freshly built definition is not marked dirty.
            this.numberOfChannels = numberOfChannels;
        }

        /// <summary>
        /// Creates a new <see cref="Mux34970AModule"/> based on the current configuration.
        /// </summary>
        /// <param name="moduleIndex">The module index which is the first character for the channel identifier.</param>
        /// <returns>Returns a new <see cref="Mux34970AModule"/> instance with <see cref="NumberOfChannels"/> channels.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If <paramref name="moduleIndex"/> is negative <see cref="ArgumentOutOfRangeException"/> will be thrown.
        /// </exception>
        public Mux34970AModule CreateModule(int moduleIndex)
        {
            // A negative index would yield channel names starting with zero or a minus sign.
            if (moduleIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(moduleIndex), moduleIndex, StringLUT.ModuleIndexIsNegative);
            }

            // Each name is the 1-based module number followed by the 1-based channel number padded
            // to two digits, e.g. module index 0 with channel index 4 gives "105". A channel count
            // of 0 yields a module with no channels, and a negative count makes Enumerable.Range
            // throw.
            return new Mux34970AModule(
                Enumerable.Range(0, NumberOfChannels)
                .Select(channelIndex => new Mux34970AChannel($"{(moduleIndex + 1) }{(channelIndex + 1):00}"))
            );
        }

        /// <summary>
        /// Defines the content of a single table cell that will become part of an export.
        /// </summary>
        /// <returns>Returns a table cell.</returns>
        /// <param name="rowIndex">Defines the row index where to place the cells content in.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If <paramref name="rowIndex"/> is less than zero <see cref="ArgumentOutOfRangeException"/> will be thrown.
        /// </exception>
        public ITableCell CreateCell(int rowIndex)
        {
            if (rowIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(rowIndex), rowIndex, ExceptionMessages.MuxTableCellRowIndexLessThanZero);
            }

            // The count is formatted with the current culture for the report table, unlike
            // WriteToXml, which uses the invariant culture.
            return new DefaultTableCell(rowIndex,
                                        1,
                                        numberOfChannels.ToString(Thread.CurrentThread.CurrentCulture));
        }

        /// <summary>
        /// <see cref="IDeepCopyable{TSelf}.CreateDeepCopy" /> member.
        /// </summary>
        public Mux34970AModuleDefinition CreateDeepCopy()
        {
            return new Mux34970AModuleDefinition(numberOfChannels);
        }

        /// <summary>
        /// Writes the values of the properties into the given <paramref name="exporter" />.
        /// </summary>
        /// <param name="exporter">Defines the <see cref="IExporter"/> where the elements shall be stored in.</param>
        /// <param name="decider">Defines the <see cref="IExportElementDecider"/> which decides which elements will be exported.</param>
        /// <param name="cancellationToken">Defines a cancellation token.</param>
        /// <exception cref="OperationCanceledException">
        /// Will be thrown if <paramref name="cancellationToken"/> was canceled.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Will be thrown if <paramref name="exporter"/> or <paramref name="decider"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// is given by <paramref name="decider"/>.
        /// </exception>
        internal void WriteToXml(IExporter exporter, IExportElementDecider decider, CancellationToken cancellationToken)
        {
            // The decider is null-checked but not otherwise used in this method.
            ArgumentNullException.ThrowIfNull(decider, nameof(decider));
            ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));

            // Cancellation is checked before anything is written, so a cancelled call leaves the
            // exporter untouched.
            cancellationToken.ThrowIfCancellationRequested();

            // The invariant culture keeps the stored value the same on every machine, whatever the
            // local number format.
            exporter.CreateHardwareKeyValueCaptionEntries(nameof(NumberOfChannels), 
                                                          StringLUT.Mux34970AModuleConfigEditor_NumberOfChannels, 
                                                          NumberOfChannels.ToString(CultureInfo.InvariantCulture), 
                                                          cancellationToken);
        }
    }
}
