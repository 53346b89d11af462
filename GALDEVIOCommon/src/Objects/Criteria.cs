/*
 * Holds one assessment criterion: name, description, grading scheme, three threshold values and a
 * scale used to colour a score. It also holds lists of prerequisite criteria, filters and inputs.
 * The default constructor supplies working defaults and a fresh filter GUID. The copy constructor
 * copies the scalars and shares the prerequisite list. Filters and CriteriaInputs are created
 * empty on first read, so their getters never return null. Equality compares values over a subset
 * of the fields, and the == and != operators route through Equals.
 */
using System;
using System.Collections.Generic;

namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// Marked [Serializable], so binary serialization writes every instance field, including the
    /// public FilterName and AllFilterName fields.
    /// </summary>
    [Serializable]
    public class Criteria
    {
        #region Constants
        public const int UNIT_PERCENT = 0;
        public const String DefaultFilterName = "GALDEVIO: Effort Tasks";
        #endregion

        #region Enumerations
        /// <summary>
        /// Subset and All take values 0 and 1; no field of this class stores a FilterType.
        /// </summary>
        public enum FilterType
        {
            Subset, All
        }
        #endregion

        #region Instance Variables
        /// <summary>
        /// Thresholds on the scoring scale. The default constructor sets leftValue to 25 and
        /// middleValue to 75, but leaves endValue at 0.
        /// </summary>
        private double leftValue;
        private double middleValue;
        private double endValue;
        private GradingType grading;
        private ScoringSource scoringSource;
        private String name = "";
        private String description = "";
        private String criteriaId;
        private String filterId;
        private List<PrerequisiteCriteriaItem> prerequisiteCriteria;
        private ScoreType scoreType;
        private int scoreColorCount;
        /// <summary>
        /// Scale bounds, 0 and 100 by default to match ScoreType.Percentage. No setter checks that
        /// scaleLeft is below scaleRight or that the thresholds fall between them.
        /// </summary>
        private double scaleLeft;
        private double scaleRight;

        /// <summary>
        /// Both lists stay null until their property is first read; the copy constructor does not
        /// carry them over, so a copy starts with empty lists.
        /// </summary>
        private List<Filter> filters;
        private List<CriteriaInput> criteriaInputs;

        /// <summary>
        /// Public fields with no initialiser, so both are null until assigned; the copy constructor
        /// copies them, but Equals ignores them.
        /// </summary>
        public String FilterName;
        public String AllFilterName;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public Criteria()
        {
            // Defaults give a three-colour percentage score on 0 to 100, higher being better, with
            // bands starting at 25 and 75; criteriaId starts as an empty string.
            this.grading = GradingType.HigherIsBetter;
            this.leftValue = 25;
            this.middleValue = 75;
            this.scoringSource = ScoringSource.BelrovelLibrary;
            this.criteriaId = "";
            // Each new instance gets its own GUID here. A copy made with the copy constructor
            // keeps the source's filterId, so the two share it.
            this.filterId = System.Guid.NewGuid().ToString();
            this.prerequisiteCriteria = new List<PrerequisiteCriteriaItem>();
            this.scoreColorCount = 3;
            this.scoreType = ScoreType.Percentage;
            this.scaleLeft = 0;
            this.scaleRight = 100;
            this.countOnly = false;
        }

        /// <summary>
        /// Copies the scalar settings. The prerequisite list is the same list object as in source,
        /// so adding to one adds to both. Filters and criteria inputs are not copied and start
        /// empty when first read.
        /// </summary>
        public Criteria(Criteria source)
        {
            this.name = source.Name;
            this.description = source.Description;
            this.FilterName = source.FilterName;
            this.AllFilterName = source.AllFilterName;
            this.grading = source.grading;
            this.leftValue = source.leftValue;
            this.middleValue = source.middleValue;
            this.endValue = source.endValue;
            this.scoringSource = source.scoringSource;
            this.criteriaId = source.criteriaId;
            this.filterId = source.filterId;
            this.prerequisiteCriteria = source.prerequisiteCriteria;
            this.scoreColorCount = source.scoreColorCount;
            this.scoreType = source.scoreType;
            this.scaleLeft = source.scaleLeft;
            this.scaleRight = source.scaleRight;
            this.countOnly = source.countOnly;
        }

        /// <summary>
        /// Creates the list on first read. Assigning null is allowed, and the next read replaces it
        /// with a new empty list.
        /// </summary>
        public List<CriteriaInput> CriteriaInputs
        {
            get
            {
                if (criteriaInputs == null)
                {
                    criteriaInputs = new List<CriteriaInput>();
                }

                return criteriaInputs;
            }

            set
            {
                criteriaInputs = value;
            }
        }


        /// <summary>
        /// The name of the criteria
        /// </summary>
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The description of the criteria
        /// </summary>
        public String Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// The Criteria Assessment grading scheme (HigherIsBetter, LowerIsBetter, etc.)
        /// </summary>
        public GradingType Grading
        {
            get
            {
                return grading;
            }
            set
            {
                grading = value;
            }
        }

        private bool countOnly;
        /// <summary>
        /// Setting true switches scoreType to ScoreType.TaskCount; setting false changes no field,
        /// so an earlier ScoreType is not restored.
        /// </summary>
        public bool CountOnly
        {
            get
            {
                return countOnly;
            }
            set
            {
                if (value)
                {
                    countOnly = false;
                    scoreType = ScoreType.TaskCount;
                }
            }
        }

        /// <summary>
        /// The unique GUID identifier
        /// </summary>
        public String CriteriaId
        {
            get
            {
                return criteriaId;
            }
            set
            {
                criteriaId = value;
            }
        }

  

        public String FilterId
        {
            get
            {
                return filterId;
            }
            set
            {
                filterId = value;
            }
        }

        public ScoringSource ScoringSource
        {
            get
            {
                return scoringSource;
            }
            set
            {
                scoringSource = value;
            }
        }

        public ScoreType ScoreType
        {
            get
            {
                return scoreType;
            }
            set
            {
                scoreType = value;
            }
        }

        /// <summary>
        /// Unlike the lazy lists, this one is created only in the default constructor, so after it
        /// is set to null the getter returns null.
        /// </summary>
        public List<PrerequisiteCriteriaItem> PrerequisiteCriteria
        {
            get
            {
                return prerequisiteCriteria;
            }
            set
            {
                prerequisiteCriteria = value;
            }
        }

        public int ScoreColorCount
        {
            get
            {
                return scoreColorCount;
            }
            set
            {
                scoreColorCount = value;
            }
        }

        /// <summary>
        /// No setter: the list is created empty on first read, and filters are added or removed
        /// through the returned list itself.
        /// </summary>
        public List<Filter> Filters
        {
            get
            {
                if (filters == null)
                {
                    filters = new List<Filter>();
                }
                return filters;
            }

        }

        /// <summary>
        /// Criteria grade left value (Start of the left scoring color)
        /// </summary>
        public double LeftValue
        {
            get
            {
                return leftValue;
            }
            set
            {
                leftValue = value;
            }
        }

        /// <summary>
        /// Criteria grade middle value (Start of the middle scoring color)
        /// </summary>
        public double MiddleValue
        {
            get
            {
                return middleValue;
            }
            set
            {
                middleValue = value;
            }
        }

        /// <summary>
        /// Criteria grade end value (End of the right scoring color)
        /// </summary>
        public double EndValue
        {
            get
            {
                return endValue;
            }
            set
            {
                endValue = value;
            }
        }

        public double ScaleLeft
        {
            get
            {
                return scaleLeft;
            }
            set
            {
                scaleLeft = value;
            }

        }

        public double ScaleRight
        {
            get
            {
                return scaleRight;
            }
            set
            {
                scaleRight = value;
            }
        }

        /// <summary>
        /// Compares name, description, the three thresholds, grading, scoring source, criteriaId,
        /// score type, colour count and scale bounds. filterId, the two filter-name fields,
        /// countOnly and the three lists are not compared, so criteria with different filters can
        /// be equal. double.Equals treats NaN as equal to NaN, and a null or non-Criteria argument
        /// returns false.
        /// </summary>
        public override bool Equals(object obj)
        {

            if (obj is Criteria)
            {
                Criteria rhs = (Criteria)obj;
                return (rhs.name.Equals(this.name) &&
                    rhs.description.Equals(this.description) &&
                    rhs.leftValue.Equals(this.leftValue) &&
                    rhs.middleValue.Equals(this.middleValue) &&
                    rhs.endValue.Equals(this.endValue) &&
                    rhs.grading.Equals(this.grading) &&
                    rhs.scoringSource.Equals(this.scoringSource) &&
                    rhs.criteriaId.Equals(this.criteriaId) &&
                    rhs.scoreType.Equals(scoreType) &&
                    rhs.scoreColorCount.Equals(this.scoreColorCount) &&
                    rhs.scaleLeft.Equals(scaleLeft) &&
                    rhs.scaleRight.Equals(scaleRight)
                    );
            }

            return false;
        }
        /// <summary>
        /// Two nulls compare equal, and null never equals a non-null criteria; otherwise it defers
        /// to Equals, which returns false for a null c2. ReferenceEquals keeps the null test from
        /// calling this operator again.
        /// </summary>
        public static bool operator ==(Criteria c1, Criteria c2)
        {
            if (Object.ReferenceEquals(c1, null))
            {
                return Object.ReferenceEquals(c2, null);
            }

            return (c1.Equals(c2));
        }

        /// <summary>
        /// Defined as the negation of == so both operators agree in every case, including nulls.
        /// </summary>
        public static bool operator !=(Criteria c1, Criteria c2)
        {
            return !(c1 == c2);
        }
    }
}
