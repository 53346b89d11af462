namespace GALDEVIOCommon
{
    /// <summary>
    /// Every value except AllFields is a distinct power of two, so kinds can be combined with
    /// bitwise OR. AllFields is 0, so a test like (x &amp; AllFields) != 0 is never true; compare
    /// it for equality instead. There is no [Flags] attribute, so a combined value prints as a
    /// number rather than as member names.
    /// </summary>
    public enum ProjectFieldFilter
    {
        /// <summary>
        /// All Fields
        /// </summary>
        AllFields = 0,
        /// <summary>
        /// Only project fields, excludes UDF's
        /// </summary>
        ProjectFields = 1,
        /// <summary>
        /// Only user defined fields(UDF), excludes non-UDF's
        /// </summary>
        UserFields = 2,

        /// <summary>
        /// UDF's related to doubles
        /// </summary>
        DoubleFields = 4,
        /// <summary>
        /// UDF's related to numbers
        /// </summary>
        IntegerFields = 8,
        /// <summary>
        /// UDF's related to flags... bool types
        /// </summary>
        BoolFields = 16,
        /// <summary>
        /// UDF'f related to Strings
        /// </summary>
        StringFields = 32
    }
}
