// Stand-in for OxyPlot.Wpf's PlotView (OxyPlot.Wpf is not served on NuGet here). It shows the
// PlotModel of the real OxyPlot.Core package plainly: the title, the line series as polylines
// scaled into the control (x and y from the smallest to the largest point of all series), the
// value range at the axes and, if the model's legend is visible, the series titles in their
// colours. Only what the Python UI plugin uses is here: the Model property and the IPlotView
// members through which PlotModel.InvalidatePlot redraws the view. No zoom, pan or tracker.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using OxyPlot.Series;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]
[assembly: XmlnsPrefix("http://oxyplot.org/wpf", "oxy")]

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Shows a <see cref="PlotModel" />: its line series drawn as polylines on a canvas.
    /// </summary>
    public class PlotView : Border, IPlotView
    {
        /// <summary>
        /// The plot model shown by the view.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, OnModelChanged));

        private const double PlotMargin = 40;

        private readonly Canvas canvas = new() { ClipToBounds = true };

        private PlotModel? attachedModel;

        public PlotView()
        {
            Background = Brushes.White;
            Child = canvas;
            SizeChanged += (_, _) => Redraw();
        }

        public PlotModel? Model
        {
            get => (PlotModel?)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public PlotModel? ActualModel => Model;

        Model? IView.ActualModel => Model;

        public IPlotController? ActualController => null;

        IController? IView.ActualController => null;

        public OxyRect ClientArea => new(0, 0, ActualWidth, ActualHeight);

        /// <summary>
        /// Redraws the plot; may be called from any thread (the Python output arrives on a worker thread).
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            if (Dispatcher.CheckAccess())
            {
                Redraw();
            }
            else
            {
                Dispatcher.BeginInvoke(Redraw);
            }
        }

        public void HideTracker()
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void SetClipboardText(string text) => Clipboard.SetText(text);

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (PlotView)d;

            // A PlotModel can be attached to one view only; the previous one is released first.
            if (view.attachedModel is not null)
            {
                ((IPlotModel)view.attachedModel).AttachPlotView(null);
                view.attachedModel = null;
            }

            if (e.NewValue is PlotModel model)
            {
                ((IPlotModel)model).AttachPlotView(view);
                view.attachedModel = model;
            }

            view.Redraw();
        }

        private void Redraw()
        {
            canvas.Children.Clear();

            var model = Model;
            if (model is null || ActualWidth <= 2 * PlotMargin || ActualHeight <= 2 * PlotMargin)
            {
                return;
            }

            if (!string.IsNullOrEmpty(model.Title))
            {
                AddText(model.Title, ActualWidth / 2, 4, Brushes.Black, 14, center: true);
            }

            // Copies of the series and point lists: lines may be added by a worker thread meanwhile.
            var lines = model.Series.ToArray().OfType<LineSeries>()
                .Select((series, index) => (Series: series, Points: series.Points.ToArray(), Brush: ToBrush(series.Color, model, index)))
                .ToList();
            var allPoints = lines.SelectMany(line => line.Points).Where(point => point.IsDefined()).ToList();

            var left = PlotMargin;
            var top = PlotMargin;
            var width = ActualWidth - 2 * PlotMargin;
            var height = ActualHeight - 2 * PlotMargin;

            // The axes: left and bottom edge of the plot area.
            canvas.Children.Add(new Line { X1 = left, Y1 = top, X2 = left, Y2 = top + height, Stroke = Brushes.Black });
            canvas.Children.Add(new Line { X1 = left, Y1 = top + height, X2 = left + width, Y2 = top + height, Stroke = Brushes.Black });

            if (allPoints.Count > 0)
            {
                var minX = allPoints.Min(point => point.X);
                var maxX = allPoints.Max(point => point.X);
                var minY = allPoints.Min(point => point.Y);
                var maxY = allPoints.Max(point => point.Y);
                var rangeX = maxX > minX ? maxX - minX : 1;
                var rangeY = maxY > minY ? maxY - minY : 1;

                foreach (var line in lines)
                {
                    var polyline = new Polyline { Stroke = line.Brush, StrokeThickness = 1.5 };
                    foreach (var point in line.Points.Where(point => point.IsDefined()))
                    {
                        polyline.Points.Add(new Point(left + (point.X - minX) / rangeX * width,
                                                      top + height - (point.Y - minY) / rangeY * height));
                    }

                    canvas.Children.Add(polyline);
                }

                AddText(Format(maxY), 2, top - 8, Brushes.Black, 10);
                AddText(Format(minY), 2, top + height - 8, Brushes.Black, 10);
                AddText(Format(minX), left, top + height + 4, Brushes.Black, 10);
                AddText(Format(maxX), left + width - 20, top + height + 4, Brushes.Black, 10);
            }

            if (model.IsLegendVisible)
            {
                var y = top + 4;
                foreach (var line in lines.Where(line => !string.IsNullOrEmpty(line.Series.Title)))
                {
                    AddText(line.Series.Title, left + width - 150, y, line.Brush, 11);
                    y += 16;
                }
            }
        }

        private static Brush ToBrush(OxyColor color, PlotModel model, int index)
        {
            // Automatic colours are taken from the model's default palette, as OxyPlot does.
            if (color == OxyColors.Automatic || color.IsUndefined())
            {
                color = model.DefaultColors.Count > 0 ? model.DefaultColors[index % model.DefaultColors.Count] : OxyColors.Black;
            }

            var brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            brush.Freeze();
            return brush;
        }

        private static string Format(double value) => value.ToString("G4", CultureInfo.CurrentCulture);

        private void AddText(string text, double x, double y, Brush brush, double fontSize, bool center = false)
        {
            var textBlock = new TextBlock { Text = text, Foreground = brush, FontSize = fontSize };
            if (center)
            {
                textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                x -= textBlock.DesiredSize.Width / 2;
            }

            Canvas.SetLeft(textBlock, x);
            Canvas.SetTop(textBlock, y);
            canvas.Children.Add(textBlock);
        }
    }
}
