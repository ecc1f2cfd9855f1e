/*
 * Edits a Bitmap through a dependency property: a button opens a Windows Forms file dialog, and
 * the chosen file is read into memory and turned into the new SelectedImage. A second button
 * clears the image. Clearing and disposal both release the current bitmap, except for the 10×10
 * default bitmap held in the property metadata. Load errors from a bad path, missing access or
 * unreadable image data are shown in a message box, and the old value is kept.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;

using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für ImageSelectionControl.xaml
    /// </summary>
    [PropertyEditor("{ffb7326f-d4a0-4a6f-aedb-ad17c58b09ee}")]
    public sealed partial class ImageSelectionControl : UserControl, IDisposable
    {
        #region Fields

        private bool disposedValue;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The default bitmap is created once in the metadata, so every instance shares it until it
        /// is given its own image. That is why both release paths compare against it by reference
        /// before disposing.
        /// </summary>
        [PropertyEditorEditValueDependencyPropertyAttribute]
        public static readonly DependencyProperty ImageSelectionValueDependencyProperty = DependencyProperty.Register(
            nameof(SelectedImage),
            typeof(Bitmap),
            typeof(ImageSelectionControl),
            new PropertyMetadata(new Bitmap(10, 10)));

        public Bitmap SelectedImage
        {
            get { return (Bitmap)GetValue(ImageSelectionValueDependencyProperty); }
            set { SetValue(ImageSelectionValueDependencyProperty, value); }
        }

        #endregion Properties

        #region Constructors

        public ImageSelectionControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Disposing the shared default would break every other control still showing it,
                // so only images loaded by this control are disposed.
                if (disposing && !ReferenceEquals(SelectedImage, ImageSelectionValueDependencyProperty.DefaultMetadata.DefaultValue))
                {
                    SelectedImage?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Ändere diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" ein.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        private static Bitmap LoadBitmapFromFile(string filePath)
        {
            // The whole file is copied into memory and the file stream is closed right away, so
            // the file is not left locked. The memory stream must stay open, because a GDI+ Bitmap
            // reads from its source stream for as long as it lives.
            MemoryStream processedFileStream = new();

            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                fs.CopyTo(processedFileStream);
            }

            // CopyTo leaves the position at the end. Without this rewind, the Bitmap constructor
            // would see no data and throw ArgumentException.
            processedFileStream.Position = 0;

            return new Bitmap(processedFileStream);
        }

        private void SelectNewImageButtonClicked(object sender, RoutedEventArgs e)
        {
            using OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = EditorText.ImageSelectionFilter;

            var dr = ofd.ShowDialog();

            // Only Cancel stops here. Any other result goes on to load ofd.FileName.
            if (dr == DialogResult.Cancel)
            {
                return;
            }

            // The Bitmap constructor throws ArgumentException for data that is not a valid image.
            // The FileStream throws IOException or UnauthorizedAccessException. In each of these
            // cases SelectedImage is left unchanged.
            try
            {
                SelectedImage = LoadBitmapFromFile(ofd.FileName);
            }
            catch (Exception ex) when (ex is ArgumentException or IOException or UnauthorizedAccessException)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ClearImageButtonClicked(object sender, RoutedEventArgs e)
        {
            if (SelectedImage != null)
            {
                // The same reference check as in Dispose keeps the shared default bitmap alive.
                if (!ReferenceEquals(SelectedImage, ImageSelectionValueDependencyProperty.DefaultMetadata.DefaultValue))
                {
                    SelectedImage.Dispose();
                }
                SelectedImage = null;
            }
        }

        #endregion Methods
    }
}
