using System.Collections.ObjectModel;
using System.Collections.Specialized;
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
    /// Defines the <see cref="Mux34970AModule"/> instances that shall be created.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class Mux34970AModuleConfig : ModelBase, IDeepCopyable<Mux34970AModuleConfig>
    {
        /// <summary>
        /// <see cref="ModelBase.IsDirty" /> member.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return Modules.Any(x => x.IsDirty) || base.IsDirty;
            }
        }

        /// <summary>
        /// Gets a list of <see cref="Mux34970AModuleDefinition"/> describing a single module.
        /// </summary>
        [DataMember]
        public ObservableCollection<Mux34970AModuleDefinition> Modules { get; private set; }
            = new ObservableCollection<Mux34970AModuleDefinition>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Mux34970AModuleConfig"/> class.
        /// </summary>
        public Mux34970AModuleConfig()
        {
            // The handler marks the config dirty whenever a module definition is added, removed or
            // moved in the list.
            this.Modules.CollectionChanged += Modules_CollectionChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mux34970AModuleConfig"/> class.
        /// </summary>
        /// <param name="collection">
        /// An <see cref="IEnumerable&lt;Mux34970AModuleDefinition&gt;"/> instance containing all modules that shall be used.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Will be thrown when <paramref name="collection"/> is <see langword="null"/>.
        /// </exception>
        public Mux34970AModuleConfig(IEnumerable<Mux34970AModuleDefinition> collection)
        {
            if (collection is null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // Definitions are deep-copied, so editing this config never changes the definitions
            // passed in.
            Modules = new ObservableCollection<Mux34970AModuleDefinition>(collection.Select(definition => definition.CreateDeepCopy()));
            // The handler is attached after the collection is filled, so the initial copies do not
            // mark the config dirty.
            Modules.CollectionChanged += Modules_CollectionChanged;
        }

        private void Modules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetDirty();
        }

        /// <summary>
        /// <see cref="ModelBase.RemoveDirtyStateFromChildElements" /> member.
        /// </summary>
        protected override void RemoveDirtyStateFromChildElements()
        {
            foreach (var module in Modules)
            {
                module.RemoveDirtyState();
            }
        }

        /// <summary>
        /// Creates instances of new <see cref="Mux34970AModule"/>.
        /// </summary>
        /// <returns>Returns a new <see cref="Mux34970AModule"/> instance.</returns>
        public IEnumerable<Mux34970AModule> CreateNewModules()
        {
            // The module index is the position in the list, so reordering definitions changes the
            // channel names of every module created after it.
            return Enumerable.Range(0, Modules.Count).Select(moduleIndex => Modules[moduleIndex].CreateModule(moduleIndex));
        }

        /// <summary>
        /// Defines the content of properties that will become part of an export.
        /// </summary>
        /// <returns>Returns a list of tables cells that shall become part of the export.</returns>
        public IEnumerable<ITableCell> GetTableCellsForModule()
        {
            yield return new DefaultTableCell(0, 0, StringLUT.Mux34970AModuleConfigEditor_Modules);
            yield return new DefaultTableCell(0, 1, StringLUT.Mux34970AModuleConfigEditor_NumberOfChannels);

            for (int moduleIndex = 0; moduleIndex < Modules.Count; moduleIndex++)
            {
                // Row 0 holds the header, so module k is written to row k + 1 and the format gets
                // a 1-based module number.
                var rowIndex = moduleIndex + 1;
                var currentModuleDefinition = Modules[moduleIndex];

                // Only one argument is supplied, so the format string used here must not reference
                // placeholders beyond {0}.
                string content = string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportHeadlineModuleFormat, rowIndex);

                yield return new DefaultTableCell(rowIndex, 0, content);
                // The definition writes column 1 with its channel count, next to the module label
                // in column 0.
                yield return currentModuleDefinition.CreateCell(rowIndex);
            }
        }
        
        /// <summary>
        /// <see cref="IDeepCopyable{TSelf}.CreateDeepCopy" /> member.
        /// </summary>
        public Mux34970AModuleConfig CreateDeepCopy()
        {
            return new Mux34970AModuleConfig(Modules);
        }
    }
}
