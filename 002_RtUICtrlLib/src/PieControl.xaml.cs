/*
 * Draws a pie chart on pieCanvas from a collection of PieSegment. It redraws from scratch only
 * when Data is replaced or the control is resized, so a change inside the collection is not drawn
 * until one of those happens. Slices start at the top and go clockwise, each taking its Value
 * share of the total of 360 degrees, in collection order.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RtUICtrlLib
{
    /// <summary>
    /// Pie chart: one slice per segment, sized by Value over GetTotal(), filled with its Color.
    /// </summary>
    public partial class PieControl : UserControl
    {
        private ObservableCollection<PieSegment> _data;

        public PieControl()
        {
            InitializeComponent();
        }

        public ObservableCollection<PieSegment> Data
        {
            get { return _data; }
            set { _data = value; DrawPie(); }
        }

        private void PieControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawPie();
        }

        private void DrawPie()
        {
            pieCanvas.Children.Clear();
            // The radius fits the smaller side. The canvas is cleared before the early return, so
            // when there is no data, no layout size yet, or a total of zero or less, the canvas is
            // left blank.
            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            if (_data == null || radius <= 0 || _data.GetTotal() <= 0)
                return;

            Point center = new Point(ActualWidth / 2, ActualHeight / 2);
            double total = _data.GetTotal();
            double startAngle = 0;
            foreach (PieSegment segment in _data)
            {
                // For example, values 1, 1 and 2 give a total of 4 and sweeps of 90, 90 and 180
                // degrees.
                double sweep = segment.Value / total * 360;
                // A slice with zero or negative value is skipped and does not move startAngle.
                if (sweep <= 0)
                    continue;
                Geometry geometry;
                // A segment holding the whole total becomes a full ellipse, since an arc whose
                // start and end points coincide would draw nothing.
                if (sweep >= 360)
                {
                    geometry = new EllipseGeometry(center, radius, radius);
                }
                else
                {
                    PathFigure figure = new PathFigure { StartPoint = center, IsClosed = true };
                    figure.Segments.Add(new LineSegment(PointOnCircle(center, radius, startAngle), true));
                    // The large-arc flag is set above 180 degrees so that the arc takes the long
                    // way round.
                    figure.Segments.Add(new ArcSegment(PointOnCircle(center, radius, startAngle + sweep), new Size(radius, radius),
                                                       0, sweep > 180, SweepDirection.Clockwise, true));
                    geometry = new PathGeometry(new[] { figure });
                }
                pieCanvas.Children.Add(new Path { Data = geometry, Fill = new SolidColorBrush(segment.Color), ToolTip = segment.Name });
                startAngle += sweep;
            }
        }

        private static Point PointOnCircle(Point center, double radius, double angle)
        {
            // Subtracting 90 moves angle 0 to the top. Screen y grows downward, so growing angles
            // go clockwise: angle 0 gives the top point and angle 90 gives (center.X + radius,
            // center.Y).
            double radian = (angle - 90) * Math.PI / 180;
            return new Point(center.X + radius * Math.Cos(radian), center.Y + radius * Math.Sin(radian));
        }
    }
}
