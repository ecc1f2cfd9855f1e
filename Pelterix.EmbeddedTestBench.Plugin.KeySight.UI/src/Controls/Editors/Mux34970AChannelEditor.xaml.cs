using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Enums;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Model;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Controls.Editors
{
    /// <summary>
    /// Editor for the modules of a multiplexer step: one status choice per channel, plus buttons
    /// that open or close every channel at once.
    /// </summary>
    [PropertyEditor("{2467EA2F-1267-4A6B-97EB-8902B35303EC}")]
    public sealed partial class Mux34970AChannelEditor : UserControl
    {
        /// <summary>
        /// The module list itself is kept; the editor changes the status of its channels in place.
        /// </summary>
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(ObservableCollection<Mux34970AModule>),
            typeof(Mux34970AChannelEditor),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets the states a channel can be given; Unknown leaves the channel as it is.
        /// </summary>
        public static IReadOnlyList<ChannelStatus> ChannelStatusValues { get; } = Enum.GetValues<ChannelStatus>();

        public ObservableCollection<Mux34970AModule> EditValue
        {
            get { return (ObservableCollection<Mux34970AModule>)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public Mux34970AChannelEditor()
        {
            InitializeComponent();
        }

        private void SetAllChannels(ChannelStatus status)
        {
            if (EditValue is null)
            {
                return;
            }

            foreach (var module in EditValue)
            {
                foreach (var channel in module.Channels)
                {
                    channel.Status = status;
                }
            }
        }

        private void OpenAll_Click(object sender, RoutedEventArgs e) => SetAllChannels(ChannelStatus.Opened);

        private void CloseAll_Click(object sender, RoutedEventArgs e) => SetAllChannels(ChannelStatus.Closed);
    }
}
