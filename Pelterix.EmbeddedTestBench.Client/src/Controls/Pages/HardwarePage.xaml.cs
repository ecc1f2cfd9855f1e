namespace Pelterix.EmbeddedTestBench.Client.Controls.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
    using Pelterix.EmbeddedTestBench.Core.UI.Controls;

    /// <summary>
    /// Benutzeroberfläche für einen Hardwarefilter
    /// </summary>
    public sealed partial class HardwarePage : UserControl, IDisposable
    {
        private readonly IPropertyEditorProvider propertyEditorProvider;
        private readonly IHardwareTypeProvider hardwareTypeProvider;
        private bool disposed;

        /// <summary>
        /// Initialisiert die <see cref="HardwarePage"/>-Klasse
        /// </summary>
        public HardwarePage(
            IHardware hardware, 
            IPropertyEditorProvider propertyEditorProvider,
            IHardwareTypeProvider hardwareTypeProvider)
        {
            // Hardware is set before InitializeComponent so the XAML bindings find it. The
            // property raises no change notification.
            Hardware = hardware ?? throw new ArgumentNullException(nameof(hardware));
            this.propertyEditorProvider = propertyEditorProvider ?? throw new ArgumentNullException(nameof(propertyEditorProvider));
            this.hardwareTypeProvider = hardwareTypeProvider ?? throw new ArgumentNullException(nameof(hardwareTypeProvider));

            InitializeComponent();
            // This event keeps the page reachable from Hardware until Dispose unsubscribes.
            Hardware.PropertyChanged += OnHardwareChanged;
            // This must run after InitializeComponent, because it needs grdProperties, lastRow and
            // exampleMarginRow.
            CreatePropertyControls();
        }

        /// <summary>
        /// Freimachen der von diesem Element verwendeten Ressourcen.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Ruft den Hardware-Filter ab
        /// </summary>
        public IHardware Hardware { get; }
        
        /// <summary>
        /// Ruft alle derzeit einstellbaren Typen ab
        /// </summary>
        public IEnumerable<IHardwareTypeMetadata> SelectableHardwareTypes
            => hardwareTypeProvider.CachedValues;

        /// <summary>
        /// Freimachen der Ressourcen
        /// </summary>
        /// <param name="disposing">Verwalteter Code soll mitfreigegeben werden</param>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Hardware.PropertyChanged -= OnHardwareChanged;
                    // managed-Code freigeben
                }

                disposed = true;
            }
        }
        
        /// <summary>
        /// Behandelt jegliche Änderung an hardwareFilter
        /// (-> PropertyEditors sind evtl. zu ändern)
        /// </summary>
        private void OnHardwareChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a change of hardware type rebuilds the editors. Other property changes leave
            // them as they are.
            if (e.PropertyName == nameof(IHardware.HardwareTypeMetadata))
            {
                CreatePropertyControls();
            }
        }

        /// <summary>
        /// Initialisiert alle Controls dieses Steuerelementes neu
        /// </summary>
        private void CreatePropertyControls()
        {
            // Index der letzten Row holen und prüfen ob gültig
            var lastRowIdx = grdProperties.RowDefinitions.IndexOf(lastRow);
            // Without lastRow the fixed layout is unknown, so nothing is rebuilt.
            if (lastRowIdx < 0)
            {
                return;
            }

            // Alle Steuerelemente unterhalb der letzten Row entfernen
            foreach (var control in grdProperties.Children.Cast<UIElement>().Where(x => Grid.GetRow(x) > lastRowIdx).ToList())
            {
                grdProperties.Children.Remove(control);
            }

            // Alle PropertyRows entfernen (2er-Row-Geschichte wegen auf) 
            var firstControlRow = lastRowIdx + 2;
            // For example, 3 earlier properties left rows 4 to 9, so 10 - 4 = 6 rows are removed.
            var rowCount = grdProperties.RowDefinitions.Count - firstControlRow;
            if (rowCount > 0)
            {
                grdProperties.RowDefinitions.RemoveRange(firstControlRow, rowCount);
            }

            // Without a hardware type only the fixed rows remain.
            if (Hardware.HardwareTypeMetadata == null)
            {
                return;
            }

            var currentRow = firstControlRow;
            foreach (var prop in Hardware.HardwareTypeMetadata.HardwareProperties.ToList())
            {
                var labelRow = new RowDefinition() { Height = GridLength.Auto };
                // Label and editor share the Auto row. This second row only adds spacing with the
                // height of exampleMarginRow.
                var editorRow = new RowDefinition() { Height = exampleMarginRow.Height };

                var label = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, 5, 5, 0),
                    Content = prop.DisplayName,
                };

                Grid.SetRow(label, currentRow);
                Grid.SetColumn(label, 0);

                var editor = propertyEditorProvider.GetFromCache(prop.EditorGuid);
                FrameworkElement propControl;
                // A deferred value takes precedence over any registered editor. Without an editor
                // a NullControl fills the cell.
                if (prop.HasDeferredValue)
                {
                    propControl = new DeferredControl();
                }
                else if (editor != null)
                {
                    propControl = editor.CreatePropertyEditorWithBinding(Hardware.HardwareTypeObject, prop.Name);
                    // The resource must be a Style. A missing key yields a null style.
                    propControl.Style = (Style)Application.Current.Resources["validationTemplateStyle"];
                }
                else
                {
                    propControl = new NullControl();
                }

                Grid.SetRow(propControl, currentRow);
                Grid.SetColumn(propControl, 1);

                grdProperties.RowDefinitions.Add(labelRow);
                grdProperties.RowDefinitions.Add(editorRow);

                grdProperties.Children.Add(label);
                grdProperties.Children.Add(propControl);

                // Each property uses two rows, so the first property gets rows 4 and 5 and the
                // second gets 6 and 7.
                currentRow += 2; // weil wir 2mal rows inserted pro property (label+editor) 
            }

            // Says that we need GC at that very moment
            GC.Collect();
        }
    }
}
