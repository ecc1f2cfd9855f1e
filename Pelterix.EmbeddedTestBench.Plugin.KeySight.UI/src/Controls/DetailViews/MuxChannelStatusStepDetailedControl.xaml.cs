using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Controls.DetailViews
{
    /// <summary>
    /// Shows the status of every channel that the <see cref="GetMuxChannelStatusStep"/> read from
    /// the multiplexer, module by module.
    /// </summary>
    public partial class MuxChannelStatusStepDetailedControl : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="DependencyProperty" /> that holds the step whose channel states are shown.
        /// </summary>
        [ResultDetailsValueDependencyProperty]
        public static readonly DependencyProperty DetailsValueDependencyProperty = DependencyProperty.Register(
            nameof(DetailsValue), typeof(GetMuxChannelStatusStep), typeof(MuxChannelStatusStepDetailedControl));

        /// <summary>
        /// Gets or sets the step whose recorded channel states are shown.
        /// </summary>
        public GetMuxChannelStatusStep DetailsValue
        {
            get => (GetMuxChannelStatusStep)GetValue(DetailsValueDependencyProperty);
            set => SetValue(DetailsValueDependencyProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MuxChannelStatusStepDetailedControl"/> class.
        /// </summary>
        public MuxChannelStatusStepDetailedControl()
        {
            InitializeComponent();
        }
    }
}
