namespace XmlCommunicator
{
    /// <summary>
    /// If both key types (browse type and browse Look up) are not set, user defaults will apply.
    /// </summary>
    public enum BrowseLookUp
    {
        //Gets the value indicating that LookUp search will be driven by user defaults browse type and LookUp type view or template.
        userDefault,

        /// <summary>
        /// Gets the value indicating that LookUp search will be driven by currently defined browse type and currently defined browse Look up;
        /// </summary>
        IdDefined
    }

    /// <summary>
    /// Gets the value indicating the browse type mode, used in browse Look up
    /// </summary>
    public enum BrowseType
    {
        /// <summary>
        /// Gets the value indicating the browse's default type is template
        /// </summary>
        Template,
        /// <summary>
        /// Gets the value indicating the browse's default type is view
        /// </summary>
        View
    }

    //Gets a value indicating the type of custom relation action taken on the master/slave relation between objects.
    public enum RelationAction
    {
        //Gets the value indicating that the relation has to be replaced.
        replace,
        //Gets the value indicating that the relation has to be altered.
        add,
        /// <summary>
        /// Gets the value indicating that the relation has to be removed.
        /// </summary>
        remove
    }

    /// <summary>
    /// Gets the value indicating the action taken when synchronizing a slaves (child) table
    /// </summary>
    public enum SlavesAction
    {
        /// <summary>
        /// Gets the value indicating that the slave rows will be replaced. Delete all rows and inserts the new defined in the slaves table.
        /// </summary>
        Replace,
        /// <summary>
        /// Gets the value indicating that the slave rows will be synchronized automatically, to represent the state defined in the slaves table of the owner.
        /// </summary>
        Synchronize,
        /// <summary>
        /// Gets the value indicating that the slave rows will be inserted at the end of the current slaves collection of the owner.
        /// </summary>
        Insert,
        /// <summary>
        /// Gets the value indicating that the slave rows will be updated. Changes already existing slaves and insert new defined in the slaves table.
        /// </summary>
        Update,
        /// <summary>
        /// Gets the value indicating that the slave rows will be removed. Synchronizes the current slave collection of the owner.
        /// </summary>
        Delete
    }

    /// <summary>
    /// Gets the value indicating the type of the browse row.
    /// </summary>
    public enum AHRowType
    {
        //Gets the value indicating that the current row is a master row.
        Master,
        //Gets the value indicating that the current row is a slave row.
        Slave
    }

    public enum AHOperator
    {
        equal,
        greaterThan,
        greaterThanOrEqual,
        lessThan,
        lessThanOrEqual,
        notEqual,
        between,
        contains,
        doesNotContain,
        doesNotStartWith,
        startsWith,
        notNull,
        Null
    }

    public enum AHLogicalOperator
    {
        And, Or
    }

    public enum SortDirection
    {
        None, Ascending, Descending
    }

    public enum CompareOperator
    {
        Equal, NotEqual, LessThan, LessThanOrEqual, GreaterThan, GreaterThanOrEqual, None = -1
    }

    public enum LikeOperator
    {
        Contains, DoesNotContain, StartsWith, DoesNotStartWith
    }

    /// <summary>
    /// Gets the value indicating the sides indes (left side and right side) in an object relation.
    /// </summary>
    public enum RelationSide
    {
        //Gets the value indicating the left side of the relation, relation node ids with index 0
        Left,
        //Gets the value indicating the right side of the relation, relation node ids with index 1
        Right
    }

    public enum Print
    {
        //Gets a value indicating that the printing of documents and reports should be done on the client printer
        Printer,
        //Gets a value indicating that the printing of documents and reports should be done to a file
        File
    }
}
