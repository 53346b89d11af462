namespace GALDEVIOInternal
{
    /// <summary>
    /// Log detail levels, lowest first: a log writes lines at or above its own level, and Off
    /// as a log's level silences it.
    /// </summary>
    public enum LogType
    {
        Verbose,
        Info,
        Error,
        Off
    }

    /// <summary>
    /// How tasks of a kind (such as LOE tasks) are told apart: not at all, by a filter, by a flag
    /// field that is set, or by a text field holding a value.
    /// </summary>
    public enum MappingRelationship
    {
        NotMapped,
        TaskInFilter,
        FlagFieldTrue,
        TextFieldTrue
    }
}

namespace GALDEVIOInternal.Objects
{
    public enum ProjectSetType
    {
        MicrosoftProject,
        Primavera
    }

    public enum SetItemType
    {
        ProjectSet,
        ReportSet
    }

    /// <summary>
    /// Marks the items of the set tree.
    /// </summary>
    public interface ISet
    {
    }
}
