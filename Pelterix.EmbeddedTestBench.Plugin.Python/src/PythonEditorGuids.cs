namespace Pelterix.EmbeddedTestBench.Plugin.Python
{
    /// <summary>
    /// Contains Ids to master and detail editors. They must be <see cref="Guid"/>-Id as string
    /// </summary>
    public static class PythonEditorGuids
    {
        /// <summary>
        /// Master file editor
        /// </summary>
        public const string FileEditor = "{2BE02A0B-BB24-4783-9D35-D2019E644E3B}";

        /// <summary>
        /// Generic result editor
        /// </summary>
        public const string ResultEditor = "{F44E57FA-218C-43DA-967C-7CC1804759D7}";
    }
}
