namespace GALDEVIOCommon
{    
    /// <summary>
    /// Represents the relationship types available in Project
    /// </summary>
    public enum TaskRelationship
    {          
        /// <summary>
        /// Start-start (SS) relationship: the target task cannot start until the predecessor
        /// task has started.
        /// </summary>
        StartToStart = 0,

        /// <summary>
        /// Start-finish (SF) relationship: the target task cannot finish until the predecessor
        /// task starts.
        /// </summary>
        StartToFinish = 1,

        /// <summary>
        /// Finish-start (FS) relationship: the target task cannot start until the predecessor
        /// task has finished.
        /// </summary>
        FinishToStart = 2,

        /// <summary>
        /// Finish-finish (FF) relationship: the target task cannot finish until the predecessor
        /// task has finished.
        /// </summary>
        FinishToFinish = 3,

        /// <summary>
        /// Represents no value, typically when no link exists between 2 tasks.
        /// </summary>
        NoLink = 4

    } 
}
