/*
 * Describes how a result is graded: a grading type, three thresholds named Left, Middle and Right,
 * a scale running from ScaleLeft to ScaleRight, and a color count. A new instance starts with a
 * scale of 0 to 100, three colors and all thresholds at 0.
 */
using System.Xml.Serialization;
using System.Windows;

using GALDEVIOCommon.Objects;

namespace GALDEVIOCommon
{
    public class ScoringStructure
    {
        private GradingType gradeType;
        private double left;
        private double middle;
        private double right;
        private double scaleLeft;
        private double scaleRight = 100;
        private int colorCount = 3;

        public GradingType GradeType
        {
            get { return gradeType; }
            set { gradeType = value; }
        }
        public double Left
        {
            get { return left; }
            set { left = value; }
        }
        public double Middle
        {
            get { return middle; }
            set { middle = value; }
        }
        public double Right
        {
            get { return right; }
            set { right = value; }
        }
        public double ScaleLeft
        {
            get { return scaleLeft; }
            set { scaleLeft = value; }
        }
        public double ScaleRight
        {
            get { return scaleRight; }
            set { scaleRight = value; }
        }
        public int ColorCount
        {
            get { return colorCount; }
            set {colorCount = value;}
        }
        /// <summary>
        /// Rewrites the grade type, all three thresholds and the color count in place, but leaves
        /// the scale alone. For example, a 0–100 scale stays 0–100, while Middle becomes 1, Left
        /// and Right become 0, and the color count becomes 2.
        /// </summary>
        public void makeBoolean()
        {
            gradeType = GradingType.BooleanGrade;
            left = 0;
            middle = 1;
            right = 0;
            colorCount = 2;
        }
    }
}
