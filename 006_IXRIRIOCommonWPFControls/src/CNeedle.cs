/*
 * Draws a round gauge dial with evenly spaced large and small ticks, plus a needle that is either
 * a line or a rotated image and points at an angle derived from a value. Every setting is a
 * dependency property flagged to re-render, and those that change the outer extent also trigger a
 * new measure pass. MeasureOverride sizes the control from the outer radius, the stroke and the
 * largest shrink factor. OnRender then draws the dial, hub, ticks and needle in that order, so
 * later items paint over earlier ones. All positions go through getPointAtRadius, and the needle
 * angle comes from currentAngle, which maps the value linearly from the min-max range onto the
 * start-end angles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// CNeedle represents a needle with a numerical scale. It is sensitive
    /// to size change specfied by the user.
    /// </summary>
    public class CNeedle : FrameworkElement
    {
        /// <summary>
        /// Implementation of the Center X property.
        /// </summary>
        public double centerX
        {
            get { return (double)GetValue(centerXProperty); }
            set { SetValue(centerXProperty, value); }
        }

        /// <summary>
        /// Horizontal offset of the dial center from the middle of the control; OnRender,
        /// drawCirclePart and getPointAtRadius all add it to half of ActualWidth.
        /// </summary>
        public static DependencyProperty centerXProperty = DependencyProperty.Register(
            "centerX",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the Center Y property.
        /// </summary>
        public double centerY
        {
            get { return (double)GetValue(centerYProperty); }
            set { SetValue(centerYProperty, value); }
        }

        /// <summary>
        /// Vertical offset of the dial center from the middle of the control, added to half of
        /// ActualHeight; positive values move the center down.
        /// </summary>
        public static DependencyProperty centerYProperty = DependencyProperty.Register(
            "centerY",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the inner Radius property.
        /// </summary>
        public double innerRadius
        {
            get { return (double)GetValue(innerRadiusProperty); }
            set { SetValue(innerRadiusProperty, value); }
        }

        /// <summary>
        /// Radius of the filled hub and the distance from the center where the needle starts; it
        /// only affects rendering because MeasureOverride never reads it.
        /// </summary>
        public static DependencyProperty innerRadiusProperty = DependencyProperty.Register(
            "innerRadius",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the outer Radius property.
        /// </summary>
        public double outerRadius
        {
            get { return (double)GetValue(outerRadiusProperty); }
            set { SetValue(outerRadiusProperty, value); }
        }

        /// <summary>
        /// Radius of the dial and the reference length for ticks and needle; flagged AffectsMeasure
        /// because MeasureOverride derives the desired size from it.
        /// </summary>
        public static DependencyProperty outerRadiusProperty = DependencyProperty.Register(
            "outerRadius",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the needle shrink factor property.
        /// </summary>
        public double needleShrinkFactor
        {
            get { return (double)GetValue(needleShrinkFactorProperty); }
            set { SetValue(needleShrinkFactorProperty, value); }
        }

        /// <summary>
        /// Needle length as a fraction of outerRadius; values above 1.0 make the needle reach past
        /// the dial, and MeasureOverride grows the desired size to fit.
        /// </summary>
        public static DependencyProperty needleShrinkFactorProperty = DependencyProperty.Register(
            "needleShrinkFactor",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            1.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Implementation of the start angle property.
        /// </summary>
        public double startAngle
        {
            get { return (double)GetValue(startAngleProperty); }
            set { SetValue(startAngleProperty, value); }
        }

        /// <summary>
        /// Angle in degrees where the scale starts and minValue sits, measured from straight up and
        /// increasing clockwise, as getPointAtRadius computes it; with the default -180 and an
        /// endAngle of 180 the dial spans a full turn and is drawn as a complete circle.
        /// </summary>
        public static DependencyProperty startAngleProperty = DependencyProperty.Register(
            "startAngle",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            -180.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the end angle property.
        /// </summary>
        public double endAngle
        {
            get { return (double)GetValue(endAngleProperty); }
            set { SetValue(endAngleProperty, value); }
        }

        /// <summary>
        /// Angle in degrees where the scale ends and maxValue sits; drawCirclePart compares
        /// endAngle minus startAngle against 360 and 180 to choose a full circle or a large or
        /// small arc.
        /// </summary>
        public static DependencyProperty endAngleProperty = DependencyProperty.Register(
            "endAngle",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            180.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the minimum value property.
        /// </summary>
        public double minValue
        {
            get { return (double)GetValue(minValueProperty); }
            set { SetValue(minValueProperty, value); }
        }

        /// <summary>
        /// Value that currentAngle maps onto startAngle; it may be larger than maxValue, because
        /// the clamp orders the two bounds first.
        /// </summary>
        public static DependencyProperty minValueProperty = DependencyProperty.Register(
            "minValue",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the maximum value property.
        /// </summary>
        public double maxValue
        {
            get { return (double)GetValue(maxValueProperty); }
            set { SetValue(maxValueProperty, value); }
        }

        /// <summary>
        /// Value that currentAngle maps onto endAngle.
        /// </summary>
        public static DependencyProperty maxValueProperty = DependencyProperty.Register(
            "maxValue",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            100.0,
            FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// Implementation of the current value property.
        /// </summary>
        public double currentValue
        {
            get { return (double)GetValue(currentValueProperty); }
            set { SetValue(currentValueProperty, value); }
        }

        /// <summary>
        /// Value the needle points to; currentAngle converts it to degrees, clamping it first when
        /// limitCurrentValueOnMinMax is true.
        /// </summary>
        public static DependencyProperty currentValueProperty = DependencyProperty.Register(
            "currentValue",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the Image property.
        /// </summary>
        public ImageSource imageSource
        {
            get { return (ImageSource)GetValue(imageSourceProperty); }
            set { SetValue(imageSourceProperty, value); }
        }

        /// <summary>
        /// When set, the needle is drawn as this image rotated about the hub instead of as a line,
        /// and needleStroke and needleStrokeThickness are not used.
        /// </summary>
        public static DependencyProperty imageSourceProperty = DependencyProperty.Register(
            "imageSource",
            typeof(ImageSource),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            null,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the image center X property.
        /// </summary>
        public double imageCenterX
        {
            get { return (double)GetValue(imageCenterXProperty); }
            set { SetValue(imageCenterXProperty, value); }
        }

        /// <summary>
        /// X coordinate, in the image's own units, of the image point that is placed on the pivot
        /// at innerRadius; it is scaled by the same factor as the image.
        /// </summary>
        public static DependencyProperty imageCenterXProperty = DependencyProperty.Register(
            "imageCenterX",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of the image center Y property.
        /// </summary>
        public double imageCenterY
        {
            get { return (double)GetValue(imageCenterYProperty); }
            set { SetValue(imageCenterYProperty, value); }
        }

        /// <summary>
        /// Y coordinate of the image point placed on the pivot; OnRender also treats it as the
        /// image length from the top edge to the pivot and scales the image so that this length
        /// equals the needle length.
        /// </summary>
        public static DependencyProperty imageCenterYProperty = DependencyProperty.Register(
            "imageCenterY",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of Stroke for Needle.
        /// </summary>
        public Brush needleStroke
        {
            get { return (Brush)GetValue(needleStrokeProperty); }
            set { SetValue(needleStrokeProperty, value); }
        }

        /// <summary>
        /// Brush for the line needle, used only when imageSource is null.
        /// </summary>
        public static DependencyProperty needleStrokeProperty = DependencyProperty.Register(
            "needleStroke",
            typeof(Brush),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            Brushes.Black,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of StrokeThickness for Needle.
        /// </summary>
        public double needleStrokeThickness
        {
            get { return (double)GetValue(needleStrokeThicknessProperty); }
            set { SetValue(needleStrokeThicknessProperty, value); }
        }

        public static DependencyProperty needleStrokeThicknessProperty = DependencyProperty.Register(
            "needleStrokeThickness",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            1.0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of Stroke for radius pieces.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Brush of the single pen that draws the dial outline and every large and small tick.
        /// </summary>
        public static DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke",
            typeof(Brush),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            Brushes.Black,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of Stroke Thickness for radius pieces.
        /// </summary>
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Thickness of that shared pen; MeasureOverride adds half of it to the radius so the
        /// outline is not cut off, hence AffectsMeasure.
        /// </summary>
        public static DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            1.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of innerRadiusBrush
        /// </summary>
        public Brush innerRadiusBrush
        {
            get { return (Brush)GetValue(innerRadiusBrushProperty); }
            set { SetValue(innerRadiusBrushProperty, value); }
        }

        /// <summary>
        /// Fill of the hub circle; while it is null, the default, no hub is drawn.
        /// </summary>
        public static DependencyProperty innerRadiusBrushProperty = DependencyProperty.Register(
            "innerRadiusBrush",
            typeof(Brush),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            null,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of outerRadiusBrush
        /// </summary>
        public Brush outerRadiusBrush
        {
            get { return (Brush)GetValue(outerRadiusBrushProperty); }
            set { SetValue(outerRadiusBrushProperty, value); }
        }

        /// <summary>
        /// Fill of the dial circle or pie; the dial is still drawn when this is null as long as
        /// Stroke is set.
        /// </summary>
        public static DependencyProperty outerRadiusBrushProperty = DependencyProperty.Register(
            "outerRadiusBrush",
            typeof(Brush),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            null,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of large scale count property.
        /// </summary>
        public int largeScaleCount
        {
            get { return (int)GetValue(largeScaleCountProperty); }
            set { SetValue(largeScaleCountProperty, value); }
        }

        /// <summary>
        /// Number of large ticks, counting both ends of the scale; the default 0 and the value 1
        /// draw no ticks, because OnRender needs at least two to divide the span.
        /// </summary>
        public static DependencyProperty largeScaleCountProperty = DependencyProperty.Register(
            "largeScaleCount",
            typeof(int),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of large scale shrink factor property.
        /// </summary>
        public double largeScaleShrinkFactor
        {
            get { return (double)GetValue(largeScaleShrinkFactorProperty); }
            set { SetValue(largeScaleShrinkFactorProperty, value); }
        }

        /// <summary>
        /// Inner end of each large tick as a fraction of outerRadius; values below 1.0 point ticks
        /// inward, while values above 1.0 point them outward and enlarge the measured size.
        /// </summary>
        public static DependencyProperty largeScaleShrinkFactorProperty = DependencyProperty.Register(
            "largeScaleShrinkFactor",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.8,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of smallScaleInnerCount
        /// </summary>
        public int smallScaleInnerCount
        {
            get { return (int)GetValue(smallScaleInnerCountProperty); }
            set { SetValue(smallScaleInnerCountProperty, value); }
        }

        /// <summary>
        /// Number of small ticks drawn between each pair of neighbouring large ticks; 0 draws none.
        /// </summary>
        public static DependencyProperty smallScaleInnerCountProperty = DependencyProperty.Register(
            "smallScaleInnerCount",
            typeof(int),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            1,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation of small scale shrink factor property.
        /// </summary>
        public double smallScaleShrinkFactor
        {
            get { return (double)GetValue(smallScaleShrinkFactorProperty); }
            set { SetValue(smallScaleShrinkFactorProperty, value); }
        }

        /// <summary>
        /// Inner end of each small tick as a fraction of outerRadius, used the same way as
        /// largeScaleShrinkFactor.
        /// </summary>
        public static DependencyProperty smallScaleShrinkFactorProperty = DependencyProperty.Register(
            "smallScaleShrinkFactor",
            typeof(double),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            0.9,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Implementation for limiting the needle's current value to within min-max range.
        /// </summary>
        public bool limitCurrentValueOnMinMax
        {
            get { return (bool)GetValue(limitCurrentValueOnMinMaxProperty); }
            set { SetValue(limitCurrentValueOnMinMaxProperty, value); }
        }

        /// <summary>
        /// When true, currentAngle clamps the value into the min-max range so the needle stops at
        /// the scale ends; when false, values outside the range point past the ends.
        /// </summary>
        public static DependencyProperty limitCurrentValueOnMinMaxProperty = DependencyProperty.Register(
            "limitCurrentValueOnMinMax",
            typeof(bool),
            typeof(CNeedle),
            new FrameworkPropertyMetadata(
            true,
            FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Desired size is a square of twice the outer extent, clamped to the available size.
        /// Example: outerRadius 100, StrokeThickness 2 and a largest shrink factor of 1.2 give 100
        /// + 1 + 0.2 * 100 = 121, so the request is 242 by 242; with all factors at or below 1.0,
        /// only the radius plus half the stroke counts.
        /// </summary>
        protected override Size MeasureOverride(Size a_availableSize)
        {
            double dRadiusExpected = outerRadius + StrokeThickness / 2;
            double dShrinkFactor = Math.Max(largeScaleShrinkFactor, smallScaleShrinkFactor);
            dShrinkFactor = Math.Max(dShrinkFactor, needleShrinkFactor);
            // Only factors above 1.0 reach beyond the outer radius; smaller factors draw inside
            // the dial and add nothing.
            if (dShrinkFactor > 1.0)
            {
                dRadiusExpected += (dShrinkFactor - 1.0) * outerRadius;
            }

            Size desideredSize = new Size(dRadiusExpected * 2, dRadiusExpected * 2);
            // Clamping keeps the request within what the parent offers; an infinite available size
            // leaves the computed value unchanged.
            if (desideredSize.Width > a_availableSize.Width)
                desideredSize.Width = a_availableSize.Width;

            if (desideredSize.Height > a_availableSize.Height)
                desideredSize.Height = a_availableSize.Height;

            return desideredSize;
        }

        /// <summary>
        /// Drawing happens inside a clip to the control's bounds, pushed first and popped in the
        /// finally block, so the push and pop stay paired even when drawing throws.
        /// </summary>
        protected override void OnRender(DrawingContext a_drawingContext)
        {
            a_drawingContext.PushClip(new RectangleGeometry(new Rect(0 ,0 ,ActualWidth , ActualHeight)));

            try
            {
                // Center of the dial: the middle of the rendered area shifted by centerX and
                // centerY, the same formula getPointAtRadius and drawCirclePart use.
                Point centerPos = new Point(ActualWidth / 2 + centerX, ActualHeight / 2 + centerY);
                Pen radiusBorder = new Pen(Stroke, StrokeThickness);
                // One frozen pen serves the outline and all ticks.
                radiusBorder.Freeze();

                // draw circle and pie
                if (outerRadiusBrush != null || Stroke != null)
                {
                    // Drawn first so the hub, ticks and needle paint over it.
                    drawCirclePart(a_drawingContext, outerRadius, outerRadiusBrush, radiusBorder);
                }

                // draw inner radius
                if (innerRadiusBrush != null && innerRadius > 0.0)
                {
                    // The hub gets only a fill and no outline pen.
                    a_drawingContext.DrawEllipse(innerRadiusBrush, null, centerPos, innerRadius, innerRadius);
                }

                // draw scale based on input
                if (largeScaleCount > 1)
                {
                    // Angle between neighbouring large ticks. Example: startAngle -180, endAngle
                    // 180 and five large ticks give 360 / 4 = 90 degrees, placing ticks at -180,
                    // -90, 0, 90 and 180.
                    double dDeltaAngle = (endAngle - startAngle) / (largeScaleCount - 1);

                    // dToBeDrawnAngle advances through every tick in order, large and small alike,
                    // so each branch below must leave it exactly on the next large tick.
                    double dToBeDrawnAngle = startAngle;
                    for (int i = 0; i < largeScaleCount; ++i)
                    {
                        // draw large scale
                        a_drawingContext.DrawLine(radiusBorder,
                                                   getPointAtRadius(dToBeDrawnAngle, outerRadius),
                                                   getPointAtRadius(dToBeDrawnAngle, outerRadius * largeScaleShrinkFactor));


                        // draw small scale
                        if (smallScaleInnerCount > 0 && i < largeScaleCount - 1)
                        {
                            // Small ticks split each large interval into smallScaleInnerCount + 1
                            // equal steps. Example: a 90-degree interval with two small ticks puts
                            // them 30 and 60 degrees past the large tick, and the extra step after
                            // the loop adds the last 30 to reach the next large tick.
                            for (int j = 0; j < smallScaleInnerCount; ++j)
                            {
                                dToBeDrawnAngle += dDeltaAngle / (smallScaleInnerCount + 1);
                                a_drawingContext.DrawLine(radiusBorder,
                                                           getPointAtRadius(dToBeDrawnAngle, outerRadius),
                                                           getPointAtRadius(dToBeDrawnAngle, outerRadius * smallScaleShrinkFactor));
                            }

                            dToBeDrawnAngle += dDeltaAngle / (smallScaleInnerCount + 1);
                        }
                        else
                        {
                            // Taken after the last large tick, or when no small ticks are wanted,
                            // and advances by a full interval.
                            dToBeDrawnAngle += dDeltaAngle;
                        }
                    }
                }

                // draw needle
                Point innerPos = getPointAtRadius(currentAngle, innerRadius);
                // Needle tip distance; the needle runs from innerRadius out to this radius along
                // currentAngle.
                double dRadius = outerRadius * needleShrinkFactor;
                Point outerPos = getPointAtRadius(currentAngle, dRadius);
                if (imageSource != null)
                {

                    // Scales the image so that the part above the pivot, imageCenterY units tall,
                    // spans exactly from the hub to the tip. Example: outerRadius 100,
                    // needleShrinkFactor 0.9, innerRadius 10 and imageCenterY 40 give (90 - 10) /
                    // 40 = 2.25.
                    double dScaleToFit = (dRadius - innerRadius) / imageCenterY;
                    // Math.Max keeps the size non-negative, as a Size requires, for example when
                    // the tip radius is smaller than innerRadius.
                    double dWidth = Math.Max(0, imageSource.Width * dScaleToFit);
                    double dHeight = Math.Max(0, imageSource.Height * dScaleToFit);

                    // Top-left corner that places the scaled image point (imageCenterX,
                    // imageCenterY) on the pivot, so the image points straight up before rotation,
                    // which matches angle 0.
                    Point translatePos = new Point(innerPos.X - dScaleToFit * imageCenterX, innerPos.Y - dScaleToFit * imageCenterY);
                    // Rotates about the pivot by the needle angle; WPF rotates clockwise for
                    // positive degrees, the same direction getPointAtRadius uses.
                    a_drawingContext.PushTransform(new RotateTransform(currentAngle, innerPos.X, innerPos.Y));
                    a_drawingContext.DrawImage(imageSource, new Rect(translatePos, new Size(dWidth, dHeight)));
                    // Removes only the rotation and leaves in place the clip pushed at the start.
                    a_drawingContext.Pop();
                }
                else
                {
                    // Line needle from hub to tip, drawn with its own pen separate from the tick
                    // pen.
                    Pen needlePen = new Pen(needleStroke, needleStrokeThickness);
                    needlePen.Freeze();
                    a_drawingContext.DrawLine(needlePen, innerPos, outerPos);
                }
            }
            catch (Exception ex)
            {
                // Any exception while drawing is shown as red text in the top-left corner instead
                // of propagating, still inside the clip.
                a_drawingContext.DrawText(new FormattedText(ex.ToString(), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Tahoma"), 10, Brushes.Red), new Point(0, 0));
            }
            finally
            {
                // Matches the PushClip at the start of OnRender.
                a_drawingContext.Pop();
            }
        }

        /// <summary>
        /// Draws the dial fill and outline at a_fRadius around the same center as OnRender: a full
        /// ellipse when the span is exactly 360 degrees, otherwise a pie slice from startAngle
        /// clockwise to endAngle. The span test is an exact double comparison, so any span other
        /// than exactly 360 takes the pie path.
        /// </summary>
        private void drawCirclePart(DrawingContext a_drawingContext, double a_fRadius, Brush a_Brush, Pen a_Pen)
        {
            Point center = new Point(ActualWidth / 2 + centerX, ActualHeight / 2 + centerY);

            if (endAngle - startAngle == 360) // draw complete circle
            {
                a_drawingContext.DrawEllipse(a_Brush, a_Pen, center, a_fRadius, a_fRadius);
            }
            else                                    // draw partial circle
            {
                // The arc runs clockwise from the startAngle point to the endAngle point, matching
                // the clockwise angle convention of getPointAtRadius.
                ArcSegment arcSegment = new ArcSegment();
                arcSegment.Point = getPointAtRadius(endAngle, a_fRadius);
                arcSegment.Size = new Size(a_fRadius, a_fRadius);
                arcSegment.SweepDirection = SweepDirection.Clockwise;
                // set IsLargeArc to true if angle is greater than pi
                arcSegment.IsLargeArc = (endAngle - startAngle > 180);

                // The figure starts at the center and moves to the arc start along an unstroked
                // line, and the closing line back to the center is unstroked too, so the fill
                // covers the whole pie while the pen outlines only the arc. Example: startAngle
                // -135 and endAngle 135 give a 270-degree span, so IsLargeArc is true.
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = center;
                pathFigure.Segments.Add(new LineSegment(getPointAtRadius(startAngle, a_fRadius), false));
                pathFigure.Segments.Add(arcSegment);
                pathFigure.Segments.Add(new LineSegment(center, false));

                PathGeometry pathGeometry = new PathGeometry(new PathFigure[] { pathFigure });
                // Frozen because it is built for this one render and never changed.
                pathGeometry.Freeze();
                a_drawingContext.DrawGeometry(a_Brush, a_Pen, pathGeometry);
            }
        }

        /// <summary>
        /// Converts a scale angle in degrees and a radius into control coordinates around the dial
        /// center. Angle 0 is straight up and angles grow clockwise, because y grows downward: with
        /// the center at (cx, cy) and radius 50, angle 90 gives (cx + 50, cy) and angle 180 gives
        /// (cx, cy + 50).
        /// </summary>
        private Point getPointAtRadius(double a_fAngle, double a_fRadius)
        {
            return new Point(ActualWidth / 2 + centerX + Math.Sin(a_fAngle * Math.PI / 180) * a_fRadius,
                             ActualHeight / 2 + centerY - Math.Cos(a_fAngle * Math.PI / 180) * a_fRadius);
        }

        /// <summary>
        /// Maps currentValue linearly from minValue..maxValue onto startAngle..endAngle. Example: a
        /// range of 0 to 100, angles of -180 to 180 and a value of 25 give 25 / 100 * 360 - 180 =
        /// -90 degrees.
        /// </summary>
        private double currentAngle
        {
            get
            {
                double dCurrentValue = currentValue;
                if (limitCurrentValueOnMinMax)
                {
                    // Sorting the bounds lets the clamp work when minValue is greater than
                    // maxValue, as for a scale that decreases along the dial.
                    double dMin = Math.Min(minValue, maxValue);
                    double dMax = Math.Max(minValue, maxValue);
                    if (dCurrentValue < dMin)
                        dCurrentValue = dMin;

                    if (dCurrentValue > dMax)
                        dCurrentValue = dMax;
                }

                // The mapping itself uses the unsorted minValue and maxValue, so a reversed range
                // still sends minValue to startAngle and maxValue to endAngle.
                double dValueLinearFactor = maxValue - minValue;
                double dAngleLinearFactor = endAngle - startAngle;
                return (dCurrentValue - minValue) / dValueLinearFactor * dAngleLinearFactor + startAngle;
            }
        }
    }
}
