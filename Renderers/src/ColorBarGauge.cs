/*
 * Renders a score as a horizontal colored bar with a triangle marker, threshold labels and a text
 * caption, either as a fixed-size WinForms control or onto any Graphics through the static Draw
 * method. The constructor keeps one Criteria and one Score. OnPaint hands them, with the control's
 * width, to Draw, while print code can call Draw directly with its own position, height and
 * forPrint flag. Draw chooses the caption and the bar range from the grading and score type, fills
 * the colored bands, places the marker and labels so they clear each other, and then frames the
 * bar with end ticks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using System.ComponentModel;

namespace Renderers
{
    /// <summary>
    /// Creates a color bar gauge control to display a score graphically.
    /// </summary>
    public class ColorBarGauge : Control
    {

        /// <summary>
        /// Pixels reserved to the left of the bar for the caption; every band position is measured
        /// from this edge as value times barWid.
        /// </summary>
        private const int leftMargin = 50;
        /// <summary>
        /// Pixels left free between the bar's right end and the drawing width; the right end tick
        /// sits at width minus this.
        /// </summary>
        private const int rightMargin = 10;
        private const int topMargin = 4;
        private const int markerHeight = 8;
        /// <summary>
        /// Offset of the bar's top from y; with barHeight 5 the bar covers y+12 to y+17.
        /// </summary>
        private const int topBar = 12;
        private const int barHeight = 5;
        /// <summary>
        /// The marker spans y+4 to y+12 with markerHeight 8, so its lower tip meets the bar's top
        /// edge at topBar.
        /// </summary>
        private const int markerTop = 4;
        /// <summary>
        /// This vertical margin is applied when the control is printed.
        /// </summary>
        private const int vertMargin = 2;

	    /// <summary>
	    /// Criteria and score come from the constructor and are passed unchanged to Draw on every
	    /// paint.
	    /// </summary>
	    Criteria crit;
	    Score score;

	    // Container for components
	    private System.ComponentModel.IContainer components = null;
	
	    // Constructor
	    public ColorBarGauge(Criteria c, Score s) : base()
	    {
		    // Designer
		    InitializeComponent();
 
		    // Attributes
		    SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		    // Keeps the gauge out of keyboard focus, since it only displays.
		    SetStyle(ControlStyles.Selectable, false);
		
		    // Map object to control
		    crit = c;
		    score = s;

		    // Column size
		    Size = new Size(ColorBarGauge.getWidth(), getHeight());
		    Margin = new Padding(0);
	    }

        /// <summary>
        /// Both sizes are constants; this width is what Draw's layout divides among the two margins
        /// and the bar.
        /// </summary>
        private static int getWidth()
        {
            return 260;
        }
        private int getHeight()
        {
            return 29;
        }

        /// <summary>
        /// static function to draw the colorbar. This function will be called by both the printing and the drawing control.
        /// </summary>
        /// <param name="g">Graphics object to draw on.</param>
        /// <param name="x">X-Position of the Colorbar</param>
        /// <param name="y">Y-Position of the colorbar</param>
        /// <param name="width">Total width to draw the whole colobar</param>
        /// <param name="h"> Total Height available to draw</param>
        /// <param name="crit">Criteria object with all the required measurements.</param>
        /// <param name="score">Score object with all the score results.</param>
        /// <param name="forPrint">Whether to draw for print or not.</param>
        public static void Draw(Graphics g, int x, int y, int width, int h, Criteria crit, Score score, bool forPrint)
	    {
		    Brush red = Brushes.Red;
		    Brush green = Brushes.Green;
		    Brush gold = Brushes.Gold;
            Brush black = Brushes.Black;
            Brush blue = Brushes.Blue;
            Brush grey = Brushes.DarkGray;

            // scale and figRange start as the criteria's ScaleLeft and ScaleRight, and only the
            // TaskCount case below replaces them.
            ScoreType scoreType = crit.ScoreType;
            double scale = 0.0;
            double figRange = 100.0;
            scale = crit.ScaleLeft;
            figRange = crit.ScaleRight;

            // This exit comes before any Pen or Font is created, so nothing needs disposing;
            // NoGrade criteria draw nothing at all.
            if (crit.Grading == GradingType.NoGrade)
                return;

            Pen pen = new Pen(Color.Black, 2);
            Font fontMI = new Font("Arial", 7);
            Font fontPercent = new Font("Arial", 8.5f, FontStyle.Bold);
            Font fontNow = new Font("Arial", 9);
            string message = "";
            float diff = 0;

            // Score text
            if (crit.Grading == GradingType.BooleanGrade)
            {
                // Boolean grading treats a raw score of exactly 0 as compliant and any other value
                // as non compliant.
                if (score.Raw == 0)
                    message = "Compliant";
                else
                    message = "Non Compliant";
            }
            else
            {
                switch (scoreType)
                {
                    case ScoreType.TaskCount:
                        message = string.Format("{0}", (int)score.Matched);
                        // Task counts use a bar from 0 to the larger of Total and MiddleValue. For
                        // example, Total 8 and MiddleValue 10 give a range of 0..10, which keeps
                        // the middle threshold on the bar. With Total 0 the criteria's ScaleRight
                        // is kept.
                        scale = 0.0;
                        if (score.Total > 0)
                            figRange = Math.Max(score.Total, crit.MiddleValue);
                        break;
                    case ScoreType.RawValue:
                        message = string.Format("{0:F2}", score.Raw);
                        break;
                    default:
                        message = string.Format("{0:F1}%", score.Percent);
                        break;
                }
            }

            {
                int top = 0;
                // For print the caption is centred in the band between y and h. On screen OnPaint
                // passes h=0 and y=0, so top comes out as half the font height.
                if (forPrint)
                    top = (h - y) / 2 - fontNow.Height / 2;
                else
                    top = (h - y) / 2 + fontNow.Height / 2;

                // When the print layout yields a negative top, the caption is placed at y instead.
                if (top < 0)
                    top = y;
                
                // Without satisfied prerequisites no caption is drawn, only the grey bar below.
                if (score.PrerequisitesSatisfied)
                    g.DrawString(message, fontNow, blue, x, top);
            }

            // Draw the color bar
			float totalFigRange = (float)(figRange - scale);
 			float mi = leftMargin;
			float barWid = (width - leftMargin - rightMargin) / totalFigRange;
            float skip1 = 0.0f;
            float skip2 = 0.0f;
            float skip3 = 0.0f;
 
            // Unsatisfied prerequisites override every grading: one grey bar spans the full bar,
            // and the marker and labels are skipped later.
            if (!score.PrerequisitesSatisfied)
                g.FillRectangle(grey, x + leftMargin, y + topBar, totalFigRange * barWid, barHeight);
            else if (crit.Grading == GradingType.Ideal)
            {
                // Ideal grading puts a green band at LeftValue ± MiddleValue. With barWid 2,
                // LeftValue 50 and MiddleValue 10, skip1 = 50 + 100 - 20 = 130 and diff = 50 + 120
                // - 130 = 40, so green covers x+130..x+170. diff keeps this width for the label
                // later.
                skip1 = leftMargin + (float)crit.LeftValue * barWid - (float)crit.MiddleValue * barWid;
                // The clamp stops the band from starting left of the bar. diff is then taken from
                // the clamped start, which shortens the band instead of moving its right edge.
                if (skip1 < leftMargin)
                    skip1 = leftMargin;
                diff = leftMargin + ((float)crit.LeftValue +(float)crit.MiddleValue) * barWid - skip1;
                skip2 = skip1 + diff;
                g.FillRectangle(green, x + skip1, y + topBar, diff, barHeight);

                {
                    // Bands EndValue wide flank the green band on both sides, gold with three
                    // colors and red with two. skip3 is clamped to the bar start like skip1.
                    skip3 = skip1 - (float)crit.EndValue * barWid;
                    if (skip3 < leftMargin)
                        skip3 = leftMargin;
                    if (crit.ScoreColorCount == 2)
                        g.FillRectangle(red, x + skip3, y + topBar, skip1 - skip3, barHeight);
                    else
                        g.FillRectangle(gold, x + skip3, y + topBar, skip1 - skip3, barHeight);
                    float skip4 = skip2 + (float)crit.EndValue * barWid;
                    if (crit.ScoreColorCount == 2)
                        g.FillRectangle(red, x + skip2, y + topBar, skip4 - skip2, barHeight);
                    else
                        g.FillRectangle(gold, x + skip2, y + topBar, skip4 - skip2, barHeight);
                    // Everything from skip4 to the right end is red. With EndValue 5 in the
                    // example above, skip4 = 180, leaving red from x+180 to x+250.
                    float wid2 = width - skip4 - rightMargin;
                    g.FillRectangle(red, x + skip4, y + topBar, wid2, barHeight);

                    // first colored  bar
                    wid2 = skip3 - leftMargin;
                    // Red runs from the bar start up to skip3; its width is zero when skip3 was
                    // clamped.
                    g.FillRectangle(red, x + leftMargin, y + topBar, wid2, barHeight);
                }
                
            }
            else if (crit.Grading == GradingType.BooleanGrade)
            {
                // No bar for compliance grading
            }
            else
            {
                 // Two-color scales split only at MiddleValue; three-color scales split at
                 // LeftValue and MiddleValue, with gold between. LowerIsBetter puts green at the
                 // left end, and any other grading puts red there.
                 if (crit.ScoreColorCount == 2)
                 {
                     if (crit.Grading == GradingType.LowerIsBetter)
                     {
                        // For example, MiddleValue 30 at barWid 2 gives green from x+50 to x+110,
                        // then red up to x+250 for a range of 100.
                        diff = (float)crit.MiddleValue * barWid; 
                        g.FillRectangle(green, x + mi, y + topBar, diff, barHeight);
                        mi = leftMargin + (float)crit.MiddleValue * barWid;
                        diff = (totalFigRange - (float)crit.MiddleValue) * barWid;
                        g.FillRectangle(red, x + mi, y + topBar, diff, barHeight);
                    }
                    else
                    {
                        diff = (float)crit.MiddleValue * barWid;
                        g.FillRectangle(red, x + mi, y + topBar, diff, barHeight);
                        mi = leftMargin + (float)crit.MiddleValue * barWid;
                        diff = (totalFigRange - (float)crit.MiddleValue) * barWid;
                        g.FillRectangle(green, x + mi, y + topBar, diff, barHeight);
                    }
                 }
                 else
                 {
                     if (crit.Grading == GradingType.LowerIsBetter)
                     {
                        // For example, LeftValue 40 and MiddleValue 70 at barWid 2 give green
                        // 50..130, gold 130..190 and red 190..250.
                        diff = (float)crit.LeftValue * barWid;
                        g.FillRectangle(green, x + mi, y + topBar, diff, barHeight);
                        mi = leftMargin + (float)crit.LeftValue * barWid;
                        diff = ((float)crit.MiddleValue - (float)crit.LeftValue) * barWid;
                        g.FillRectangle(gold, x + mi, y + topBar, diff, barHeight);
                        mi = leftMargin + (float)crit.MiddleValue * barWid;
                        diff = (totalFigRange - (float)crit.MiddleValue) * barWid;
                        g.FillRectangle(red, x + mi, y + topBar, diff, barHeight);
                    }
                    else
                    {
                        diff = (float)crit.LeftValue * barWid;
                        g.FillRectangle(red, x + mi, y + topBar, diff, barHeight);
                        mi = leftMargin + (float)crit.LeftValue * barWid;
                        diff = ((float)crit.MiddleValue - (float)crit.LeftValue) * barWid;
                        g.FillRectangle(gold, x + mi, y + topBar, diff, barHeight);
                        mi = leftMargin + (float)crit.MiddleValue * barWid;
                        diff = (totalFigRange - (float)crit.MiddleValue) * barWid;
                        g.FillRectangle(green, x + mi, y + topBar, diff, barHeight);
                    }
                }
            }
			
            #region Right Triangles for first two scaling values
            // Draw the score marker and the labels for the respective band
            float leftLabelX = 0;
            // Label positions are computed only for graded, non-boolean criteria; otherwise they
            // stay 0 and are unused.
            float middleLabelX = 0;
            if (crit.Grading != GradingType.BooleanGrade && crit.Grading != GradingType.NoGrade)
            {
                // value is the score in the same units as the bar range.
                float value = 0;
                switch (scoreType)
                {
                    case ScoreType.TaskCount:
                        value = score.Matched;
                        break;
                    case ScoreType.RawValue:
                        value = score.Raw;
                        break;
                    case ScoreType.Percentage:
                    default:
                        value = (float)score.Percent;
                        break;
                }

                // A value beyond totalFigRange pins the marker to the bar's right end and turns it
                // into a right-pointing triangle; other values are placed at value times barWid.
                bool textOnRight = value > totalFigRange;
                float target = x + leftMargin + (textOnRight ? totalFigRange : value) * barWid;
      
                // The default marker is a downward triangle 8 px wide, 4 px on each side, with its
                // tip at target. leftOffset and rightOffset also serve as the label clearance
                // below.
                float leftOffset = 4; 
                float rightOffset = 4;
                PointF[] pts;

                if(textOnRight)
                {
                    // The overflow marker has its vertical edge at target and its tip 8 px to the
                    // right, so label clearance becomes 8 on the right and 0 on the left.
                    leftOffset = 0; rightOffset = 8;
                    pts = new PointF[] {new PointF(target, y + markerTop)
                    , new PointF(target + rightOffset, y + markerTop + (markerHeight / 2))
                    , new PointF(target, y + markerTop + markerHeight) };

                }
                else
                {
                    pts = new PointF[] {new PointF(target - leftOffset, y + markerTop)
                    , new PointF(target + rightOffset, y + markerTop)
                    , new PointF(target, y + markerTop + markerHeight) };
                }


                if (score.PrerequisitesSatisfied)
                    g.FillPolygon(black, pts);

                // Label widths in the 7 pt font, used both to centre each label on its threshold
                // and to keep the labels from overlapping.
                float wid1 = g.MeasureString(crit.LeftValue.ToString(), fontMI).Width;
                float wid2 = g.MeasureString(crit.MiddleValue.ToString(), fontMI).Width;
                
                // Calculation of leftLabelX
                if (crit.Grading == GradingType.Ideal)
                {
                    // For Ideal grading the left label is centred over the green band, using skip1
                    // and diff from the Ideal fill. Those are 0 when prerequisites are
                    // unsatisfied, but labels are not drawn then.
                    leftLabelX = x + skip1 + diff / 2 - wid1 / 2;   // set text in the middle
                }
                else
                    leftLabelX = x + leftMargin + (float)crit.LeftValue * barWid - wid1 / 2;   // set text in the middle
               

              
                // The middle label is centred on MiddleValue's position.
                middleLabelX = x + leftMargin + (float)crit.MiddleValue * barWid - wid2 / 2;

                // Match Score Percent Text Layout
                if (crit.LeftValue > value)
                {
                     // Left Text Layout
                    if (leftLabelX - target < rightOffset)
                    {
                        // When the marker lies left of LeftValue, the left label must start at
                        // least rightOffset past the marker.
                        leftLabelX = target + rightOffset;
                    }
                    // The middle label is then kept at least one left-label width to the right of
                    // the left label, so the shift cannot make them overlap.
                    if (middleLabelX - leftLabelX < wid1)
                    {
                        middleLabelX = leftLabelX + wid1;
                    }
                }
                else if (crit.Grading == GradingType.Ideal)
                {
                   // For Ideal grading with value at or above LeftValue, only the left label
                   // moves, to end leftOffset before the marker; Ideal never draws the middle
                   // label.
                   if(target - leftLabelX < wid1 + leftOffset)
                   {
                       leftLabelX = target - (wid1 + leftOffset);
                   }
                }
                else if (crit.MiddleValue > value)
                {
                    // When the marker is between LeftValue and MiddleValue, the left label is kept
                    // to its left and the middle label to its right.
                    if (target - leftLabelX < wid1 + leftOffset)
                    {
                        leftLabelX = target - (wid1 + leftOffset);
                    }
                    if (middleLabelX - target < rightOffset)
                    {
                        middleLabelX = target + rightOffset;
                    }
                }
                else
                {
                    // When the marker is at or past MiddleValue, the middle label must end before
                    // the marker, and the left label is pulled left to stay one width before the
                    // middle label.
                    if (target - middleLabelX < wid2 + leftOffset)
                    {
                        middleLabelX = target - (wid2 + leftOffset);

                    }
                    if (middleLabelX - leftLabelX < wid1)
                    {
                        leftLabelX = middleLabelX - wid1;
                    }
                }
                // Labels are drawn at y, above the marker, and only when prerequisites are
                // satisfied.
                if (score.PrerequisitesSatisfied)
                {
                    // Don't draw the first text if scale is only two scaling value.  
                    if (crit.ScoreColorCount > 2)
                        g.DrawString(crit.LeftValue.ToString(), fontMI, black, leftLabelX, y);
                    // Don't draw middle scale in case of range's middle scale.
                    if (crit.Grading != GradingType.Ideal )
                        g.DrawString(crit.MiddleValue.ToString(), fontMI, black, middleLabelX, y);
                }

          }
            #endregion

            // NoGrade already returned, so ticks mark both bar ends for every grading except
            // boolean, including the grey bar. They reach 2 px above and below the bar.
            if (crit.Grading != GradingType.BooleanGrade)
            {
                // Draw the two vertical marks at ends of bar
                g.DrawLine(pen, x + leftMargin, y + topBar - 2
                    , x + leftMargin, y + topBar + barHeight + 2);

                mi = x + width - rightMargin;
                g.DrawLine(pen, mi, y + topBar - 2
                    , mi, y + topBar + barHeight + 2);
            }

            // The pen and fonts created in Draw are released here; the stock brushes are shared
            // and are not disposed.
            pen.Dispose();
            fontMI.Dispose();
            fontPercent.Dispose();
            fontNow.Dispose();
        }
        // Overload that draws for the screen.
        public static void Draw(Graphics g, int x, int y, int width, int h, Criteria crit, Score score)
        {
            // forPrint false selects the screen placement of the caption.
            Draw(g, x, y, width, h, crit, score, false);

        }

        // Handle draw calls
        protected override void OnPaint(PaintEventArgs pe)
	    {
            Graphics g = pe.Graphics;
            // Passes a height of 0, so the caption's top comes out as half the font height.
            Draw(g, 0, 0, Width, 0, crit, score);
	    }

        // Dispose
        protected override void Dispose(bool disposing)
	    {
		    // components is disposed only on explicit disposal, not from a finalizer.
		    if (disposing)
		    {
			    if (components != null)
			    {
				    components.Dispose();
			    }
		    }

		    base.Dispose(disposing);
	    }
	    
        // Layout
        private void InitializeComponent()
	    {
            this.SuspendLayout();

            this.TabStop = false;
            this.ResumeLayout(false);
	    }
    }
}
