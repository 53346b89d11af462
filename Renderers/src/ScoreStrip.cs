/*
 * Shows one criterion's score as a strip: an LED image for its grade, the criterion name, a link
 * with the matched task count, an info or additional-information button, and a ColorBarGauge or a
 * label explaining why no value exists. The constructor builds and lays out every child control
 * from the Criteria and Score it receives, and keeps both for GetLEDImage, the click handlers and
 * RenderAsBitmap. GetLEDImage turns the score into a color using the criterion's grading rules and
 * is shared by the live control and the bitmap. Clicking the task link raises FilterLinkClicked.
 * The buttons open a help or additional-information window and then move focus back to the link.
 */
using System.Windows.Forms;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using System.Collections.Generic;
using System;
using System.Text;

namespace Renderers
{
    public class ScoreStrip : UserControl
    {
        #region LED Status Constants
        /// <summary>
        /// Indexes into imgLEDs. The order matches the image keys set in InitializeComponent:
        /// green, yellow, red, gray.
        /// </summary>
        private const int LED_GREEN = 0;
        private const int LED_YELLOW = 1;
        private const int LED_RED = 2;
        private const int LED_GRAY = 3;
        #endregion

        #region Button Status Constants
        /// <summary>
        /// Indexes into imgButtons, whose images are loaded in this same order.
        /// </summary>
        private const int BTN_INFO = 0;
        private const int BTN_EDIT = 1;
        private const int BTN_ADDITIONAL_INFO = 2;
        #endregion

        /// <summary>
        /// Pixel spacings for the constructor's layout. wpfRightMargin is extra space kept free to
        /// the right of the gauge.
        /// </summary>
        private const int margin = 6;
        private const int vert_margin = 4;
        private const int led_y = 4;
        private const int wpfRightMargin = 16;

        PictureBox led;
        private Criteria crit;
        private Score score;
        private List<GALDEVIOCommon.IBelrovelTask> filteredTasks;
        /// <summary>
        /// Control that the info handlers give focus back to. The constructor sets it to the tasks
        /// link.
        /// </summary>
        private Control focusControl = null;
        /// <summary>
        /// Public delegate field that linkClicked invokes with this strip's score and criteria. It
        /// stays null while nobody subscribes.
        /// </summary>
        public EventHandler<RendererEventArgs> FilterLinkClicked;
        private System.Windows.Forms.ImageList imgLEDs;
        private System.Windows.Forms.ImageList imgButtons;
        private ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Word-wraps text to about width characters per line for tooltips. splitAt is the absolute
        /// position in sb where the current line must break. When the next word would pass it, a
        /// line break is added and splitAt moves width characters past the new line's start. Each
        /// word keeps a trailing space, and a word longer than width is never split. For example,
        /// width 10 and "aaa bbb ccc": after "aaa bbb " the length is 8, 8+3 = 11 &gt; 10, giving
        /// "aaa bbb \r\nccc \r\n".
        /// </summary>
        private string WrapString(string text, int width)
        {
            // Null, empty or short text is returned unchanged, without the trailing line break
            // that wrapped text gets.
            if (string.IsNullOrEmpty(text) || text.Length < width)
                return text;

            StringBuilder sb = new StringBuilder();
            int splitAt = width;

            // Dropping \r and splitting on \n keeps every line break already in the text.
            foreach (string line in text.Replace("\r", "").Split("\n".ToCharArray()))
            {
                foreach (string word in line.Split(" ".ToCharArray()))
                {
                    if (sb.Length + word.Length > splitAt)
                    {
                        sb.AppendLine("");
                        splitAt = sb.Length + width;
                    }
                    sb.AppendFormat("{0} ", word);
                }
                sb.AppendLine("");
                splitAt = sb.Length + width;
            }

            return sb.ToString();
        }

        private void SetToolTip(Control c, string text)
        {
            toolTip1.SetToolTip(c, WrapString(text, 65));
        }

        #region LEDStatus

        /// <summary>
        /// Picks the LED image. The compared value follows ScoreType, the same way as in
        /// ExcelRawData, with Percentage used for unknown types. Unmet prerequisites always give
        /// gray, whatever the value.
        /// </summary>
        public System.Drawing.Image GetLEDImage()
        {
            int ledImgIndex = LED_GREEN;

            double value;
            switch (crit.ScoreType)
            {
                case ScoreType.TaskCount:
                    value = score.Matched;
                    break;
                case ScoreType.Percentage:
                    value = score.Percent;
                    break;
                case ScoreType.RawValue:
                    value = score.Raw;
                    break;
                default:
                    value = score.Percent;
                    break;
            }

            // if prerequisites not met, show gray led
            if (!score.PrerequisitesSatisfied)
                ledImgIndex = LED_GRAY;
            else if (crit.Grading == GradingType.Ideal)
            {
                // Ideal grading starts at red, turns green inside LeftValue ± MiddleValue, and
                // yellow in a band EndValue wide on either side. For example, Left 50, Middle 10
                // and End 5 give green for 40–60, yellow for 35 up to 40 and above 60 up to 65,
                // and red otherwise.
                ledImgIndex = LED_RED;

                double leftValue = crit.LeftValue;
                double middleValue = crit.MiddleValue;
                double endValue = crit.EndValue;

                // compute window boundaries
                double lbeg = leftValue - middleValue;
                double lend = leftValue + middleValue;

                // compute boundaries of the yellow zones
                double lyellowbeg = lbeg - endValue;
                double lyellowend = lend + endValue;

                // The three tests are separate ifs, but with non-negative MiddleValue and EndValue
                // their ranges do not overlap, so at most one applies.
                if (value >= lbeg && value <= lend) // green?
                    ledImgIndex = LED_GREEN;
                if (value > lend && value <= lyellowend) // yellow right
                    ledImgIndex = LED_YELLOW;
                if (value < lbeg && value >= lyellowbeg) // yellow left
                    ledImgIndex = LED_YELLOW;
            }
            else if (crit.Grading == GradingType.BooleanGrade)
            {
                // BooleanGrade is green only when the value is exactly zero.
                if (value != 0)
                    ledImgIndex = LED_RED;
                else
                    ledImgIndex = LED_GREEN;
            }
            else
            {
                // LowerIsBetter grading means low is good: at or below LeftValue green, below
                // MiddleValue yellow, otherwise red. Any other grading flips the ends.
                if (value <= crit.LeftValue)
                    ledImgIndex = crit.Grading == GradingType.LowerIsBetter ? LED_GREEN : LED_RED;
                else if (value < crit.MiddleValue)
                    ledImgIndex = LED_YELLOW;
                else
                    ledImgIndex = crit.Grading == GradingType.LowerIsBetter ? LED_RED : LED_GREEN;
            }

            // Two-color criteria have no yellow. Yellow becomes green under LowerIsBetter and red
            // under every other grading, including Ideal.
            if (crit.ScoreColorCount == 2 && ledImgIndex == LED_YELLOW)
            {
                ledImgIndex = crit.Grading == GradingType.LowerIsBetter ? LED_GREEN : LED_RED;
            }

            return imgLEDs.Images[ledImgIndex];
        }

        #endregion

        /// <summary>
        /// Builds every child control once, from the values the score and criteria hold at this
        /// point; nothing here rebuilds them later.
        /// </summary>
        public ScoreStrip(Criteria crit, Score score, bool bReadOnly)
        {
            // Must run first because it creates toolTip1 and the image lists used below.
            InitializeComponent();

            #region Initializations
            this.crit = crit;
            this.score = score;
            #endregion

            #region General Initialization
            // create value strip
            System.Drawing.Font font = new System.Drawing.Font("Tahoma", 9.0F);

            bool hasFirstFilter = true;
            bool hasSecondFilter = true;

            // A Matched of -1 marks a missing first filter, and a Total of -1 or 0 marks a missing
            // or empty second filter, as the labels below show. BooleanGrade skips these checks,
            // so both flags stay true.
            if (crit.Grading != GradingType.BooleanGrade)
            {
                hasFirstFilter = !(score.Matched == -1);
                hasSecondFilter = hasFirstFilter && score.Total != -1 && score.Total != 0;
            }

            ColorBarGauge gauge = new ColorBarGauge(crit, score);

            //align gauge to the right border
            int descriptionWidth = Width - gauge.Width - margin - wpfRightMargin;

            // Width is still the designer size of 624 here, so a 200-pixel gauge would start at
            // 624-200-6-16 = 402. The right anchor keeps the gauge at that distance from the right
            // edge when the strip is resized.
            gauge.Location = new System.Drawing.Point(descriptionWidth, 0);
            gauge.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            Controls.Add(gauge);

            led = new System.Windows.Forms.PictureBox();
            led.Image = GetLEDImage();
            led.Location = new System.Drawing.Point(margin, led_y);
            led.Size = new System.Drawing.Size(16, 16);
            Controls.Add(led);

            LinkLabel tasks = new System.Windows.Forms.LinkLabel();
            tasks.AutoSize = true;
            string plural = score.Matched == 1 ? "" : "s";
            tasks.Text = "(" + score.Matched + " task" + plural + ")";
            // Link text is "(n task)" or "(n tasks)". The link area starts after "(" and spans the
            // digits, " task" and the optional "s". For example, Matched 3 gives "(3 tasks)" and
            // area (1, 7), which covers "3 tasks".
            int linkEnd = score.Matched.ToString().Length + 5 + plural.Length;
            tasks.LinkArea = new LinkArea(1, linkEnd);
            tasks.Font = font;
            tasks.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkClicked);
            tasks.Visible = score.PrerequisitesSatisfied;

            if (focusControl == null)
                focusControl = tasks;

            Controls.Add(tasks);

            // With zero matches the link is disabled.
            if(score.Matched == 0)
                tasks.Enabled = false;

            Label description = new System.Windows.Forms.Label();
            description.Location = new System.Drawing.Point(led.Right + margin, 4);
            description.Text = crit.Name;
            description.Font = font;
            description.AutoEllipsis = true;
            Controls.Add(description);

            // The link sits left of the 30-pixel button slot that starts 62 pixels before the
            // gauge, with a 6-pixel gap between them.
            tasks.Location = new System.Drawing.Point(descriptionWidth - 62 - tasks.Width - 6, description.Top);
            tasks.Anchor = AnchorStyles.Right;

            // The description fills the space from the LED to the link, and AutoEllipsis shortens
            // long names.
            description.Size = new System.Drawing.Size(tasks.Left - description.Left, description.Size.Height);

            toolTip1.IsBalloon = true;
            toolTip1.ShowAlways = true;
            toolTip1.ToolTipTitle = crit.Name;
            toolTip1.AutoPopDelay = 25000; //25 seconds
            #endregion

            //advanced setion for criteria description  & additional information panel combination
            if (!string.IsNullOrEmpty(score.AdditionalInformation))
            {
                // When the score has additional information, this button takes the slot instead of
                // the info button. Its Tag holds the text shown on click, while its tooltip still
                // shows the criterion description.
                Button btnAdditionalInfo = new System.Windows.Forms.Button();
                btnAdditionalInfo.Size = new System.Drawing.Size(30, 20);
                btnAdditionalInfo.Location = new System.Drawing.Point(descriptionWidth-62, 0);
                btnAdditionalInfo.Image = imgButtons.Images[BTN_ADDITIONAL_INFO];
                btnAdditionalInfo.Text = "";
                btnAdditionalInfo.FlatStyle = FlatStyle.Flat;
                btnAdditionalInfo.FlatAppearance.BorderSize = 0;
                btnAdditionalInfo.UseVisualStyleBackColor = true;
                btnAdditionalInfo.Tag = score.AdditionalInformation;
                btnAdditionalInfo.Visible = score.PrerequisitesSatisfied;
                btnAdditionalInfo.TabStop = false;
                btnAdditionalInfo.ForeColor = System.Drawing.Color.White;
                btnAdditionalInfo.FlatAppearance.BorderColor = System.Drawing.Color.White;
                SetToolTip(btnAdditionalInfo, crit.Description);
                btnAdditionalInfo.Click += new System.EventHandler(additionalInfoButtonClicked);
                Controls.Add(btnAdditionalInfo);
                btnAdditionalInfo.Anchor=AnchorStyles.Right;
            }
            else
            {
                //else default setting : show description button
                if (!string.IsNullOrEmpty(crit.Description))
                {
                    // Without additional information, an info button appears only when the
                    // criterion has a description.
                    Button btnInfo = new System.Windows.Forms.Button();
                    btnInfo.Size = new System.Drawing.Size(30, 20);
                    btnInfo.Location = new System.Drawing.Point(descriptionWidth - 62, 0);
                    btnInfo.Image = imgButtons.Images[BTN_INFO];
                    btnInfo.FlatAppearance.BorderSize = 0;
                    btnInfo.FlatStyle = FlatStyle.Flat;
                    btnInfo.UseVisualStyleBackColor = true;
                    btnInfo.Visible = score.PrerequisitesSatisfied;
                    btnInfo.ForeColor = System.Drawing.Color.White;
                    btnInfo.TabStop = false;
                    btnInfo.FlatAppearance.BorderColor = System.Drawing.Color.White;
                    SetToolTip(btnInfo, crit.Description);

                    btnInfo.Click += new System.EventHandler(infoButtonClicked);
                    Controls.Add(btnInfo);
                    btnInfo.Anchor = AnchorStyles.Right;
                }
            }

            //edit button has become tasks button
            SetToolTip(tasks, "View matching tasks");

            #region Resize the description label
            description.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            #endregion

            // Only overrides visibility when prerequisites are met; otherwise the link stays
            // hidden from earlier.
            if (score.PrerequisitesSatisfied)
                tasks.Visible = hasFirstFilter;

            gauge.Visible = hasSecondFilter;

            // Task-count scores need only a valid match count, so the gauge stays visible even
            // without a valid total.
            if (!gauge.Visible && crit.ScoreType == ScoreType.TaskCount && score.Matched != -1)
                gauge.Visible = true;

            // For percentage scores, a label placed over the gauge explains the gap. A missing
            // first filter comes first. A Total of 0 shows the score's error text or a generic
            // message, but BooleanGrade with no error text leaves the label empty. Otherwise the
            // second filter is missing.
            if (!hasFirstFilter || !hasSecondFilter)
            {
                if (crit.ScoreType == ScoreType.Percentage)
                {
                    Label lbl = new Label();
                    lbl.Location = gauge.Location;
                    lbl.Size = gauge.Size;

                    if (!hasFirstFilter)
                        lbl.Text = "Missing first filter";
                    else if (score.Total == 0)
                    {
                        if (!string.IsNullOrEmpty(score.ErrorText))
                            lbl.Text = score.ErrorText;
                        else if (crit.Grading != GradingType.BooleanGrade)
                            lbl.Text = "No records match the second filter";
                    }
                    else
                        lbl.Text = "Missing second filter";

                    lbl.AutoEllipsis = true;
                    lbl.Anchor = AnchorStyles.Right;
                    Controls.Add(lbl);
                }
            }

            // Task-count scores get their own label when there is no valid match count.
            if (crit.ScoreType == ScoreType.TaskCount && score.Matched == -1)
            {
                Label lbl = new Label();
                lbl.Location = gauge.Location;
                lbl.Size = gauge.Size;
                lbl.Text = "Missing count filter";
                lbl.AutoEllipsis = true;
                lbl.Anchor = AnchorStyles.Right;
                Controls.Add(lbl);
            }

            // Sending the description to the back of the z-order draws the controls it may overlap
            // after resizing above it.
            description.SendToBack();

        }

        private void btnEdit_GotFocus(object sender, EventArgs e)
        {
        }

        #region Render As Bitmap

        /// <summary>
        /// Fixed gauge width in the bitmap; the gauge is drawn starting at x = 400.
        /// </summary>
        const int gaugeWidth = 300;

        /// <summary>
        /// Draws a static picture of the strip: white background, LED, name and count, the gauge at
        /// a fixed x of 400, and a gray rule 2 pixels above the bottom. The height comes from the
        /// control and the width from the caller, and the margins offset only the LED and the text.
        /// The caller owns the returned bitmap. The count always reads "tasks", unlike the link.
        /// </summary>
        public System.Drawing.Bitmap RenderAsBitmap(int width, int topMargin, int leftMargin)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, Height);
            int x = leftMargin;
            int y = topMargin;
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);

            g.FillRectangle(System.Drawing.Brushes.White, 0, 0, width, Height);

            g.DrawImage(GetLEDImage(), x + 5, y);
            // The LED sits 5 pixels in from the left margin, and the text starts 30 pixels after
            // it.
            x += 30;
            AppendToLine(g, crit.Name, ref x, y);
            AppendToLine(g, String.Format("({0} tasks)", score.Matched), ref x, y);

            x = 400;
            ColorBarGauge.Draw(g, x, y, gaugeWidth, 30, crit, score, true);

            g.DrawLine(System.Drawing.Pens.Gray, leftMargin, Height - 2, width, Height - 2);
            g.Dispose();

            return bmp;
        }//RenderAsBitmap

        /// <summary>
        /// Draws s at the current x, then advances x by its measured width plus 10 pixels, so
        /// successive calls line up left to right.
        /// </summary>
        private void AppendToLine(System.Drawing.Graphics g, String s, ref int x, int y)
        {
            g.DrawString(s, this.Font, System.Drawing.Brushes.Black, x, y, System.Drawing.StringFormat.GenericDefault);
            x += g.MeasureString(s, this.Font).ToSize().Width + 10;
        }

        #endregion

        /// <summary>
        /// Passes the link click on with this strip's score and criteria; without a subscriber
        /// nothing happens.
        /// </summary>
        private void linkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (FilterLinkClicked != null)
            {
                RendererEventArgs args = new RendererEventArgs();
                args.Score = score;
                args.Criteria = crit;
                FilterLinkClicked(this, args);
            }
        }

        private void BelrovelFilter(Criteria crit)
        {

        }

        private void RunMarkedTaskFilter()
        {
        }

        /// <summary>
        /// Shows the help form without blocking, using the description and name, then moves focus
        /// back to the tasks link.
        /// </summary>
        private void infoButtonClicked(Object sender, System.EventArgs e)
        {
            Button btnInfo = (Button)sender;
            HelpForm hf = new HelpForm();
            hf.Show(crit.Description,crit.Name);
            /*Move focus to last control if it was set*/
            if (focusControl != null)
                focusControl.Focus();
        }//infoButtonClicked

        /// <summary>
        /// Modal window whose text comes from the Tag set in the constructor. It is disposed here
        /// after closing, because a form shown with ShowDialog is not disposed when it closes.
        /// </summary>
        private void additionalInfoButtonClicked(Object sender, System.EventArgs e)
        {
            Button btnInfo = (Button)sender;
            AdditionalInformation ai = new AdditionalInformation();
            ai.AdditionalInfo=btnInfo.Tag.ToString();
            ai.ShowDialog();
            ai.Dispose();
            /*Move focus to last control if it was set*/
            if (focusControl != null)
                focusControl.Focus();
        }//additionalInfoButtonClicked

        private void ScoreStrip_Load(object sender, EventArgs e)
        {

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the image lists and the tooltip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScoreStrip));
            this.imgLEDs = new System.Windows.Forms.ImageList(this.components);
            this.imgButtons = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // imgLEDs
            // 
            this.imgLEDs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLEDs.ImageStream")));
            this.imgLEDs.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLEDs.Images.SetKeyName(0, "greenLED.gif");
            this.imgLEDs.Images.SetKeyName(1, "yellowLED.gif");
            this.imgLEDs.Images.SetKeyName(2, "redLED.gif");
            this.imgLEDs.Images.SetKeyName(3, "GrayLED.png");
            // 
            // imgButtons
            // 
            this.imgButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgButtons.ImageStream")));
            this.imgButtons.TransparentColor = System.Drawing.Color.Transparent;
            this.imgButtons.Images.SetKeyName(0, "203-info.gif");
            this.imgButtons.Images.SetKeyName(1, "005-pen_0.gif");
            this.imgButtons.Images.SetKeyName(2, "Alert.png");
            // 
            // toolTip1
            // 
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // ScoreStrip
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ScoreStrip";
            this.Size = new System.Drawing.Size(624, 26);
            this.Load += new System.EventHandler(this.ScoreStrip_Load);
            this.ResumeLayout(false);

        }
        #endregion

    }//ScoreStrip
}
