// Stand-in for Blend's Microsoft.Expression.Shapes.Arc: a ring segment from StartAngle to EndAngle (degrees, clockwise from 12 o'clock), ArcThickness pixels wide, fitted to the shape's size.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Expression.Shapes
{
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(nameof(StartAngle), typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(nameof(EndAngle), typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90d, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// Always pixels here; Blend's Arc also has ArcThicknessUnit, which can give the thickness
        /// in percent instead.
        /// </summary>
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(nameof(ArcThickness), typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle { get => (double)GetValue(StartAngleProperty); set => SetValue(StartAngleProperty, value); }
        public double EndAngle { get => (double)GetValue(EndAngleProperty); set => SetValue(EndAngleProperty, value); }
        public double ArcThickness { get => (double)GetValue(ArcThicknessProperty); set => SetValue(ArcThicknessProperty, value); }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // The ring is a circle sized to the shorter side, while Blend's Arc fits an
                // ellipse to the whole box.
                double outer = Math.Min(ActualWidth, ActualHeight) / 2;
                double inner = Math.Max(outer - ArcThickness, 0);
                // A sweep of 360 or more becomes 359.999 and leaves a hairline gap where Blend's
                // Arc draws a closed ring.
                double sweep = Math.Min(Math.Abs(EndAngle - StartAngle), 359.999);
                if (outer <= 0 || sweep <= 0)
                {
                    return Geometry.Empty;
                }
                Point center = new Point(ActualWidth / 2, ActualHeight / 2);
                double end = StartAngle + (EndAngle >= StartAngle ? sweep : -sweep);
                bool large = sweep > 180;
                SweepDirection forward = EndAngle >= StartAngle ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                SweepDirection back = forward == SweepDirection.Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(PointAt(center, outer, StartAngle), true, true);
                    context.ArcTo(PointAt(center, outer, end), new Size(outer, outer), 0, large, forward, true, false);
                    context.LineTo(PointAt(center, inner, end), true, false);
                    context.ArcTo(PointAt(center, inner, StartAngle), new Size(inner, inner), 0, large, back, true, false);
                }
                geometry.Freeze();
                return geometry;
            }
        }

        private static Point PointAt(Point center, double radius, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(radians), center.Y - radius * Math.Cos(radians));
        }
    }
}
