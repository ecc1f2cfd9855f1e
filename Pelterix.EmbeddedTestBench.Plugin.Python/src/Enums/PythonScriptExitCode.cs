namespace Pelterix.EmbeddedTestBench.Plugin.Python.Enums
{
    using Core.Attributes.Common;
    using Resources;

    /// <summary>
    /// Available script return code 
    /// </summary>
    /// <remarks>For more information, visit the <see href="https://www.python.org/doc/">Python Documentation</see></remarks>
    internal enum PythonScriptExitCode
    {
        /// <summary>
        /// Will be returned if the tests are finished without errors
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_Succesfull")]
        Successfull = 0,

        /// <summary>
        /// The test script was aborted due an error. Please have a look on the standard output
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_Error")]
        Error = 1,

        /// <summary>
        /// The test script was aborted by Python script itself / User
        /// </summary>
        [DisplayNameResource(typeof(StringLUT), "ENUM_Abort")]
        Abort = 100
    }
}
