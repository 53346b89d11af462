/*
 * Maps a criterion's score to a traffic-light color: it first picks which score field to grade
 * from the criterion's ScoreType, then applies the grading rule and finally the color count.
 */
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;

namespace GALDEVIOInternal
{
    public class ScoringHelper
    {
        public static System.Drawing.Color GetScoreColor(Criteria crit, Score score)
        {
            System.Drawing.Color scoreColor = System.Drawing.Color.Green;
            // Percentage is also the fallback for any ScoreType not listed; GetScoringValue below
            // uses the same mapping.
            double value;
            switch (crit.ScoreType)
            {
                case ScoreType.TaskCount:
                    value = score.Matched;
                    break;
                case ScoreType.RawValue:
                    value = score.Raw;
                    break;
                case ScoreType.Percentage:
                default:
                    value = score.Percent;
                    break;
            }

            // Unmet prerequisites give gray before any grading, whatever the value.
            if (!score.PrerequisitesSatisfied)
                return System.Drawing.Color.Gray;

            //Now calculate depending on the grading type for the criteria.
            if (crit.Grading == GradingType.Ideal)
            {
                // Ideal treats LeftValue as the target, MiddleValue as the green half-width and
                // EndValue as the extra yellow band; with 100, 10 and 5, values from 90 to 110 are
                // green, 85 to under 90 and over 110 to 115 are yellow, and anything else stays
                // red.
                scoreColor = System.Drawing.Color.Red;
                double max = crit.LeftValue;
                double threshold = crit.MiddleValue;
                double falloff = crit.EndValue;

                double lowerGreenEdge = max - threshold;
                double upperGreenEdge = max + threshold;
                double lowerYellowEdge = lowerGreenEdge - falloff;
                double upperYellowEdge = upperGreenEdge + falloff;

                if (value >= lowerGreenEdge && value <= upperGreenEdge)
                    scoreColor = System.Drawing.Color.Green;

                if (value > upperGreenEdge && value <= upperYellowEdge)
                    scoreColor = System.Drawing.Color.Yellow;

                if (value < lowerGreenEdge && value >= lowerYellowEdge)
                    scoreColor = System.Drawing.Color.Yellow;
            }
            else if (crit.Grading == GradingType.BooleanGrade)
            {
                if (value != 0) // if anything failed it fails
                    scoreColor = System.Drawing.Color.Red;
                else
                    scoreColor = System.Drawing.Color.Green;
            }
            else
            {
                // Other gradings use LeftValue and MiddleValue as band edges; with 20 and 50, a
                // value of 20 or less is green for LowerIsBetter and red otherwise, 20 to under 50
                // is yellow, and 50 or more flips the colors.
                if (value <= crit.LeftValue)
                {
                    scoreColor = crit.Grading == GradingType.LowerIsBetter ? System.Drawing.Color.Green : System.Drawing.Color.Red;
                }
                else if (value < crit.MiddleValue)
                {
                    scoreColor = System.Drawing.Color.Yellow;
                }
                else
                {
                    scoreColor = crit.Grading == GradingType.LowerIsBetter ? System.Drawing.Color.Red : System.Drawing.Color.Green;
                }
            }

            // With only two colors, yellow becomes green for LowerIsBetter and red for every other
            // grading, including Ideal.
            if (crit.ScoreColorCount == 2 && scoreColor == System.Drawing.Color.Yellow)
            {
                scoreColor = crit.Grading == GradingType.LowerIsBetter ? System.Drawing.Color.Green : System.Drawing.Color.Red;
            }

            return scoreColor;
        }

        public static double GetScoringValue(Criteria crit, Score score)
        {
            double value = 0;

            switch (crit.ScoreType)
            {
                case ScoreType.TaskCount:
                    value = score.Matched;
                    break;
                case ScoreType.RawValue:
                    value = score.Raw;
                    break;
                case ScoreType.Percentage:
                default:
                    value = score.Percent;
                    break;
            }
            return value;
        }
    }
}
