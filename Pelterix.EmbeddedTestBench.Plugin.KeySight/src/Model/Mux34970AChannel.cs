using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Enums;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model
{
    /// <summary>
    /// Stores the information for a single multiplexer channel.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class Mux34970AChannel : ModelBase, IDeepCopyable<Mux34970AChannel>
    {
        private string name;
        private ChannelStatus status;

        /// <summary>
        /// Gets or sets the  name of the channel.
        /// </summary>
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // A null name is rejected on set as well as in the constructor, so Name is never
                // null and the export cell text is always defined.
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                SetProperty(ref name, value);
            }
        }

        /// <summary>
        /// Gets or sets the status (<see cref="Mux34970AChannel.Status"/>) of the channel.
        /// </summary>
        [DataMember]
        public ChannelStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                SetProperty(ref status, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mux34970AChannel"/> class.
        /// </summary>
        /// <param name="name">
        /// The name which identifies the channel.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Is thrown when <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public Mux34970AChannel(string name) : this(name, ChannelStatus.Unknown)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mux34970AChannel"/> class.
        /// </summary>
        /// <param name="name">
        /// The name which identifies the channel.
        /// </param>
        /// <param name="status">
        /// The initial value of the <see cref="Status"/> property.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Is thrown when <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public Mux34970AChannel(string name, ChannelStatus status)
        {
            // The name is assigned to the field directly, so constructing a channel raises no
            // property change and does not mark it dirty.
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.status = status;
        }

        /// <summary>
        /// <see cref="IDeepCopyable{TSelf}.CreateDeepCopy" /> member.
        /// </summary>
        public Mux34970AChannel CreateDeepCopy()
        {
            // A copy keeps the name and status but starts as a new model object, so the dirty
            // state is not carried over.
            return new Mux34970AChannel(Name, Status);
        }

        /// <summary>
        /// Defines the content of properties of the <see cref="Mux34970AChannel"/> object that will become part of an export.
        /// </summary>
        /// <param name="rowIndex">Defines the index of the row where to place the values <see cref="Status"/> and <see cref="Name"/>.</param>
        /// <returns>Returns a list of tables cells that shall become part of the export.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If <paramref name="rowIndex"/> is less than zero <see cref="ArgumentOutOfRangeException"/> will be thrown.
        /// </exception>
        public IEnumerable<ITableCell> GetTableCellsForProperties(int rowIndex)
        {
            // Row 0 is a legal index; the module export places channels from row 1 because it
            // writes the header into row 0.
            if (rowIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(rowIndex), rowIndex, ExceptionMessages.MuxTableCellRowIndexLessThanZero);
            }

            // Column 0 holds the channel name and column 1 holds the status, matching the header
            // cells the module writes.
            yield return new DefaultTableCell(rowIndex, 0, name);

            yield return new DefaultTableCell(rowIndex,
                                              1,
                                              Enum.GetName(typeof(ChannelStatus), status)!);
        }
    }
}
