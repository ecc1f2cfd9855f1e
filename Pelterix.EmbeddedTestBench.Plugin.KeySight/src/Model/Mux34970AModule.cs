using System.Collections.ObjectModel;
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model
{
    /// <summary>
    /// Defines a single multiplexer module with <see cref="Channels"/>.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class Mux34970AModule : ModelBase, IDeepCopyable<Mux34970AModule>
    {
        /// <summary>
        /// Gets a list of <see cref="Mux34970AChannel"/> objects. 
        /// </summary>
        [DataMember]
        public ObservableCollection<Mux34970AChannel> Channels { get; private set; }

        /// <summary>
        /// <see cref="ModelBase.IsDirty" /> member.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // A module is dirty when any channel is dirty, even if the module's own state is
                // clean.
                return Channels.Any(x => x.IsDirty) || base.IsDirty;
            }
        }

        /// <summary>
        /// <see cref="ModelBase.RemoveDirtyStateFromChildElements" /> member.
        /// </summary>
        protected override void RemoveDirtyStateFromChildElements()
        {
            foreach (var channel in Channels)
            {
                channel.RemoveDirtyState();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mux34970AModule"/> class.
        /// </summary>
        public Mux34970AModule()
        {
            Channels = new ObservableCollection<Mux34970AChannel>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mux34970AModule"/> class.
        /// </summary>
        /// <param name="mux34970AChannelsEnumerable">
        /// An enumerable object containing instances of <see cref="Mux34970AChannel"/>.
        /// </param>
        /// /// <exception cref="ArgumentNullException">
        /// Is thrown when <paramref name="mux34970AChannelsEnumerable"/> is <see langword="null"/>.
        /// </exception>
        public Mux34970AModule(IEnumerable<Mux34970AChannel> mux34970AChannelsEnumerable)
        {
            if (mux34970AChannelsEnumerable is null)
            {
                throw new ArgumentNullException(nameof(mux34970AChannelsEnumerable));
            }

            // Channels are deep-copied, so the new module never shares channel objects with the
            // source enumerable.
            Channels = new ObservableCollection<Mux34970AChannel>(mux34970AChannelsEnumerable.Select(channel => channel.CreateDeepCopy()));
        }

        /// <summary>
        /// <see cref="IDeepCopyable{TSelf}.CreateDeepCopy" /> member.
        /// </summary>
        public Mux34970AModule CreateDeepCopy()
        {
            // Passing Channels through the copying constructor gives the copy its own channel
            // instances.
            return new Mux34970AModule(Channels);
        }

        /// <summary>
        /// Defines the content of properties that will become part of an export.
        /// </summary>
        /// <returns>Returns a list of tables cells that shall become part of the export.</returns>
        public IEnumerable<ITableCell> GetTableCellsForModule()
        {
            yield return new DefaultTableCell(0, 0, StringLUT.ExportTableHeaderChannel);
            yield return new DefaultTableCell(0, 1, StringLUT.ExportTableHeaderStatus);

            // Channel i goes to row i + 1 because row 0 holds the header; with no channels only
            // the header row is produced.
            for (int i = 0; i < Channels.Count; i++)
            {
                foreach (var tableCell in Channels[i].GetTableCellsForProperties(i + 1))
                {
                    yield return tableCell;
                }
            }
        }
    }
}
