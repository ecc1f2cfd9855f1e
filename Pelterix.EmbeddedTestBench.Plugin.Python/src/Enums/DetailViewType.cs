namespace Pelterix.EmbeddedTestBench.Plugin.Python.Enums
{
    using Core.Attributes.Common;
    using Resources;

    /// <summary>
    /// Available Setting for details view of a specific result
    /// </summary>
    [Flags]
    public enum DetailViewType
    {
        /// <summary>
        /// No results will be shown
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_None")]
        None = 0,

        /// <summary>
        /// Only shows the table
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_TableOnly")]
        TableOnly = 1,

        /// <summary>
        /// Only shows the graph
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_GraphOnly")]
        GraphOnly = 2,

        /// <summary>
        /// Shows both, table and graph side by side
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_TableAndGraph")]
        TableAndGraph = 3,

        /// <summary>
        /// Shows the full standard output
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_PlainText")]
        PlainText = 4,
    }
}
