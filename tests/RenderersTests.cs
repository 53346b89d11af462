/*
 * Tests the renderers' shared helpers and WinForms controls without a full report run.
 * RendererCommon is given a ReportOutputItem or a template path and returns placeholder text or
 * output file names. The score strip's LED images are swapped by reflection for flat-coloured
 * squares. The gauge is drawn onto a plain white bitmap, so the chosen colour can be read back
 * from a single pixel.
 */
using System;
using System.Drawing;
using System.IO;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;
using Renderers;
using Xunit;

namespace GALDEVIO.Tests
{
    /// <summary>
    /// The renderers' shared code: placeholder texts and output names (RendererCommon), and the
    /// WinForms score strip and gauge. The renderers themselves are WPF plug-ins that Mono cannot
    /// load.
    /// </summary>
    public class RenderersTests
    {
        /// <summary>
        /// Rows show which portions each report type fills. Name and count appear in the simple
        /// list but are empty in the matrix. Description is filled in the matrix. The thresholds
        /// print the default 25 and 75, and an unknown portion gives an empty string.
        /// </summary>
        [Theory]
        [InlineData("Name", InternalReportType.SimpleList, ScoreType.Percentage, "Slack Tasks")]
        [InlineData("name", InternalReportType.Matrix, ScoreType.Percentage, "")]
        [InlineData("count", InternalReportType.SimpleList, ScoreType.Percentage, "3")]
        [InlineData("count", InternalReportType.Matrix, ScoreType.Percentage, "")]
        [InlineData("description", InternalReportType.Matrix, ScoreType.Percentage, "Tasks with slack")]
        [InlineData("threshold1", InternalReportType.SimpleList, ScoreType.Percentage, "25")]
        [InlineData("threshold2", InternalReportType.SimpleList, ScoreType.Percentage, "75")]
        [InlineData("gradetype", InternalReportType.SimpleList, ScoreType.Percentage, "LowerIsBetter")]
        [InlineData("score", InternalReportType.SimpleList, ScoreType.TaskCount, "3")]
        [InlineData("score", InternalReportType.SimpleList, ScoreType.RawValue, "8")]
        [InlineData("score", InternalReportType.Matrix, ScoreType.Percentage, "12.3")]
        [InlineData("unknown", InternalReportType.SimpleList, ScoreType.Percentage, "")]
        public void FieldTextFillsEachPortion(string portion, InternalReportType reportType, ScoreType scoreType, string expected)
        {
            // The single score is keyed by plan name, the same name passed to GetFieldText.
            var item = new ReportOutputItem
            {
                Criteria = new Criteria { Name = "Slack Tasks", Description = "Tasks with slack", Grading = GradingType.LowerIsBetter, ScoreType = scoreType },
                Score = new SerializableDictionary<string, Score> { { "Plan.mpp", new Score { Matched = 3, Total = 5, Raw = 7.6f, Percent = 12.345 } } }
            };

            // The score portion follows ScoreType: TaskCount prints Matched as 3, RawValue rounds
            // Raw 7.6 to 8, and Percentage prints 12.345 to one decimal as 12.3.
            Assert.Equal(expected, RendererCommon.GetFieldText(portion, reportType, item, "Plan.mpp"));
        }

        /// <summary>
        /// The template's file name is kept and numbered 1, 2 and so on until it is free in the
        /// target folder. A given extension replaces the template's, so Report.xls is free even
        /// though Report.htm exists.
        /// </summary>
        [Theory]
        [InlineData("", new string[0], "Report.htm")]
        [InlineData("", new[] { "Report.htm" }, "Report1.htm")]
        [InlineData("", new[] { "Report.htm", "Report1.htm" }, "Report2.htm")]
        [InlineData(".xls", new[] { "Report.htm" }, "Report.xls")]
        public void UniqueFileNameNumbersTheTemplateName(string extension, string[] existing, string expected)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Each row gets a fresh folder, so files from earlier rows do not count.
            Directory.CreateDirectory(dir);
            foreach (string name in existing)
                File.WriteAllText(Path.Combine(dir, name), "");

            Assert.Equal(Path.Combine(dir, expected), RendererCommon.GenerateUniqueFileName(@"Templates\Simple List\Web\Report.htm", dir, extension));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DocumentOutputPlaceholderNamesTheUserFolder()
        {
            // The folder expected under the user's roaming application data.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Belrovel Software\\Belrovel Project Analyzer\\Document Output";

            // This output folder name is replaced by the folder above.
            string file = RendererCommon.GenerateUniqueFileName(@"C:\Templates\Report.htm", "GALDEVIO Document Output", "");

            Assert.StartsWith(folder, file);
            Assert.EndsWith(".htm", file);
            // The folder exists afterwards, so generating the name also creates it.
            Assert.True(Directory.Exists(folder));
        }

        /// <summary>
        /// Four clearly different colours, in the order Strip adds the LED images.
        /// </summary>
        static readonly Color Green = Color.FromArgb(0, 160, 0), Yellow = Color.FromArgb(255, 200, 0), Red = Color.FromArgb(200, 0, 0), Gray = Color.FromArgb(128, 128, 128);

        /// <summary>
        /// Maps a row's lower-case colour name to its colour. Any other name gives white.
        /// </summary>
        static Color Named(string name) =>
            name == "green" ? Green : name == "yellow" ? Yellow : name == "red" ? Red : name == "gray" ? Gray : Color.White;

        /// <summary>A strip whose LED images (blank placeholders) are replaced by flat colours, so the chosen one shows.</summary>
        static ScoreStrip Strip(Criteria criteria, Score score)
        {
            var strip = new ScoreStrip(criteria, score, true);
            // imgLEDs is private, so it is read by reflection, and renaming the field breaks this
            // helper.
            var leds = (System.Windows.Forms.ImageList)typeof(ScoreStrip).GetField("imgLEDs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(strip);
            leds.Images.Clear();
            // This order ties each index in the list to a colour: 0 green, 1 yellow, 2 red, 3
            // grey.
            foreach (Color colour in new[] { Green, Yellow, Red, Gray })
            {
                var led = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(led))
                    g.Clear(colour);
                leds.Images.Add(led);
            }
            return strip;
        }

        /// <summary>Ideal criteria are centred on 10 with a half-width of 2 and yellow bands of 3; the others have thresholds 25 and 75.</summary>
        static Criteria Crit(GradingType grading, ScoreType scoreType, int colours) => grading == GradingType.Ideal
            ? new Criteria { Name = "C", Grading = grading, ScoreType = scoreType, ScoreColorCount = colours, LeftValue = 10, MiddleValue = 2, EndValue = 3 }
            : new Criteria { Name = "C", Grading = grading, ScoreType = scoreType, ScoreColorCount = colours };

        /// <summary>
        /// Rows trace the light. Lower-is-better with 25 and 75 is green at 20, yellow at 50 and
        /// red at 80, and two colours make 50 green. Ideal around 10 with half-width 2 and band 3
        /// is green at 9, yellow at 14 and 6, and red at 16. TaskCount reads Matched 10 and
        /// RawValue reads Raw 90. Unmet prerequisites give grey.
        /// </summary>
        [Theory]
        [InlineData(GradingType.LowerIsBetter, ScoreType.Percentage, 3, 0, 20, 0, true, "green")]
        [InlineData(GradingType.LowerIsBetter, ScoreType.Percentage, 3, 0, 50, 0, true, "yellow")]
        [InlineData(GradingType.LowerIsBetter, ScoreType.Percentage, 3, 0, 80, 0, true, "red")]
        [InlineData(GradingType.LowerIsBetter, ScoreType.Percentage, 2, 0, 50, 0, true, "green")]
        [InlineData(GradingType.HigherIsBetter, ScoreType.Percentage, 3, 0, 20, 0, true, "red")]
        [InlineData(GradingType.HigherIsBetter, ScoreType.Percentage, 3, 0, 80, 0, true, "green")]
        [InlineData(GradingType.HigherIsBetter, ScoreType.Percentage, 2, 0, 50, 0, true, "red")]
        [InlineData(GradingType.Ideal, ScoreType.Percentage, 3, 0, 9, 0, true, "green")]
        [InlineData(GradingType.Ideal, ScoreType.Percentage, 3, 0, 14, 0, true, "yellow")]
        [InlineData(GradingType.Ideal, ScoreType.Percentage, 3, 0, 6, 0, true, "yellow")]
        [InlineData(GradingType.Ideal, ScoreType.Percentage, 3, 0, 16, 0, true, "red")]
        [InlineData(GradingType.BooleanGrade, ScoreType.TaskCount, 2, 0, 50, 50, true, "green")]
        [InlineData(GradingType.BooleanGrade, ScoreType.TaskCount, 2, 1, 0, 0, true, "red")]
        [InlineData(GradingType.LowerIsBetter, ScoreType.TaskCount, 3, 10, 50, 90, true, "green")]
        [InlineData(GradingType.LowerIsBetter, ScoreType.RawValue, 3, 10, 50, 90, true, "red")]
        [InlineData(GradingType.LowerIsBetter, ScoreType.Percentage, 3, 0, 20, 0, false, "gray")]
        public void StripLightFollowsTheGrading(GradingType grading, ScoreType scoreType, int colours, float matched, double percent, float raw, bool met, string led)
        {
            // Total is 100 in every row.
            var score = new Score { Matched = matched, Total = 100, Percent = percent, Raw = raw, PrerequisitesSatisfied = met };
            using (var strip = Strip(Crit(grading, scoreType, colours), score))
            using (var image = (Bitmap)strip.GetLEDImage())
                Assert.Equal(Named(led).ToArgb(), image.GetPixel(8, 8).ToArgb());
        }

        /// <summary>The gauge's colour bar at a value of the 0..100 scale, drawn 300 pixels wide (bar from x 50 to 290, row 15).</summary>
        [Theory]
        [InlineData(GradingType.LowerIsBetter, 3, new[] { 10.0, 50, 90 }, new[] { "Green", "Gold", "Red" })]
        [InlineData(GradingType.HigherIsBetter, 3, new[] { 10.0, 50, 90 }, new[] { "Red", "Gold", "Green" })]
        [InlineData(GradingType.LowerIsBetter, 2, new[] { 50.0, 90 }, new[] { "Green", "Red" })]
        [InlineData(GradingType.Ideal, 3, new[] { 2.0, 9, 10, 11, 14, 40 }, new[] { "Red", "Green", "Green", "Green", "Gold", "Red" })]
        [InlineData(GradingType.BooleanGrade, 2, new[] { 10.0, 90 }, new[] { "White", "White" })]
        [InlineData(GradingType.NoGrade, 3, new[] { 10.0, 90 }, new[] { "White", "White" })]
        public void GaugeDrawsTheBandsOfTheGrading(GradingType grading, int colours, double[] at, string[] expected)
        {
            // Ideal's bands around 10 put 9 to 11 in green, 14 in the gold band, and 2 and 40 in
            // red. Boolean and ungraded criteria draw no bands, so the white background shows.
            using (var bmp = new Bitmap(300, 30))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // The score is the same in every row, and only the bands are checked.
                ColorBarGauge.Draw(g, 0, 0, 300, 30, Crit(grading, ScoreType.Percentage, colours), new Score { Matched = 1, Total = 10, Percent = 10 }, false);
                for (int i = 0; i < at.Length; i++)
                    Assert.Equal(Color.FromName(expected[i]).ToArgb(), bmp.GetPixel(50 + (int)(at[i] * 2.4), 15).ToArgb());
            }
        }

        [Fact]
        public void StripRendersItsLightAndGaugeAsABitmap()
        {
            var score = new Score { Matched = 4, Total = 5, Percent = 80 };
            using (var strip = Strip(Crit(GradingType.LowerIsBetter, ScoreType.Percentage, 3), score))
            using (Bitmap bmp = strip.RenderAsBitmap(700, 0, 0))
            {
                // The bitmap takes the requested width and the strip's own height.
                Assert.Equal(new Size(700, strip.Height), bmp.Size);
                // The LED at the left shows the flat red, because 80 is above 75 under
                // lower-is-better.
                Assert.Equal(Red.ToArgb(), bmp.GetPixel(13, 8).ToArgb());
                // The gauge starts 400 pixels in, so x 474 is value 10 in the green band and x 666
                // is value 90 in the red band. These are drawn with Color.Green and Color.Red, not
                // the LED colours.
                Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(400 + 50 + 24, 15).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(400 + 50 + 216, 15).ToArgb());
            }
        }
    }
}
